/*
 * Sends each step of script playback to the plugin that handles an instruction's plugin type, and
 * makes sure each setup or teardown hook runs only once for each plugin in each scope. The
 * constructor builds a fixed map from plugin type to plugin, and every call resolves its plugin
 * through GetPlugin. Per-step flags on PlayableScriptStep (IsStartedExecutingActivity,
 * IsStartedExecutingExpected, IsFinishedExecuting and the per-type IsPluginInstructionExecuted
 * dictionaries) are the shared state that makes repeated calls do nothing. Each step's hooks are
 * deduplicated by plugin type and called in the order that type first appears in the step.
 */
using System.Collections.Generic;
using System.Linq;
using EvleVio.Localization;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.PlayerPlugins;

namespace PlayerLogic
{
    public class PlayRunner : IPlayRunner
    {
        private readonly IPlayerAppContext playerAppContext;
        /// <summary>
        /// Built once in the constructor and never changed, so the set of plugin types this runner
        /// can serve is fixed for its lifetime.
        /// </summary>
        private readonly Dictionary<PlayableScriptPluginType, IPlayerPlugin> plugins;

        public PlayRunner(IRandomPlayerPlugin randomPlugin, IWebPlayerPlugin webPlayerPlugin, IDummyPlugin dummyPlugin, ICommandPlugin commandPlugin, IManualPlugin manualPlugin, ISapPlayerPlugin sapPlayerPlugin,
                        IPlayerAppContext playerAppContext, IParameterPlugin parameterPlugin)
        {
            this.playerAppContext = playerAppContext;

            // MANUAL and NONE are separate keys that point to the same manual plugin, so a step
            // holding both types calls that plugin's hooks once per key.
            plugins = new Dictionary<PlayableScriptPluginType, IPlayerPlugin>()
                    {
                        {PlayableScriptPluginType.SAP,      sapPlayerPlugin},
                        {PlayableScriptPluginType.WEB,      webPlayerPlugin},
                        {PlayableScriptPluginType.MANUAL ,  manualPlugin},
                        {PlayableScriptPluginType.NONE ,    manualPlugin},
                        {PlayableScriptPluginType.COMMAND , commandPlugin},
                        {PlayableScriptPluginType.RANDOM ,  randomPlugin},
                        {PlayableScriptPluginType.DUMMY,   dummyPlugin},
                        {PlayableScriptPluginType.PARAMETER,   parameterPlugin}
                    };
        }

        /// <summary>
        /// Runs the first-time hook for the instruction's plugin before the plugin executes it, and
        /// returns the plugin's result unchanged.
        /// </summary>
        public InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction)
        {
            // Until the step's expected phase has started, every instruction counts as part of the
            // activity, so the activity first-time hook is chosen; after PreExpected sets the
            // flag, the expected hook is chosen instead.
            if (!instruction.ParentStep.IsStartedExecutingExpected)
            {
                PreExecutePluginInstructionForTheFirstTimeInStepActivity(instruction);
            }
            else
            {
                PreExecutePluginInstructionForTheFirstTimeInStepExpected(instruction);
            }
            
            return GetPlugin(instruction.PluginType).Execute(instruction);
        }

        /// <summary>
        /// All plugins get PreScript before any of them gets PreResumeScript, because PreResume
        /// runs only after this loop completes.
        /// </summary>
        public void PreScript(HashSet<PlayableScriptPluginType> pluginTypes)
        {
            foreach (PlayableScriptPluginType pluginType in pluginTypes)
            {
                GetPlugin(pluginType).PreScript();
            }
            PreResume(pluginTypes);
        }

        /// <summary>
        /// Does nothing unless the app context reports resume mode.
        /// </summary>
        private void PreResume(HashSet<PlayableScriptPluginType> pluginTypes)
        {
            if (!playerAppContext.GetInstance().IsResumeMode)
            {
                return;
            }

            foreach (PlayableScriptPluginType pluginType in pluginTypes)
            {
                GetPlugin(pluginType).PreResumeScript();
            }
        }

        public void PostScript(HashSet<PlayableScriptPluginType> pluginTypes)
        {
            foreach (PlayableScriptPluginType pluginType in pluginTypes)
            {
                GetPlugin(pluginType).PostScript();
            }
        }

        /// <summary>
        /// The flag is set only after the hooks return, so if a plugin throws the flag stays false
        /// and the next call runs the hooks again.
        /// </summary>
        public void PreActivity(PlayableScriptStep step)
        {
            if (step.IsStartedExecutingActivity)
            {
                return;
            }

            ExecutePreActivity(step);
            step.IsStartedExecutingActivity = true;
        }

        public void PreExpected(PlayableScriptStep step)
        {
            if (step.IsStartedExecutingExpected)
            {
                return;
            }
            
            ExecutePreExpected(step);
            step.IsStartedExecutingExpected = true;
        }

        /// <summary>
        /// Runs PostStep once for each distinct plugin type used in the step, activity types first
        /// and then expected types. For example, Activity [WEB, WEB, SAP] and Expected [WEB,
        /// COMMAND] call WEB, SAP and COMMAND once each.
        /// </summary>
        public void PostStep(PlayableScriptStep step)
        {
            if (step.IsFinishedExecuting)
            {
                return;
            }

            // One list is shared by both loops, so a type already handled for the activity is not
            // called again for the expected part.
            List<PlayableScriptPluginType> stepPlugins = new List<PlayableScriptPluginType>();

            foreach (PlayableScriptBaseInstruction instruction in step.Activity)
            {
                ExecutePluginPostStepCaseNotExecuted(stepPlugins, instruction.PluginType, step);
            }

            foreach (PlayableScriptBaseInstruction expectedInstruction in step.Expected)
            {
                ExecutePluginPostStepCaseNotExecuted(stepPlugins, expectedInstruction.PluginType, step);
            }

            step.IsFinishedExecuting = true;
        }

        public void BringToFront(HashSet<PlayableScriptPluginType> pluginTypes)
        {
            foreach (PlayableScriptPluginType pluginType in pluginTypes)
            {
                GetPlugin(pluginType).BringToFront();
            }
        }

        /// <summary>
        /// Uses the dictionary indexer, so a type missing from the map throws KeyNotFoundException
        /// instead of returning null.
        /// </summary>
        private IPlayerPlugin GetPlugin(PlayableScriptPluginType pluginType)
        {
            return plugins[pluginType];
        }

        /// <summary>
        /// Calls PreExpected once for each distinct plugin type in the step's expected
        /// instructions, in the order each type first appears.
        /// </summary>
        private void ExecutePreExpected(PlayableScriptStep parentStep)
        {
            List<PlayableScriptPluginType> stepPlugins = new List<PlayableScriptPluginType>();
            foreach (PlayableScriptBaseInstruction expected in parentStep.Expected)
            {
                if (!stepPlugins.Contains(expected.PluginType))
                {
                    stepPlugins.Add(expected.PluginType);
                    GetPlugin(expected.PluginType).PreExpected(parentStep);
                }
            }
        }

        private void ExecutePreActivity(PlayableScriptStep parentStep)
        {
            List<PlayableScriptPluginType> stepPlugins = new List<PlayableScriptPluginType>();

            foreach (PlayableScriptBaseInstruction activity in parentStep.Activity)
            {
                if (!stepPlugins.Contains(activity.PluginType))
                {
                    stepPlugins.Add(activity.PluginType);
                    GetPlugin(activity.PluginType).PreActivity(parentStep);
                }
            }
        }

        /// <summary>
        /// The step's per-type dictionary is read with the indexer, so it must already hold an
        /// entry for this plugin type or the lookup throws.
        /// </summary>
        private void PreExecutePluginInstructionForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction)
        {
            if (instruction.ParentStep.IsPluginInstructionExecutedInStepActivity[instruction.PluginType])
            {
                return;
            }
                
            GetPlugin(instruction.PluginType).PreExecuteForTheFirstTimeInStepActivity(instruction);
            // Set after the hook, so a hook that throws is tried again on the next instruction of
            // the same type.
            instruction.ParentStep.IsPluginInstructionExecutedInStepActivity[instruction.PluginType] = true;
        }
        
        private void PreExecutePluginInstructionForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction)
        {
            if (instruction.ParentStep.IsPluginInstructionExecutedInStepExpected[instruction.PluginType])
            {
                return;
            }
                
            GetPlugin(instruction.PluginType).PreExecuteForTheFirstTimeInStepExpected(instruction);
            instruction.ParentStep.IsPluginInstructionExecutedInStepExpected[instruction.PluginType] = true;
        }

        private void ExecutePluginPostStepCaseNotExecuted(ICollection<PlayableScriptPluginType> stepPlugins, PlayableScriptPluginType pluginType, PlayableScriptStep step)
        {
            if (!stepPlugins.Contains(pluginType))
            {
                stepPlugins.Add(pluginType);
                GetPlugin(pluginType).PostStep(step);
            }
        }
    }
}
