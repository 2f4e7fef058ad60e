/*
 * Holds what locates an element whose recorded value may need correcting: its id, tag or XPath,
 * the value seen at keyup, and whether it still needs correcting.
 */
using System;

namespace WebRecorder.WebEventGeneration
{
    class ElementIdentifier
    {
        public Boolean IsNeedToBeCorrected { get; set; }
        public String CurrentValue { get; set; }
        public String ElementId { get; set; }
        public String ElementTag { get; set; }
        public String ElementXpath { get; set; }

    }
}
