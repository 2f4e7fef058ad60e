/*
 * A recorded mouse event carrying its mouse action type, raw screenshot path strings and raw event
 * details. The abstract image names are served from the raw strings. ReportGenerator turns it into
 * a MouseAction, copying the type, coordinates, time stamp and window title.
 */
using System;
using System.Security.Cryptography;
using Cyvovel.Model;

namespace Cyvovel.UniversalDocumenter.UALogger
{
    [Serializable]
    public class MouseUserAction : AbstractUserAction, IRawUserAction
    {
        /// <summary>
        /// Identifies the type of mouse user performed.
        /// </summary>
        public MouseActionTypeEnum EMouseUserActionType { get; set; }

        public string ImageBeforeRaw { get; set; }
        public string ImageAfterRaw { get; set; }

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
             // Only the mouse action type is added to the base ToString output.
             return  "EMouseUserActionType= " + EMouseUserActionType.ToString();
        }
    }
}
