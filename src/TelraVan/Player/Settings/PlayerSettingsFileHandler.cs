/*
 * Stores PlayerConfigurationData as indented JSON in a fixed file under the roaming
 * application-data folder, creating the folder when the handler is constructed. Read creates and
 * saves a file of defaults when none exists yet.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using TelraVan.Interfaces.Player;

namespace TelraVan.Player.Settings
{
    public class PlayerSettingsFileHandler : IPlayerSettingsFileHandler
    {
        public static readonly string PlayerFolder = "Cyvovel\\Player\\";
        private const string SettingsFileName = "Player.conf";
        private readonly string _filePath;

        public PlayerSettingsFileHandler()
        {
            var direcotyFullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PlayerFolder);
            if (!Directory.Exists(direcotyFullPath))
            {
                Directory.CreateDirectory(direcotyFullPath);
            }

            _filePath = Path.Combine(direcotyFullPath, SettingsFileName);
        }

        public PlayerConfigurationData Read()
        {
            // UTF-8 without a byte-order mark.
            var encoding = new UTF8Encoding(false);
            PlayerConfigurationData data = null;

            if (File.Exists(_filePath))
            {
                try
                {
                    string json;
                    using (var sr = new StreamReader(_filePath, encoding))
                    {
                        json = sr.ReadToEnd();
                        sr.Close();
                    }
                    // If the file disappears between the Exists check and the read, the caught
                    // exceptions leave data null and Read returns null. Malformed JSON is not
                    // caught and propagates.
                    data = JsonConvert.DeserializeObject<PlayerConfigurationData>(json);
                }
                catch (FileNotFoundException) { }
                catch (DirectoryNotFoundException) { }
            }
            else
            {
                data = new PlayerConfigurationData();
                
                // So a first Read leaves a file holding every default, ready for later edits.
                this.WriteData(data);
            }
            return data;
        }

        public void Write(PlayerConfigurationData data)
        {
            this.WriteData(data);
        }

        private void WriteData(object data)
        {
            string json = JsonConvert.SerializeObject(data, Formatting.Indented);
            // Overwrites the whole file each time; File.WriteAllText writes UTF-8 without a BOM,
            // matching what Read expects.
            File.WriteAllText(_filePath, json);
        }
    }
}
