/*
 * Turns a captured SapMessage into the actual-result text of a recording. GetMessage builds a
 * CrowdSapMessageIdentifier from the message, finds its CrowdSapMessageData in the dictionary and
 * chooses a heuristic by heuristicType. Each heuristic picks values from the message's int-keyed
 * Parameters and puts them into actualResultFormat, where & markers stand for the values. When a
 * heuristic cannot find what it needs, HandleFailureInHeuristic logs the reason and returns the
 * message's full Text. GetMessage's catch also returns the full Text, without logging, when the
 * lookup fails or an exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using WeltaRa.Data.Enums;
using WeltaRa.Utils;
using System.Text;
using System.Text.RegularExpressions;

namespace WeltaRa.PlayerData
{
	public class SapRecordingActualResultMessageBuilder
	{
		/// <summary>
		/// NLog logger for this class. Only HandleFailureInHeuristic writes to it.
		/// </summary>
		protected Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// If the identifier is missing from the dictionary, the indexer throws
		/// KeyNotFoundException. If the dictionary is null, NullReferenceException is thrown. Both
		/// end in the catch, which returns the full text without logging. A heuristic that throws
		/// for a missing parameter key ends there too.
		/// </summary>
		public string GetMessage(SapMessage sapMessage, Dictionary<CrowdSapMessageIdentifier, CrowdSapMessageData> sapMessageToCrowdSapMessageData)
		{
			try
			{
				CrowdSapMessageIdentifier crowdSapMessageIdentifier = new CrowdSapMessageIdentifier(sapMessage);
				CrowdSapMessageData crowdSapMessageData = sapMessageToCrowdSapMessageData[crowdSapMessageIdentifier];
				// heuristicType is stored as an int. A value that matches no named case goes to
				// the default branch.
				RecordingMessagesHeuristicType recordingMessagesHeuristic = (RecordingMessagesHeuristicType)(crowdSapMessageData.heuristicType);
				switch (recordingMessagesHeuristic)
				{
					case RecordingMessagesHeuristicType.FullMessage:
						return FullTextHeuristic(sapMessage);

					case RecordingMessagesHeuristicType.GetBiggestNumber:
						return GetBiggestNumberHeuristic(sapMessage, crowdSapMessageData);

					case RecordingMessagesHeuristicType.GetTwoBiggestNumberAndUseThemInOrderOfAppearance:
						return GetTwoBiggestNumberAndUseThemInOrderOfAppearanceHeuristic(sapMessage, crowdSapMessageData);

					case RecordingMessagesHeuristicType.GetFirstStringAndBiggestNumber:
						return GetFirstStringAndBiggestNumberHeuristic(sapMessage, crowdSapMessageData);

					case RecordingMessagesHeuristicType.TakeFirstParameter:
						return GetTakeFirstParameterHeuristic(sapMessage, crowdSapMessageData);

					case RecordingMessagesHeuristicType.GetParametersByOrderOfApperanceAndInsertThemInTheirCorrespondingPlace:
						return GetParametersByOrderOfApperanceAndInsertThemInTheirCorrespondingPlaceHeuristic(sapMessage, crowdSapMessageData);

					case RecordingMessagesHeuristicType.GetCorrespondingParameters:
						return GetCorrespondingParametersHeuristic(sapMessage, crowdSapMessageData);

					// A message marked NonRelevant still gets its full text, the same result as
					// FullMessage.
					case RecordingMessagesHeuristicType.NonRelevant:
						return FullTextHeuristic(sapMessage);					

					default:
						return DefaultHeuristic(sapMessage);
				}
			}
			catch (Exception)
			{				
				return DefaultHeuristic(sapMessage);
			}		
		}

		private string DefaultHeuristic(SapMessage sapMessage)
		{
			return FullTextHeuristic(sapMessage);
		}

		private string FullTextHeuristic(SapMessage sapMessage)
		{
			return sapMessage.Text;
		}

		/// <summary>
		/// Example: with Parameters {0:"abc", 1:"15", 2:"7"}, the largest number is 15. The format
		/// "Posted &amp;1" then gives "Posted 15".
		/// </summary>
		private string GetBiggestNumberHeuristic(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{
			if (sapMessage.Parameters.Count <= 0)
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetBiggestNumber, "there are no parameters in the sap message", sapMessage);
			}

			KeyValuePair<int, decimal> biggestNumberFromParameters = GetBiggestNumberFromParameters(sapMessage.Parameters);
			// A negative key means no parameter parsed to a number above 0. Parameters that are
			// all zero or all negative therefore count as having no numbers.
			if (biggestNumberFromParameters.Key < 0)
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetBiggestNumber, "there are no numbers in the parameters in the sap message", sapMessage);
			}
			return GetFromattedMessage(sapMessage, crowdSapMessageData, new object[] { biggestNumberFromParameters.Value }, RecordingMessagesHeuristicType.GetBiggestNumber);
		}

		/// <summary>
		/// Takes the two largest numeric parameters and places them in key order, not size order.
		/// Example: with {0:"5", 1:"40", 2:"12"}, the sorted list is 40 (key 1), 12 (key 2), 5 (key
		/// 0). The chosen pair is 40 then 12, so "&amp;1 of &amp;2" gives "40 of 12".
		/// </summary>
		private string GetTwoBiggestNumberAndUseThemInOrderOfAppearanceHeuristic(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{
			List<KeyValuePair<int, decimal>> orderedNumbersFromParameters = GetOrderedNumbersFromParameters(sapMessage.Parameters);
			if (orderedNumbersFromParameters.Count < 2)
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetTwoBiggestNumberAndUseThemInOrderOfAppearance, "there are less then 2 numeric parameters", sapMessage);
			}
			// The lower key goes first. That means the placeholders follow the order in which the
			// two values appear in the message.
			decimal first = orderedNumbersFromParameters[0].Key < orderedNumbersFromParameters[1].Key ? orderedNumbersFromParameters[0].Value : orderedNumbersFromParameters[1].Value;
			decimal second = orderedNumbersFromParameters[0].Key < orderedNumbersFromParameters[1].Key ? orderedNumbersFromParameters[1].Value : orderedNumbersFromParameters[0].Value;
			return GetFromattedMessage(sapMessage, crowdSapMessageData, new object[] { first, second }, RecordingMessagesHeuristicType.GetTwoBiggestNumberAndUseThemInOrderOfAppearance);
		}

		/// <summary>
		/// Needs a parameter with no digits and a number above 0. If the format is empty it falls
		/// back to a fixed layout. Example: "Plant" and 1000 give "Plant: 1000".
		/// </summary>
		private string GetFirstStringAndBiggestNumberHeuristic(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{
			string firstString = GetFirstStringParameter(sapMessage);
			if (firstString == null)
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetFirstStringAndBiggestNumber, "there is no string in the parameters in the sap message", sapMessage);
			}
			KeyValuePair<int, decimal> biggestNumberFromParameters = GetBiggestNumberFromParameters(sapMessage.Parameters);
			if (biggestNumberFromParameters.Key < 0)
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetFirstStringAndBiggestNumber, "there are no numbers in the parameters in the sap message", sapMessage);
			}
			if (string.IsNullOrEmpty(crowdSapMessageData.actualResultFormat))
			{
				return firstString + ": " + biggestNumberFromParameters.Value;
			}
			return GetFromattedMessage(sapMessage, crowdSapMessageData, new object[] { firstString, biggestNumberFromParameters.Value }, RecordingMessagesHeuristicType.GetFirstStringAndBiggestNumber);
		}

		/// <summary>
		/// Uses the first non-empty value in the dictionary's enumeration order, whatever its key.
		/// </summary>
		private string GetTakeFirstParameterHeuristic(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{
			string firstString = GetFirstParameter(sapMessage);
			if (firstString == null)
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.TakeFirstParameter, "first parameter not found", sapMessage);
			}
			return GetFromattedMessage(sapMessage, crowdSapMessageData, new object[] { firstString }, RecordingMessagesHeuristicType.TakeFirstParameter);
		}

		/// <summary>
		/// Counts the &amp; markers in the format, then fills each marker with the next non-empty
		/// parameter whose key is above the previous one's. Example: for "Order &amp;1 for &amp;2"
		/// with {0:"4500", 1:"", 2:"ACME"}, the first marker gets key 0. The search resumes at key
		/// 1, skips the empty value and takes key 2, giving "Order 4500 for ACME".
		/// </summary>
		private string GetParametersByOrderOfApperanceAndInsertThemInTheirCorrespondingPlaceHeuristic(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{
			int parametersCount = GetParametersCountFormattedMessage(sapMessage, crowdSapMessageData);
			// A format with no & gives 0, so the heuristic fails and the full text is returned.
			if (parametersCount == 0)
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetParametersByOrderOfApperanceAndInsertThemInTheirCorrespondingPlace, "no parameters in actual result format: " + crowdSapMessageData.actualResultFormat, sapMessage);
			}
			object[] objectsForSringFormat = new object[parametersCount];
			int parameterCounter = 0;
			for (int i = 0; i < objectsForSringFormat.Length; i++)
			{
				KeyValuePair<int, string> nextParameter = GetNextParamter(sapMessage, parameterCounter);
				if (nextParameter.Key < 0)
				{
					return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetParametersByOrderOfApperanceAndInsertThemInTheirCorrespondingPlace, "expected parameters don't exist. actual result format: " + crowdSapMessageData.actualResultFormat, sapMessage);
				}
				// Resuming after the key just used stops one parameter from filling two markers.
				parameterCounter = nextParameter.Key + 1;
				objectsForSringFormat[i] = nextParameter.Value;
			}
			return GetFromattedMessage(sapMessage, crowdSapMessageData, objectsForSringFormat, RecordingMessagesHeuristicType.GetParametersByOrderOfApperanceAndInsertThemInTheirCorrespondingPlace);
		}

		/// <summary>
		/// The digit after each &amp; picks the parameter directly, with &amp;N mapped to key N-1,
		/// so placement follows the number and not the order of appearance. Example: "&amp;2
		/// created in &amp;1" with {0:"Plant", 1:"4711"} gives "4711 created in Plant".
		/// </summary>
		private string GetCorrespondingParametersHeuristic(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{
			List<KeyValuePair<int, string>> parametersFromFormattedMessage = GetParametersFromFormattedMessage(sapMessage, crowdSapMessageData);
			
			// The capacity of three times the format length is only an initial size. StringBuilder
			// grows past it when needed.
			StringBuilder sb = new StringBuilder(crowdSapMessageData.actualResultFormat, crowdSapMessageData.actualResultFormat.Length * 3);
			foreach (KeyValuePair<int, string> keyValue in parametersFromFormattedMessage)
			{
				string parameterToReaplcle = "&" + keyValue.Key.ToString();
				sb.Replace(parameterToReaplcle, keyValue.Value);
			}

			// Any & left over counts as a failure, including one with no digit after it and one
			// that came in through a parameter value.
			if (sb.ToString().Contains("&"))
			{
				return HandleFailureInHeuristic(RecordingMessagesHeuristicType.GetCorrespondingParameters, "after processing parameters, another parameter exists (&..). the failed result is: " + sb.ToString(), sapMessage);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Scans left to right and replaces each &amp; and the character after it (unless that
		/// character is a space or there is none) with {0}, {1} and so on. The digit is not read,
		/// so "&amp;2 of &amp;1" becomes "{0} of {1}", and values land in the order they were
		/// passed. A lone &amp; at the end or before a space becomes just the placeholder.
		/// </summary>
		private string GetMessageFormat(CrowdSapMessageData crowdSapMessageData)
		{
			int index = 0;
			int messageFormatIndex = 0;

			StringBuilder curMsgFormat = new StringBuilder(crowdSapMessageData.actualResultFormat);
			while ((index = curMsgFormat.ToString().IndexOf("&")) >= 0)
			{
				string paramString = "&";
				if (index < curMsgFormat.Length - 1)
				{
					if (curMsgFormat[index + 1] != ' ')
					{
						paramString = "&" + curMsgFormat[index + 1].ToString();
					}
				}
				// The start index and count limit the replacement to this one marker, so later
				// markers are left for the next passes of the loop.
				curMsgFormat.Replace(paramString, "{" + messageFormatIndex.ToString() + "}", index, paramString.Length);
				++messageFormatIndex;
			}
			return curMsgFormat.ToString();
		}


		/// <summary>
		/// string.Format throws FormatException when the format needs more values than are passed.
		/// It also throws on stray braces in the format. Both cases are logged and give the full
		/// text. Extra values are ignored.
		/// </summary>
		private string GetFromattedMessage(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData, object[] parameters, RecordingMessagesHeuristicType recordingMessagesHeuristicType)
		{
			try
			{
				return string.Format(GetMessageFormat(crowdSapMessageData), parameters);
			}
			catch (Exception exception)
			{
				return HandleFailureInHeuristic(recordingMessagesHeuristicType, "failed to format message with exception: " + exception.ToString(), sapMessage);
			}
		}

		/// <summary>
		/// Starts from a maximum of 0 and returns (-1, -1) when no parameter parses above it.
		/// Because the comparison is strict, a tie keeps the parameter found first in enumeration
		/// order. Parsing uses decimal.TryParse with the current culture.
		/// </summary>
		private KeyValuePair<int, decimal> GetBiggestNumberFromParameters(Dictionary<int, string> parameters)
		{
			decimal currMax = 0;
			KeyValuePair<int, decimal> keyValue = new KeyValuePair<int, decimal>(-1, -1);
			foreach (KeyValuePair<int, string> anyValuePair in parameters)
			{
				decimal number = 0;
				if (decimal.TryParse(anyValuePair.Value, out number))
				{
					if (number > currMax)
					{
						currMax = number;
						keyValue = new KeyValuePair<int, decimal>(anyValuePair.Key, currMax);
					}
				}
			}
			return keyValue;
		}

		/// <summary>
		/// Builds a list sorted largest first by insertion: each number goes before the first entry
		/// that is strictly smaller, so equal numbers keep their enumeration order. Example: "5",
		/// "40", "12" gives [40, 12, 5]. Unlike GetBiggestNumberFromParameters, zero and negative
		/// numbers are included.
		/// </summary>
		private List<KeyValuePair<int, decimal>> GetOrderedNumbersFromParameters(Dictionary<int, string> parameters)
		{
			List<KeyValuePair<int, decimal>> orderedParameters = new List<KeyValuePair<int, decimal>>();
			foreach (KeyValuePair<int, string> anyValuePair in parameters)
			{
				decimal number = 0;
				if (decimal.TryParse(anyValuePair.Value, out number))
				{
					KeyValuePair<int, decimal> newKeyValue = new KeyValuePair<int, decimal>(anyValuePair.Key, number);
					if (orderedParameters.Count == 0)
					{
						orderedParameters.Add(newKeyValue);
					}
					else
					{
						int i = 0;
						for (; i < orderedParameters.Count; i++)
						{
							if (orderedParameters[i].Value < number)
							{
								break;
							}
						}
						orderedParameters.Insert(i, newKeyValue);
					}
				}
			}
			return orderedParameters;
		}

		private int GetParametersCountFormattedMessage(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{			
			// The digit is optional in the pattern, so every & counts. Example: "Total &1 & tax"
			// gives 2.
			var matches = Regex.Matches(crowdSapMessageData.actualResultFormat, @"&[0-9]?");
			return matches.Count;
		}

		/// <summary>
		/// Returns null when Parameters is null or empty, or when every value is null or empty.
		/// </summary>
		private string GetFirstParameter(SapMessage sapMessage)
		{
			if (sapMessage.Parameters == null || sapMessage.Parameters.Count == 0)
			{
				return null;
			}
			foreach (KeyValuePair<int, string> keyValue in sapMessage.Parameters)
			{
				if (string.IsNullOrEmpty(keyValue.Value) == false)
				{
					return keyValue.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Looks up keys parameterCounter to Count-1 by index, so it expects the keys to be 0 to
		/// Count-1. A missing key throws KeyNotFoundException, which GetMessage catches. It returns
		/// (-1, null) when no non-empty value is left.
		/// </summary>
		private KeyValuePair<int, string> GetNextParamter(SapMessage sapMessage, int parameterCounter)
		{
			if (sapMessage.Parameters == null || sapMessage.Parameters.Count == 0)
			{
				return new KeyValuePair<int, string>(-1, null);
			}
			for (int i = parameterCounter; i < sapMessage.Parameters.Count; i++)
			{
				string param = sapMessage.Parameters[i];
				if (string.IsNullOrEmpty(param) == false)
				{
					return new KeyValuePair<int, string>(i, param);
				}
			}
			return new KeyValuePair<int, string>(-1, null);
		}

		/// <summary>
		/// Only a non-empty value with no digit at all qualifies, so "AB12" is skipped. Keys are
		/// looked up as 0 to Count-1, in the same way as GetNextParamter.
		/// </summary>
		private string GetFirstStringParameter(SapMessage sapMessage)
		{
			for (int i = 0; i < sapMessage.Parameters.Count; i++)
			{
				string curParam = sapMessage.Parameters[i];
				if (Regex.Match(curParam, @"\d+").Success == false && curParam.Length > 0)
				{
					return curParam;
				}
			}
			return null;
		}

		private List<KeyValuePair<int, string>> GetParametersFromFormattedMessage(SapMessage sapMessage, CrowdSapMessageData crowdSapMessageData)
		{
			List<KeyValuePair<int, string>> parameters = new List<KeyValuePair<int, string>>();
			// Each split segment after the first starts just after an &, so its first character is
			// that marker's digit.
			var split = crowdSapMessageData.actualResultFormat.Split('&');
			if (split.Length <= 1)
			{
				return parameters;
			}
						
			for (int i = 1; i < split.Length; i++)
			{
				// Only one character is read, so markers run from &0 to &9. An empty segment, as
				// after a trailing & or "&&", throws IndexOutOfRangeException, which GetMessage
				// catches.
				string curValue = split[i][0].ToString();
				int number;
				if (int.TryParse(curValue, out number))
				{
					// number - 1 maps &1 to key 0. &0 would look up key -1.
					parameters.Add(new KeyValuePair<int, string>(number, sapMessage.Parameters[(number - 1)]));
				}
			}

			return parameters;
		}

		/// <summary>
		/// Logs the heuristic, the reason and the message's ToString at error level, then returns
		/// the full text so that every failure gives the same result.
		/// </summary>
		private string HandleFailureInHeuristic(RecordingMessagesHeuristicType recordingMessagesHeuristic, string reason, SapMessage sapMessage)
		{
			logger.Error(string.Format("Failed using: {0}. Reason: {1}. SAP Message: {2}", recordingMessagesHeuristic, reason, sapMessage));
			return DefaultHeuristic(sapMessage);
		}


	}
}
