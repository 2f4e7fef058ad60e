using System.Collections.Generic;
using WeltaRa.Utils.win;

namespace Cyvovel.Player.Record
{
    /// <summary>
    /// Tracks which windows each recorder engine covers, so an engine can leave alone windows
    /// recorded by other engines and the player's own processes.
    /// </summary>
    public interface IRecordersDomains
    {
        /// <summary>
        /// Add to domain.
        /// Add recorder engine and windowInfo to specified domain,
        /// in case the domain does not exist the method will create it.
        /// </summary>
        void AddToDomain(IRecorderEngine recorder, WindowInfo windowInfo);

        /// <summary>
        /// Get windows recorded by other engines.  
        /// </summary>
        IList<WindowInfo> GetWindowsRecordedByOtherEngines(IRecorderEngine recorder);

        /// <summary>
        /// Get player self process Ids.  
        /// </summary>
        IList<int> GetPlayerSelfProcessIds();
    }
}
