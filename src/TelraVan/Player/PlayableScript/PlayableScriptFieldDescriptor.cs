/*
 * Describes a screen field by technical name, label, GUI id and value, with a one-line text form.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    public class PlayableScriptFieldDescriptor
    {
        public string TechName { get; set; }
        public string Label { get; set; }
        public string GuiID { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            // String.Format prints a null value as empty text.
            return String.Format("TechName:{0} Label:{1}  GuiID:{2} Value:{3}", TechName, Label, GuiID, Value);
        }
    }
}
