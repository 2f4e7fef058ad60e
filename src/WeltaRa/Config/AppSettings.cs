/*
 * Keeps the application's user settings in one shared object and moves them between memory and a
 * registry key supplied at startup. init builds the object and keeps the key in a static field,
 * and getInstance hands the object out. loadSettings copies each stored value into a field through
 * readBoolValue and readValue, and storeSettings writes the fields back through writeValue. The
 * properties change only memory, so a change lasts only if storeSettings runs afterwards. Read and
 * write errors are logged rather than thrown, and a value that cannot be read is deleted from the
 * key so the next load takes the default.
 */
using System;
using NLog;
using System.Windows;
using System.Diagnostics;
using WeltaRa;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using System.Reflection;
using WeltaRa.Utils;

namespace WeltaRa.Config
{
    /// <summary>
    /// A single instance backed by a per-user registry key. init must run before getInstance, and
    /// loadSettings fills the fields from the key.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Set by init. Each further init call replaces it, and replaces the static key below with
        /// it.
        /// </summary>
        private static AppSettings instance;
        /// <summary>
        /// Static although it is assigned through the constructor, so every read and write goes to
        /// the key passed to the most recent init.
        /// </summary>
        private static RegistryKey appDataRegistry;
        /// <summary>
        /// Field initializers hold only until loadSettings runs. For example, _recordErp and
        /// _recordWeb start false here, while a missing registry value loads them as true.
        /// </summary>
        private bool captureEnabled = false;

        private bool isUsingProxy = false;
        private bool isUsingPacFile = false;
        private string proxyAddress = null;
        private string pacFileAddress;
        private string proxyUsername = null;
        private string proxyPassword = null;
        private string proxyDomain = null;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private CultureInfo appCulture;

        private bool recordOtherApplications = false;
        /// <summary>
        /// Static and independent of init, so it can be set before the registry key exists. It
        /// stays empty until SetApplicationVersion or the setter runs.
        /// </summary>
        private static string applicationVersion = "";


        public static string ApplicationVersion
        {
            get { return AppSettings.applicationVersion; }
            set { AppSettings.applicationVersion = value; }
        }

        /// <summary>
        /// Nothing is read here. The caller must also call loadSettings to fill the fields from the
        /// key.
        /// </summary>
        public static void init(RegistryKey userAppDataRegistry)
        {
            instance = new AppSettings(userAppDataRegistry);
        }

        public static AppSettings getInstance()
        {
            if (instance == null)
            {
                // Fails loudly instead of returning an instance that has no registry key.
                throw new Exception("AppSettings was not initialized");
            }
            return instance;
        }

        private bool isShowingTips = true;

        /// <summary>
        /// Private, so an instance can only come from init.
        /// </summary>
        private AppSettings(RegistryKey userAppDataRegistry)
        {
            appDataRegistry = userAppDataRegistry;
        }

        public bool IsShowingTips
        {
            set
            {
                isShowingTips = value;
            }
            get
            {
                return isShowingTips;
            }
        }

        public bool IsCaptureEnabled
        {
            get
            {
                return captureEnabled;
            }
            set
            {
                captureEnabled = value;
            }
        }

        public bool IsUsingProxy
        {
            get
            {
                return isUsingProxy;
            }
            set
            {
                isUsingProxy = value;
            }
        }

        public string ProxyAddress
        {
            get
            {
                return proxyAddress;
            }
            set
            {
                proxyAddress = value;
            }
        }

        public string ProxyUsername
        {
            get
            {
                return proxyUsername;
            }
            set
            {
                proxyUsername = value;
            }
        }

        public string ProxyPassword
        {
            get
            {
                return proxyPassword;
            }
            set
            {
                proxyPassword = value;
            }
        }

        public string ProxyDomain
        {
            get
            {
                return proxyDomain;
            }
            set
            {
                proxyDomain = value;
            }
        }

        /// <summary>
        /// Stored as given. A null value deletes the registry value on store, so the next load
        /// falls back to the current UI culture.
        /// </summary>
        public string ApplicationLocale { get; set; }

        /// <summary>
        /// Null until loadLocaleSettings succeeds. There is no setter, so changing
        /// ApplicationLocale alone leaves this unchanged until the locale is loaded again.
        /// </summary>
        public CultureInfo AppCulture
        {
            get
            {
                return appCulture;
            }
        }


        public bool RecordOtherApplications
        {
            get
            {
                return recordOtherApplications;
            }
            set
            {
                recordOtherApplications = value;
            }
        }

        private bool _recordErp;
        public bool RecordErp
        {
            get
            {
                return _recordErp;
            }
            set
            {
                _recordErp = value;
            }
        }

        private bool _recordWeb;
        public bool RecordWeb
        {
            get
            {
                return _recordWeb;
            }
            set
            {
                _recordWeb = value;
            }
        }

        private bool _recordWebUtb;
        public bool RecordWebUtb
        {
            get
            {
                return _recordWebUtb;
            }
            set
            {
                _recordWebUtb = value;
            }
        }

        public bool IsUsingPacFile
        {
            get
            {
                return isUsingPacFile;
            }
            set
            {
                isUsingPacFile = value;
            }
        }

        public string PacFileAddress
        {
            get
            {
                return pacFileAddress;
            }
            set
            {
                pacFileAddress = value;
            }
        }

        /// <summary>
        /// Any missing value takes the default shown. A read failure is logged and the rest is
        /// skipped, leaving earlier values loaded.
        /// </summary>
        public void loadSettings()
        {
            try
            {
                logger.Info("loadding application settings");

                // Each bool read handles its own errors, so one bad value resets only that
                // setting. The outer catch is left for failures from other steps, such as
                // unprotecting the password.
                isShowingTips = readBoolValue("IsShowingTips", true);
                captureEnabled = readBoolValue("IsCaptureEnabled", false);
                recordOtherApplications = readBoolValue("RecordOtherApplications", false);
                _recordErp = readBoolValue("RecordErp", true);
                _recordWeb = readBoolValue("RecordWeb", true);
                _recordWebUtb = readBoolValue("RecordWebUtb", false);

                isUsingProxy = readBoolValue("isUsingProxy", false);
                // Missing string settings come back as null, and null or empty text is deleted on
                // store, so an empty string does not survive a save and load.
                proxyAddress = readValue("proxyAddress", null);
                proxyUsername = readValue("proxyUsername", null);
                // The password is read without logging, and only a non-empty stored value is
                // decrypted.
                String encryptedProxyPassword = readValue("proxyPassword", null, false);
                proxyPassword = !string.IsNullOrEmpty(encryptedProxyPassword) ? EncryptionUtil.UnprotectPassword(encryptedProxyPassword) : null;
                proxyDomain = readValue("proxyDomain", null);

                isUsingPacFile = readBoolValue("isUsingPacFile", false);
                pacFileAddress = readValue("pacFileAddress", null);
                // The locale is loaded last and catches its own errors, so a bad locale name never
                // stops the other settings from loading.
                loadLocaleSettings();


                logger.Info("Done loading application settings");
            }
            catch (Exception e)
            {
                logger.ErrorException("error while loading app settings", e);
            }
        }

        /// <summary>
        /// When no locale is stored, the current UI culture is used. Otherwise the stored locale is
        /// also applied to the calling thread's UI culture. An invalid name throws and is only
        /// logged.
        /// </summary>
        public void loadLocaleSettings()
        {
            try
            {
                ApplicationLocale = readValue("ApplicationLocale", null);

                // Only a missing value takes the fallback. An empty stored string reaches the
                // CultureInfo constructor, where an empty name gives the invariant culture.
                if (ApplicationLocale != null)
                {
                    appCulture = new CultureInfo(ApplicationLocale);
                    // Only the calling thread's UI culture changes. Its formatting culture and all
                    // other threads keep theirs.
                    Thread.CurrentThread.CurrentUICulture = appCulture;
                }
                else
                {
                    appCulture = CultureInfo.CurrentUICulture;
                }
            }
            catch (Exception e)
            {
                // After a bad name, ApplicationLocale holds that name while appCulture keeps its
                // earlier value, which is null before the first successful load.
                logger.ErrorException("error while loading locale app settings", e);
            }
        }

        /// <summary>
        /// Booleans are stored as text, for example "True", so that bool.Parse can read them back.
        /// Null or empty strings delete the value instead of writing it.
        /// </summary>
        public void storeSettings()
        {
            try
            {
                logger.Info("storing application settings");

                writeValue("IsShowingTips", isShowingTips + "");
                writeValue("IsCaptureEnabled", captureEnabled + "");
                writeValue("RecordOtherApplications", recordOtherApplications + "");
                writeValue("RecordErp", _recordErp + "");
                writeValue("RecordWeb", _recordWeb + "");
                writeValue("RecordWebUtb", _recordWebUtb + "");

                writeValue("isUsingProxy", isUsingProxy + "");
                writeValue("proxyAddress", proxyAddress);
                writeValue("proxyUsername", proxyUsername);
                String encryptedProxyPassword = null;
                if (!string.IsNullOrEmpty(proxyPassword))
                {
                    // Only the protected form is stored. An empty password is saved as an absent
                    // value.
                    encryptedProxyPassword = EncryptionUtil.ProtectPassword(proxyPassword);
                }
                // Passing false keeps the protected form out of the debug and error logs, and the
                // presence check inside writeValue then reads without logging too.
                writeValue("proxyPassword", encryptedProxyPassword, false);
                writeValue("proxyDomain", proxyDomain);

                writeValue("isUsingPacFile", isUsingPacFile + "");
                writeValue("pacFileAddress", pacFileAddress);
                writeValue("ApplicationLocale", ApplicationLocale);

            }
            catch (Exception e)
            {
                logger.ErrorException("error while storing app settings", e);
            }
        }

        /// <summary>
        /// A stored value that is not a boolean returns the default and deletes the bad registry
        /// value.
        /// </summary>
        private bool readBoolValue(String name, bool defValue)
        {
            bool value = defValue;
            try
            {
                // Example: for RecordErp the default true becomes "True" and is passed as
                // readValue's default, so a missing value returns "True" and bool.Parse gives
                // true. A stored "yes" makes bool.Parse throw, so value keeps true and the bad
                // value is removed.
                String defValueStr = defValue + "";
                value = bool.Parse(readValue(name, defValueStr));

                logger.Debug("reading bool value from registry " + name + "=" + value);
            }
            catch (Exception e)
            {
                logger.ErrorException("error while reading bool-value from registry. name=" + name + ", defaultValue=" + defValue, e);
                // If readValue itself failed, it already removed the value and returned the
                // default text, which parses. So this removal runs only for stored text that is
                // not a boolean.
                removeValue(name);
            }

            return value;
        }

        private String readValue(String name, String defValue)
        {
            // Plain reads log the value at Debug level. Only the password read passes false.
            return readValue(name, defValue, true);
        }

        private String readValue(String name, String defValue, bool log)
        {
            // Starting from the default means a failed read returns the default rather than the
            // stored value.
            String value = defValue;
            try
            {
                // A value of a non-string registry type fails the cast. The error is caught and
                // the value is deleted.
                value = (String)appDataRegistry.GetValue(name, defValue);

                if (log)
                {
                    logger.Debug("reading value from registry " + name + "=" + value);
                }
            }
            catch (Exception e)
            {
                // The message shows the default, not the stored value.
                logger.ErrorException("error while reading value from registry. name=" + name + ", defaultValue=" + defValue, e);
                removeValue(name);
            }

            return value;
        }

        private void writeValue(String name, String value, bool log)
        {
            try
            {
                if (log)
                {
                    logger.Debug("writing value to registry " + name + "=" + value);
                }

                // The registry value is only deleted when one already exists, so clearing an
                // absent setting writes nothing.
                if (!String.IsNullOrEmpty(value))
                {
                    // Writing a string stores a string registry value, which the cast in readValue
                    // can read back.
                    appDataRegistry.SetValue(name, value);
                }
                else if (!String.IsNullOrEmpty(readValue(name, null, log)))
                {
                    // DeleteValue throws when the value does not exist, which is why presence is
                    // checked first.
                    removeValue(name);
                }
            }
            catch (Exception e)
            {
                // When log is false the value is left out of the error message, so the protected
                // password text never reaches the log.
                if (log)
                {
                    logger.ErrorException("error while writing value to registry. name=" + name + ", value=" + value, e);
                }
                else
                {
                    logger.ErrorException("error while writing value to registry. name=" + name, e);
                }
            }
        }

        private void writeValue(String name, String value)
        {
            writeValue(name, value, true);
        }

        private void removeValue(String name)
        {
            try
            {
                logger.Info("removing value from registry. name=" + name);
                // DeleteValue throws when the name is absent. That error is logged and swallowed,
                // so callers can call this for values that may not exist.
                appDataRegistry.DeleteValue(name);
            }
            catch (Exception e)
            {
                logger.ErrorException("error while removing value from registry. name=" + name, e);
            }
        }

        public static void SetApplicationVersion(string version)
        {
            // The text "unknown" asks for the running assembly's version instead. Any other text,
            // including null or empty, is stored as given.
            if (version != "unknown")
            {
                ApplicationVersion = version;
            }
            else
            {
                // Gives the four-part assembly version, in a form such as 1.2.3.4.
                ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
    }
}
