using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// Which screen a step is on: transaction, program, screen number and description, the
    /// active tabs and toggle buttons.
    /// </summary>
    public class TestStepScreenData
    {
        private List<string> activeTabs = new List<string>();
        private List<TestToggleButtonField> toggleButtons = new List<TestToggleButtonField>();

        public string Transaction { get; set; }

        public string TransactionDescription { get; set; }

        public string ProgramName { get; set; }

        public int ScreenNumber { get; set; }

        public string ScreenDescription { get; set; }

        /// <summary>
        /// True when the step goes on with the transaction of an earlier step.
        /// </summary>
        public bool ContinuedTransaction { get; set; }

        public List<string> ActiveTabs
        {
            get { return activeTabs; }
        }

        public List<TestToggleButtonField> ToggleButtons
        {
            get { return toggleButtons; }
        }
    }
}
