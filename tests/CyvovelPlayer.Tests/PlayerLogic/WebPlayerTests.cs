using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using PlayerLogic;
using PlayerLogic.PlayerPlugins;
using PlayerLogic.WebPlayer;
using PlayerLogic.WebPlayer.Selenium;
using TelraVan;
using TelraVan.Interfaces.Player;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.Player.Settings;
using TelraVan.WebRecorder.Context;
using WebRecorder.Common.Context;
using WeltaRa.Data.Enums;
using WeltaRa.Model;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The web player finds recorded elements by their selectors on a page served from 127.0.0.1,
    /// in Debian's headless chromium through Selenium and chromedriver. Only the browser start is
    /// the test's own (the player's Start is Windows-bound: driver download, WMI, user32); clicks
    /// and typing need Windows too (user32 focus and zoom before every action), so the
    /// instructions here capture the element's value. The rules live in the process-wide
    /// WebRecorderContext, shared with the recorder's tests.
    /// </summary>
    [Collection("WebRecorderContext")]
    public class WebPlayerTests : IDisposable
    {
        private const string Page = @"<html><head><title>Orders</title></head><body>
            <form><label>Order</label><input id='order-no' name='orderNo' type='text' value='4711'>
            <input id='pwd' type='password' value='s3cret'><div class='msg'>Order 4711 saved</div></form></body></html>";

        private readonly HttpListener server = new HttpListener();
        private readonly string userDataDir = Path.Combine(Path.GetTempPath(), "webplayer-chromium-" + Guid.NewGuid().ToString("N"));
        private readonly ChromeDriver driver;
        private readonly string url;

        public WebPlayerTests()
        {
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)freePort.LocalEndpoint).Port + "/orders";
            freePort.Stop();
            server.Prefixes.Add(url + "/");
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            ChromeDriverService service = ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver");
            var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            options.AddArguments("--headless", "--no-sandbox", "--disable-dev-shm-usage", "--disable-gpu", "--disable-background-networking", "--disable-component-update",
                "--disable-sync", "--no-first-run", "--user-data-dir=" + userDataDir);
            driver = new ChromeDriver(service, options);
            driver.Navigate().GoToUrl(url + "/");

            var rules = new RulesFile
            {
                Rules = new List<RuleObject> { new RuleObject { RuleId = "input-rule" } },
                SystemMessages = new List<SystemMessages> { new SystemMessages { XpathMatchExpression = "//div[@class='msg']", MessageTypeList = new List<SystemMessageTypeConfiguration> {
                    new SystemMessageTypeConfiguration { MessageType = SystemMessageType.Error, MatchXPath = "self::*[contains(., 'failed')]" },
                    new SystemMessageTypeConfiguration { MessageType = SystemMessageType.Success, MatchXPath = "self::*[contains(., 'saved')]" } } } }
            };
            new WebRecorderContextOneTimeInitializer().Initialize(new Dictionary<string, RulesFile> { { "orders", rules } });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FindsElementsByIdAndByPartialXpathAndText(bool useSeleniumElementFinderNew)
        {
            var settings = new Settings();
            settings.GetSettings().UseSeleniumElementFinderNew = useSeleniumElementFinderNew;
            var parameters = new PlayParameters();
            var repository = new SeleniumIntegratorsRepository(settings, new HeadlessChromeIntegrator(settings, driver), null, null);
            var instructionPlayer = new WebInstructionPlayer(new WebRecorderEventSimulator(null), repository, settings, new VariablesStringFormatter(),
                new WebInstructionErrorHandler(), new WebSystemMessageInstructionPlayer(new WebInstructionErrorHandler()),
                new CaptureElementIntoParameterInstructionPlayer(), new ValidateForCaptureElementIntoParameterInstructionPlayer());
            var plugin = new WebPlayerPlugin(null, new WebPlayer(instructionPlayer, new CommandPlugin(parameters)));

            // Found by its recorded id.
            var byId = Instruction("order-no", "/html/body/form/input", "input", "text", null, "<input id='order-no' name='orderNo' type='text' value='4711'>");
            var result = (WebInstructionPlayerResult)plugin.Execute(byId);
            Assert.Equal(InstructionRunStatus.Passed, result.Status);
            Assert.Equal("4711", result.AssignParameterValue);

            // A password recorded as ****** is played with the value the recorded markup keeps for it.
            var password = Instruction("pwd", "/html/body/form/input[2]", "input", "password", null, "<input id=\"pwd\" type=\"password\" cyvovel-value=\"s3cret\">");
            password.Variables = new List<PlayableScriptVariable> { new PlayableScriptVariable { Name = "input", Value = "******" } };
            Assert.Equal(InstructionRunStatus.Passed, ((WebInstructionPlayerResult)plugin.Execute(password)).Status);
            Assert.Equal("s3cret", password.Variables[0].Value);

            // Validate-and-capture reads the attribute its variable names and checks it against the value captured when recording.
            var validate = new PlayableScriptWebValidateAndCaptureParameterFromElementInstruction { DomElementId = "order-no", DomElementTagName = "input", DomElementType = "text",
                DomElementHtml = "<input id='order-no' name='orderNo'>", ruleId = "input-rule", BrowserType = "Chrome 156", NavigationUrl = url,
                HiddenInstructionsSet = new List<PlayableScriptBaseInstruction>(), ParentStep = new PlayableScriptStep(),
                Variables = new List<PlayableScriptVariable> { new PlayableScriptVariable { Name = "attribute", Value = "name" } },
                CaptureElementIntoParameterInfo = new CaptureElementIntoParameterInfo { CapturedValue = "orderNo" } };
            result = (WebInstructionPlayerResult)plugin.Execute(validate);
            Assert.Equal(InstructionRunStatus.Passed, result.Status);
            Assert.Equal("orderNo", result.AssignParameterValue);

            // The id changed and the page lost a wrapper since recording: found by a shorter XPath,
            // checked by its text.
            var byXpath = Instruction("old-id", "/html/body/main/form/div", "div", null, "Order 4711 saved", "<div id='old-id' class='msg'>Order 4711 saved</div>");
            result = (WebInstructionPlayerResult)plugin.Execute(byXpath);
            Assert.Equal(InstructionRunStatus.Passed, result.Status);
            Assert.Equal("Order 4711 saved", result.AssignParameterValue);

            // A system message is found by the application's rules and its type compared with the recorded one.
            var message = new PlayableScriptWebSystemMessageInstruction { Application = "orders", MessageType = SystemMessageType.Success, ruleId = "input-rule",
                BrowserType = "Chrome 156", NavigationUrl = url, IsSystemMessage = true, HiddenInstructionsSet = new List<PlayableScriptBaseInstruction>(), ParentStep = new PlayableScriptStep() };
            result = (WebInstructionPlayerResult)plugin.Execute(message);
            Assert.Equal(InstructionRunStatus.Passed, result.Status);
            Assert.Equal("Order 4711 saved", result.ActualValue);
        }

        /// <summary>
        /// An IE instruction with no IE driver at hand: the integrator is not counted as started,
        /// so the player's stop does not reach its missing driver.
        /// </summary>
        [Fact]
        public void IntegratorWhoseDriverIsMissingIsNotStopped()
        {
            var settings = new Settings();
            WebContext.CurrentContext.IEDriverDirectoryPath = null;
            var repository = new SeleniumIntegratorsRepository(settings, new ChromeSeleniumIntegrator(settings),
                new IeSeleniumIntegrator(settings, new ProtectionModeChangerForIeSelenium(settings)), new EdgeSeleniumIntegrator(settings));

            repository.GetIntegrator(new PlayableScriptWebInstruction { BrowserType = "IE 11" });

            Assert.Null(Record.Exception(() => repository.Stop()));
        }

        private PlayableScriptWebInstruction Instruction(string id, string xpath, string tag, string type, string text, string html)
        {
            return new PlayableScriptWebCaptureParameterFromElementInstruction
            {
                DomElementId = id, DomElementXpath = xpath, DomElementTagName = tag, DomElementType = type, DomElementText = text, DomElementHtml = html, ruleId = "input-rule",
                BrowserType = "Chrome 156", NavigationUrl = url, HiddenInstructionsSet = new List<PlayableScriptBaseInstruction>(), ParentStep = new PlayableScriptStep()
            };
        }

        private void Serve()
        {
            while (server.IsListening)
            {
                try
                {
                    HttpListenerContext context = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(Page);
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void Dispose()
        {
            driver.Quit();
            server.Close();
            try { Directory.Delete(userDataDir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The player's Chrome integrator on a browser the test started headless.
        /// </summary>
        private class HeadlessChromeIntegrator : ChromeSeleniumIntegrator
        {
            public HeadlessChromeIntegrator(IPlayerSettingsProvider settings, IWebDriver driver) : base(settings)
            {
                WebDriver = driver;
                Init();
                IsStarted = true;
            }
        }

        private class Settings : IPlayerSettingsProvider
        {
            private readonly PlayerConfigurationData data = new PlayerConfigurationData();

            public PlayerConfigurationData GetSettings()
            {
                return data;
            }

            public void UpdateUsePlaywright(bool usePlaywright)
            {
            }
        }
    }
}
