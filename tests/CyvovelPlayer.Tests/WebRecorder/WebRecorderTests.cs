using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorder.Rules;
using WebRecorder.Rules.Reader;
using EventListener.Common;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The web recorder on a small login page, with the rules file Data/TEST_RULES.json. The rules
    /// files live in the process-wide WebRecorderContext, so tests that load rules share one
    /// collection and do not run in parallel.
    /// </summary>
    [Collection("WebRecorderContext")]
    public class WebRecorderTests
    {
        private const string PageUrl = "http://127.0.0.1/app/login";

        public WebRecorderTests()
        {
            WebRecorderContextFactory.CreateInstanceFromDisk(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebRecorder", "Data"));
        }

        /// <summary>
        /// Typing into the user field (key-ups as the keyboard hook's route builds them), then a click
        /// on Log in, then stop: the "Go to" of the first event is a step of its own, the typing closes
        /// the next one, and the click (after a navigating rule) starts the third, led by the sleep its
        /// rule asks for; the stop closes it.
        /// </summary>
        [Fact]
        public void RawTypingAndClickGoThroughTheRecorderAndComeOutAsStepsWithTheRuleDisplayText()
        {
            var recorder = new WebRecorder.WebRecorder(new PlatformConnector.Chrome.ChromeEventHandlerHelper());
            var steps = new List<WebStep>();
            recorder.Start();
            recorder.StepQueue.ProcessEntityEvent += step => { lock (steps) steps.Add(step); };

            recorder.PassEventOrActionToQueue(KeyUp("a", "1"));
            recorder.PassEventOrActionToQueue(KeyUp("alice", "2"));
            recorder.PassEventOrActionToQueue(Click("3"));
            recorder.Stop(true, true);

            var builder = new MessageParametersBuilder();
            var displayed = steps.Select(step => step.WebActions.Select(action => builder.FormatEvidenceMessage(action.Evidence, action.MessageParameters)).ToArray()).ToArray();
            Assert.Equal(new[]
            {
                new[] { "Go to: \"" + PageUrl + "\"" },
                new[] { "Type alice in User name" },
                new[] { "Sleep for 1 seconds", "Click on Log in" }
            }, displayed);
            Assert.Equal("rule-type-text-input", steps[1].WebActions[0].UsedRule);
            Assert.Equal("//input[@id='user' and @type='text']", steps[1].WebActions[0].DomElementTagComparisonXpath);
        }

        /// <summary>
        /// A click in a row of a table the rules file identifies: the step tells the table row by
        /// the values of its first cells.
        /// </summary>
        [Fact]
        public void ClickInATableRowCarriesTheRowValuesIntoTheStep()
        {
            var recorder = new WebRecorder.WebRecorder(new PlatformConnector.Chrome.ChromeEventHandlerHelper());
            var steps = new List<WebStep>();
            recorder.Start();
            recorder.StepQueue.ProcessEntityEvent += step => { lock (steps) steps.Add(step); };
            WebRawEvent click = Click("1");
            click.HtmlDom = "<html><head><title>Login</title></head><body><table><tr><td>4711</td><td>Open</td><td>Berlin</td>"
                + "<td><button id=\"edit\" cyvovel-event=\"mouse:lbuttondown\">Edit</button></td></tr></table></body></html>";
            click.HtmlDomElement = "<button id=\"edit\">Edit</button>";
            click.DomElementId = "edit";

            recorder.PassEventOrActionToQueue(click);
            recorder.Stop(true, true);

            Assert.Contains(steps, step => step.TableEvidence == "In table in row number -1 (with values: 4711, Open, Berlin)");
        }

        /// <summary>
        /// A click on a link loads the next page by itself: the page load on the other host is not
        /// a "Go to" step of its own. A resume while recording keeps the queues read, so the stop
        /// still returns.
        /// </summary>
        [Fact]
        public void PageLoadAfterALinkClickIsNoGoToStep()
        {
            var recorder = new WebRecorder.WebRecorder(new PlatformConnector.Chrome.ChromeEventHandlerHelper());
            var steps = new List<WebStep>();
            recorder.Start();
            recorder.Resume();
            recorder.StepQueue.ProcessEntityEvent += step => { lock (steps) steps.Add(step); };
            WebRawEvent link = Click("1");
            link.HtmlDom = "<html><head><title>Login</title></head><body><a id=\"help\" href=\"/help\" cyvovel-event=\"mouse:lbuttondown\">Help</a></body></html>";
            link.HtmlDomElement = "<a id=\"help\">Help</a>";
            link.DomElementTagName = "A";
            link.DomElementId = "help";
            WebRawEvent typing = KeyUp("bob", "2");
            typing.Url = "http://localhost/help";

            recorder.PassEventOrActionToQueue(link);
            recorder.PassEventOrActionToQueue(typing);
            Assert.True(System.Threading.Tasks.Task.Run(() => recorder.Stop(true, true)).Wait(TimeSpan.FromSeconds(30)));

            var builder = new MessageParametersBuilder();
            var displayed = steps.SelectMany(step => step.WebActions.Select(action => builder.FormatEvidenceMessage(action.Evidence, action.MessageParameters))).ToList();
            Assert.Contains("Click on Help", displayed);
            Assert.DoesNotContain("Go to: \"http://localhost/help\"", displayed);
        }

        /// <summary>
        /// A key on the text input matches the rule of the application's rules file; a click on a
        /// span, for which no file has a rule, falls back to the default left click rule.
        /// </summary>
        [Fact]
        public void RuleDiscoveryMatchesTheRulesFileAndFallsBackToTheDefaultRules()
        {
            var builder = new MessageParametersBuilder();
            var handler = new RuleDiscoveryHandler(new RulesReader(), new DefaultRulesHandler(builder), builder, false);

            WebRawEvent keyUp = KeyUp("alice", "1");
            RuleDiscoveryResult match = handler.Discover(new WebEvent { RawEvent = keyUp }, Load(keyUp.HtmlDom), "TEST_RULES", null);

            Assert.Equal("rule-type-text-input", match.Rule.RuleId);
            Assert.Equal("TEST_RULES", match.RuleFileName);
            Assert.Equal("user", match.Node.Id);
            Assert.Equal("Type alice in User name", builder.FormatEvidenceMessage(match.Rule.DisplayString, match.MessageParameters));

            var spanClick = new WebRawEvent
            {
                RawEventType = EventListenerConsts.LEFT_CLICK,
                HtmlDom = "<html><body><span id=\"help\" cyvovel-event=\"mouse:lbuttondown\">Help</span></body></html>",
                DomElementTagName = "SPAN",
                Url = PageUrl
            };
            RuleDiscoveryResult fallback = handler.Discover(new WebEvent { RawEvent = spanClick }, Load(spanClick.HtmlDom), "TEST_RULES", null);

            Assert.Equal("default_left_mouse_click_rule", fallback.Rule.MessageId);
            Assert.Equal("", fallback.RuleFileName);
            Assert.Equal("help", fallback.Node.Id);
            Assert.Equal("Click on element", fallback.Rule.DisplayString);
        }

        /// <summary>
        /// The link's own rule needs a title the link lacks, so the rule is passed over for the
        /// file's rule keyed by any element ("*").
        /// </summary>
        [Fact]
        public void RuleWithAMissingLabelIsPassedOverForTheFilesRuleForAnyElement()
        {
            var builder = new MessageParametersBuilder();
            var handler = new RuleDiscoveryHandler(new RulesReader(), new DefaultRulesHandler(builder), builder, false);
            var linkClick = new WebRawEvent
            {
                RawEventType = EventListenerConsts.LEFT_CLICK,
                HtmlDom = "<html><body><a id=\"help\" href=\"/app/help\" cyvovel-event=\"mouse:lbuttondown\">Help</a></body></html>",
                DomElementTagName = "A",
                Url = PageUrl
            };

            RuleDiscoveryResult result = handler.Discover(new WebEvent { RawEvent = linkClick }, Load(linkClick.HtmlDom), "TEST_RULES", null);

            Assert.Equal("rule-click-any-link", result.Rule.RuleId);
            Assert.Equal("Click on Help", builder.FormatEvidenceMessage(result.Rule.DisplayString, result.MessageParameters));
        }

        /// <summary>
        /// The platform connector marks the click that opens a select and the event with the chosen
        /// value; the raw events processor holds the first for its URL and records only the second.
        /// </summary>
        [Fact]
        public void SelectClickIsHeldAndTheChosenValueIsRecordedWithItsUrl()
        {
            var processor = new WebRecorder.WebEventGeneration.RawEventsProcessor(new WebRecorderUtils.ScreenshotsManager());
            var open = new WebRawEvent { RawEventType = EventListenerConsts.LEFT_CLICK, DomElementTagName = "SELECT", Url = PageUrl,
                SelectElementStatus = MouseClickOnSelectStatus.SelectClick_ChangeState };
            var chosen = new WebRawEvent { RawEventType = EventListenerConsts.LEFT_CLICK, DomElementTagName = "SELECT", Url = "about:blank",
                SelectElementStatus = MouseClickOnSelectStatus.SelectClick_ContinueTypingState };

            Assert.Empty(processor.ProcessNewRawEvent(open));
            WebEvent recorded = Assert.Single(processor.ProcessNewRawEvent(chosen));
            Assert.Same(chosen, recorded.RawEvent);
            Assert.Equal(PageUrl, recorded.RawEvent.Url);
        }

        /// <summary>
        /// The key-up raw event as the keyboard event handlers build it for the hook's key, with the
        /// focused user field and its page.
        /// </summary>
        internal static WebRawEvent KeyUp(string typedValue, string winEventIdentifier)
        {
            WebRawEvent keyUp = new PlatformConnector.EventHandlerHelper().CreateKeyUpRawEvent(
                new PlatformConnector.GuiThreadInfo { BrowserType = WebRecorderBrowserType.IE, DomBrowserHwnd = (IntPtr)1001 },
                typedValue.Substring(typedValue.Length - 1).ToUpperInvariant(), null, winEventIdentifier);
            keyUp.HtmlDom = Page("value=\"" + typedValue + "\" cyvovel-value=\"" + typedValue + "\" cyvovel-event=\"keyboardclick\"", "");
            keyUp.HtmlDomElement = "<input id=\"user\" type=\"text\" cyvovel-value=\"" + typedValue + "\">";
            keyUp.DomElementTagName = "INPUT";
            keyUp.DomElementId = "user";
            keyUp.Url = PageUrl;
            keyUp.TabTitle = "Login";
            return keyUp;
        }

        internal static WebRawEvent Click(string winEventIdentifier)
        {
            return new WebRawEvent
            {
                RawEventType = EventListenerConsts.LEFT_CLICK,
                HtmlDom = Page("value=\"alice\"", "cyvovel-event=\"mouse:lbuttondown\""),
                HtmlDomElement = "<button id=\"login\">Log in</button>",
                DomElementTagName = "BUTTON",
                DomElementId = "login",
                ClickX = 40,
                ClickY = 80,
                WinEventIdentifier = winEventIdentifier,
                Url = PageUrl,
                TabTitle = "Login",
                DomBrowserHwnd = "1001",
                BrowserType = WebRecorderBrowserType.IE,
                BrowserTypeAndVersion = "IE 11",
                EventDateTime = DateTime.Now
            };
        }

        private static string Page(string userInputAttributes, string loginButtonAttributes)
        {
            return "<html><head><title>Login</title></head><body><form>" +
                   "<label for=\"user\">User name</label><input id=\"user\" type=\"text\" " + userInputAttributes + ">" +
                   "<button id=\"login\" " + loginButtonAttributes + ">Log in</button>" +
                   "</form></body></html>";
        }

        private static HtmlDocument Load(string html)
        {
            var document = new HtmlDocument();
            document.LoadHtml(html);
            return document;
        }
    }
}
