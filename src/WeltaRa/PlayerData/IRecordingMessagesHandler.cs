/*
 * Exposes recorded messages as relevant, non-relevant and combined lists. It takes a Boolean array
 * to select among the non-relevant ones.
 */
using System;
using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    public interface IRecordingMessagesHandler
    {
        List<String> GetRelevantMessages();
        List<String> GetNonRelevantMessages();

        void AddSelectedMessagesFromNonRelevantMessages(Boolean[] isSelectedArray);
        List<String> GetAllMessages();
        bool IsExistsNonRelevantMessages();
    }
}
