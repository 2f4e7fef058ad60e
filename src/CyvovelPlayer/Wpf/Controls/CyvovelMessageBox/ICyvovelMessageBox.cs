// Contracts of the CyvovelPlayer.Wpf assembly (the Player's WPF windows, not in this repository):
// the message-box control.
namespace CyvovelPlayer.Wpf.Controls.CyvovelMessageBox
{
    /// <summary>
    /// A modal message box; ShowDialog returns when the user closes it.
    /// </summary>
    public interface ICyvovelMessageBox
    {
        void ShowDialog(CyvovelMessageBoxArgs args);
    }

    /// <summary>
    /// Texts of a message box with one button.
    /// </summary>
    public class CyvovelMessageBoxArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
    }
}
