/*
 * Plays a sound chosen by the FileType parameter, dispatching to a wav, beep or mp3 handler.
 * Execute compares FileType in lower case, so WAV and wav match. An unrecognized type leaves
 * success false and yields RunFailed, as do parameters of another type.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// Plays beep sound
    /// </summary>
    public class SoundCommand : BaseCommand
    {
        [DllImport("winmm.dll")]
        private static extern long mciSendString(string lpstrCommand, StringBuilder lpstrReturnString, int uReturnLength, int hwndCallback);

        private bool PlayMP3(SoundCommandParams sParams)
        {
            return true;
        }

        private bool PlayWav(SoundCommandParams sParams)
        {
            // SoundUrl is passed to SoundPlayer as its location, a file path or URL; PlaySync
            // blocks the instruction until playback finishes.
            var player = new System.Media.SoundPlayer(sParams.SoundUrl);
            player.PlaySync();
            player.Stop();
            return true;
        }

        private bool PlayBeep(SoundCommandParams sParams)
        {            
            // Console.Beep plays the default beep; SoundUrl is ignored for this type.
            Console.Beep();
            return true;
        }

        public override InstructionExecutePluginResult Execute(CommandParams commandParams)
        {
            bool success = false;
            if (commandParams is SoundCommandParams)
            {
                SoundCommandParams sParams = (SoundCommandParams) commandParams;
                // A null FileType throws NullReferenceException here, since ToLower is called
                // before any comparison.
                if ("mp3".Equals(sParams.FileType.ToLower()))
                {
                    success = PlayMP3(sParams);
                }
                else if ("wav".Equals(sParams.FileType.ToLower()))
                {
                    success = PlayWav(sParams);
                }
                else if ("beep".Equals(sParams.FileType.ToLower()))
                {
                    success = PlayBeep(sParams);
                }
            }

            if (false == success)
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.RunFailed);
            }            
            return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
        }
    }

    public class SoundCommandParams : CommandParams
    {
        public SoundCommandParams(
            TelraVan.Interfaces.Player.IPlayParameters playParameters, 
            System.Collections.Generic.List<PlayableScriptVariable> variables)
            : base(playParameters, variables)
        {
        }

        public string SoundUrl { get; set; }
        public string FileType { get; set; }
    }
}
