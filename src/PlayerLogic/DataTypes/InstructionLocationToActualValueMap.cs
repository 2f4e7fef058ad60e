using System.Collections.Generic;
using TelraVan.Player;

namespace PlayerLogic.DataTypes
{
    /// <summary>
    /// Contains an instruction and its actual value
    /// </summary>
    public class InstructionLocationToActualValueMap
    {
        /// <summary>
        /// Forms a tree: each node can hold the values of its sub-instructions.
        /// </summary>
        public PlayLocation InstructionPlayLocation { get; set; }
        public string ActualValue { get; set; }
        /// <summary>
        /// This list is not initialized here and may be null for leaf nodes.
        /// </summary>
        public List<InstructionLocationToActualValueMap> SubInstructionsActualValuesMap { get; set; }
    }
}
