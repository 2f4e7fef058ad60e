/*
 * Tag and type tests on element strings, compared case-insensitively through lower invariant text.
 * Each test returns false when an argument it needs is null or empty, instead of throwing.
 * IsPasswordInput combines the input and password tests with the player's KEY action type.
 */
using TelraVan.Player.PlayableScript;

namespace TelraVan.WebRecorder
{
    public static class HtmlStringHelper
    {

        public const string ImageTag = "img";
        public const string ATag = "a";
        public const string DivTag = "div";
        public const string SpanTag = "span";
        public const string InputTag = "input";
        public const string PasswordType = "password";
        public const string UlTag = "ul";

        public static bool IsInput(string elementTagName)
        {
            return string.IsNullOrEmpty(elementTagName) ? false : elementTagName.ToLowerInvariant() == InputTag;

        }

        public static bool IsInputText(string elementTagName, string elementType)
        {

            return string.IsNullOrEmpty(elementType) || string.IsNullOrEmpty(elementTagName) ? false : elementType.ToLowerInvariant() == "text" && elementTagName.ToLowerInvariant() == InputTag;

        }

        public static bool IsInputRadioButton(string elementTagName, string elementType)
        {
            return string.IsNullOrEmpty(elementType) || string.IsNullOrEmpty(elementTagName) ? false : elementType.ToLowerInvariant() == "radio" && elementTagName.ToLowerInvariant() == InputTag;

        }

        public static bool IsInputElement(string elementTagName)
        {
            return string.IsNullOrEmpty(elementTagName) ? false : elementTagName.ToLowerInvariant() == InputTag.ToLowerInvariant();
        }

        public static bool IsPasswordElement(string elementType)
        {
            return string.IsNullOrEmpty(elementType) ? false : elementType.ToLowerInvariant() == PasswordType.ToLowerInvariant();
        }

        /// <summary>
        /// All three conditions are required: an input tag, a password type and a KEY action. Any
        /// other action type gives false even on a password box.
        /// </summary>
        public static bool IsPasswordInput(string elementTagName, string elementType, PlayableScriptWebActionType actionType)
        {
            return IsInputElement(elementTagName) && IsPasswordElement(elementType) && actionType == PlayableScriptWebActionType.KEY;
        }

        /// <summary>
        /// This is a substring test, so any path containing /ul, such as /html/body/ul[2]/li[1],
        /// returns true.
        /// </summary>
        public static bool IsInUlElement(string elementXpath)
        {
            return string.IsNullOrEmpty(elementXpath) ? false : elementXpath.Contains("/ul");
        }

    }
}
