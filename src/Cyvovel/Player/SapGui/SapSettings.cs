/*
 * Loads the SAP GUI scripting security values from the current user's registry into one shared
 * instance and logs them. Each of the three fields holds the string "UNINITIALIZED" until
 * loadSettings finds the security key. After that, each field holds the registry value, or null
 * when that value name is absent.
 */
using Microsoft.Win32;
using NLog;

namespace Cyvovel.Player.SapGui {
	public class SapSettings
    {
	    private const string SAP_GUI_SECURITY = @"SOFTWARE\SAP\SAPGUI Front\SAP Frontend Server\Security";
	    private const string USER_SCRIPTING_KEY = "UserScripting";
	    private const string WARN_ON_ATTACH_KEY = "WarnOnAttach";
	    private const string SECURITY_LEVEL_KEY = "SecurityLevel";	    
	    private object useScripting = "UNINITIALIZED";
	    private object warnOnAttach = "UNINITIALIZED";
	    private object securityLevel = "UNINITIALIZED";

	    private static Logger logger = LogManager.GetCurrentClassLogger();
		private static SapSettings instance = new SapSettings();

	    public static SapSettings getInstance() {
			return instance;
	    }

        private SapSettings() {
        }

	    public void loadSettings() {
            try {
                RegistryKey scriptingKey = Registry.CurrentUser.OpenSubKey(SAP_GUI_SECURITY);
                if (scriptingKey != null)
                {
                    // Value names are upper-cased before lookup. Windows registry value names are
                    // case-insensitive, so any stored casing still matches.
                    useScripting = scriptingKey.GetValue(USER_SCRIPTING_KEY.ToUpper());
                    logger.Info("useScripting=" + (useScripting == null ? "null" : useScripting.ToString()));

                    warnOnAttach = scriptingKey.GetValue(WARN_ON_ATTACH_KEY.ToUpper());
                    logger.Info("warnOnAttach=" + (warnOnAttach == null ? "null" : warnOnAttach.ToString()));

                    securityLevel = scriptingKey.GetValue(SECURITY_LEVEL_KEY.ToUpper());
                    logger.Info("securityLevel=" + (securityLevel == null ? "null" : securityLevel.ToString()));
                }
                else {
                    // When the key is missing, all three fields keep their initial string. Any
                    // exception is logged rather than thrown.
                    logger.Warn("SapSettings - no sub key for SAP_GUI_SECURITY");
                }

            } catch (System.Exception e) {
                logger.ErrorException("SapSettings - error while load settings " , e);
            }
        }
	}
}
