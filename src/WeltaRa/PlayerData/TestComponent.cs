using System;
using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// Base of every recorded screen element of a step (fields, table and grid cells, text
    /// edits, trees, list rows): how it is found on the screen and how its value is treated.
    /// Equality is by reference, so components serve as dictionary keys of the run results.
    /// </summary>
    public class TestComponent
    {
        private List<int> sapTypes = new List<int>();
        private List<string> containers = new List<string>();

        public string Name { get; set; }

        public string Id { get; set; }

        public string IdentifierPrefix { get; set; }

        public string IdentifierSuffix { get; set; }

        public int Index { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// The value as recorded, or as replaced for the run (e.g. by a data set).
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The recorded value once Value was replaced for the run; null while it was not.
        /// </summary>
        public string OriginalValue { get; set; }

        public string CorrelationKey { get; set; }

        public bool IsCorrelationFromOutput { get; set; }

        public bool IsDateField { get; set; }

        public bool IsTimeField { get; set; }

        public bool IsToday { get; set; }

        public bool IsParameter { get; set; }

        public string ParameterName { get; set; }

        /// <summary>
        /// The full date text, read only for date fields.
        /// </summary>
        public string DateFullStr { get; set; }

        /// <summary>
        /// True when this component continues the one before it (same label), so both form one
        /// composite field.
        /// </summary>
        public bool IsContinue { get; set; }

        public bool IsWhitelisted { get; set; }

        public TestStepCompositeField CompositeField { get; set; }

        public TestStep TestStep { get; set; }

        public List<int> SapTypes
        {
            get { return sapTypes; }
        }

        public List<string> Containers
        {
            get { return containers; }
        }

        public override string ToString()
        {
            return GetType().Name + " [name=" + Name + ", id=" + Id + ", label=" + Label + "]";
        }
    }
}
