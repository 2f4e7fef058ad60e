/*
 * Exposes a recording's message handler through a read-only property.
 */
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
    public interface ISystemSpecificRecording
    {
        IRecordingMessagesHandler RecordingMessagesHandler { get;}
    }
}
