/*
 * Moves user parameter values between the player and a SAP GUI session using files and ZP_RECORD
 * commands. To restore, it writes the paused parameters to a file named by a new timestamp group
 * id in the trace params directory, one line per parameter, and sends the restore command through
 * the connector. To read back, it sends the get-params command and then parses current.params from
 * the same directory, using the same delimiter. It then merges new or differing values into the
 * current segment list, marked as changed. Both directions take their paths from the
 * PlayerDirectories singleton.
 */
using System;
using System.Collections.Generic;
using WeltaRa.Config;
using TelraVan.Player.PlayableScript;
using System.Windows;
using TelraVan;
using NLog;
using System.Text;
using System.IO;
using TelraVan.Interfaces;
using WeltaRa.Statistics;

namespace Cyvovel.Player.SapGui
{
    public class SapUserParametersManager
    {
        /// <summary>
        /// Written between fields and used again for parsing. Only fields 1 and 2 are kept when
        /// reading, so a value that contains this text comes back cut off at that point.
        /// </summary>
        private const string PausedParamsToSapDelimeter = "~#~";
        private const string CurrentSapUserParametersFileName = "current.params";
        private const string ReadFileErrorMessage = "Couldn't read the file \"{0}\"";
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public SapUserParametersManager(ISapGuiComConnectorService sapGuiComConnectorService)
        {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
        }

        /// <summary>
        /// Uses local time to millisecond precision, giving 17 digits. Two calls within the same
        /// millisecond return the same id.
        /// </summary>
        public string GenerateUserParametersGroupId()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// Writes one line per parameter in the form groupId~#~pid~#~value and overwrites any
        /// existing file. An empty list still writes an empty file.
        /// </summary>
        public void CreateUserParamsFile(string groupId, List<PlayableScriptUserParameter> pausedParams, string filePath)
        {

            StringBuilder paramsToWrite = new StringBuilder();
            foreach (var pausedParam in pausedParams)
            {
                paramsToWrite.Append(groupId).Append(PausedParamsToSapDelimeter).Append(pausedParam.Pid).Append(PausedParamsToSapDelimeter).Append(pausedParam.Value).Append(Environment.NewLine);
            }
            File.WriteAllText(filePath, paramsToWrite.ToString());

            if (File.Exists(filePath))
                logger.Info("User parameters file created " + filePath);
            else
                logger.Info("User parameters file was not created");
        }

        /// <summary>
        /// Returns the connector's result. It returns false if TraceFilePath is null or the send
        /// throws. A failure while writing the file is only logged, and the restore command is
        /// still sent. pausedId is used only in log text. A stepIndex of 0 is logged as step 1.
        /// </summary>
        public bool RunRestoreSapUserParameters(PlayableScriptSapStepContext stepContext, int stepIndex)
        {
            logger.Info("run restore SAP user parameters for step " + (stepIndex + 1).ToString());
            bool res = false;

            string newGroupId = GenerateUserParametersGroupId();
            string pausedId = stepContext.UserParametersGroupId;

            if (PlayerDirectories.getInstance().TraceFilePath != null)
            {
                PathFile pathFile = new PathFile(PlayerDirectories.getInstance().TraceFilePath);

                try
                {
                    var pausedParams = stepContext.ScriptUserParameters;

                    var paramDirectory = PlayerDirectories.getInstance().TraceParamsDirectory;
                    string paramFilename = newGroupId + SapConsts.RESTORE_PARAM_FILE_EXTENTION;

                    if (!Directory.Exists(paramDirectory))
                    {
                        Directory.CreateDirectory(paramDirectory);
                    }

                    // LongPath is used to write the file, and ShortPath is what goes into the
                    // command.
                    pathFile.generatePath(paramDirectory, paramFilename);

                    // create user parameters file with the paused user parameters
                    CreateUserParamsFile(newGroupId, pausedParams, pathFile.LongPath);

                }
                catch (Exception ex)
                {
                    logger.ErrorException("error:StepRunner-RunRestoreSapUserParameters - group : " + pausedId + " new group: " + newGroupId, ex);
                }

                try
                {
                    // run restore 
                    string startCommad = string.Format(SapConsts.RESTORE_PARAM_COMMAND, pathFile.ShortPath, newGroupId);

                    // The "done" statistic is recorded only if SendCommand returns without
                    // throwing.
                    StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPRecordRestoreCommandSent();
                    res = sapGuiComConnectorService.SendCommand(startCommad);
                    StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateZPRecordRestoreCommandDone();
                    logger.Info("end of run restore SAP user parameters with SAP transaction " + SapConsts.ZP_RECORD_TXN + "command:" + startCommad);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("error:StepRunner-RunRestoreSapUserParameters- executing " + SapConsts.ZP_RECORD_TXN + " failed group : " + pausedId + " new group: " + newGroupId, ex);
                }

            }

            return res;
        }

        /// <summary>
        /// If any SAP parameter is absent from the latest list, marked changed there, or has a
        /// different value, it is flagged as changed and appended to the end of the current list.
        /// For example, if the latest list has A=1 unchanged and SAP reports A=2 and B=5, both A
        /// and B are appended. Nothing changes if reading the file returns null.
        /// </summary>
        public void UpdateNextSegmentUserParameters(List<PlayableScriptUserParameter> latestSegmentUserParameters,
                                                    List<PlayableScriptUserParameter> currentSegmentUserParameters)
        {
            List<PlayableScriptUserParameter> currentSapUserParameters = ExtractSapCurrentUserParameters();
            if (currentSapUserParameters != null)
            {
                foreach (var currentSapUserParameter in currentSapUserParameters)
                {
                    if (ShouldUpdateInNextSegmentUserParameters(currentSapUserParameter, latestSegmentUserParameters))
                    {
                        currentSegmentUserParameters.Remove(currentSapUserParameter);
                        currentSapUserParameter.IsChanged = true;
                        currentSegmentUserParameters.Add(currentSapUserParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the first entry with the same Pid in the list passed in, which is the latest
        /// segment list in the only call shown. A missing entry counts as needing an update.
        /// </summary>
        private bool ShouldUpdateInNextSegmentUserParameters(PlayableScriptUserParameter currentSapUserParameter,
                                                             List<PlayableScriptUserParameter> currentSegmentUserParameters)
        {
            var foundUserParameter = currentSegmentUserParameters.Find(x => x.Pid == currentSapUserParameter.Pid);
            return foundUserParameter != null ? foundUserParameter.IsChanged || DifferentUserParameterValues(currentSapUserParameter, foundUserParameter)
                                              : true;
        }

        private bool DifferentUserParameterValues(PlayableScriptUserParameter currentSapUserParameter,
                                                  PlayableScriptUserParameter currentSegmentUserParameter)
        {
            return currentSegmentUserParameter.Value != currentSapUserParameter.Value;
        }

        /// <summary>
        /// Sends the get-params command without checking its result and then reads the file SAP
        /// wrote. TraceFilePath is not checked for null here, so it must already be set. The file
        /// path is built by plain concatenation, so TraceParamsDirectory must end with a path
        /// separator.
        /// </summary>
        private List<PlayableScriptUserParameter> ExtractSapCurrentUserParameters()
        {
            string startCommad = string.Format(SapConsts.GET_USER_PARAMS, SapConsts.PLAYBACK_MODE, PlayerDirectories.getInstance().TraceFilePath.ShortPath, "");
            sapGuiComConnectorService.SendCommand(startCommad);
            var fullPath = PlayerDirectories.getInstance().TraceParamsDirectory + CurrentSapUserParametersFileName;
            StreamReader f = null;
            try
            {
                f = new StreamReader(fullPath);
                string[] delimeters = new string[] { PausedParamsToSapDelimeter };
                List<PlayableScriptUserParameter> sapUserParameters = new List<PlayableScriptUserParameter>();
                string line;
                while ((line = f.ReadLine()) != null)
                {
                    string[] splittedLine = line.Split(delimeters, StringSplitOptions.None);
                    // Lines with fewer than three fields are skipped, and field 0, the group id,
                    // is ignored. For example, 'G~#~P1~#~X' gives Pid P1 and Value X.
                    if (splittedLine.Length >= 3)
                    {
                        string pid = splittedLine[1];
                        string value = splittedLine[2];
                        sapUserParameters.Add(new PlayableScriptUserParameter { Pid = pid, Value = value, IsChanged = false });
                    }
                }
                return sapUserParameters;
            }
            catch (IOException)
            {
                logger.Error(string.Format(ReadFileErrorMessage, fullPath));
                return null;
            }
            finally
            {
                if (f != null)
                    f.Close();
            }
        }
    }
}
