using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// Consecutive components of a step that share one label and are shown as one field.
    /// </summary>
    public class TestStepCompositeField
    {
        private List<TestComponent> fields = new List<TestComponent>();

        public string Label { get; set; }

        public List<TestComponent> Fields
        {
            get { return fields; }
        }
    }
}
