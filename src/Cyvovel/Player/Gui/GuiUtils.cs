using System;
using System.Windows.Forms;
using NLog;

namespace Cyvovel.Player.Gui
{
    /// <summary>
    /// Helpers for the Player's WinForms windows.
    /// </summary>
    public static class GuiUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Disposes the form on its own thread; a null or disposed form is left alone and a failure
        /// is only logged.
        /// </summary>
        public static void safeDisposeForm(Form form)
        {
            try
            {
                if (form == null || form.IsDisposed)
                {
                    return;
                }
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(form.Dispose));
                }
                else
                {
                    form.Dispose();
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while disposing form " + form.Name, e);
            }
        }
    }
}
