/*
 * Exception raised when recording fails to start, carrying which recording system type failed; the
 * parameterless constructor leaves EngineType at the enum's default value.
 */
using System;
using WeltaRa.Data.Enums;

namespace Cyvovel.Player.Record
{
    public class StartRecordingException : Exception
    {
        public RecordingSystemType EngineType { get; set; }

        public StartRecordingException()
        {
        }

        public StartRecordingException(string message, RecordingSystemType engineType)
            : base(message)
        {
            EngineType = engineType;
        }

        public StartRecordingException(string message, RecordingSystemType engineType, Exception e)
            : base(message, e)
        {
            EngineType = engineType;
        }
    }
}
