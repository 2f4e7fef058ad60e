/*
 * Prepares the local folders and context for web playing and web recording. The base class places
 * a web recorder folder under the user's ApplicationData folder, with an archive subfolder inside
 * it, and creates both on demand. The player initializer only ensures the folders and creates the
 * web recorder context. The recorder initializer also syncs rule files with the server. It sends
 * the file infos stored in an XML info file, writes each returned file after archiving any current
 * copy, and then rewrites the info file with the server's list.
 */
using System;
using System.IO;
using TelraVan.WebRecorder.Context;
using WeltaRa.WebSite;
using WeltaRa.PlayerData;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.Linq;
using NLog;
using WeltaRa.Config;
using WeltaRa.Utils;
using TelraVan;
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player.Runner.Initializers
{
    public class BaseGuiWebInitializer
    {
        protected readonly string webRecorderFolder;
        protected readonly string webRecorderArchiveFolder;

        /// <summary>
        /// The archive folder is built inside the web recorder folder.
        /// </summary>
        protected BaseGuiWebInitializer()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            webRecorderFolder = Path.Combine(appDataFolder, WebRecorderConsts.WEB_RECORDER_FOLDER);
            webRecorderArchiveFolder = Path.Combine(webRecorderFolder, RulesConst.RULES_ARCHIVE_FOLDER);
        }

        protected void Init()
        {

            CreateFoldersIfNeeded(webRecorderFolder, webRecorderArchiveFolder);
        }

        /// <summary>
        /// Each folder is created only when it is missing, so repeated calls do nothing new.
        /// </summary>
        private static void CreateFoldersIfNeeded(string webRecorderFolder, string webRecorderArchiveFolder)
        {
            if (!Directory.Exists(webRecorderFolder))
            {
                Directory.CreateDirectory(webRecorderFolder);
            }
            if (!Directory.Exists(webRecorderArchiveFolder))
            {
                Directory.CreateDirectory(webRecorderArchiveFolder);
            }
        }
    }

    public class GuiWebPlayerInitializer : BaseGuiWebInitializer
    {
        public void InitWebPlayer()
        {
            Init();
            // The web player finds elements by the rules the recorder initialization downloaded.
            WebRecorderContextFactory.CreateInstance();
        }
    }

    public class GuiWebRecorderInitializer : BaseGuiWebInitializer
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string ruleFilesInfoPath;

        public GuiWebRecorderInitializer()
        {
            ruleFilesInfoPath = Path.Combine(webRecorderFolder, RulesConst.RULES_INFO_FILE_NAME);
        }

        public void InitWebRecorder()
        {
            logger.Info("Started init web recorder");
            Init();

            if (!WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.SkipRulesDownload)
            {
                // A forced download deletes the local rule files and the info file first, so the
                // request below sends an empty info list. The flag is then cleared so the deletion
                // happens only once.
                if (WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.ForceRulesDownload)
                {
                    CleanFolders(webRecorderFolder, webRecorderArchiveFolder);
                    WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.ForceRulesDownload = false;
                }

                DownloadUpdatedRulesResponse response = PlayerWebSiteFacade.GetInstance().RetrieveRuleFilesData(GetCurrentRuleFileInfos(ruleFilesInfoPath));
                // If the response or its ruleFiles list is null, this line throws.
                RuleFileObject[] ruleFileObjects = response.ruleFiles.ToArray();
                HandleRulesFilesData(ruleFileObjects, response);
            }
            logger.Info("Finished init web recorder");
        }

        private void HandleRulesFilesData(RuleFileObject[] ruleFileObjects, DownloadUpdatedRulesResponse response)
        {
            // Rule files are written as UTF-8 without a byte order mark.
            Encoding encoding = new UTF8Encoding(false);
            for (int i = 0; i < ruleFileObjects.Length; i++)
            {
                RuleFileObject ruleFileObject = ruleFileObjects[i];
                string currentRulesFile = Path.Combine(webRecorderFolder, ruleFileObject.fileName);
                string oldRulesFile = Path.Combine(webRecorderArchiveFolder, ruleFileObject.fileName);

                // File names come from the server. A name such as ..\x.json resolves outside the
                // folder, so it is logged and skipped.
                if (!IsInsideFolder(currentRulesFile, webRecorderFolder) || !IsInsideFolder(oldRulesFile, webRecorderArchiveFolder))
                {
                    logger.Warn("Skipping rule file with invalid name: " + ruleFileObject.fileName);
                    continue;
                }

                if (File.Exists(currentRulesFile))
                {
                    // The current copy overwrites any older archived copy of the same name before
                    // the new content replaces it.
                    File.Copy(currentRulesFile, oldRulesFile, true);
                }
                if (WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.RulesEncryption)
                {
                    EncryptionUtil encUtil = new EncryptionUtil();
                    // With encryption configured, the content is stored encrypted by
                    // EncryptionUtil instead of as plain text.
                    File.WriteAllText(currentRulesFile, encUtil.Encrypt(ruleFileObject.fileContent), encoding);
                }
                else
                {
                    File.WriteAllText(currentRulesFile, ruleFileObject.fileContent, encoding);
                }
            }

            // The info file is rewritten only when at least one file was returned. An empty
            // response keeps the previous info.
            if (ruleFileObjects.Length > 0)
            {
                TextWriter writer = new StreamWriter(ruleFilesInfoPath);
                XmlSerializer serializer = new XmlSerializer(typeof(List<ClientRuleFileInfo>));
                serializer.Serialize(writer, response.clientRuleFilesDataList);
                writer.Close();
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // A trailing separator is appended so a sibling such as rules2 does not pass as inside
            // rules. The comparison ignores case.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        private static void CleanFolders(string webRecorderFolder, string webRecorderArchiveFolder)
        {
            if (Directory.Exists(webRecorderFolder))
            {
                DeleteRulesFileIn(webRecorderFolder);
            }
            if (Directory.Exists(webRecorderArchiveFolder))
            {
                DeleteRulesFileIn(webRecorderArchiveFolder);
            }
        }

        private static void DeleteRulesFileIn(string dir)
        {
            // Deletes .json files and the info file, but keeps any path containing the customer
            // rules file name. The .json check is case-sensitive.
            foreach (string filePath in Directory.GetFiles(dir)
                .Where(s => s.EndsWith(".json") || s.EndsWith(RulesConst.RULES_INFO_FILE_NAME))
                .Where(s => !s.Contains(RulesConst.CUSTOMER_RULES_FILE_NAME))
                .ToArray())
            {
                File.Delete(filePath);
            }
        }

        private static List<ClientRuleFileInfo> GetCurrentRuleFileInfos(string ruleFilesInfoPath)
        {
            List<ClientRuleFileInfo> returnList = new List<ClientRuleFileInfo>();
            // A missing info file yields an empty list, so the server sees no current rule files.
            if (File.Exists(ruleFilesInfoPath))
            {
                TextReader reader = new StreamReader(ruleFilesInfoPath);
                XmlSerializer deserializer = new XmlSerializer(typeof(List<ClientRuleFileInfo>));
                returnList = (List<ClientRuleFileInfo>)deserializer.Deserialize(reader);
                reader.Close();
            }
            return returnList;
        }
    }
}
