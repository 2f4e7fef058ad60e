using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A row of a list-processing screen (a classic SAP list) with its fields and the scroll
    /// position it was at.
    /// </summary>
    public class TestListProcessingRow : TestComponent
    {
        private List<TestListProcessingField> fields = new List<TestListProcessingField>();

        public int VerticalScrollPosition { get; set; }

        public int HorizontalScrollPosition { get; set; }

        public List<TestListProcessingField> Fields
        {
            get { return fields; }
        }
    }

    /// <summary>
    /// A field of a list-processing row.
    /// </summary>
    public class TestListProcessingField : TestComponent
    {
    }
}
