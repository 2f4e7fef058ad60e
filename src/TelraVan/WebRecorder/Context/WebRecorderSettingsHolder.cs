/*
 * Loads the web recorder configuration from a JSON file in application data and writes it back
 * whenever the configuration raises UpdateFile. The constructor makes sure the folder exists,
 * reads the file, and only then subscribes, so loading triggers no save through the handler. A
 * missing file or one that deserializes to null gives default settings, which are written at once.
 * Malformed JSON is not caught and escapes the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using NLog;
using Newtonsoft.Json;

namespace TelraVan.WebRecorder.Context
{
    public class WebRecorderSettingsHolder
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private const string SettingsFileName = "WebRecorder.conf";

        private readonly string filePath;

        public WebRecorderConfigurationData Configuration;
        
        public WebRecorderSettingsHolder()
        {
            var configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), WebRecorderConsts.WEB_RECORDER_FOLDER);
            // CreateDirectory does nothing when the folder already exists, so no check is needed.
            Directory.CreateDirectory(configFolder);
            filePath = Path.Combine(configFolder, SettingsFileName);

            logger.Debug("Conf file started");
            Configuration = ReadData();

            Configuration.UpdateFile += ConfigurationOnUpdateFile;
        }

        private void ConfigurationOnUpdateFile()
        {
            WriteData(Configuration);
        }
        private void WriteData(object data)
        {
            logger.Info("Conf file updated");
            var jsonFile = JsonConvert.SerializeObject(data, Formatting.Indented);
            // Each write replaces the whole file with indented JSON, encoded as UTF-8 without a
            // byte order mark.
            File.WriteAllText(filePath, jsonFile);
        }

        private WebRecorderConfigurationData ReadData()
        {
            var encod  = new UTF8Encoding(false);
            WebRecorderConfigurationData conf = null;
            try
            {
                string jsonFile;
                using (var reader = new StreamReader(filePath, encod))
                {
                    jsonFile = reader.ReadToEnd();
                    reader.Close();
                }

                conf = JsonConvert.DeserializeObject<WebRecorderConfigurationData>(jsonFile);


            }
            catch (FileNotFoundException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }
            // Covers a missing file and content that yields null, such as an empty file.
            if (conf == null)
            {
                logger.Info("Creating default conf file");   
                conf = new WebRecorderConfigurationData();
                WriteData(conf);
            }

            return conf;
        }
    }

}
