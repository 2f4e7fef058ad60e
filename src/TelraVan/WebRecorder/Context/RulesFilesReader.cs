using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using NLog;
using WeltaRa.Utils;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Reads the rules files (*.json whose name contains "_RULES") of a folder, keyed by file name
    /// without ".json".
    /// </summary>
    public class RulesFilesReader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reads the rules downloaded into the web recorder folder. They were written encrypted when
        /// the recorder settings say RULES_ENCRYPTION, and are decrypted then unless
        /// ignoreEncryption is true.
        /// </summary>
        public Dictionary<string, RulesFile> Read(bool ignoreEncryption)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), WebRecorderConsts.WEB_RECORDER_FOLDER);
            return ReadFolder(folder, !ignoreEncryption && WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.RulesEncryption);
        }

        /// <summary>
        /// Reads plain rules files from the given folder.
        /// </summary>
        public Dictionary<string, RulesFile> ReadFromDisk(string folder)
        {
            return ReadFolder(folder, false);
        }

        /// <summary>
        /// A file that cannot be read or parsed is logged and left out.
        /// </summary>
        private Dictionary<string, RulesFile> ReadFolder(string folder, bool isEncrypted)
        {
            var rulesFiles = new Dictionary<string, RulesFile>();
            foreach (FileInfo file in new DirectoryInfo(folder).GetFiles("*.json").Where(file => file.Name.Contains("_RULES")))
            {
                try
                {
                    string json = File.ReadAllText(file.FullName, Encoding.UTF8);
                    if (isEncrypted)
                    {
                        json = new EncryptionUtil().Decrypt(json);
                    }
                    rulesFiles[Path.GetFileNameWithoutExtension(file.Name)] = JsonConvert.DeserializeObject<RulesFile>(json);
                }
                catch (Exception e)
                {
                    Logger.ErrorException("Could not read rules file " + file.FullName, e);
                }
            }
            Logger.Info("Read " + rulesFiles.Count + " rules files from " + folder);
            return rulesFiles;
        }
    }
}
