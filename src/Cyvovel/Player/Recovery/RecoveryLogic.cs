/*
 * Shows the error dialog for a failed recording upload and passes recovery zip creation on to the
 * recorder manager. The error text comes from RecorderMgr. It takes the ticket, whether the
 * failure was a network issue, and whether the current recording is a legacy one. The dialog is
 * raised as a messenger event on the UI thread, and the result is read back from that same event
 * object.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WeltaRa.PlayerData;
using Cyvovel.Player.Record;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Player;
using CyvovelPlayer.Wpf.Events;
using System;
using System.Windows.Forms;

namespace Cyvovel.Player.Recovery
{
    public class RecoveryLogic : IRecoveryLogic
    {
        public DialogResult ShowErrorOnUploadRecording(int ticketId, bool networkIssue)
        {
            // Legacy recordings may get different error text, so this type test is passed on to
            // GetErrorMessage.
            bool legacy = PlayerAppContext.GetInstance().ModelSpecificRecording is CyvovelLegacyRecording;
            string uploadMessageWarning;
            string message = RecorderMgr.getInstance().GetErrorMessage(ticketId, networkIssue, legacy, out uploadMessageWarning);

            string caption = EvleVio.Localization.CyvovelStrings.ErrorWhileSavingScript;
            // The event starts with DialogResult.None. If the receiver leaves it unchanged, that
            // is the value returned.
            OpenRecoverMessageBoxEvent openRecoverDialog = new OpenRecoverMessageBoxEvent(DialogResult.None, caption, message, true, false);

            // The dialog is sent through the UI dispatcher and this call waits for it to complete,
            // so the return value reflects the user's choice.
            DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
            {
                Messenger.Default.Send(openRecoverDialog);
            }));
            
            return openRecoverDialog.DialogResult;
        }

        /// <summary>
        /// Hands the request to RecorderMgr unchanged. The new() constraint only requires T to have
        /// a public parameterless constructor.
        /// </summary>
        public void CreateRecoveryZipFile<T>(T request) where T : new()
        {
            RecorderMgr.getInstance().CreateRecoveryZipFile(request);
        }
    }
}
