using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A message SAP showed in the status bar: its id (message class), number, text, the screen
    /// it came from, and its parameters keyed by their slot (0 to 7).
    /// </summary>
    public class SapMessage
    {
        private Dictionary<int, string> parameters = new Dictionary<int, string>();

        public string Id { get; set; }

        public string Number { get; set; }

        public string Text { get; set; }

        public string Program { get; set; }

        public string Transaction { get; set; }

        public int Screen { get; set; }

        public Dictionary<int, string> Parameters
        {
            get { return parameters; }
        }

        public override string ToString()
        {
            return Id + " " + Number + ": " + Text;
        }
    }
}
