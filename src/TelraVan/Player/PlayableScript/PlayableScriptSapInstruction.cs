/*
 * Base for SAP instructions, adding GUI id, tab, table, tree and correlation data to the common
 * instruction. Its DateFormat extends the base detection with a guess from an editable variable's
 * value, and DateFormatAsObject turns the result into a SapDateFormat. The detected name is stored
 * in the shared _dateFormat field, so later reads reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeltaRa.Text;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptSapInstruction : PlayableScriptBaseInstruction
    {

        /// <summary>
        /// False here; a SAP validation subclass overrides it to return true.
        /// </summary>
        public virtual bool IsValidation { get { return false; } }

        public override string DateFormat
        {
            get
            {
                // base.DateFormat runs its DATE-variable lookup once; if that gives null, the
                // first editable variable's value is matched against known SAP formats.
                if (base.DateFormat == null && Variables != null)
                {
                    PlayableScriptVariable editableVariable = Variables.FirstOrDefault(@var => @var.Editable);
                    if (editableVariable != null)
                    {
                        SapDateFormat sapDateFormat = SapDateFormatUtils.FindFormat(editableVariable.Value);
                        if (null != sapDateFormat)
                        {
                            // Once set, base.DateFormat returns this name, so later reads skip the
                            // lookup; when no format is found the lookup runs again on each read.
                            _dateFormat = sapDateFormat.Name;
                        }
                    }
                }
                return _dateFormat;
            }
        }
        public SapDateFormat DateFormatAsObject
        {
            get
            {
                // Goes through DateFormat, so this read can itself trigger format detection.
                return SapDateFormatUtils.GetFormatByName(DateFormat);
            }
        }

        public bool IsTime { get; set; }

        public bool IsCorrelationFromOutput { get; set; }

        public bool IsToday { get; set; }

        public bool IsContinue { get; set; }

        public bool IsIndirectInput { get; set; }

        public string GuiId { get; set; }

        /// <summary>
        /// A list of sap types (keys) which had been played in this step (tables).
        /// </summary>
        public List<int> SapTypes { get; set; }

        /// <summary>
        /// A name of the current active tab.
        /// </summary>
        public string ActiveTab { get; set; }

        public string CorrelationKey { get; set; }

        public string ParameterName { get; set; }

        /// <summary>
        ///A parent tab name
        /// </summary>
        public List<string> Containers { get; set; }

        /// <summary>
        /// // grid name or element label
        /// </summary>
        public List<string> OwnerTable { get; set; }

        /// <summary>
        /// The DdMmYyyy formatted string, i.e., 20180130080000, 20180101
        /// </summary>
        public string DateFullStr { get; set; }


        public PlayableScriptSapTreeNode TreeNodeData { get; set; }

        public PlayableScriptElementType ElementType { get; set; }
        
        public bool IsWhiteField { get; set; }
    }
}
