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
        public static InstructionExecutePluginResult ExecuteCommand(IPlayParameters playParameters, TelraVan.Player.PlayableScript.PlayableScriptCommandInstruction instruction)
        {
            BaseCommand command;
            CommandParams commandParams;
            CommandTypes commandType;

            try
            {
                commandType = instruction.CommandTypeAsEnum;
            }
            catch (Exception)
            {
                string message = string.Format(CyvovelStrings.NoCommandFound, instruction.CommandType);
                return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed, message);
            }

            switch (commandType)
            {
                case CommandTypes.COMMAND_WAIT:
                    command = new WaitCommand();
                    commandParams = new WaitCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.COMMAND_SOUND:
                    command = new SoundCommand();
                    commandParams = new SoundCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.COMMAND_RUN_URL:
                    command = new OpenUrlCommand();
                    commandParams = new OpenUrlCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.COMMAND_RUN_EMAIL:
                    command = new OpenEmailCommand();
                    commandParams = new OpenEmailCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.COMMAND_RUN_POPUP_NOTIFICATION:
                    command = new PopupCommand();
                    commandParams = new PopupCommandParams(playParameters, instruction.Variables, PopupType.NOTIFICATION);
                    break;
                case CommandTypes.COMMAND_RUN_POPUP_ALERT:
                    command = new PopupCommand();
                    commandParams = new PopupCommandParams(playParameters, instruction.Variables, PopupType.ALERT);
                    break;
                case CommandTypes.COMMAND_RUN_SCRIPT:
                    command = new RunScriptCommand();
                    commandParams = new RunScriptCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.COMMAND_RUN_JAVASCRIPT_BLOCK:
                    command = new ScriptBlockCommand();
                    commandParams = new ScriptBlockCommandParams(playParameters, instruction.Variables);
                    break;
                case CommandTypes.COMMAND_SKIP_NEXT_INSTRUCTION:
                    command = new SkipNextInstructionCommand();
                    commandParams = new SkipNextInstructionParams(playParameters, instruction.Variables);
                    break;

                case CommandTypes.COMMAND_VALIDATE:
                    command = new ValidateCommand();
                    commandParams = new ValidateCommandParams(playParameters, instruction.Variables);
                    break;
                default: 
                    return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed, string.Format(CyvovelStrings.NoCommandFound, instruction.CommandType));
            }

            return command.Execute(commandParams);

        }


    }
}
