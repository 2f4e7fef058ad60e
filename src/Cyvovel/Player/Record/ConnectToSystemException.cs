/*
 * Exception whose message is paired with a RecordingSystemType in EngineType. The parameterless
 * constructor leaves EngineType at the enum's default.
 */
using System;
using WeltaRa.Data.Enums;

namespace Cyvovel.Player.Record
{
    public class ConnectToSystemException : Exception
    {
        public RecordingSystemType EngineType { get; set; }

        public ConnectToSystemException()
        {
        }

        public ConnectToSystemException(string message, RecordingSystemType engineType)
            : base(message)
        {
            EngineType = engineType;
        }
    }
}
