/*
 * Immutable result of checking a recording, pairing a valid or invalid flag with optional
 * messages. Because the constructor is private, instances can only be created through the static
 * factory methods.
 */
using System.Collections.Generic;

namespace Cyvovel.Player.Record
{
    public class RecordingValidity
    {
        /// <summary>
        /// Whether the recording is valid; MessageList holds the accompanying messages.
        /// </summary>
        public bool IsValid { get; private set; }

        public IList<string> MessageList { get; private set; }
        private RecordingValidity(bool isValid, IList<string> messageList)
        {
            IsValid = isValid;
            MessageList = messageList;
        }

        /// <summary>
        /// MessageList is null here, so callers reading messages must handle null as well as an
        /// empty list.
        /// </summary>
        public static RecordingValidity createValid()
        {
            return new RecordingValidity(true, null);
        }

        public static RecordingValidity createValid(IList<string> messagesList)
        {
            return new RecordingValidity(true, messagesList);
        }

        public static RecordingValidity createInvalid(IList<string> messagesList)
        {
            return new RecordingValidity(false, messagesList);
        }
    }
}
