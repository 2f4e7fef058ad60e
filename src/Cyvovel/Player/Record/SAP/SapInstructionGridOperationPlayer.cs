/*
 * Plays a grid operation in two steps. It first collects the instruction's direct cell children
 * into the FocusedCells list of its table data. It then hands the instruction and step context to
 * the shared operation player, which produces the result. The list is rebuilt on each play. When
 * the instruction has no table data, no list is built and the instruction is still passed on.
 */
using System.Collections.Generic;
using TelraVan.Player.PlayableScript;
using PlayerLogic;
using EvleVio.Localization;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player;
using WeltaRa.Data.Enums;

namespace Cyvovel.Player.Record.SAP
{
    /// <summary>
    /// players of grid operation, such as Sort, Filter, Calculate
    /// </summary>
    public class SapInstructionGridOperationPlayer : ISapInstructionGridOperationPlayer
    {
        private readonly SapInstructionOperationPlayer sapInstructionOperationPlayer;

        public SapInstructionGridOperationPlayer(SapInstructionOperationPlayer sapInstructionOperationPlayer)
        {
            this.sapInstructionOperationPlayer = sapInstructionOperationPlayer;
        }

        public InstructionExecutePluginResult PlayInstructionSet(PlayableScriptSapInstruction sapInstructionContainer, PlayableScriptSapStepContext stepContext)
        {
            var operationInstruction = sapInstructionContainer as PlayableScriptSapOperationInstruction;
            InitFocusedCells(operationInstruction);

            return sapInstructionOperationPlayer.PlayInstruction(operationInstruction, stepContext);
        }

        private static void InitFocusedCells(PlayableScriptSapOperationInstruction instruction)
        {
            if (instruction.TableData == null)
            {
                return;
            }

            instruction.TableData.FocusedCells = new List<PlayableScriptSapCell>();
            // Only direct children are scanned, one level higher than the focus-cell player looks,
            // and non-cell children are skipped.
            foreach (PlayableScriptBaseInstruction focuseCellInstruction in instruction.InstructionsSet)
            {
                PlayableScriptSapCell cell = focuseCellInstruction as PlayableScriptSapCell;
                if (cell != null)
                {
                    instruction.TableData.FocusedCells.Add(cell);
                }
            }
        }
    }
}
