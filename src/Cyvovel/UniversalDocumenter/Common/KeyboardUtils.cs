using System.Windows.Forms;

namespace Cyvovel.UniversalDocumenter.Common
{
    public static class KeyboardUtils
    {
        /// <summary>
        /// Keys that type no character (Enter, Tab, arrows, function keys, ...): the marked image
        /// shows them as a key, not as typed text.
        /// </summary>
        public static bool IsImageMarkersSpecialKeys(Keys key)
        {
            Keys keyCode = key & Keys.KeyCode;
            bool isCharacter = (keyCode >= Keys.A && keyCode <= Keys.Z) ||
                               (keyCode >= Keys.D0 && keyCode <= Keys.D9) ||
                               (keyCode >= Keys.NumPad0 && keyCode <= Keys.Divide) ||
                               (keyCode >= Keys.OemSemicolon && keyCode <= Keys.Oem102) ||
                               keyCode == Keys.Space;
            return !isCharacter;
        }
    }
}
