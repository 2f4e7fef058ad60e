using TelraVan.Interfaces.Player;
using System.Collections.Generic;
using System.Linq;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Flattens a tree of instructions into one list for playback, in depth-first pre-order: each
    /// instruction comes before its children.
    /// </summary>
    public class FlatSortedInstructionsListBuilder : IFlatSortedInstructionsListBuilder {

        public List<PlayableScriptBaseInstruction> Build(List<PlayableScriptBaseInstruction> instructions) {
            return BuildAllInstructionList(instructions);
        }

        /// <summary>
        /// Top-level order is kept as given; only children inside each container are sorted by
        /// InstructionIndex. An empty list gives an empty result.
        /// </summary>
        private List<PlayableScriptBaseInstruction> BuildAllInstructionList(List<PlayableScriptBaseInstruction> instructions) {
            //a list with temp order by instruction index in each step (step & all containers inside step)
            var sortedInstructionsTempList = new List<PlayableScriptBaseInstruction>();
            foreach (PlayableScriptBaseInstruction instruction in instructions) {
                sortedInstructionsTempList.Add(instruction);
                // Children are inserted right after their container, so a container's whole
                // subtree stays contiguous before the next sibling.
                AddInstructionsInContainerByOrder(instruction, sortedInstructionsTempList);
            }
            return sortedInstructionsTempList;
        }

        /// <summary>
        /// Recursion function for inserting instruction into a list with temp order by instruction index in each step (step & all containers inside step)
        /// </summary>
        /// <param name="instruction">the instruction to sort</param>
        /// <param name="allInstructionsList">the all instruction list</param>
        private void AddInstructionsInContainerByOrder(PlayableScriptBaseInstruction instruction, List<PlayableScriptBaseInstruction> allInstructionsList) {
            // Changes the input: each InstructionsSet is replaced by a sorted copy and
            // ParentContainer is set on every child.
            var container = instruction;
            if (null == container.InstructionsSet || container.InstructionsSet.Count == 0) {
                return;
            }
            // Ties on InstructionIndex keep their recorded order, since OrderBy is a stable sort.
            container.InstructionsSet = container.InstructionsSet.OrderBy(x => x.InstructionIndex).ToList();
            foreach (PlayableScriptBaseInstruction subInstruction in container.InstructionsSet) {
                allInstructionsList.Add(subInstruction);
                // Set before recursing so any nested child can already walk up to this container.
                subInstruction.ParentContainer = container;
                AddInstructionsInContainerByOrder(subInstruction, allInstructionsList);
            }
        }

    }
}
