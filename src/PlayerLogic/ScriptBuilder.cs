/*
 * Prepares a playable script for playback, starting either from JSON or from an already
 * deserialized PlayableScript, and changes the script in place. Build drops entries whose Index is
 * 0 and sorts sections, steps and instructions by their own index fields. It then walks them in
 * order and links each item to the one before it through three shared fields, so one instruction
 * chain runs across all steps and sections. Each instruction is classified, and executable ones
 * get a plugin type from the injected calculator; those types are collected in the script's
 * PluginTypes set. Display texts, variable values and SAP step contexts are adjusted along the
 * way.
 */
using WeltaRa.Text;
using Newtonsoft.Json;
using NLog;
using TelraVan.Interfaces.Player;
using TelraVan.Player.PlayableScript;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.PlayerPlugins;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayerLogic
{
    public class ScriptBuilder : IScriptBuilder
    {
        #region Members

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IPluginTypeCalculator pluginTypeCalculator;
        /// <summary>
        /// Supplies the sequence that the Activity and Expected loops walk, so instruction linking
        /// follows the order of what it returns, not directly the sorted list.
        /// </summary>
        private readonly IFlatSortedInstructionsListBuilder flatSortedInstructionsListBuilder;

        /// <summary>
        /// These three fields carry the last item seen across section and step boundaries. The
        /// first step of a section therefore links back to the last step of the section before it.
        /// The first Expected instruction of a step links back to that step's last Activity
        /// instruction. Build clears them at the start of each call, so a reused instance starts a
        /// new chain.
        /// </summary>
        private PlayableScriptBaseInstruction prevInstruction;
        private PlayableScriptStep prevStep;
        private PlayableScriptSection prevSection;

        #endregion

        #region CTOR

        public ScriptBuilder(IPluginTypeCalculator pluginTypeCalculator, IFlatSortedInstructionsListBuilder flatSortedInstructionsListBuilder)
        {
            this.pluginTypeCalculator = pluginTypeCalculator;
            this.flatSortedInstructionsListBuilder = flatSortedInstructionsListBuilder;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Deserializes with custom converters for instructions and step contexts, then fills in
        /// the same object and returns it.
        /// </summary>
        public PlayableScript Build(string jsonScript)
        {
            PlayableScript script = JsonConvert.DeserializeObject<PlayableScript>(jsonScript, new PlayableScriptInstructionConverter(), new PlayableScriptStepContextConverter());
            Build(script);
            return script;
        }

        public void Build(PlayableScript script)
        {
            // A fresh set on every call, so plugin types from an earlier build or from the JSON
            // are discarded.
            script.PluginTypes = new HashSet<PlayableScriptPluginType>();
            prevInstruction = null;
            prevStep = null;
            prevSection = null;
            if (script.Sections == null)
            {
                script.Sections = new List<PlayableScriptSection>();
            }
            // Sorting uses SectionIndex while the filter below uses Index; sections with
            // SectionIndex 2 and 1 come out as 1, 2, and RemoveAll keeps that relative order.
            OrderSectionsByIndex(script);
            script.Sections.RemoveAll(x => x.Index == 0);
            foreach (var section in script.Sections)
            {
                BuildSection(section, script.PluginTypes);
            }
        }

        private void BuildSection(PlayableScriptSection section, HashSet<PlayableScriptPluginType> pluginTypes)
        {
            if (section.Steps == null)
            {
                section.Steps = new List<PlayableScriptStep>();
            }
            section.Steps.RemoveAll(x => x.Index == 0);
            OrderStepsByIndex(section);
            // The section is linked to its predecessor before its steps are built, and prevSection
            // moves to it only once all its steps are done.
            InitSectionRelations(section);
            foreach (var step in section.Steps)
            {
                BuildStep(step, section, pluginTypes);
            }
            prevSection = section;
        }

        private void BuildStep(PlayableScriptStep step, PlayableScriptSection section, HashSet<PlayableScriptPluginType> pluginTypes)
        {
            // Activity is built before Expected, so the chain runs from a step's last Activity
            // instruction to its first Expected instruction.
            InitStepRelations(step, section);
            BuildActivity(step, pluginTypes);
            BuildExpected(step, pluginTypes);
            BuildPluginInstructionExecutedFlagsInStep(step);
            BuildStepContext(step);
            
            prevStep = step;
        }

        private void BuildStepContext(PlayableScriptStep step)
        {
            // A null context also fails the type test, so steps without a SAP context are left
            // unchanged.
            if (!(step.StepContext is PlayableScriptSapStepContext))
            {
                return;
            }

            PlayableScriptSapStepContext sapStepContext = (PlayableScriptSapStepContext)step.StepContext;
            // Only the date format is resolved through a lookup; the decimal format is copied as a
            // plain string.
            sapStepContext.SapDateFormat = SapDateFormatUtils.GetFormatByTraceKey(sapStepContext.SapDateFormatStr);
            sapStepContext.UserDecimalFormat = sapStepContext.UserDecimalFormatStr;
        }

        private void BuildExpected(PlayableScriptStep step, HashSet<PlayableScriptPluginType> pluginTypes)
        {
            if (step.Expected == null)
            {
                step.Expected = new List<PlayableScriptBaseInstruction>();
            }
            step.Expected.RemoveAll(x => x.Index == 0);
            OrderExpectedInstructionsByIndex(step);
            foreach (var instruction in flatSortedInstructionsListBuilder.Build(step.Expected))
            {
                BuildExpectedInstruction(step, instruction, pluginTypes);
                // prevInstruction is updated after building, so the next instruction's
                // InitInstructionRelations sees this one as its predecessor.
                prevInstruction = instruction;
            }
        }

        private void BuildActivity(PlayableScriptStep step, HashSet<PlayableScriptPluginType> pluginTypes)
        {
            if (step.Activity == null)
            {
                step.Activity = new List<PlayableScriptBaseInstruction>();
            }
            step.Activity.RemoveAll(x => x.Index == 0);
            OrderActivityInstructionsByIndex(step);
            // Same walk as for Expected; Activity instructions also get their display text masked
            // and stripped below.
            foreach (var instruction in flatSortedInstructionsListBuilder.Build(step.Activity))
            {
                BuildActivityInstruction(step, pluginTypes, instruction);
                prevInstruction = instruction;
                logger.Info("Before check null line");
                // The input is masked when any variable value equals "password" ignoring case, or
                // when a web instruction of KEY action has DomElementType "password". For example,
                // "Type {input} in Password" becomes "Type ******** in Password".
                if (instruction != null && instruction.Variables != null && instruction.Variables.FirstOrDefault(x => x.Value != null && x.Value.ToLower().Equals("password")) != null 
                    || (instruction is PlayableScriptWebInstruction && 
                    ((PlayableScriptWebInstruction)instruction).DomElementType != null && 
                    ((PlayableScriptWebInstruction)instruction).DomElementType.ToLower().Equals("password") && ((PlayableScriptWebInstruction)instruction).ActionType == PlayableScriptWebActionType.KEY))
                {
                    if(instruction.DisplayText != null && instruction.DisplayText.Contains("{input}"))
                        instruction.DisplayText = instruction.DisplayText.Replace("{input}", "********");
                }

                // Bold tags are removed only from Activity display texts; Expected instructions
                // keep theirs.
                if (instruction.DisplayText != null)
                {
                    instruction.DisplayText = instruction.DisplayText.Replace("<b>", "");
                    instruction.DisplayText = instruction.DisplayText.Replace("</b>", "");
                }
                logger.Info("After check null line");
            }
        }

        private void BuildPluginInstructionExecutedFlagsInStep(PlayableScriptStep step)
        {
            // Two separate dictionaries, so Activity and Expected execution flags are tracked
            // apart; they are reset on every build.
            step.IsPluginInstructionExecutedInStepActivity = BuildPluginFlagsDictionary();
            step.IsPluginInstructionExecutedInStepExpected = BuildPluginFlagsDictionary();
        }

        private Dictionary<PlayableScriptPluginType, bool> BuildPluginFlagsDictionary()
        {
            Dictionary<PlayableScriptPluginType, bool> pluginExecutedFlags = new Dictionary<PlayableScriptPluginType, bool>();
            // One entry per value of the enum, each starting as false.
            foreach (PlayableScriptPluginType pl in Enum.GetValues(typeof(PlayableScriptPluginType)))
            {
                pluginExecutedFlags.Add(pl, false);
            }
            return pluginExecutedFlags;
        }

        private void BuildExpectedInstruction(PlayableScriptStep step, PlayableScriptBaseInstruction instruction, HashSet<PlayableScriptPluginType> pluginTypes)
        {
            // Passing true marks the instruction as Expected; Activity instructions take the
            // default false.
            InitInstructionRelations(instruction, step, true);
            HandleExecutableInstruction(instruction, pluginTypes);
            // The flag comes from whether the instruction's type implements
            // ISystemMessageInstruction.
            instruction.IsSystemMessage = instruction is ISystemMessageInstruction;
            BuildHiddenInstructions(instruction);
            InitVariables(instruction);
        }

        private void BuildActivityInstruction(PlayableScriptStep step, HashSet<PlayableScriptPluginType> pluginTypes, PlayableScriptBaseInstruction instruction)
        {
            InitInstructionRelations(instruction, step);
            HandleExecutableInstruction(instruction, pluginTypes);
            instruction.IsSystemMessage = instruction is ISystemMessageInstruction;
            BuildHiddenInstructions(instruction);
            InitVariables(instruction);
        }

        /// <summary>
        /// Hidden instructions are only given a list and sorted by Index; they are not linked,
        /// classified or given plugin types here.
        /// </summary>
        private void BuildHiddenInstructions(PlayableScriptBaseInstruction instruction)
        {
            if (instruction.HiddenInstructionsSet == null)
            {
                instruction.HiddenInstructionsSet = new List<PlayableScriptBaseInstruction>();
            }
            if (instruction.HiddenInstructionsSet.Any())
            {
                instruction.HiddenInstructionsSet = instruction.HiddenInstructionsSet.OrderBy(x => x.Index).ToList();
            }
        }

        private void HandleExecutableInstruction(PlayableScriptBaseInstruction instruction, HashSet<PlayableScriptPluginType> pluginTypes)
        {
            BuildIsExecutableInstruction(instruction);
            // Only executable instructions get a plugin type and add it to the script's set.
            if (instruction.IsExecutable)
            {
                instruction.PluginType = CalculatePlugin(instruction);
                AddPluginTypes(pluginTypes, instruction.PluginType);
            }
        }

        private void BuildIsExecutableInstruction(PlayableScriptBaseInstruction instruction)
        {
            instruction.IsRemark = instruction is PlayableScriptRemarkInstruction;
            instruction.IsDisplayOnly = instruction is PlayableScriptDisplayOnlyInstruction;
            instruction.IsParameter = instruction is PlayableScriptParameterInstruction;
            // Enabled can only clear the incoming flag. An instruction with IsExecutable true and
            // Enabled false ends up not executable and gets no plugin type.
            instruction.IsExecutable = instruction.Enabled && instruction.IsExecutable;
        }

        private void InitVariables(PlayableScriptBaseInstruction instruction)
        {
            if (instruction.Variables == null)
            {
                return;
            }

            foreach (PlayableScriptVariable variable in instruction.Variables)
            {
                if (variable.Value != null)
                {
                    // Only &lt; and &gt; are decoded. For example, "a &lt; b" becomes "a < b",
                    // while other entities such as &amp; stay as they are.
                    variable.Value = variable.Value
                        .Replace("&lt;", "<")
                        .Replace("&gt;", ">");
                }

                // The name match is exact and case-sensitive; only "ParamName" marks the variable
                // as assigning to a parameter.
                if (variable.Name == "ParamName")
                {
                    variable.IsAssignToParameter = true;
                }
            }
        }

        private PlayableScriptPluginType CalculatePlugin(PlayableScriptBaseInstruction instruction)
        {
            return pluginTypeCalculator.Calculate(instruction);
        }

        private void OrderSectionsByIndex(PlayableScript script)
        {
            if (script.Sections != null)
            {
                script.Sections = script.Sections.OrderBy(x => x.SectionIndex).ToList();
            }
        }

        private void OrderStepsByIndex(PlayableScriptSection section)
        {
            if (section.Steps != null)
            {
                section.Steps = section.Steps.OrderBy(x => x.StepIndex).ToList();
            }
        }

        private void OrderActivityInstructionsByIndex(PlayableScriptStep step)
        {
            // No null check here; BuildActivity has already replaced a null list before calling
            // this.
            step.Activity = step.Activity.OrderBy(x => x.InstructionIndex).ToList();
        }

        private void OrderExpectedInstructionsByIndex(PlayableScriptStep step)
        {
            // Relies on BuildExpected having replaced a null Expected list first.
            step.Expected = step.Expected.OrderBy(x => x.InstructionIndex).ToList();
        }

        private void AddPluginTypes(HashSet<PlayableScriptPluginType> pluginTypes, PlayableScriptPluginType pluginType)
        {
            if (!pluginTypes.Contains(pluginType))
            {
                pluginTypes.Add(pluginType);
            }
        }

        private void InitInstructionRelations(PlayableScriptBaseInstruction currentInstruction, PlayableScriptStep parentStep, bool isExpected = false)
        {
            currentInstruction.IsExpected = isExpected;
            // The very first instruction of the whole script gets a null PreviousInstruction. The
            // last one's NextInstruction is never set here, since only a later instruction sets
            // it.
            currentInstruction.PreviousInstruction = prevInstruction;
            if (prevInstruction != null)
            {
                prevInstruction.NextInstruction = currentInstruction;
            }
            currentInstruction.ParentStep = parentStep;
        }

        private void InitStepRelations(PlayableScriptStep currentStep, PlayableScriptSection parentSection)
        {
            // The first step of the script has no previous step; later sections' first steps link
            // to the prior section's last step.
            currentStep.PreviousStep = prevStep;
            if (prevStep != null)
            {
                prevStep.NextStep = currentStep;
            }
            currentStep.ParentSection = parentSection;
        }

        private void InitSectionRelations(PlayableScriptSection currentSection)
        {
            // Sections link only to each other; ParentSection of steps is set in
            // InitStepRelations.
            currentSection.PreviousSection = prevSection;
            if (prevSection != null)
            {
                prevSection.NextSection = currentSection;
            }
        }

        #endregion
    }
}
