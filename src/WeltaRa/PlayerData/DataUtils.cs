/*
 * Static helpers that turn raw strings from configuration, server and recorder sources into typed
 * values. They cover enum parsing with a fallback, message-type letters, version identifiers
 * mapped onto SAPVersion and compared, recorder version age, run-status text, and several
 * fixed-string flag checks. The static constructor builds the shared logger and the
 * letter-to-MessageType table before any member runs. Several helpers log and return a fallback
 * instead of throwing. The two version converters feed checkIfVersionsMatch, and
 * getCompositeFields reads the CompositeField links that Test.initCompositeFields assigns.
 */
using System;
using System.Collections.Generic;
using WeltaRa.Data.Enums;
using NLog;

namespace WeltaRa.PlayerData
{
    public class DataUtils
    {
        private static Logger logger;
        private static Dictionary<string, MessageType> msgTypeDic; 

        static DataUtils()
        {
            logger = LogManager.GetCurrentClassLogger();
            msgTypeDic = new Dictionary<string, MessageType>();
            msgTypeDic.Add("E", MessageType.ERROR);
            msgTypeDic.Add("e", MessageType.ERROR);
            msgTypeDic.Add("W", MessageType.WARNING);
            msgTypeDic.Add("w", MessageType.WARNING);
            msgTypeDic.Add("S", MessageType.INFO);
            msgTypeDic.Add("s", MessageType.INFO);
            msgTypeDic.Add("I", MessageType.INFO);
            msgTypeDic.Add("i", MessageType.INFO);
        }

        /// <summary>
        /// Returns the enum member whose name matches val, or defaultValue with a warning. The text
        /// is upper-cased first and Enum.IsDefined compares names exactly, so only members whose
        /// names are all upper case can pass. A comma is rejected up front, so flag combinations
        /// such as "A,B" fall back to the default. A T that is not an enum makes IsDefined throw,
        /// and the catch turns that into the default.
        /// </summary>
        public static T ParseEnum_Safe<T>(string val, T defaultValue)
        {
            val = val.ToUpperInvariant();
            try
            {
                if (val.Contains(",") || !Enum.IsDefined(typeof(T), val))
                {
                    logger.Warn(string.Format("Unable to parse value {0} as {1}, Object will be given defauld value !", val, typeof(T)));
                    return defaultValue;
                }
                return (T)Enum.Parse(typeof(T), val, true);
            }
            catch (Exception ex)
            {
                logger.WarnException(string.Format("Problem occured while trying to parse {0} with value of \"{1}\", Object will be given defauld value !", typeof(T), val), ex);
                return defaultValue;
            }
        }

        /// <summary>
        /// Trims the code and looks it up; null, empty, whitespace-only or unlisted codes yield
        /// NONE. Example: " w " trims to "w" and returns WARNING.
        /// </summary>
        public static MessageType getMessageType(string msgType)
        {
            MessageType msg = Data.Enums.MessageType.NONE; 
            if (!String.IsNullOrEmpty(msgType))
            {
                msgType = msgType.Trim();
                if (msgTypeDic.ContainsKey(msgType))
                {
                    msg = msgTypeDic[msgType]; 
                }
            }
            return msg; 
        }

        /// <summary>
        /// Collects the distinct CompositeField values of the components in first-seen order, using
        /// List.Contains for the duplicate check, so the cost grows with the square of the count. A
        /// null input returns null rather than an empty list.
        /// </summary>
        public static ICollection<TestStepCompositeField> getCompositeFields(ICollection<TestComponent> fields)
        {
            if (fields == null)
            {
                return null;
            }
            List<TestStepCompositeField> ret = new List<TestStepCompositeField>(); 
            foreach (TestComponent field in fields)
            {
                if (!ret.Contains(field.CompositeField))
                {
                    ret.Add(field.CompositeField);
                }
            }
            return ret; 
        }

        /// <summary>
        /// An unrecognised version on either side counts as a match, so false comes only from two
        /// known but different versions, logged at Fatal level. Example: server "701" gives
        /// SAP_ECC6 and code "x2005" gives SAP_ECC6, so the result is true.
        /// </summary>
        public static bool checkIfVersionsMatch(string serverSapVersion, string codeSapVersion)
        {
            SAPVersion serverVersionType = convertServerSapVersion(serverSapVersion);
            SAPVersion codeVersionType = convertCodeSapVersion(codeSapVersion);
            logger.Debug("ServerSapVersion (" + serverSapVersion + ") identified as " + serverVersionType);
            logger.Debug("CodeSapVersion (" + codeSapVersion + ") identified as " + codeVersionType);
            if (serverVersionType == SAPVersion.UNKNOWN)
            {
                logger.Warn("ServerSapVersion is unknown. returned that version are matched");
                return true;
            }
            else if (codeVersionType == SAPVersion.UNKNOWN)
            {
                logger.Warn("CodeSapVersion is unknown. returned that version are matched");
                return true;
            }
            else
            {
                if (serverVersionType == codeVersionType)
                {
                    logger.Info("ServerSapVersion" + serverVersionType + " and CodeSapVersion " + codeVersionType + " are matched");
                    return true;
                }
                else
                {
                    logger.Fatal("ServerSapVersion " + serverVersionType + " and CodeSapVersion " + codeVersionType + " are not matched!");
                    return false;
                }
            }
        }

        /// <summary>
        /// Exact, case-insensitive matches are tried first for the three fixed codes. Any other
        /// value starting with "7" counts as SAP_ECC6, and everything else, including null or
        /// empty, is UNKNOWN. Example: "620" gives SAP_47 and "702" gives SAP_ECC6.
        /// </summary>
        public static SAPVersion convertServerSapVersion(string serverSapVersion)
        {
            if (String.IsNullOrEmpty(serverSapVersion))
            {
                return SAPVersion.UNKNOWN;
            }
            else if ("46C".Equals(serverSapVersion, StringComparison.CurrentCultureIgnoreCase))
            {
                return SAPVersion.SAP_46C;
            }                
            else if ("620".Equals(serverSapVersion, StringComparison.CurrentCultureIgnoreCase))
            {
                return SAPVersion.SAP_47;
            }            
            else if ("640".Equals(serverSapVersion, StringComparison.CurrentCultureIgnoreCase))
            {
                return SAPVersion.SAP_ECC5;
            }            
            else if (serverSapVersion.StartsWith("7"))
            {
                return SAPVersion.SAP_ECC6;
            }
            return SAPVersion.UNKNOWN;
        }

        /// <summary>
        /// Matches by suffix only, so any prefix is ignored: "build_46C" gives SAP_46C and "x2004"
        /// gives SAP_ECC5. Null, empty or other endings give UNKNOWN.
        /// </summary>
        public static SAPVersion convertCodeSapVersion(string codeSapVersion)
        {
            if (String.IsNullOrEmpty(codeSapVersion))
            {
                return SAPVersion.UNKNOWN;
            }
            else if (codeSapVersion.EndsWith("46c", StringComparison.CurrentCultureIgnoreCase))
            {
                return SAPVersion.SAP_46C;
            }                
            else if (codeSapVersion.EndsWith("47", StringComparison.CurrentCultureIgnoreCase))
            {
                return SAPVersion.SAP_47;
            }            
            else if (codeSapVersion.EndsWith("2004", StringComparison.CurrentCultureIgnoreCase))
            {
                return SAPVersion.SAP_ECC5;
            }            
            else if (codeSapVersion.EndsWith("2005", StringComparison.CurrentCultureIgnoreCase))
            {
                return SAPVersion.SAP_ECC6;
            }
            return SAPVersion.UNKNOWN;
        }

        /// <summary>
        /// Display text for a version; UNKNOWN and any other value fall through to "Unknown".
        /// </summary>
        public static string getSapVersionDescription(SAPVersion sapVersion)
        {
            if (sapVersion == SAPVersion.SAP_46C)
            {
                return "4.6C";
            }
            else if (sapVersion == SAPVersion.SAP_47)
            {
                return "4.7";
            }
            else if (sapVersion == SAPVersion.SAP_ECC5)
            {
                return "ECC5";
            }
            else if (sapVersion == SAPVersion.SAP_ECC6)
            {
                return "ECC6";
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns true when the running version is older than the minimal one, comparing the first
        /// dot-separated number and, if equal, the second; later parts are ignored. Example:
        /// minimal "3.2" and running "3.1.7" compare 3=3, then 2&gt;1, so true. Empty input returns
        /// false. Input with fewer than two parts or a non-numeric part throws inside the try, is
        /// logged, and also returns false.
        /// </summary>
        public static bool checkIfOldRecorderVersion(string recorderMinimalVersion, string runningRecorderVersion)
        {
            try
            {
                if (string.IsNullOrEmpty(recorderMinimalVersion) || string.IsNullOrEmpty(runningRecorderVersion))
                {
                    return false;
                }
                string[] minimal = recorderMinimalVersion.Split('.');
                string[] running = runningRecorderVersion.Split('.');
                int minVer = int.Parse(minimal[0]);
                int runVer = int.Parse(running[0]);
                int minRev = int.Parse(minimal[1]);
                int runRev = int.Parse(running[1]);
                // filter by Version
                if (minVer == runVer)
                {
                    // With equal first numbers the version is old only if the minimal second
                    // number is higher; an equal second number is not old.
                    if (minRev > runRev)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (minVer > runVer)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Error while checking if old recorder version. recorderMinimalVersion = " + recorderMinimalVersion + ", runningRecorderVersion = " + runningRecorderVersion, e);
                return false;
            }
        }

        /// <summary>
        /// True only for the single field name shown, compared case-insensitively. A null field
        /// returns false, and each filtered field is logged as a warning.
        /// </summary>
        public static bool toFilterField(TestStepField field)
        {
            bool filter = false;
            if (field != null && String.Equals("GS_ORDER_SCREENS-SUBSCR_TEXT", field.Name, StringComparison.CurrentCultureIgnoreCase))
            {
                filter = true;
            }
            if (filter)
            {
                logger.Warn("Filter field " + field.ToString());
            }
            return filter;

        }

        /// <summary>
        /// Turns underscores into spaces for display, e.g. NOT_RUN becomes "NOT RUN";
        /// getRunStatusFromStr reverses this.
        /// </summary>
        public static string getRunStatusStr(OldRunStatus runStatus)
        {
            return runStatus.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// Turns spaces back into underscores before parsing. The parse is case-sensitive, an
        /// unknown name makes Enum.Parse throw, and the argument must not be null.
        /// </summary>
        public static OldRunStatus getRunStatusFromStr(string runStatusStr)
        {
            runStatusStr = runStatusStr.Replace(' ', '_');
            return (OldRunStatus)Enum.Parse(typeof(OldRunStatus), runStatusStr); 
        }

        /// <summary>
        /// Exact, case-sensitive comparison: only "TRUE" gives true.
        /// </summary>
        public static bool checkSapGuiUserScript(string sapGuiUserScript)
        {
            if (sapGuiUserScript == "TRUE")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only when the value is exactly "FALSE", so a true result means the
        /// setting's text reads FALSE.
        /// </summary>
        public static bool checkSapGuiDisableRecord(string sapGuiDisableRecord) 
        {
            if (sapGuiDisableRecord == "FALSE")
            {
                return true;
            };
            return false;
        }
        /// <summary>
        /// Same inverted check as checkSapGuiDisableRecord: true only for exactly "FALSE".
        /// </summary>
        public static bool checkSapGuiSetReadonly(string sapGuiSetReadonly) 
        {
            if (sapGuiSetReadonly == "FALSE")
            {
                return true;
            };
            return false;
        }
        /// <summary>
        /// True only for the exact text "on, 99 m"; any other spacing or case gives false.
        /// </summary>
        public static bool checkTraceLogging(string traceLogging) 
        {
            if (traceLogging == "on, 99 m")
            {
                return true;
            };
            return false;
        }
        /// <summary>
        /// True when the failure text is empty, meaning nothing failed. The argument must not be
        /// null because Length is read directly.
        /// </summary>
        public static bool checkAuth(string authFailed) 
        {
            if (authFailed.Length == 0)
            {
                return true;
            };
            return false;
        }
        /// <summary>
        /// Same rule as checkAuth: an empty string means success, and null is not accepted.
        /// </summary>
        public static bool checkServerFileFailed(string serverFileFailed) 
        {
            if (serverFileFailed.Length == 0)
            {
                return true;
            };
            return false;
        }
    }

}
