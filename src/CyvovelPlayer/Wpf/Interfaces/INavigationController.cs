// Contracts of the CyvovelPlayer.Wpf assembly (the Player's WPF windows, not in this repository).
using WeltaRa.Api.Ifc;
using PlayerLogic.Interfaces;

namespace CyvovelPlayer.Wpf.Interfaces
{
    /// <summary>
    /// Shows the windows and dialogs; it subscribes to the Messenger events when it is created.
    /// </summary>
    public interface INavigationController
    {
        void InitializeRun(IActiveGuiRunner activeGuiRunner);
        void InitializePlayerRun(IScriptPlayer scriptPlayer);
    }
}
