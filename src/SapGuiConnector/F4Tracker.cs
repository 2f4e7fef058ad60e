/*
 * Tracks one F4 value-help step in a SAP GUI session. It opens when a command batch sends the F4
 * virtual key while the focused component is a GuiCTextField, and it closes when the session is
 * back on the program and screen number recorded at that moment. For each step, call
 * CheckForF4StartPoint before IsF4EndPoint. The start check records the field id, program and
 * screen, and the end check compares the session against them. The field id can still be read
 * after the section closes, until the next start check clears it.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SAPFEWSELib;

namespace SapGuiConnector
{
    public class F4Tracker
     {
        private Boolean isWithinF4Section;
        private String f4Prog;
        private int f4Screen;
        private String f4FieldId;

        public F4Tracker()
        {
        }

        public void CheckForF4StartPoint(String focusedCompId, Array commandArray, GuiSession session)
        {
            Boolean foundF4 = false;
            // Values are cleared only while no section is open, so an open section keeps its
            // recorded field, program and screen across calls.
            if (!this.isWithinF4Section)
            {
                this.f4FieldId = null;
                this.f4Prog = null;
                this.f4Screen = 0;
            }
            if (!this.isWithinF4Section && !String.IsNullOrEmpty(focusedCompId) && commandArray != null)
            {
                foreach (object item in commandArray)
                {
                    // Each entry is cast to an array with the command name at index 1 and its
                    // argument at index 2, so entries shorter than three are skipped.
                    Array singleCommand = (Array)item;
                    if (singleCommand.Length >= 3)
                    {
                        String commandKey = Conversions.ToString(singleCommand.GetValue(1));
                        if (String.Equals("sendVKey", commandKey) && Operators.ConditionalCompareObjectEqual(singleCommand.GetValue(2), SapGuiConsts.F4_VKEY, false))
                        {// the VKey is equal to 4/F4
                            // Only the focused component is checked, not a target named in the
                            // command, and the loop stops at the first match.
                            GuiComponent guiComp = session.FindById(focusedCompId);
                            if (guiComp != null && guiComp is GuiCTextField)
                            {
                                foundF4 = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (foundF4)
            {
                this.isWithinF4Section = true;
                this.f4FieldId = focusedCompId;
                // Program and screen are read from the session as they are when this method runs.
                this.f4Prog = session.Info.Program;
                this.f4Screen = session.Info.ScreenNumber;
            }

        }

        public Boolean IsF4EndPoint(GuiSession session)
        {
            Boolean foundEndPoint = false;
            if (this.isWithinF4Section)
            {
                // Object.Equals also compares correctly when either program name is null.
                Boolean progMatch = Object.Equals(this.f4Prog, session.Info.Program);
                Boolean screenMatch = this.f4Screen == session.Info.ScreenNumber;
                if (progMatch && screenMatch)
                {
                    foundEndPoint = true;
                }
            }
            
            if (foundEndPoint)
            {
                // Closing the section lets the next CheckForF4StartPoint clear the stored values
                // and look for a new F4.
                this.isWithinF4Section = false;
            }
          
            return foundEndPoint;
        }

        public String GetF4FieldId()
        {
            return this.f4FieldId;
        }

        public String GetIsWithinF4Section()
        {
            // The Visual Basic conversion gives "True" or "False".
            return Conversions.ToString(this.isWithinF4Section);
        }
    }
}
