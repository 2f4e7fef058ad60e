using System;
using System.IO;
using System.Linq;
using System.Text;
using TelraVan;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WeltaRa.Utils;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// Rules files downloaded into the web recorder folder (written as the recorder's initializer
    /// writes them, encrypted when RULES_ENCRYPTION is on) and loaded into WebRecorderContext.
    /// </summary>
    [Collection("WebRecorderContext")]
    public class RulesFilesTests
    {
        [Fact]
        public void DownloadedRulesFilesAreLoadedIntoTheWebRecorderContextAndMatchTheirApplication()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), WebRecorderConsts.WEB_RECORDER_FOLDER);
            string[] files = { "FIORI_RULES.json", "TITLE_RULES.json", "BROKEN_RULES.json", "settings.json" };
            bool encrypted = WebContext.CurrentContext.WebRecorderSettingsHolder.Configuration.RulesEncryption;
            try
            {
                foreach (string file in files)
                {
                    string content = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelraVan", "Data", file));
                    File.WriteAllText(Path.Combine(folder, file), encrypted ? new EncryptionUtil().Encrypt(content) : content, new UTF8Encoding(false));
                }

                WebRecorderContext context = WebRecorderContextFactory.CreateInstance();
                var ruleFiles = context.RuleFiles;
                var criteriaList = context.ApplicationMatchCriteriaList;

                Assert.Contains("FIORI_RULES", ruleFiles.Keys);
                Assert.Contains("TITLE_RULES", ruleFiles.Keys);
                Assert.DoesNotContain("BROKEN_RULES", ruleFiles.Keys);
                Assert.DoesNotContain("settings", ruleFiles.Keys);
                RulesFile fiori = ruleFiles["FIORI_RULES"];
                Assert.Contains(fiori.ApplicationMatchCriteria, criteriaList);
                Assert.Equal("fiori-click-button", fiori.Rules.Single().RuleId);
                Assert.False(fiori.Rules[0].Labels[0].IsEditable);
                Assert.Equal("127.0.0.1:8443", fiori.ApplicationInformation.SameApplicationUrls.Single());
                Assert.Equal("self::*[contains(@class,'error')]", fiori.SystemMessages[0].GetConfigurationByType(SystemMessageType.Error).MatchXPath);
                Assert.Null(fiori.SystemMessages[0].GetConfigurationByType(SystemMessageType.Warning));

                var ordersInFiori = new WebEvent { RawEvent = new WebRawEvent { Url = "http://127.0.0.1/sap/bc/ui5_ui5/orders", TabTitle = "Orders overview" } };
                var home = new WebEvent { RawEvent = new WebRawEvent { Url = "http://127.0.0.1/home", TabTitle = "Home" } };
                string appName = null, rulesFileName = null;

                Assert.False(fiori.ApplicationMatchCriteria.ApplicationMatched(home, ref appName, ref rulesFileName));
                Assert.Null(appName);
                Assert.True(fiori.ApplicationMatchCriteria.ApplicationMatched(ordersInFiori, ref appName, ref rulesFileName));
                Assert.Equal("SAP Fiori", appName);
                Assert.Equal("FIORI_RULES", rulesFileName);
                Assert.True(ruleFiles["TITLE_RULES"].ApplicationMatchCriteria.ApplicationMatched(ordersInFiori, ref appName, ref rulesFileName));
                Assert.Equal("TITLE_RULES", rulesFileName);
                Assert.False(ruleFiles["TITLE_RULES"].ApplicationMatchCriteria.ApplicationMatched(home, ref appName, ref rulesFileName));
            }
            finally
            {
                foreach (string file in files)
                {
                    File.Delete(Path.Combine(folder, file));
                }
            }
        }
    }

    /// <summary>
    /// Tests that set the WebRecorderContext singleton or use the web recorder folder, which the
    /// recorder initializer of a GuiRunner launch cleans, run alone.
    /// </summary>
    [CollectionDefinition("WebRecorderContext", DisableParallelization = true)]
    public class WebRecorderContextCollection
    {
    }
}
