/*
 * Chooses and lazily starts the Selenium integrator for each web instruction. The constructor
 * turns the WebPlayerBrowser setting into a browser type, using Unknown when the setting is empty
 * or cannot be parsed. A configured IE, Chrome or Edge overrides the instruction. Under Unknown,
 * the decision goes first to the instruction's BrowserType text, then to the previous step's first
 * activity, then to IE as the default. Once either Chrome or Edge is started, it is reused for
 * instructions that would otherwise pick Chrome or Edge. Stop shuts down every integrator that has
 * been started.
 */
using System;
using TelraVan.Interfaces.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.WebRecorder;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.WebPlayer.Exceptions;

namespace PlayerLogic.WebPlayer.Selenium
{
    public class SeleniumIntegratorsRepository : IWebAutomationIntegratorsRepository
    {
        /// <summary>
        /// Fixed when the repository is built; later changes to the settings are not seen.
        /// </summary>
        private readonly WebRecorderBrowserType configurationWebPlayerBrowserType;

        /// <summary>
        /// Each integrator is started on first need and then reused while IsStarted is true. Stop
        /// stops a started integrator and sets its field to null.
        /// </summary>
        private IIeWebAutomationIntegrator ieSeleniumIntegrator;
        private IChromeWebAutomationIntegrator chromeSeleniumIntegrator;
        private IEdgeWebAutomationIntegrator edgeSeleniumIntegrator;

        public SeleniumIntegratorsRepository(IPlayerSettingsProvider playerSettingsProvider, IChromeWebAutomationIntegrator chromeSeleniumIntegrator, IIeWebAutomationIntegrator ieSeleniumIntegrator, IEdgeWebAutomationIntegrator edgeSeleniumIntegrator)
        {
            this.chromeSeleniumIntegrator = chromeSeleniumIntegrator;
            this.ieSeleniumIntegrator = ieSeleniumIntegrator;
            this.edgeSeleniumIntegrator = edgeSeleniumIntegrator;

            if (string.IsNullOrEmpty(playerSettingsProvider.GetSettings().WebPlayerBrowser))
            {
                configurationWebPlayerBrowserType = WebRecorderBrowserType.Unknown;
            }
            else
            {
                try
                {
                    // Parsing ignores case, so chrome and CHROME both give Chrome. A numeric
                    // string also parses, and an undefined number then follows the default branch
                    // just as Unknown does.
                    configurationWebPlayerBrowserType = (WebRecorderBrowserType)Enum.Parse(typeof(WebRecorderBrowserType), playerSettingsProvider.GetSettings().WebPlayerBrowser, true);
                }
                catch
                {
                    configurationWebPlayerBrowserType = WebRecorderBrowserType.Unknown;
                }
            }
        }

        public IWebAutomationIntegrator GetIntegrator(PlayableScriptWebInstruction currentInstruction)
        {
            // Compared later only by prefix against the enum names.
            string instructionBrowserTypeAndVersion = currentInstruction.BrowserType;

            switch (configurationWebPlayerBrowserType)
            {
                case WebRecorderBrowserType.IE:
                    return GetIESeleniumIntegrator();
                case WebRecorderBrowserType.Chrome:
                // With Chrome or Edge configured, a browser of the two that is already running is
                // reused. For example, an Edge session keeps running under a Chrome setting.
                case WebRecorderBrowserType.Edge:
                    return GetChromeOrEdgeIntegrator();
                case WebRecorderBrowserType.Unknown:
                default:
                    // Under Unknown or an unlisted value, the order is: the instruction's own
                    // browser text, then the previous step, then the IE default.
                    IWebAutomationIntegrator webAutomationIntegrator = GetIntegrator(instructionBrowserTypeAndVersion);

                    if (webAutomationIntegrator == null)
                    {
                        webAutomationIntegrator = TryToConcludeBrowserTypeFromPreviousActivity(currentInstruction) ?? GetDefaultSeleniumIntegrator();
                    }

                    return webAutomationIntegrator;
            }
        }

        private IWebAutomationIntegrator GetChromeOrEdgeIntegrator()
        {
            IWebAutomationIntegrator seleniumIntegrator;

            // Reusing a running Chrome or Edge comes before the configured choice.
            if (GetAlreadyStartedChromeOrEdgeIntegrator(out seleniumIntegrator))
            {
                return seleniumIntegrator;
            }

            if (configurationWebPlayerBrowserType == WebRecorderBrowserType.Chrome)
            {
                return GetChromeSeleniumIntegrator();
            }
            else
            {
                return GetEdgeSeleniumIntegrator();
            }
        }

        /// <summary>
        /// Chrome is checked before Edge, so Chrome wins if both are started. The out value is null
        /// whenever the method returns false.
        /// </summary>
        private bool GetAlreadyStartedChromeOrEdgeIntegrator(out IWebAutomationIntegrator seleniumIntegrator)
        {
            if (chromeSeleniumIntegrator.IsStarted)
            {
                seleniumIntegrator = chromeSeleniumIntegrator;
                return true;
            }
            if (edgeSeleniumIntegrator.IsStarted)
            {
                seleniumIntegrator = edgeSeleniumIntegrator;
                return true;
            }

            seleniumIntegrator = null;
            return false;
        }

        private IWebAutomationIntegrator TryToConcludeBrowserTypeFromPreviousActivity(PlayableScriptWebInstruction currentInstruction)
        {
            // if there is no browser type in the instruction, try to conclude the context from previous instructions, because it is possible that the activity will fail if
            // the context is different than the context from the activity.

            IWebAutomationIntegrator webAutomationIntegrator = null;
            // Requires the instruction's step to have a previous step. If that step's first
            // activity is not a web instruction, the result is null, which sends the caller on to
            // the default.
            PlayableScriptWebInstruction previousStepInstruction = currentInstruction.ParentStep.PreviousStep.GetFirstActivity() as PlayableScriptWebInstruction;
            if (previousStepInstruction != null)
            {
                string instructionBrowserTypeAndVersion = previousStepInstruction.BrowserType;
                webAutomationIntegrator = GetIntegrator(instructionBrowserTypeAndVersion);
            }

            return webAutomationIntegrator;
        }

        private IWebAutomationIntegrator GetDefaultSeleniumIntegrator()
        {
            // IE is the default when nothing else decides the browser.
            return GetIESeleniumIntegrator();
        }



        /// <summary>
        /// Returns null when the text is null, or when it names none of the three browsers and
        /// neither Chrome nor Edge is running. IE is tested first, so IE text always gets IE. Any
        /// other text reuses a running Chrome or Edge before its name is checked. Example: Chrome
        /// text while Edge runs returns Edge, and text naming some other browser while Chrome runs
        /// returns Chrome.
        /// </summary>
        private IWebAutomationIntegrator GetIntegrator(string instructionBrowserTypeAndVersion)
        {
            IWebAutomationIntegrator seleniumIntegrator = null;

            if (instructionBrowserTypeAndVersion != null)
            {
                if (IsInstructionBrowserTypeInternetExplorer(instructionBrowserTypeAndVersion))
                {
                    return GetIESeleniumIntegrator();
                }
                if (GetAlreadyStartedChromeOrEdgeIntegrator(out seleniumIntegrator))
                {
                    return seleniumIntegrator;
                }

                if (IsInstructionBrowserTypeChrome(instructionBrowserTypeAndVersion))
                {
                    return GetChromeSeleniumIntegrator();
                }
                if (IsInstructionBrowserTypeEdge(instructionBrowserTypeAndVersion))
                {
                    return GetEdgeSeleniumIntegrator();
                }
            }

            return seleniumIntegrator;
        }

        /// <summary>
        /// A case-sensitive prefix match, so the text must start with exactly IE, Chrome or Edge.
        /// </summary>
        private bool IsInstructionBrowserTypeInternetExplorer(string instructionBrowserTypeAndVersion)
        {
            return instructionBrowserTypeAndVersion.StartsWith(WebRecorderBrowserType.IE.ToString());
        }

        private bool IsInstructionBrowserTypeChrome(string instructionBrowserTypeAndVersion)
        {
            return instructionBrowserTypeAndVersion.StartsWith(WebRecorderBrowserType.Chrome.ToString());
        }

        private bool IsInstructionBrowserTypeEdge(string instructionBrowserTypeAndVersion)
        {
            return instructionBrowserTypeAndVersion.StartsWith(WebRecorderBrowserType.Edge.ToString());
        }

        /// <summary>
        /// Stops each started integrator and clears its field. Integrators that were never started
        /// are left as they are.
        /// </summary>
        public void Stop()
        {
            if (ieSeleniumIntegrator.IsStarted)
            {
                ieSeleniumIntegrator.Stop();
                ieSeleniumIntegrator = null;
            }

            if (chromeSeleniumIntegrator.IsStarted)
            {
                chromeSeleniumIntegrator.Stop();
                chromeSeleniumIntegrator = null;
            }

            if (edgeSeleniumIntegrator.IsStarted)
            {
                edgeSeleniumIntegrator.Stop();
                edgeSeleniumIntegrator = null;
            }
        }

        private IWebAutomationIntegrator GetIESeleniumIntegrator()
        {
            // Starting happens only here, on first use. Later calls return the same instance while
            // IsStarted stays true.
            if (!ieSeleniumIntegrator.IsStarted)
            {
                StartIESeleniumIntegrator();
            }

            return ieSeleniumIntegrator;
        }

        private IWebAutomationIntegrator GetChromeSeleniumIntegrator()
        {
            if (!chromeSeleniumIntegrator.IsStarted)
            {
                StartChromeSeleniumIntegrator();
            }

            return chromeSeleniumIntegrator;
        }

        /// <summary>
        /// Wraps any start failure in WebDriverFaildToInitializeException, keeping the original as
        /// the inner exception, so callers see one exception type per browser.
        /// </summary>
        private void StartChromeSeleniumIntegrator()
        {
            try
            {
                chromeSeleniumIntegrator.Start();
            }
            catch (Exception ex)
            {
                throw new WebDriverFaildToInitializeException("Failed to initialize chrome selenium web driver", ex);
            }
        }

        private void StartIESeleniumIntegrator()
        {
            try
            {
                ieSeleniumIntegrator.Start();
            }
            catch (Exception ex)
            {
                throw new WebDriverFaildToInitializeException("Failed to initialize IE selenium web driver", ex);
            }
        }

        private IWebAutomationIntegrator GetEdgeSeleniumIntegrator()
        {
            if (!edgeSeleniumIntegrator.IsStarted)
            {
                StartEdgeSeleniumIntegrator();
            }

            return edgeSeleniumIntegrator;
        }

        private void StartEdgeSeleniumIntegrator()
        {
            try
            {
                edgeSeleniumIntegrator.Start();
            }
            catch (Exception ex)
            {
                throw new WebDriverFaildToInitializeException("Failed to initialize edge selenium web driver", ex);
            }
        }
    }
}
