using System.Collections.Generic;
using TelraVan.Player.PlayableScript;

namespace Cyvovel.Player.Record.SAP
{
    public partial class SapInstructionGridSelectColumnPlayer
    {
        /// <summary>
        /// The columns of a select or deselect container are its instruction set; isSelect names
        /// the kind of container the set is read from. An empty container gives an empty list.
        /// </summary>
        private List<PlayableScriptBaseInstruction> GetInstructionSetColumnByType(PlayableScriptSapInstruction instruction, bool isSelect)
        {
            bool isSelectContainer = instruction is PlayableScriptSapGridSelectColumnsContainer;
            if (isSelectContainer != isSelect || instruction.InstructionsSet == null)
            {
                return new List<PlayableScriptBaseInstruction>();
            }
            return instruction.InstructionsSet;
        }
    }
}
