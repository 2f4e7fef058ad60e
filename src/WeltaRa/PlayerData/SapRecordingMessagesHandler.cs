/*
 * Collects the SAP messages seen during a recording, skips any whose Text was already added, and
 * sorts the rest into relevant and non-relevant lists using the lookup built by
 * InitCrowdSapMessageDataList. That method must run before AddMessage. Relevance is fixed when a
 * message is added, and without the lookup every message is non-relevant. Relevant messages and
 * the list of all messages are turned into text by SapRecordingActualResultMessageBuilder, while
 * non-relevant messages give their raw Text. A caller can select non-relevant messages by position
 * and then read them back as RecordingSapMessage actual results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeltaRa.Utils;
using System.Collections;
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
	public class SapRecordingMessagesHandler : IRecordingMessagesHandler
	{
		private readonly SapRecordingActualResultMessageBuilder sapRecordingActualResultMessageBuilder;
		private readonly List<HandledSapMessage> allSapMessages;
		private readonly List<SapMessage> relevantSapMessages;
		private readonly List<SapMessage> nonRelevantMessages;
		private readonly ArrayList addedFromNonRelevant; //this is same as nonRelevantMessages, but acts as ordered dictionary between the two structures.
		/// <summary>
		/// Null until InitCrowdSapMessageDataList receives a non-empty list. Until then the builder
		/// gets null, its lookup throws, and it falls back to the full text.
		/// </summary>
		private Dictionary<CrowdSapMessageIdentifier, CrowdSapMessageData> SapMessageToCrowdSapMessageData;

		private List<HandledSapMessage> AllSapMessages { get { return this.allSapMessages; } }
		private List<SapMessage> RelevantSapMessages { get { return this.relevantSapMessages; } }
		private List<SapMessage> NonRelevantMessages { get { return this.nonRelevantMessages; } }
		private ArrayList AddedFromNonRelevant { get { return this.addedFromNonRelevant; } }
		private List<CrowdSapMessageData> CrowdSapMessagesDataList { get; set; }

		public SapRecordingMessagesHandler()
		{
			this.sapRecordingActualResultMessageBuilder = new SapRecordingActualResultMessageBuilder();			
			this.relevantSapMessages = new List<SapMessage>();
			this.nonRelevantMessages = new List<SapMessage>();
			this.addedFromNonRelevant = new ArrayList();
			this.allSapMessages = new List<HandledSapMessage>();
		}

		/// <summary>
		/// A null or empty list returns early and keeps any earlier map. A later call replaces the
		/// map but does not change messages already added. Two entries with the same identifier
		/// make Dictionary.Add throw ArgumentException, leaving the map partly filled.
		/// </summary>
		public void InitCrowdSapMessageDataList(List<CrowdSapMessageData> crowdSapMessagesDataList)
		{
			if (crowdSapMessagesDataList == null || crowdSapMessagesDataList.Count == 0)
			{
				return;
			}
			this.CrowdSapMessagesDataList = crowdSapMessagesDataList;
			this.SapMessageToCrowdSapMessageData = new Dictionary<CrowdSapMessageIdentifier,CrowdSapMessageData>(this.CrowdSapMessagesDataList.Count);
			foreach (var crowdSapMessageData in this.CrowdSapMessagesDataList)
			{
				CrowdSapMessageIdentifier crowdSapMessageIdentifier = new CrowdSapMessageIdentifier(crowdSapMessageData);
				this.SapMessageToCrowdSapMessageData.Add(crowdSapMessageIdentifier, crowdSapMessageData);				
			}
		}

		/// <summary>
		/// Every non-relevant message also appends a false flag to AddedFromNonRelevant, so flag i
		/// always belongs to non-relevant message i. A message with the same Text as one already
		/// stored is dropped, even if its relevance differs.
		/// </summary>
		public void AddMessage(SapMessage sapMessage)
		{
			bool isRelevant = this.IsMessageRelevant(sapMessage);
			if (this.IsMessageAlreadyAdded(sapMessage))
			{
				return;				
			}
			this.AllSapMessages.Add(new HandledSapMessage(isRelevant, sapMessage));
			if (isRelevant)
			{
				this.RelevantSapMessages.Add(sapMessage);
			}
			else
			{
				this.NonRelevantMessages.Add(sapMessage);
				this.AddedFromNonRelevant.Add(false);
			}
		}

		/// <summary>
		/// Returns messages in the order they were added, relevant or not. Non-relevant ones also
		/// go through the builder, which gives their full text when they are unknown or marked
		/// NonRelevant.
		/// </summary>
		public List<string> GetAllMessages()
		{
			List<string> messages = new List<string>();
			foreach (HandledSapMessage handlerSapMessage in this.AllSapMessages)
			{
				messages.Add(this.sapRecordingActualResultMessageBuilder.GetMessage(handlerSapMessage.Message, this.SapMessageToCrowdSapMessageData));
			}
			return messages;
		}

		public List<string> GetRelevantMessages()
		{
			List<string> messages = new List<string>();
			foreach (SapMessage sapMessage in this.RelevantSapMessages)
			{
				messages.Add(this.sapRecordingActualResultMessageBuilder.GetMessage(sapMessage, this.SapMessageToCrowdSapMessageData));
			}
			return messages;
		}

		/// <summary>
		/// Returns raw text in the same order as the flags, so position i here matches position i
		/// in the array passed to AddSelectedMessagesFromNonRelevantMessages.
		/// </summary>
		public List<string> GetNonRelevantMessages()
		{
			List<string> messages = new List<string>();
			foreach (SapMessage sapMessage in this.NonRelevantMessages)
			{
				messages.Add(sapMessage.Text);
			}
			return messages;
		}

		public bool IsExistsNonRelevantMessages()
		{
			return this.NonRelevantMessages.Count > 0;
		}

		/// <summary>
		/// isSelectedArray needs at least as many entries as there are non-relevant messages, or it
		/// throws IndexOutOfRangeException. Extra entries are ignored. A false entry never clears
		/// an earlier selection, because flags are only set to true.
		/// </summary>
		public void AddSelectedMessagesFromNonRelevantMessages(Boolean[] isSelectedArray)
		{
			for (int i = 0; i < this.NonRelevantMessages.Count; i++)
			{
				if (isSelectedArray[i])
				{
					this.AddedFromNonRelevant[i] = true;
				}
			}
		}

		/// <summary>
		/// Builds one RecordingSapMessage for each flagged message, in list order, converting
		/// Screen to a string.
		/// </summary>
		public List<RecordingSapMessage> GetAddedActualResultsFromNonRelevantSapMessages()
		{
			List<RecordingSapMessage> actualResults = new List<RecordingSapMessage>();
			for (int i = 0; i < this.NonRelevantMessages.Count; i++)
			{
				if ((bool)this.AddedFromNonRelevant[i])
				{
					var nonRelevantMessage = this.NonRelevantMessages[i];
					RecordingSapMessage recordingActualResult = new RecordingSapMessage
					{
						activityTxn = nonRelevantMessage.Transaction,
						activityProg = nonRelevantMessage.Program,
						activityScreen = nonRelevantMessage.Screen.ToString(),
						msgId = nonRelevantMessage.Id,
						msgNumber = nonRelevantMessage.Number,
						msgText = nonRelevantMessage.Text
					};
					actualResults.Add(recordingActualResult);
				}
			}
			return actualResults;
		}

		private bool IsMessageRelevant(SapMessage sapMessage)
		{
			CrowdSapMessageIdentifier crowdSapMessageIdentifier = new CrowdSapMessageIdentifier(sapMessage);
			// A message with no map or no matching identifier is treated as non-relevant.
			if (this.SapMessageToCrowdSapMessageData == null || !this.SapMessageToCrowdSapMessageData.ContainsKey(crowdSapMessageIdentifier))
			{
				return false;
			}
			// A heuristic type of NonRelevant marks a known message as non-relevant.
			return this.SapMessageToCrowdSapMessageData[crowdSapMessageIdentifier].heuristicType != (int)RecordingMessagesHeuristicType.NonRelevant;
		}

		private bool IsMessageAlreadyAdded(SapMessage sapMessage)
		{
			// Returns true when any stored message has the same Text. string.Equals compares
			// ordinally and is case-sensitive.
			return !this.AllSapMessages.TrueForAll(message => !message.Message.Text.Equals(sapMessage.Text));
		}

		/// <summary>
		/// Pairs a message with the relevance it had when it was added.
		/// </summary>
		private class HandledSapMessage
		{
			public bool IsRelevant { get; set; }
			public SapMessage Message { get; set; }

			public HandledSapMessage(bool isRelevant, SapMessage sapMessage)
			{
				this.IsRelevant = isRelevant;
				this.Message = sapMessage;
			}
		}

		
	}	
}
