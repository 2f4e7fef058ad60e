// Contracts of the CyvovelPlayer.Wpf assembly (the Player's WPF windows, not in this repository):
// the Messenger events of the launch and loading views, with the members this code uses.
using TelraVan.Player;

namespace CyvovelPlayer.Wpf.Events
{
    /// <summary>
    /// Asks the navigation controller to show the player main window.
    /// </summary>
    public class ShowPlayerMainWindowEvent
    {
    }

    /// <summary>
    /// Asks the navigation controller to show the recorder main window.
    /// </summary>
    public class ShowRecorderMainWindowEvent
    {
    }

    /// <summary>
    /// Moves the launch progress bar, sets its info text, or both.
    /// </summary>
    public class UpdateLaunchProgressBarEvent
    {
        public int? Progress { get; private set; }
        public string InfoText { get; private set; }

        public UpdateLaunchProgressBarEvent(int progress)
        {
            Progress = progress;
        }

        public UpdateLaunchProgressBarEvent(string infoText)
        {
            InfoText = infoText;
        }

        public UpdateLaunchProgressBarEvent(int progress, string infoText)
        {
            Progress = progress;
            InfoText = infoText;
        }
    }

    /// <summary>
    /// Marks the pre-playback task the loading view shows as running.
    /// </summary>
    public class UpdateLoadingProgressEvent
    {
        public LoadingTaskType LoadingTaskType { get; private set; }

        public UpdateLoadingProgressEvent(LoadingTaskType loadingTaskType)
        {
            LoadingTaskType = loadingTaskType;
        }
    }

    /// <summary>
    /// Hides the loading view, so that a dialog shown next is not covered by it.
    /// </summary>
    public class HideRecorderLoadingViewEvent
    {
    }

    /// <summary>
    /// Closes the recorder window; the flag tells whether the user is asked first.
    /// </summary>
    public class ShutdownRecorderEvent
    {
        public bool AskUser { get; private set; }

        public ShutdownRecorderEvent(bool askUser)
        {
            AskUser = askUser;
        }
    }
}
