/*
 * One recorded key press: key code, modifier state, raw screenshot paths, raw event details and a
 * list of rectangles. The typed value and caret position come from the keyboard base.
 * ReportGenerator turns it into a KeyPressedAction, using Value as the key text and KeyCode to
 * decide the special-key flag.
 */
using System;
using WeltaRa.Utils.win;
using System.Windows.Forms;

namespace Cyvovel.UniversalDocumenter.UALogger
{
    [Serializable]
    public class SingleKeyUserAction : AbstractKeyboardUserAction, IRawUserAction
    {
        public string ImageBeforeRaw { get; set; }
        public string ImageAfterRaw { get; set; }

        public System.Collections.Generic.List<System.Drawing.Rectangle> BaDiffRectangles { get; set; }

        public Keys KeyCode { get; set; }
        public Keys ModifierKeysState { get; set; }
        public override string ImageBefore
        {
            get { return ImageBeforeRaw; }
        }

        public override string ImageAfter
        {
            get { return ImageBeforeRaw; }
        }

        public RawEventDetails RawEventDetails { get; set; }

        protected override String SpecificToString()
        {
            // An empty CurretPosition prints as an empty string, since ToString on a nullable
            // without a value returns "".
            return "Value=" + Value + ", CurretPosition=" + CurretPosition.ToString();
        }
    }
}
