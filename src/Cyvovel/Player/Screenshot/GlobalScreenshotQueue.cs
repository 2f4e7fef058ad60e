using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player.Screenshot
{
    /// <summary>
    /// The one queue all screenshots of the Player are uploaded through, one at a time, in the
    /// order they came. Items are counted per screenshot group, so a group can be waited for or
    /// canceled.
    /// </summary>
    public class GlobalScreenshotQueue
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static readonly GlobalScreenshotQueue BlockingQueue = new GlobalScreenshotQueue();

        private readonly Queue<Cyvovel.Model.Screenshot> queue = new Queue<Cyvovel.Model.Screenshot>();
        private readonly Dictionary<string, int> pendingPerGroup = new Dictionary<string, int>();
        private readonly HashSet<string> canceledGroups = new HashSet<string>();
        private Thread uploadThread;

        public void EnqueueItem(Cyvovel.Model.Screenshot screenshot)
        {
            lock (queue)
            {
                string groupId = screenshot.getGroupId() ?? "";
                canceledGroups.Remove(groupId);
                pendingPerGroup[groupId] = PendingCount(groupId) + 1;
                queue.Enqueue(screenshot);
                if (uploadThread == null)
                {
                    uploadThread = new Thread(UploadLoop) { IsBackground = true, Name = "ScreenshotUpload" };
                    uploadThread.Start();
                }
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// True when no screenshot of the group waits or is being uploaded.
        /// </summary>
        public bool IsGroupDone(string groupId)
        {
            lock (queue)
            {
                return PendingCount(groupId ?? "") == 0;
            }
        }

        /// <summary>
        /// Drops the screenshots of the group that were not uploaded yet.
        /// </summary>
        public void CancelGroup(string groupId)
        {
            lock (queue)
            {
                canceledGroups.Add(groupId ?? "");
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// Blocks until every group is uploaded or canceled.
        /// </summary>
        public void finishAllGroups()
        {
            lock (queue)
            {
                while (pendingPerGroup.Values.Any(count => count > 0))
                {
                    Monitor.Wait(queue);
                }
            }
        }

        public void WaitForGroup(string groupId)
        {
            lock (queue)
            {
                while (PendingCount(groupId ?? "") > 0)
                {
                    Monitor.Wait(queue);
                }
            }
        }

        private int PendingCount(string groupId)
        {
            int count;
            return pendingPerGroup.TryGetValue(groupId, out count) ? count : 0;
        }

        private void UploadLoop()
        {
            while (true)
            {
                Cyvovel.Model.Screenshot screenshot;
                bool canceled;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(queue);
                    }
                    screenshot = queue.Peek();
                    canceled = canceledGroups.Contains(screenshot.getGroupId() ?? "");
                }
                if (!canceled)
                {
                    try
                    {
                        PlayerWebSiteFacade.GetInstance().UploadScreenshot(screenshot.Path, screenshot.ScreenshotGroupId, screenshot.ScreenshotId, screenshot.Uid);
                    }
                    catch (Exception e)
                    {
                        logger.ErrorException("error while uploading screenshot " + screenshot.ScreenshotId + " of group " + screenshot.ScreenshotGroupId, e);
                    }
                }
                lock (queue)
                {
                    queue.Dequeue();
                    string groupId = screenshot.getGroupId() ?? "";
                    pendingPerGroup[groupId] = PendingCount(groupId) - 1;
                    Monitor.PulseAll(queue);
                }
            }
        }
    }
}
