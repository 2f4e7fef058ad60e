// Contracts of the CyvovelPlayer.Wpf assembly (the Player's WPF windows, not in this repository):
// the Messenger events that open a dialog. Send returns after the handler has run, so the
// sender reads the user's answer from the event (MessageBoxResult, DialogResult, ApplyToAll).
using System;
using System.Windows;
using System.Windows.Forms;
using TelraVan.WebRecorder.Model;

namespace CyvovelPlayer.Wpf.Events
{
    /// <summary>
    /// Opens the Cyvovel message box with up to two buttons and an optional help link.
    /// </summary>
    public class OpenCyvovelMessageBoxEvent
    {
        public MessageBoxResult MessageBoxResult { get; set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string FirstButtonText { get; private set; }
        public string SecondButtonText { get; private set; }
        public string HelpUrl { get; private set; }

        public OpenCyvovelMessageBoxEvent(MessageBoxResult messageBoxResult, string title, string message,
            string firstButtonText = null, string secondButtonText = null, string helpUrl = null)
        {
            MessageBoxResult = messageBoxResult;
            Title = title;
            Message = message;
            FirstButtonText = firstButtonText;
            SecondButtonText = secondButtonText;
            HelpUrl = helpUrl;
        }
    }

    /// <summary>
    /// Opens the error message box.
    /// </summary>
    public class OpenErrorMessageBoxEvent
    {
        public MessageBoxResult MessageBoxResult { get; set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string HelpUrl { get; private set; }

        public OpenErrorMessageBoxEvent(MessageBoxResult messageBoxResult, string title, string message, string helpUrl)
        {
            MessageBoxResult = messageBoxResult;
            Title = title;
            Message = message;
            HelpUrl = helpUrl;
        }
    }

    /// <summary>
    /// Opens the SAP error message box: a headline, a text, an optional Retry button and an
    /// optional help link with its own text.
    /// </summary>
    public class OpenSapErrorMessageBoxEvent
    {
        public DialogResult DialogResult { get; set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public bool AddRetryButton { get; private set; }
        public string Link { get; private set; }
        public string LinkMessage { get; private set; }
        public string LinkText { get; private set; }

        public OpenSapErrorMessageBoxEvent(DialogResult dialogResult, string title, string message, bool addRetryButton,
            string link, string linkMessage = null, string linkText = null)
        {
            DialogResult = dialogResult;
            Title = title;
            Message = message;
            AddRetryButton = addRetryButton;
            Link = link;
            LinkMessage = linkMessage;
            LinkText = linkText;
        }
    }

    /// <summary>
    /// Opens the recovery message box; the dialog may switch ApplyToAll for the next packages.
    /// </summary>
    public class OpenRecoverMessageBoxEvent
    {
        public DialogResult DialogResult { get; set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public bool IsRetry { get; private set; }
        public bool ApplyToAll { get; set; }

        public OpenRecoverMessageBoxEvent(DialogResult dialogResult, string title, string message, bool isRetry, bool applyToAll)
        {
            DialogResult = dialogResult;
            Title = title;
            Message = message;
            IsRetry = isRetry;
            ApplyToAll = applyToAll;
        }
    }

    /// <summary>
    /// Opens the SAP session selection dialog; OK means a session was chosen.
    /// </summary>
    public class OpenSapSessionSelectionDialogEvent
    {
        public DialogResult DialogResult { get; set; }
        public bool IsMultiSelection { get; private set; }
        public bool RunAutoSelector { get; private set; }

        public OpenSapSessionSelectionDialogEvent(DialogResult dialogResult, bool isMultiSelection, bool runAutoSelector)
        {
            DialogResult = dialogResult;
            IsMultiSelection = isMultiSelection;
            RunAutoSelector = runAutoSelector;
        }
    }

    /// <summary>
    /// Opens the proxy settings dialog; OK means the proxy set there works.
    /// </summary>
    public class OpenProxySettingsDialogEvent
    {
        public DialogResult DialogResult { get; set; }

        public OpenProxySettingsDialogEvent(DialogResult dialogResult)
        {
            DialogResult = dialogResult;
        }
    }

    /// <summary>
    /// Opens the manual step dialog for the captured window.
    /// </summary>
    public class OpenManualStepDialogEvent
    {
        public IntPtr Window { get; private set; }
        public string ApplicationName { get; private set; }

        public OpenManualStepDialogEvent(IntPtr window, string applicationName)
        {
            Window = window;
            ApplicationName = applicationName;
        }
    }

    /// <summary>
    /// Opens the universal recorder settings dialog.
    /// </summary>
    public class OpenUniversalRecorderSettingsDialogEvent
    {
    }

    /// <summary>
    /// Shows the spy instruction configuration for an element captured in the browser.
    /// </summary>
    public class DisplaySpyInstructionConfigurationEvent
    {
        public WebRawEvent WebRawEvent { get; private set; }

        public DisplaySpyInstructionConfigurationEvent(WebRawEvent webRawEvent)
        {
            WebRawEvent = webRawEvent;
        }
    }
}
