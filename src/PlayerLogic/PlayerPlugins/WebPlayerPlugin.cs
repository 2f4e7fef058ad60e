/*
 * Runs web instructions through a web player. PreScript logs and then prepares the Chrome, IE and
 * Edge Selenium drivers, in that order, through the deployer, which records each driver folder in
 * the web context. Execute passes containers directly and hands every other instruction to the web
 * player as a web instruction. PostScript stops the web player. The plugin holds only its two
 * injected collaborators.
 */
using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using PlayerLogic.WebPlayer;
using NLog;
using TelraVan.Player.PlayableScript;
using TelraVan.WebRecorder;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.WebPlayer;


namespace PlayerLogic.PlayerPlugins
{
    public class WebPlayerPlugin : IWebPlayerPlugin
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISeleniumWebDriversDeployer seleniumWebDriversDeployer;
        private readonly IWebPlayer webPlayer;

        public WebPlayerPlugin(ISeleniumWebDriversDeployer seleniumWebDriversDeployer, IWebPlayer webPlayer)
        {
            this.seleniumWebDriversDeployer = seleniumWebDriversDeployer;
            this.webPlayer = webPlayer;
        }
        public void PreScript()
        {
            Logger.Debug("Start Web Player())");
            // Inside each Init call, a network WebException is logged and not rethrown, so a
            // failed driver download does not stop PreScript.
            seleniumWebDriversDeployer.InitSeleniumChromeDriver();
            seleniumWebDriversDeployer.InitSeleniumIEDriver();
            seleniumWebDriversDeployer.InitSeleniumEdgeDriver();
        }

        public void PreResumeScript()
        {

        }

        public void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction)
        {
            //Not needed
        }

        public void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction)
        {
            // Not needed
        }

        public InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction)
        {
            // Checked before the cast, so a container is reported as Passed without ever reaching
            // the web player.
            if (instruction.IsContainer)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
            }
            
            // as returns null rather than throwing when the instruction is not a
            // PlayableScriptWebInstruction.
            return webPlayer.ExecuteInstructionAndHiddenInstructions(instruction as PlayableScriptWebInstruction);
        }

        public void PostScript()
        {
            // Runs once at the end of a script, after the last instruction has executed.
            webPlayer.Stop();
        }
        public void BringToFront()
        {
        }
        public void PreActivity(PlayableScriptStep step)
        {
        }

        public void PreExpected(PlayableScriptStep step)
        {
        }

        public void PostStep(PlayableScriptStep step)
        {
        }
    }
}
