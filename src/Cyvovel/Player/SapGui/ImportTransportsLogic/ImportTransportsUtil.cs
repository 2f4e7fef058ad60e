/*
 * Helpers for the transport import and synchronization flow, plus a small adapter for setting form
 * text. A system is allowed when the system name of the chosen SAP session appears in the
 * deserialized list of systems and last sync dates. A session-choice dialog is re-run until it
 * yields a final answer. Errors read from the import result file are shown through the text-setter
 * wrapper and turn validation false. The close-and-exit decision requires both the caller's flag
 * and the plain PLAYER launch mode. SynchronizerFormTextSetterWrapper lets form code be reached
 * through ISynchronizerFormTextSetterWrapper by forwarding SetText to a delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using TelraVan.Interfaces;

namespace Cyvovel.Player.SapGui.ImportTransportsLogic
{
    // ReSharper disable once InheritdocConsiderUsage
    public class ImportTransportsUtil : TelraVan.IImportTransportsUtil
    {
        /// <summary>
        /// A null systems list returns false before any session is chosen. Otherwise the session at
        /// index is selected on the connector and stays selected after this call.
        /// </summary>
        public bool IsSystemAllowedValidation(SynchronizationParams synchronizationParams, ISapGuiComConnectorService sapGuiComConnectorService, int index)
        {
            if (synchronizationParams.systemsAndLastSynchDates == null)
            {
                return false;
            }
            sapGuiComConnectorService.ChooseSession(index);
            string system = sapGuiComConnectorService.GetSessionSystemName();
            // Equals is an exact, case-sensitive string match against each listed system.
            return synchronizationParams.systemsAndLastSynchDates.Any(s => s.System.Equals(system));
        }

        /// <summary>
        /// Returns the first result other than None or Retry. There is no attempt limit, so the
        /// loop runs as long as the delegate keeps returning those two values.
        /// </summary>
        public DialogResult ChooseSapSessionFormDialogResultLogic(Func<DialogResult> dialogResultChooseSapSystemLogic)
        {
            DialogResult dialogResult = DialogResult.None;
            do
            {
                dialogResult = dialogResultChooseSapSystemLogic();
            } while ((dialogResult == DialogResult.None) || (dialogResult == DialogResult.Retry));
            return dialogResult;
        }

        /// <summary>
        /// All errors are shown at once, one per line, with showProgress false. An empty error list
        /// returns true and leaves the text untouched.
        /// </summary>
        public bool IsValidOrSetErrorText(string transportsImportResultFilePath, TelraVan.IDatFileReader datFileReader, TelraVan.ISynchronizerFormTextSetterWrapper textSetWrapper)
        {
            List<string> errorsFromTransportsImportDatFile = datFileReader.GetErrorsFromTransportsImportDatFile(transportsImportResultFilePath);
            if (errorsFromTransportsImportDatFile.Count > 0)
            {
                textSetWrapper.SetText(String.Join(Environment.NewLine, errorsFromTransportsImportDatFile.ToArray()), false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null input returns null rather than an empty list; otherwise Newtonsoft.Json reads the
        /// JSON array into SystemAndLastSynchDate items.
        /// </summary>
        public List<SystemAndLastSynchDate> DeseializeSystemAndLastSynchDates(string inputJson)
        {
            if (inputJson == null)
            {
                return null;
            }

            using (var sr = new System.IO.StringReader(inputJson))
            using (var reader = new Newtonsoft.Json.JsonTextReader(sr))
            {
                var serializer = new Newtonsoft.Json.JsonSerializer();
                return serializer.Deserialize<List<SystemAndLastSynchDate>>(reader);
            }
        }

        /// <summary>
        /// True only when the flag is set and the launch mode is exactly LaunchMode.PLAYER; every
        /// other mode returns false.
        /// </summary>
        public bool ToCloseAndExit(bool isCloseOnCancelOrSuccess, LaunchMode launchMode)
        {
            return isCloseOnCancelOrSuccess && (launchMode == LaunchMode.PLAYER);
        }
    }

    // ReSharper disable once InheritdocConsiderUsage
    public class SynchronizerFormTextSetterWrapper : TelraVan.ISynchronizerFormTextSetterWrapper
    {
        // ReSharper disable once InheritdocConsiderUsage
        public delegate void SynchronizerFormTextSetterDelegate(string text, bool showProgress);
        
        private readonly SynchronizerFormTextSetterDelegate _textSetterDelegateDelegate;

        /// <summary>
        /// The delegate is stored as given, and SetText forwards both arguments to it unchanged.
        /// </summary>
        public SynchronizerFormTextSetterWrapper(SynchronizerFormTextSetterDelegate textSetterDelegateDelegate)
        {
            _textSetterDelegateDelegate = textSetterDelegateDelegate;
        }

        // ReSharper disable once InheritdocConsiderUsage
        public void SetText(string text, bool showProgress)
        {
            _textSetterDelegateDelegate(text, showProgress);
        }
    }
}
