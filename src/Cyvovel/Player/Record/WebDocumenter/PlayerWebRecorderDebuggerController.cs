/*
 * Web recorder debugger controller for the player that always runs in auto-start mode and hands
 * each new action to the base handler on its own thread.
 */
using System.Threading;
using TelraVan.WebRecorder;
using WebRecorder;
using WebRecorderStandaloneUI;

namespace Cyvovel.Player.Record.WebDocumenter
{
    public class PlayerWebRecorderDebuggerController : WebRecorderDebuggerController
    {
        public PlayerWebRecorderDebuggerController(WebRecorder.WebRecorder webRecorder)
        {
            WebRecorder = webRecorder;
        }

        public override void HandleNewAction(Triple<TelraVan.WebRecorder.Model.WebAction, int, string> webActionInStep)
        {
            // Each action gets a new thread and this method returns at once, so the caller is not
            // blocked, and base handling of two actions may run concurrently or finish out of
            // order.
            var t = new Thread((unused) => base.HandleNewAction(webActionInStep));
            t.Start();
        }

        public override bool IsAutoStartMode()
        {
            return true;
        }

        public override void CleanOldData()
        {
        }
    }
}
