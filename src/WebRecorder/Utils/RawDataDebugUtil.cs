/*
 * Writes raw recorder data to disk for debugging. It creates a uniquely named folder under the
 * temp path's screenshots directory and prunes old folders. Then it writes the page HTML or a
 * serialized rule into that folder, each under a new GUID file name.
 */
using HtmlAgilityPack;
using System;
using System.IO;
using System.Linq;

namespace WebRecorder.Utils
{
    public class RawDataDebugUtil
    {
        public const string RAW_DATA_DEBUG_FOLDER_PATH_TEMPLATE = "{0}CyvovelPlayer\\screenshots\\";
        public const string RAW_DATA_DEBUG_FOLDER_PREFIX = "web_recorder_{0}";
        public const string HTML_FILE_PREFIX = "html_{0}.html";
        public const string JSON_RULE_FILE_PREFIX = "json_{0}.json";

        public static string CreateRawDataDebugDirectory() {
            // Path.GetTempPath returns a path ending in a separator, so the template can join it
            // directly.
            string rawDataFolderDebugPath = string.Format(RAW_DATA_DEBUG_FOLDER_PATH_TEMPLATE, Path.GetTempPath());
            string rawDataDebugFolderPrefix = string.Format(RAW_DATA_DEBUG_FOLDER_PREFIX, Guid.NewGuid());

            if (!Directory.Exists(rawDataFolderDebugPath)) {
                Directory.CreateDirectory(rawDataFolderDebugPath);
            }

            rawDataDebugFolderPrefix = Path.Combine(rawDataFolderDebugPath, rawDataDebugFolderPrefix);

            if (!Directory.Exists(rawDataDebugFolderPrefix)) {
                Directory.CreateDirectory(rawDataDebugFolderPrefix);
            }

            var directory = new DirectoryInfo(rawDataFolderDebugPath);

            // Keeps the 200 most recently written folders and deletes the rest, including their
            // contents. For example, with 205 folders the 5 oldest go. The folder just created is
            // newest, so it survives.
            var oldDirectories = directory.GetDirectories().OrderByDescending(x => x.LastWriteTime).Skip(200);
            foreach (var oldDirectory in oldDirectories) {
                oldDirectory.Delete(recursive: true);
            }

            return rawDataDebugFolderPrefix;
        }

        public static void SaveHtmlToTempFile(HtmlDocument html, string folderPath) {
            string htmlFileName = string.Format(HTML_FILE_PREFIX, Guid.NewGuid());

            using (StreamWriter writer = new StreamWriter(Path.Combine(folderPath, htmlFileName))) {
                writer.Write(html.DocumentNode.InnerHtml);
            }
        }

        /// <summary>
        /// The file holds the JSON on its first line and the rule file name on the next;
        /// WriteLine("") ends the JSON line.
        /// </summary>
        public static void SaveJsonRuleToTempFile(global::WebRecorder.Common.Context.RuleObject rule, string folderPath, string ruleFileName) {
            string jsonFileName = string.Format(JSON_RULE_FILE_PREFIX, Guid.NewGuid());

            using (StreamWriter writer = new StreamWriter(Path.Combine(folderPath, jsonFileName))) {
                writer.Write(Newtonsoft.Json.JsonConvert.SerializeObject(rule));
                writer.WriteLine("");
                writer.WriteLine(ruleFileName);
            }
        }
    }
}
