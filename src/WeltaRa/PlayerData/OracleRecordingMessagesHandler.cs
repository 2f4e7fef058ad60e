/*
 * Oracle counterpart of the recording messages handler, with no state of its own. It is handed to
 * callers through OracleRecording.RecordingMessagesHandler.
 */
using System;
using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    public class OracleRecordingMessagesHandler : IRecordingMessagesHandler
    {
        public List<string> GetRelevantMessages()
        {
            throw new NotImplementedException();
        }

        public List<string> GetNonRelevantMessages()
        {
            throw new NotImplementedException();
        }

        public void AddSelectedMessagesFromNonRelevantMessages(bool[] isSelectedArray)
        {
            throw new NotImplementedException();
        }

        public List<string> GetAllMessages()
        {
            throw new NotImplementedException();
        }

        public bool IsExistsNonRelevantMessages()
        {
            throw new NotImplementedException();
        }
    }
}
