/*
 * Builds the right PlayableScriptBaseInstruction subclass from an instruction's JSON by reading
 * its "type" and "subType" fields. Create maps the type to an instruction family, and
 * DISPLAY_ONLY, WEB_INSTRUCTION and SAP_INSTRUCTION then branch again on subType in their own
 * factory methods. Both fields are read through GetObjectElement and checked against the enum's
 * names before parsing. A missing, misspelled or non-string value therefore becomes NONE and falls
 * through to a generic class instead of failing to parse. For SAP instructions the chosen class
 * also depends on the launch mode held by PlayerAppContext at the moment of conversion.
 */
using WeltaRa.Data.Enums;
using WeltaRa.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Inherits from JsonCreationConverter and supplies the Create step, which chooses the concrete
    /// instruction type.
    /// </summary>
    public class PlayableScriptInstructionConverter : JsonCreationConverter<PlayableScriptBaseInstruction>
    {
        /// <summary>
        /// Each branch returns a new, empty instance; jObject is used only to choose the class, and
        /// no property is copied from it here.
        /// </summary>
        protected override PlayableScriptBaseInstruction Create(Type objectType, JObject jObject)
        {
            // For example, {"type":"SAP_INSTRUCTION","subType":"GRID_VIEW"} yields
            // PlayableScriptSapGridView. {"type":"bogus"} gives NONE, which has no case and
            // reaches default.
            switch (GetType(jObject))
            {
                case PlayableScriptInstructionType.MANUAL: 
                    return new PlayableScriptManualInstruction();
                case PlayableScriptInstructionType.REMARK: 
                    return new PlayableScriptRemarkInstruction();
                case PlayableScriptInstructionType.DISPLAY_ONLY: 
                    return CreateDisplayOnlyInstruction(jObject);
                case PlayableScriptInstructionType.COMMAND: 
                    return new PlayableScriptCommandInstruction();
                case PlayableScriptInstructionType.PARAMETER: 
                    return new PlayableScriptParameterInstruction();
                case PlayableScriptInstructionType.WEB_INSTRUCTION: 
                    return CreateWebInstruction(jObject);
                case PlayableScriptInstructionType.SAP_INSTRUCTION:
                    // The launch mode is read from PlayerAppContext on every call, so the same
                    // JSON can yield different classes. When IsOracle is true, subType is never
                    // consulted and every SAP instruction becomes a universal documenter
                    // instruction.
                    if (LaunchModeHelper.IsOracle(PlayerAppContext.GetInstance().LaunchMode))
                        return new PlayableScriptUniversalDocumenterInstruction();

                    return CreateSapInstruction(jObject);
                case PlayableScriptInstructionType.UNIVERSAL_DOCUMENTER: 
                    return new PlayableScriptUniversalDocumenterInstruction();
                case PlayableScriptInstructionType.PIC_STEP: 
                    throw new NotImplementedException("PIC Step is currently manual instruction");
                case PlayableScriptInstructionType.RANDOM: 
                    return new PlayableScriptRandomInstruction();
                // This branch handles NONE (a missing, empty or unknown type) and any enum value
                // that has no case of its own.
                default:
                    return new PlayableScriptBaseInstruction();
            }
        }


        /// <summary>
        /// A CONTEXT subtype yields a context instruction; any other subtype, including a missing
        /// one, yields a plain display-only instruction.
        /// </summary>
        private PlayableScriptBaseInstruction CreateDisplayOnlyInstruction(JObject jObject)
        {
            if (GetSubType(jObject) == PlayableScriptInstructionSubType.CONTEXT)
            {
                return new PlayableScriptContextInstruction();
            }
            else
            {
                return new PlayableScriptDisplayOnlyInstruction();
            }
        }


        /// <summary>
        /// A missing "type" arrives here as an empty string, which is never an enum name, so the
        /// result is NONE.
        /// </summary>
        private static PlayableScriptInstructionType GetType(JObject jObject)
        {
            string typeString = GetObjectElement(jObject, "type");
            // Checking the names first keeps Enum.Parse from throwing on unknown text and from
            // accepting numbers. A JSON type of 7 reads as "7", which Parse would turn into a
            // value, but it is not a name, so it becomes NONE. The match is exact and
            // case-sensitive.
            bool isKnownType = Enum.GetNames(typeof(PlayableScriptInstructionType)).Contains(typeString);
            if (isKnownType)
            {
                return (PlayableScriptInstructionType)Enum.Parse(typeof(PlayableScriptInstructionType), typeString);
            }
            return PlayableScriptInstructionType.NONE;
        }


        /// <summary>
        /// The subtype chooses the SAP class. The same subtype names under WEB_INSTRUCTION, such as
        /// TABLE_CELL or SYSTEM_MESSAGE, map to web classes instead, so the family from "type" must
        /// be decided first.
        /// </summary>
        private static PlayableScriptBaseInstruction CreateSapInstruction(JObject jObject)
        {
            switch (GetSubType(jObject))
            {
                case PlayableScriptInstructionSubType.OPERATION:
                    return new PlayableScriptSapOperationInstruction();
                case PlayableScriptInstructionSubType.VALIDATION:
                    return new PlayableScriptSapValidationInstruction();
                case PlayableScriptInstructionSubType.SYSTEM_MESSAGE:
                    return new PlayableScriptSapSystemMessageInstruction();
                case PlayableScriptInstructionSubType.TABLE_CELL:
                    return new PlayableScriptSapCell();
                case PlayableScriptInstructionSubType.TABLE_VALIDATION_CELL:
                    return new PlayableScriptSapValidationCell();
                case PlayableScriptInstructionSubType.TREE_COLUMN:
                    return new PlayableScriptSapTreeColumn();
                case PlayableScriptInstructionSubType.TREE_NODE:
                    return new PlayableScriptSapTreeNode();
                case PlayableScriptInstructionSubType.TREE_SELECTED_ITEM:
                    return new PlayableScriptSapTreeSelectedItem();
                case PlayableScriptInstructionSubType.TOGGLE_BUTTON:
                    return new PlayableScriptSapToggleButtonInstruction();
                case PlayableScriptInstructionSubType.SCREEN:
                    return new PlayableScriptSapScreenInstruction();
                case PlayableScriptInstructionSubType.TABLE_ROW:
                    return new PlayableScriptSapRow();
                case PlayableScriptInstructionSubType.TABLE_VALIDATION_ROW:
                        return new PlayableScriptSapValidationRow();
                case PlayableScriptInstructionSubType.GRID_VIEW:
                    return new PlayableScriptSapGridView();
                case PlayableScriptInstructionSubType.TABLE_VIEW:
                    return new PlayableScriptSapTable();
                case PlayableScriptInstructionSubType.TAB:
                    return new PlayableScriptSapTab();
                case PlayableScriptInstructionSubType.TREE:
                    return new PlayableScriptSapTree();
                case PlayableScriptInstructionSubType.SELECT_ROWS:
                    return new PlayableScriptSapSelectRowsContainer();
                case PlayableScriptInstructionSubType.DESELECT_ROWS:
                    return new PlayableScriptSapDeselectRowsContainer();
                case PlayableScriptInstructionSubType.COLLAPSE_NODES:
                    return new PlayableScriptSapCollapseNodesContainer();
                case PlayableScriptInstructionSubType.EXPAND_NODES:
                    return new PlayableScriptSapExpandNodesContainer();
                case PlayableScriptInstructionSubType.SELECT_NODES:
                    return new PlayableScriptSapSelectNodesContainer();
                case PlayableScriptInstructionSubType.DESELECT_NODES:
                    return new PlayableScriptSapDeselectNodesContainer();
                case PlayableScriptInstructionSubType.SELECT_COLUMNS:
                    return new PlayableScriptSapSelectColumnsContainer();
                case PlayableScriptInstructionSubType.DESELECT_COLUMNS:
                    return new PlayableScriptSapDeselectColumnsContainer();
                case PlayableScriptInstructionSubType.GRID_SELECT_COLUMNS:
                    return new PlayableScriptSapGridSelectColumnsContainer();
                case PlayableScriptInstructionSubType.GRID_DESELECT_COLUMNS:
                    return new PlayableScriptSapGridDeselectColumnsContainer();
                case PlayableScriptInstructionSubType.GRID_COLUMN:
                    return new PlayableScriptSapGridColumn();
                case PlayableScriptInstructionSubType.FRAME:
                    return new PlayableScriptSapFrame();
                case PlayableScriptInstructionSubType.PROCESSING_ROW:
                    return new PlayableScriptSapProcessingRow();
                case PlayableScriptInstructionSubType.PROCESSING_ROW_FIELD:
                    return new PlayableScriptSapProcessingRowField();
                case PlayableScriptInstructionSubType.FOCUS_CELL:
                    return new PlayableScriptSapFocusCellInstruction();
                // This branch covers NONE and any subtype that has no SAP case, such as
                // EXPECTED_SCREEN; these become the generic SAP instruction.
                default:
                    return new PlayableScriptSapInstruction();
            }            
        }


        /// <summary>
        /// Six subtypes have web-specific classes; as in the SAP factory, the same subtype name
        /// means a different class here than under SAP_INSTRUCTION.
        /// </summary>
        private static PlayableScriptBaseInstruction CreateWebInstruction(JObject jObject)
        {
            switch (GetSubType(jObject))
            {
                case PlayableScriptInstructionSubType.SYSTEM_MESSAGE:               
                    return new PlayableScriptWebSystemMessageInstruction();
                case PlayableScriptInstructionSubType.EXPECTED_SCREEN:
                    return new PlayableScriptWebExpectedScreenInstruction();
                case PlayableScriptInstructionSubType.TABLE_CELL:
                    return new PlayableScriptWebCell();
                case PlayableScriptInstructionSubType.TABLE_ROW:
                    return new PlayableScriptWebRow();
                case PlayableScriptInstructionSubType.INIT_PARAM_FROM_ELEMENT:
                    return new PlayableScriptWebCaptureParameterFromElementInstruction();
                case PlayableScriptInstructionSubType.VALIDATE_FROM_CAPTURE:
                    return new PlayableScriptWebValidateAndCaptureParameterFromElementInstruction();
                // NONE and any subtype without a web case, such as GRID_VIEW, give the generic web
                // instruction.
                default:
                    return new PlayableScriptWebInstruction();
            }
        }


        /// <summary>
        /// Unlike GetType, this returns NONE straight away when "subType" is missing or empty,
        /// before any name lookup.
        /// </summary>
        private static PlayableScriptInstructionSubType GetSubType(JObject jObject)
        {
            string typeString = GetObjectElement(jObject, "subType");
            if (string.IsNullOrEmpty(typeString))
            {
                return PlayableScriptInstructionSubType.NONE;
            }
            // The lookup is an exact, case-sensitive match, so the ToUpper on the parse line only
            // ever receives text that already equals a name.
            bool isKnownSubType = Enum.GetNames(typeof(PlayableScriptInstructionSubType)).Contains(typeString);
            if (isKnownSubType)
            {
                return (PlayableScriptInstructionSubType)Enum.Parse(typeof(PlayableScriptInstructionSubType), typeString.ToUpper());
            }
            return PlayableScriptInstructionSubType.NONE;
        }


        /// <summary>
        /// Returns the element's text, or an empty string when the object has no properties or
        /// lacks the element. A JSON string comes back without quotes, while an object or array
        /// comes back as JSON text that matches no enum name. jObject itself must not be null,
        /// because Count is read first.
        /// </summary>
        private static string GetObjectElement(JObject jObject, string elementName)
        {
            if (jObject.Count > 0 && jObject[elementName] != null)
            {
                return jObject[elementName].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
