using TelraVan.Interfaces.Player;
using System.Collections.Generic;
using System.Linq;
using System;
using TelraVan.Player.Commands;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Summary description for PlayableScriptBaseInstruction
    /// </summary>
    [Serializable]
    public class PlayableScriptBaseInstruction : IPlayableScriptObject, IPlayableScriptCommonData
    {
        /// <summary>
        /// An instruction with plugin type NONE is treated as manual too.
        /// </summary>
        public bool IsManual
        {
            get
            {
                return PluginType == PlayableScriptPluginType.MANUAL || PluginType == PlayableScriptPluginType.NONE;
            }
        }

        protected string _dateFormat;
        protected bool dateFormatChecked;

        public PlayableScriptPluginType PluginType { get; set; }

        public PlayableScriptBaseInstruction PreviousInstruction { get; set; }
        public PlayableScriptBaseInstruction NextInstruction { get; set; }
        public PlayableScriptBaseInstruction ParentContainer { get; set; }
        public PlayableScriptStep ParentStep { get; set; }

        public bool IsExpected { get; set; }
        public bool IsRemark { get; set; }
        public bool IsDisplayOnly { get; set; }
        public bool IsSystemMessage { get; set; }
        public bool IsParameter { get; set; }

        public int Index { get => InstructionIndex; set => InstructionIndex = value; }

        public IPlayableScriptObject Previous { get => PreviousInstruction; set => PreviousInstruction = value as PlayableScriptBaseInstruction; }
        public IPlayableScriptObject Next { get => NextInstruction; set => NextInstruction = value as PlayableScriptBaseInstruction; }

        /// <summary>
        /// The result is cached. The lookup in Variables runs at most once, so variables added
        /// later are not seen once the check has run.
        /// </summary>
        public virtual string DateFormat
        {
            get
            {
                if (_dateFormat == null && !this.dateFormatChecked)
                {
                    this.dateFormatChecked = true;
                    if (Variables != null)
                    {
                        PlayableScriptVariable dateVariable = Variables.FirstOrDefault(@var => @var.TypeAsEnum == PlayableScriptVariableType.DATE);
                        if (dateVariable != null)
                        {
                            _dateFormat = dateVariable.ValueFormat;
                        }
                    }
                }
                return _dateFormat;
            }
        }

        /// <summary>
        /// True when the instruction is flagged as a date or a date format was found in its
        /// variables.
        /// </summary>
        public bool IsDateExtendedCheck
        {
            get
            {
                if (IsDate || DateFormat != null)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsExpression
        {
            get
            {
                if (Variables != null)
                {
                    return Variables.Exists(var => var.IsExpression);
                }
                return false;
            }
        }

        /// <summary>
        /// returns ParentContainer or ParentStep
        /// </summary>
        public IPlayableScriptObject Parent
        {
            // The container wins over the step. A top-level instruction has no container and
            // reports its step.
            get
            {
                IPlayableScriptObject container = ParentContainer;
                return container != null ? container : ParentStep;
            }
            set
            {
                // Any value that is not an instruction goes to ParentStep; a value of another type
                // sets ParentStep to null.
                if (value is PlayableScriptBaseInstruction)
                {
                    ParentContainer = value as PlayableScriptBaseInstruction;
                }
                else
                {
                    ParentStep = value as PlayableScriptStep;
                }
            }
        }

        public override string ToString()
        {
            // Step index -1 means the instruction has no parent step.
            return String.Format("Display text: {0}, Type: {1}, instruction index: {2}, is expected: {3}, step index: {4}", DisplayText, this.GetType().Name, Index, IsExpected, (ParentStep != null) ? ParentStep.Index : -1);
        }

        #region IPlayableScriptObject implementation

        public string Uid { get; set; }//The guidID

        public int InstructionIndex { get; set; }

        /// <summary>
        /// the type (Manual, SAP, web, operation...)
        /// used for filtering in the UI
        /// </summary>
        public PlayableScriptInstructionType Type { get; set; }
        /// <summary>
        /// for web "link" or "select" or "edit"
        /// </summary>
        public PlayableScriptInstructionSubType SubType { get; set; }
        /// <summary>
        /// sap "table view" columns
        /// </summary>
        public object Columns { get; set; }

        /// <summary>
        /// indicates whether instruction is enabled for playback
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// determines if the data in the instruction can be used for playback
        /// </summary>
        public bool IsExecutable { get; set; }

        /// <summary>
        /// variables - for certain sap fields
        /// </summary>
        public List<PlayableScriptVariable> Variables { get; set; }//for input fields

        /// <summary>
        /// the uniques key of the parent step or instruction.
        /// </summary>
        public string ParentUniqueKey { get; set; }//for container

        /// <summary>
        /// the uniques key of the instruction.
        /// </summary>
        public string UniqueKey { get; set; }

        /// <summary>
        /// the description of the instruction
        /// </summary>
        public string DisplayText { get; set; }
        /// <summary>
        /// the index of the instruction.
        /// </summary>
        public string DisplayIndex { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>
        /// the value recorded
        /// </summary>
        public string RecordedValue { get; set; }

        /// <summary>
        /// the value of the component at runtime
        /// </summary>
        public string ActualValue { get; set; }

        public bool IsHeader { get; set; }
        public bool IsDate { get; set; }

        public PlayableScriptFieldDescriptor FieldDescriptor { get; set; }
        #endregion

        public bool IsContainer
        {
            get
            {
                // A select-rows container counts as a container even while its InstructionsSet is
                // empty.
                return (InstructionsSet != null && InstructionsSet.Count != 0) || (this is PlayableScriptSapSelectRowsContainer);
            }
        }

        public List<PlayableScriptBaseInstruction> HiddenInstructionsSet { get; set; }//for container
        public List<PlayableScriptBaseInstruction> InstructionsSet { get; set; }//for container

        public bool IsAssignedParameterInstruction { get; set; }
        public bool IsAssignToParameter {
            get {
                // Compares case-insensitively against the GET_VALUE command name, so the stored
                // command text may differ in case.
                if (IsAssignedParameterInstruction || this is PlayableScriptWebCaptureParameterFromElementInstruction ||
                    (this is PlayableScriptCommandInstruction
                    && ((PlayableScriptCommandInstruction)this).CommandType.ToLowerInvariant() == CommandTypes.GET_VALUE.ToString().ToLowerInvariant())) {
                    return true;
                }
                return false;
            }
        }
    }
}
