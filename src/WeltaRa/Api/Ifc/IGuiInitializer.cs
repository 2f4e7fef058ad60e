/*
 * Starts a run from a context; foreground and background termination are separate calls.
 */
namespace WeltaRa.Api.Ifc
{
    public interface IGuiInitializer
    {
        IGuiInitializerResult InitRun(IGuiInitializerContext context);
        void TerminateRunForeground();
        void TerminateRunBackground();
    }
}
