using System.Collections.Generic;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Finds the table that holds the event node (CurrentTableXpath, relative to that node) and
    /// the labels that describe it.
    /// </summary>
    public class TableIdentifier
    {
        public string CurrentTableXpath { get; set; }
        public List<LabelPath> Labels { get; set; }
    }
}
