/*
 * Maps a script command instruction to a command object and its parameter object, builds both,
 * runs the command and returns its result. The command type is read first. An unreadable type, or
 * one without a case, ends in a RunFailed result carrying the localized no-command message
 * formatted with the raw type value. Parameter objects are built from the instruction's variables
 * before execution, so conversion errors thrown by their constructors reach the caller as
 * exceptions rather than as a failed result.
 */
using System;
using TelraVan.Interfaces.Player;
using TelraVan.Player;
using TelraVan.Player.Commands;
using WeltaRa.Data.Enums;
using EvleVio.Localization;

namespace PlayerLogic.Commands
{
    public class CommandsFactory
    {
        /// <summary>
        /// Creates a fresh command and parameter object on every call; nothing is kept between
        /// instructions.
        /// </summary>
        public static InstructionExecutePluginResult ExecuteCommand(IPlayParameters playParameters, TelraVan.Player.PlayableScript.PlayableScriptCommandInstruction instruction)
        {
            BaseCommand command;
            CommandParams commandParams;
            CommandTypes commandType;

            try
            {
                // Reading the enum form may throw; any exception here becomes a RunFailed result
                // instead of propagating.
                commandType = instruction.CommandTypeAsEnum;
            }
            catch (Exception)
            {
                string message = string.Format(CyvovelStrings.NoCommandFound, instruction.CommandType);
                return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed, message);
            }

            switch (commandType)
            {
                case CommandTypes.SLEEP:
                    command = new WaitCommand();
                    commandParams = new WaitCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.SOUND:
                    command = new SoundCommand();
                    commandParams = new SoundCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.OPEN_URL:
                    command = new OpenUrlCommand();
                    commandParams = new OpenUrlCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.OPEN_EMAIL:
                    command = new OpenEmailCommand();
                    commandParams = new OpenEmailCommandParams(playParameters, instruction.Variables);
                    break;
                // POPUP and GET_VALUE share PopupCommand and differ only in the PopupType passed
                // in: NOTIFICATION for POPUP, ALERT for GET_VALUE.
                case CommandTypes.POPUP:
                    command = new PopupCommand();
                    commandParams = new PopupCommandParams(playParameters, instruction.Variables, PopupType.NOTIFICATION);
                    break;
                case CommandTypes.GET_VALUE:
                    command = new PopupCommand();
                    commandParams = new PopupCommandParams(playParameters, instruction.Variables, PopupType.ALERT);
                    break;
                case CommandTypes.RUN_SCRIPT:
                    command = new RunScriptCommand();
                    commandParams = new RunScriptCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.SCRIPT_BLOCK:
                    command = new ScriptBlockCommand();
                    commandParams = new ScriptBlockCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.SKIP_NEXT_INSTRUCTION:
                    command = new SkipNextInstructionCommand();
                    commandParams = new SkipNextInstructionParams(playParameters, instruction.Variables);
                    break;

                case CommandTypes.VALIDATE:
                    command = new ValidateCommand();
                    commandParams = new ValidateCommandParams(playParameters, instruction.Variables);
                    break;
                // Enum values without a case here fail the same way as an unreadable type.
                default: 
                    return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed, string.Format(CyvovelStrings.NoCommandFound, instruction.CommandType));
            }

            // Each command type-checks the parameters it receives, so the pairs above must stay
            // matched.
            return command.Execute(commandParams);

        }


    }
}
