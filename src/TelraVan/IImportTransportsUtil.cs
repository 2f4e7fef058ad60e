/*
 * Contract for the helpers behind a transports import: choosing a SAP session through a dialog
 * callback, checking a system by index, validating the result file through an IDatFileReader,
 * reporting through a text setter, parsing system and last-sync-date JSON, and deciding on
 * close-and-exit.
 */
using WeltaRa.PlayerData;
using TelraVan.Interfaces;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelraVan
{
    public interface IImportTransportsUtil
    {
        DialogResult ChooseSapSessionFormDialogResultLogic(System.Func<DialogResult> dialogResultChooseSapSystemLogic);
        bool IsSystemAllowedValidation(SynchronizationParams synchronizationParams, ISapGuiComConnectorService sapGuiComConnectorService, int index);
        bool IsValidOrSetErrorText(string transportsImportResultFilePath, IDatFileReader datFileReader, ISynchronizerFormTextSetterWrapper textSetWrapper);
        List<SystemAndLastSynchDate> DeseializeSystemAndLastSynchDates(string inputJson);
        bool ToCloseAndExit(bool isCloseOnCancelOrSuccess, WeltaRa.Data.Enums.LaunchMode launchMode);
    }
}
