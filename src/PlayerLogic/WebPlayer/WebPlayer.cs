/*
 * Plays a web instruction together with its hidden instructions as one unit and stops at the first
 * failure. The constructor makes sure rule files are loaded and gives the rules dictionary to the
 * instruction player once. Hidden instructions run first in list order, then the visible one.
 * Command instructions go to the command plugin, and web instructions go to the instruction
 * player, which may reuse the element found by the previous web instruction.
 */
using System.Collections.Generic;
using System.Diagnostics;
using WeltaRa.Data.Enums;
using NLog;
using OpenQA.Selenium.Remote;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using EvleVio.Localization;
using PlayerLogic.Interfaces.PlayerPlugins;
using PlayerLogic.Interfaces.WebPlayer;
using TelraVan.WebRecorder.Context;
using WebRecorder.Common.Context;
using WebRecorder.Rules.Reader;

namespace PlayerLogic.WebPlayer
{
    public class WebPlayer : IWebPlayer
    {
        #region Fields

        private readonly WebInstructionPlayer webInstructionPlayer;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private ICommandPlugin commandPlugin;

        #endregion

        #region Constructor
        public WebPlayer(WebInstructionPlayer webInstructionPlayer, ICommandPlugin commandPlugin)
        {
            this.webInstructionPlayer = webInstructionPlayer;
            this.commandPlugin = commandPlugin;
            // Rules are read once when the player is built and shared with the instruction player
            // for all later runs. When no rules files were loaded into WebRecorderContext yet (a
            // script with no web recording), the rules files in the web recorder folder are loaded
            // first.
            if (WebRecorderContext.CurrentContext.RuleFiles == null)
            {
                WebRecorderContextFactory.CreateInstance();
            }
            IRulesReader rulesReader = new RulesReader();
            Dictionary<string, RuleObject> rules = rulesReader.GetRulesDictionary();
            webInstructionPlayer.setRules(rules);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the result of the last web instruction played, or the initial Passed when only
        /// command instructions ran. A command instruction leaves the previous result and its found
        /// element in place, and its outcome is not checked. For example, with hidden [click A,
        /// command, type into A] then a visible click on B, the typing reuses A's element and B is
        /// looked up afresh.
        /// </summary>
        public WebInstructionPlayerResult ExecuteInstructionAndHiddenInstructions(PlayableScriptWebInstruction webInstruction)
        {
            WebInstructionPlayerResult results = new WebInstructionPlayerResult(InstructionRunStatus.Passed);
            PlayableScriptWebInstruction prevInstruction = null;
            // The hidden set is copied, so adding the visible instruction does not change the
            // instruction's own list.
            List<PlayableScriptBaseInstruction> allInstructions = new List<PlayableScriptBaseInstruction>(webInstruction.HiddenInstructionsSet);
            allInstructions.Add(webInstruction);
           

            foreach (var instruction in allInstructions)
            {
                var waitWatch = LogExecutionStarting(instruction);
                if (instruction is PlayableScriptCommandInstruction)
                {
                    this.commandPlugin.Execute(instruction);
                }
                else
                {
                    PlayableScriptWebInstruction webInstructionToPlay = instruction as PlayableScriptWebInstruction;
                    if (webInstructionToPlay == null)
                        return HandleInstructionTypeError(instruction);
                    IElementWrapper elementToCompare = ComparePreviousWithCurrentInstruction(results.ElementFound, prevInstruction, webInstructionToPlay);
                    results = this.webInstructionPlayer.PlayInstruction(
                        webInstructionToPlay, elementToCompare);
                    // On failure the remaining instructions are skipped, and the failed result is
                    // returned after its timing is logged.
                    if (results.Status == InstructionRunStatus.Failed)
                    {
                        LogExecutionEnding(instruction, results, waitWatch);
                        return results;
                    }

                    prevInstruction = webInstructionToPlay;
                }
                LogExecutionEnding(instruction, results, waitWatch);
            }
            
            return results;
        }

        /// <summary>
        /// Reuses the previous element only when id, name, XPath, tag-comparison XPath, tag name
        /// and type all match. Any difference, or a missing previous element or instruction,
        /// returns null so the instruction player searches the page.
        /// </summary>
        private IElementWrapper ComparePreviousWithCurrentInstruction(IElementWrapper elementFound, PlayableScriptWebInstruction prevInstruction, PlayableScriptWebInstruction currentInstruction)
        {
            if(elementFound == null || prevInstruction == null)
                return null;
            if(prevInstruction.DomElementId == currentInstruction.DomElementId &&
                prevInstruction.DomElementName == currentInstruction.DomElementName &&
                prevInstruction.DomElementXpath == currentInstruction.DomElementXpath &&
                prevInstruction.DomElementTagComparisonXpath == currentInstruction.DomElementTagComparisonXpath &&
                prevInstruction.DomElementTagName == currentInstruction.DomElementTagName &&
                prevInstruction.DomElementType == currentInstruction.DomElementType)
            {
                return elementFound;
            }
            else
            {
                return null;
            }
        }

        private WebInstructionPlayerResult HandleInstructionTypeError(PlayableScriptBaseInstruction instruction)
        {
            // {0} appears twice in the format, so the word "hidden" or "play" is written in both
            // places.
            logger.Info(string.Format("Web {0} instruction is not of type PlayableScriptWebInstruction for some reason. Unable to execute. {0} instruction index: {1}",
                    instruction.IsHidden ? "hidden" : "play",
                    instruction.InstructionIndex));
            return new WebInstructionPlayerResult(InstructionRunStatus.Failed, CyvovelStrings.PlayerInstructionRunUnhandledException);
        }

        public void Stop()
        {
            this.webInstructionPlayer.Stop();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns a started stopwatch that the caller passes to LogExecutionEnding, which stops it
        /// and logs the elapsed milliseconds.
        /// </summary>
        private Stopwatch LogExecutionStarting(PlayableScriptBaseInstruction instruction)
        {
            logger.Info(string.Format("Started executing {0} instruction. Instruction index: {1}",
                    instruction.IsHidden ? "hidden" : "not hidden",
                    instruction.InstructionIndex));
            return Stopwatch.StartNew();
        }

        private void LogExecutionEnding(PlayableScriptBaseInstruction instruction, WebInstructionPlayerResult executionResult, Stopwatch watch)
        {
            watch.Stop();
            logger.Info("Total time elapsed to execute element: " + watch.ElapsedMilliseconds.ToString() + " MilliSeconds");
            logger.Info(string.Format("Finished executing {0} instruction. Instruction index: {1}, got status: {2}",
                    instruction.IsHidden ? "hidden" : "not hidden",
                    instruction.InstructionIndex,
                    executionResult.Status));
        }
        #endregion
    }
}
