/*
 * Queue item that reports the group id it belongs to.
 */
using System;

namespace WeltaRa.Utils.Concurrency
{
    public interface IGroupBlockingQueueItem
    {
        String getGroupId();
    }
}
