/*
 * Drives a GUI run. Run takes the init context and a callback that receives progress events. Other
 * members switch the project or MyTest context, stop recording with save and pause flags, add a
 * manual step from a control, or close the application.
 */
using System;
using WeltaRa.Data.Enums;
using System.Windows.Forms;

namespace WeltaRa.Api.Ifc
{
    public interface IGuiRunner
    {
        IGuiInitializerResult Run(IGuiInitializerContext initContext, IGuiRunnerCallback runnerCallback);
        void SwitchProject(LaunchBy launchBy, IMyTestInitContext myTestContext);
        void SwitchMyTestContext(IMyTestInitContext myTestInitContext, LaunchMode launchMode);
        void CloseApplication();
        void StopRecording(Boolean save, Boolean toPause);
        void AddManualStep(Control control, Action actionWhenDone);
    }
}
