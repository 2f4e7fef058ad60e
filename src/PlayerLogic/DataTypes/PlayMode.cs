using System.ComponentModel;

namespace PlayerLogic.DataTypes
{
    /// <summary>
    /// Represents current play mode: instruction, step, section or full script
    /// </summary>
    public enum PlayMode
    {        
        /// <summary>
        /// The Description text supplies display names. The underlying values follow declaration
        /// order, from 0 for SCRIPT to 3 for INSTRUCTION.
        /// </summary>
        [DescriptionAttribute("Script")]
        SCRIPT,
        [DescriptionAttribute("Section")]
        SECTION,
        [DescriptionAttribute("Step")]
        STEP,
        [DescriptionAttribute("Instruction")]
        INSTRUCTION
    }
}
