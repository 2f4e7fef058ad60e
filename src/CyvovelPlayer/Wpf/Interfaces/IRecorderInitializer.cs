// Contracts of the CyvovelPlayer.Wpf assembly (the Player's WPF windows, not in this repository).
namespace CyvovelPlayer.Wpf.Interfaces
{
    /// <summary>
    /// Shows the recorder window.
    /// </summary>
    public interface IRecorderInitializer
    {
        void Start();
    }
}
