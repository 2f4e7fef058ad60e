using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WeltaRa.PlayerData;
using Cyvovel.Player.Record;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Player;
using CyvovelPlayer.Wpf.Events;
using System.Windows.Forms;

namespace Cyvovel.Player.Recovery
{
    public class RecoveryLogic : IRecoveryLogic
    {
        public DialogResult ShowErrorOnUploadRecording(int ticketId, bool networkIssue)
        {
            bool legacy = PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelLegacyRecording;
            string uploadMessageWarning;
            // The error text depends on the ticket, whether the failure was a network issue, and
            // whether the recording model is legacy.
            string message = RecorderMgr.getInstance().GetErrorMessage(ticketId, networkIssue, legacy, out uploadMessageWarning);

            string caption = EvleVio.Localization.CyvovelStrings.ErrorWhileSavingScript;
            OpenRecoverMessageBoxEvent openRecoverDialog = new OpenRecoverMessageBoxEvent(DialogResult.None, caption, message, true, false);

            // The dialog is sent through the UI dispatcher; when called off the UI thread it runs
            // later, so the return value may still be DialogResult.None.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(openRecoverDialog);
            });
            
            return openRecoverDialog.DialogResult;
        }

        public void CreateRecoveryZipFile<T>(T request) where T : new()
        {
            RecorderMgr.getInstance().CreateRecoveryZipFile(request);
        }
    }
}
