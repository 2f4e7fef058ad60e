/*
 * Collects recording messages once each, keeping insertion order in a full list and splitting them
 * into relevant and non-relevant lists. For every non-relevant message a false flag is appended at
 * the same index, and a later selection can set flags to true. Getters hand out the live lists, so
 * changes callers make show up here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WeltaRa.PlayerData
{
    public class WebRecordingMessagesHandler: IRecordingMessagesHandler
    {
        private readonly List<String> allMessages, relevantMessages, nonRelevantMessages;
        private readonly ArrayList addedFromNonRelevant;

    
        public WebRecordingMessagesHandler()
        {
            relevantMessages = new List<String>();
            nonRelevantMessages = new List<String>();
            addedFromNonRelevant = new ArrayList();
            allMessages = new List<String>();
        }
        private List<String> AllMessages
        {
            get { return allMessages; }
        }
        private List<String> RelevantMessages
        {
            get { return relevantMessages; }
        }
        private List<String> NonRelevantMessages
        {
            get { return nonRelevantMessages; }
        }
        private ArrayList AddedFromNonRelevant
        {
            get { return addedFromNonRelevant; }
        }

        public List<String> GetRelevantMessages()
        {
            return RelevantMessages;
        }

        public List<String> GetNonRelevantMessages()
        {
            return NonRelevantMessages;
        }

        /// <summary>
        /// isSelectedArray must have at least as many entries as there are non-relevant messages;
        /// flags are only set, never cleared.
        /// </summary>
        public void AddSelectedMessagesFromNonRelevantMessages(Boolean[] isSelectedArray)
        {
            for (int i = 0; i < NonRelevantMessages.Count; i++)
            {
                if (isSelectedArray[i])
                {
                    AddedFromNonRelevant[i] = true;
                }
            }
        }

        public List<String> GetAllMessages()
        {
            return allMessages;
        }

        public Boolean IsExistsNonRelevantMessages()
        {
            return NonRelevantMessages.Count > 0;
        }

        public void AddMessage(String webMessage, Boolean isMessageRelevant)
        {
            // A repeat is dropped whatever its flag: after ("a", false) then ("a", true), "a"
            // stays only in the non-relevant list.
            if (IsMessageAlreadyAdded(webMessage)) 
                return;

            AllMessages.Add(webMessage);
            if (isMessageRelevant)
            {
                RelevantMessages.Add(webMessage);
            }
            else
            {
                NonRelevantMessages.Add(webMessage);
                AddedFromNonRelevant.Add(false);
            }
        }

        private Boolean IsMessageAlreadyAdded(String givenMessage)
        {
            // Linear scan with ordinal string equality; true as soon as any stored message equals
            // the given one.
            return !AllMessages.TrueForAll(message => !(message.Equals(givenMessage)));
        }
    }
}
