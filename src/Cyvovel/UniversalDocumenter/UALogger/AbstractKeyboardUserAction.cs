/*
 * Adds the optional caret position and the typed value shared by the keyboard actions.
 */
using System;
using System.Drawing;

namespace Cyvovel.UniversalDocumenter.UALogger
{
    [Serializable]
    public abstract class AbstractKeyboardUserAction : AbstractUserAction
    {
        public virtual Point? CurretPosition { get; set; }

        public virtual string Value { get; set;  }
    }
}
