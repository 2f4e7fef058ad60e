/*
 * Keeps a record of which windows each recorder engine has added to its domain, so one engine can
 * list the windows held by all the others. It also holds a list of the player's own process ids,
 * seeded with the current process id at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NLog;
using WeltaRa.Utils.win;

namespace Cyvovel.Player.Record
{
    internal class DefaultRecordersDomains : IRecordersDomains
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keyed by engine instance, with an initial capacity of two engines.
        /// </summary>
        private readonly Dictionary<IRecorderEngine, IList<WindowInfo>> recorderToWindows = new Dictionary<IRecorderEngine, IList<WindowInfo>>(2);
        private readonly Dictionary<IRecorderEngine, IList<Uri>> recorderToUrls = new Dictionary<IRecorderEngine, IList<Uri>>();
        private readonly IList<int> playerSelfProcessIds = new List<int>();

        public DefaultRecordersDomains()
        {
            var currentProcessId = Process.GetCurrentProcess().Id;
            playerSelfProcessIds.Add(currentProcessId);
        }

        public void AddToDomain(IRecorderEngine recorder, WindowInfo windowInfo)
        {
            Logger.Debug("Adding window to " + recorder + "'s domain. Window info = " + windowInfo);
            IList<WindowInfo> windows;
            // The list is created on the first window for an engine. Windows are not
            // de-duplicated, so adding the same window twice stores it twice.
            if (!recorderToWindows.TryGetValue(recorder, out windows))
            {
                windows = new List<WindowInfo>();
                recorderToWindows.Add(recorder, windows);
            }
            windows.Add(windowInfo);
        }

        /// <summary>
        /// Skips the given engine by reference identity and returns a new list, so changing the
        /// result does not touch the stored lists.
        /// </summary>
        public IList<WindowInfo> GetWindowsRecordedByOtherEngines(IRecorderEngine recorder)
        {
            var windowsRecordedByOthers = new List<WindowInfo>(recorderToWindows.Values.Count);
            foreach (KeyValuePair<IRecorderEngine, IList<WindowInfo>> pair in recorderToWindows)
            {
                if (!ReferenceEquals(pair.Key, recorder))
                {
                    windowsRecordedByOthers.AddRange(pair.Value);
                }
            }
            return windowsRecordedByOthers;
        }

        /// <summary>
        /// Returns the stored list itself, so items a caller adds become part of this object's
        /// state.
        /// </summary>
        public IList<int> GetPlayerSelfProcessIds()
        {
            return playerSelfProcessIds;
        }

    }
}
