// Contracts of the CyvovelPlayer.Wpf assembly (the Player's WPF windows, not in this repository).
namespace CyvovelPlayer.Wpf.Interfaces
{
    /// <summary>
    /// Builds the player window for the downloaded script (Initialize) and shows it (Start).
    /// </summary>
    public interface IPlayerInitializer
    {
        void Initialize();
        void Start();
    }
}
