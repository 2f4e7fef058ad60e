/*
 * Reads the player's script JSON from a file in the player folder under application data, and
 * saves the last played script beside it. GetJson takes the file name from settings and creates
 * the folder if needed. If the file is missing, it copies a bundled default script into it when
 * that default exists; a read that still finds no file yields null. GetJson sets _filePath, which
 * WriteSampleJson then reads, so the sample copy depends on GetJson running first. WriteJson
 * replaces lastPlayedScript.json in the same folder.
 */
using System;
using System.IO;
using System.Text;
using TelraVan.Interfaces.Player;

namespace TelraVan.Player.Settings
{
    public class LocalJsonScriptHandler : ILocalJsonScriptHandler
    {
        private readonly IPlayerSettingsProvider playerSettingsProvider;
        private const string ScriptFileName = "script.json";
        private const string DefaultScriptPath = @"Scripts\Prototype53script.json";
        private string _filePath;

        public LocalJsonScriptHandler(IPlayerSettingsProvider playerSettingsProvider)
        {
            this.playerSettingsProvider = playerSettingsProvider;
        }

        public string GetJson()
        {
            // A null or empty JsonFileToReadFrom falls back to script.json; a setting of a.json
            // reads a.json inside the player folder.
            var fileName = string.IsNullOrEmpty(playerSettingsProvider.GetSettings().JsonFileToReadFrom) ? ScriptFileName : playerSettingsProvider.GetSettings().JsonFileToReadFrom;
            var configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PlayerConsts.PLAYER_FOLDER);

            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }

            // Decodes as UTF-8 when no byte order mark is present; StreamReader still honours a
            // mark if the file has one.
            var encod = new UTF8Encoding(false);
            string scriptJson = null;
            _filePath = Path.Combine(configFolder, fileName);


            // If the default script is also absent, nothing is written, and the read below ends in
            // the FileNotFoundException catch.
            if (!File.Exists(_filePath))
            {
                WriteSampleJson();
            }


            try
            {
                using (var reader = new StreamReader(_filePath, encod))
                {
                    scriptJson = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }

            // Null when no file could be found; other I/O errors are not caught and reach the
            // caller.
            return scriptJson;
        }

        public void WriteJson(string json)
        {
            var configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PlayerConsts.PLAYER_FOLDER);

            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }

            var fileName = "lastPlayedScript.json";
            var fileLocation = Path.Combine(configFolder, fileName);

            try
            {
                // File.Delete does nothing for a missing file, and any other failure here is
                // ignored before the write is attempted.
                File.Delete(fileLocation);
            }
            catch (Exception)
            {
                // ignore
            }

            try
            {
                // StreamWriter truncates any existing file and writes UTF-8 without a byte order
                // mark, which GetJson reads back unchanged.
                using (var writer = new StreamWriter(fileLocation))
                {
                    writer.Write(json);
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (DirectoryNotFoundException)
            {
            }
        }

        private void WriteSampleJson()
        {
            // The path is relative, so it resolves against the process's current directory.
            var path = DefaultScriptPath;

            if (File.Exists(path))
            {
                StreamReader sr = new StreamReader(path);
                var jsonFead = sr.ReadToEnd();
                sr.Close();
                // Copies the default text into the configured file so later GetJson calls find it.
                File.WriteAllText(_filePath, jsonFead);
            }
        }
    }
}
