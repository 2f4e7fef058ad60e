/*
 * Defines three enums that describe recorded web steps: how an element is located, which action is
 * replayed on it, and which selector strategy produced the locator. Each enum carries a
 * JsonConverter attribute, so Newtonsoft.Json reads and writes these values through the named
 * converter instead of its default enum handling. No member has an explicit number, so each takes
 * its position counted from zero.
 */
using Newtonsoft.Json;
using TelraVan.Extensions;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// A custom converter handles JSON reading and writing, so a rename must be mirrored in that
    /// converter.
    /// </summary>
    [JsonConverter(typeof(PlayableScriptMustBeRunWithConverter))]
    public enum MustBeRunWith
    {
        /// <summary>
        /// DUMMY is member zero, so it is the value of any MustBeRunWith field left unset; counting
        /// on from it, XPATH is 1 and CURRENT_FOCUS is 13.
        /// </summary>
        DUMMY,
        XPATH,
        CSS,
        ID,
        NAME,
        TAG_NAME,
        CLASS_NAME,
        LINK_TEXT,
        PARTIAL_LINK_TEXT,
        TYPE_AND_NAME,
        JAVA_SCRIPT,
        LABEL,
        LOCATION,
        CURRENT_FOCUS,
    }

    /// <summary>
    /// Serialized through a Newtonsoft converter; keep member names in line with it.
    /// </summary>
    [JsonConverter(typeof(PlayableScriptWebActionTypeNewtonsoftConverter))]
    public enum PlayableScriptWebActionType
    {
        /// <summary>
        /// SPECIAL_KEY takes value zero and is therefore what a default PlayableScriptWebActionType
        /// holds, which is not the same as DO_NOTHING at 6.
        /// </summary>
        SPECIAL_KEY,
        ENTER,
        CLICK,
        TAB,
        KEY,
        SELECT,
        DO_NOTHING,
        REFRESH_PAGE,
        RIGHT_CLICK,
        DOUBLE_CLICK,
        HOVER,
        /// <summary>
        /// Unlike its neighbours this name is in mixed case, and Enum.ToString and Enum.Parse use
        /// it exactly as written.
        /// </summary>
        AutoValidation,
        OPEN_URL,
    }

    /// <summary>
    /// Serialized through a custom converter; stored scripts refer to these names, so renaming one
    /// breaks loading.
    /// </summary>
    [JsonConverter(typeof(PlayableScriptSelectorTypeConverter))]
    public enum SelectorType
    {
        /// <summary>
        /// DUMMY at zero is the default SelectorType, and the count runs on to LOCATION at 61;
        /// inserting a member anywhere but the end shifts the number of every later one.
        /// </summary>
        DUMMY,
        ID,
        TAG,
        TAG_WITH_ID,
        TAG_WITH_LOCATOR,
        TAG_TEXT_AND_ATTRIBUTE,
        TAG_TEXT_AND_CLASS_NAME,
        TAG_AND_CLASS_NAME,
        TAG_AND_ATTRIBUTE,
        ATTRIBUTE_WITH_ID,
        ATTRIBUTE_WITH_LOCATOR,
        ATTRIBUTE_WITH_TAG_COMPARISION_LOCATOR,
        CLASS_WITH_ID,
        CLASS_WITH_LOCATOR,
        CLASS_WITH_TAG_COMPARISION_LOCATOR,
        TEXT_WITH_LOCATOR,
        TEXT_WITH_TAG_COMPARISION_LOCATOR,
        /// <summary>
        /// FROM_RULE, FROM_AI and FROM_USER record where the selector came from.
        /// </summary>
        FROM_RULE,
        INPUT_TEXT_ID_TAG_CLASSES,
        INPUT_TEXT_ID_TAG,
        INPUT_TEXT_ID_CLASSES,
        INPUT_TEXT_ID,
        INPUT_TEXT_FULL_XPATH_CLASSES,
        INPUT_TEXT_FULL_XPATH,
        INPUT_TEXT_COMPONENT_XPATH_CLASSES,
        LIST_TAG_ATTRIBUTES_TEXT,
        LIST_TAG_CLASSES_TEXT,
        LIST_CLOSEST_TO_ELEMENT_XPATH_ATTRIBUTES_TEXT,
        LIST_CLOSEST_TO_ELEMENT_XPATH,
        LIST_CLOSEST_TO_ELEMENT_XPATH_ATTRIBUTES,
        LIST_CLOSEST_TO_ELEMENT_XPATH_CLASSES,
        LIST_CLOSEST_TO_ELEMENT_XPATH_CLASSES_TEXT,
        LIST_FULL_XPATH,
        LIST_FULL_XPATH_CLASSES_TEXT,
        LIST_FULL_XPATH_ATTRIBUTES_TEXT,
        LIST_FULL_XPATH_ATTRIBUTES,
        LIST_FULL_XPATH_CLASSES,
        ANY_ELEMENT_ID_TAG_ATTRIBUTES,
        ANY_ELEMENT_ID_TAG_CLASSES,
        ANY_ELEMENT_FULL_XPATH_TEXT,
        ANY_ELEMENT_FULL_XPATH,
        ANY_ELEMENT_FULL_XPATH_ATTRIBUTES,
        ANY_ELEMENT_FULL_XPATH_CLASSES,
        ANY_ELEMENT_CLOSEST_TO_ELEMENT_XPATH_TEXT,
        ANY_ELEMENT_CLOSEST_TO_ELEMENT_XPATH_ATTRIBUTES,
        ANY_ELEMENT_CLOSEST_TO_ELEMENT_XPATH_CLASSES,
        ANY_ELEMENT_TAG_ATTRIBUTE_TEXT,
        ANY_ELEMENT_TAG_CLASSES_TEXT,
        ANY_ELEMENT_TAG_TEXT,
        ANY_ELEMENT_TAG_ATTRIBUTES,
        ANY_ELEMENT_TAG_CLASSES,
        ANY_ELEMENT_ID,
        ANY_ELEMENT_ID_TAG,
        ESCAPE,
        FROM_USER,
        HREF_ATTRIBUTE,
        TYPE_AND_NAME,
        FROM_AI,
        JAVA_SCRIPT_AI,
        LABEL,
        FROM_SAP_GUI,
        LOCATION
    }
}
