using System;
using WeltaRa.Api.Ifc;
using WeltaRa.Data;
using WeltaRa.Data.Enums;

namespace Cyvovel.Player.Runner
{
    /// <summary>
    /// Gives the windows the active run through IActiveGuiRunner; each call goes to the runner that
    /// is active at the time of the call.
    /// </summary>
    public class ActiveGuiRunnerWrapper : IActiveGuiRunner
    {
        public void TerminateRun()
        {
            GuiRunner.ActiveRunner.TerminateRun();
        }

        public int OnOpenDefect(DefectData defect, LaunchMode launchMode)
        {
            return GuiRunner.ActiveRunner.GuiRunnerCallback.OnOpenDefect(GuiRunner.ActiveRunner.Context, defect, launchMode);
        }

        public String GetNextUid()
        {
            return GuiRunner.ActiveRunner.Context.NextUid;
        }
    }
}
