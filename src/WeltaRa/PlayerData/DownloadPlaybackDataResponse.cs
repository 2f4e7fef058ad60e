/*
 * Data classes that XmlSerializer maps to and from the playback download response.
 * DownloadPlaybackDataResponse holds playback settings, three lists of PlaybackOverrideField, SAP
 * user parameters and one DataSets element. DataSets holds field definitions (DataSetField) and
 * data sets (DataSet), and each DataSet holds DataSetFieldValue entries that pair an int fieldId
 * with a string value. Every class has a parameterless constructor so XmlSerializer can create it.
 * The other constructors set only scalar fields and leave the lists null.
 */
using System.Collections.Generic;
using WeltaRa.Utils;
using System.Xml.Serialization;
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
	public class DataSets
	{
		public int id;
		public int scenario_id;		
		[XmlArray("fieldsList")]
		[XmlArrayItem("field")]
		public List<DataSetField> fieldsList;
		/// <summary>
		/// Serialized as a DataSets wrapper of DataSet items, nested inside the element that holds
		/// this object, which is dataSetsXml in DownloadPlaybackDataResponse.
		/// </summary>
		[XmlArray("DataSets")]		
		[XmlArrayItem("DataSet")]
		public List<DataSet> dataSets;
		public int preSelectedDataSetId;
				
		public DataSets()
		{
		}

		/// <summary>
		/// Leaves fieldsList, dataSets and preSelectedDataSetId at null, null and 0.
		/// </summary>
		public DataSets(int id, int scenario_id)
		{
			this.id = id;
			this.scenario_id = scenario_id;
		}
	}

	public class DataSetFieldValue
	{
		public int fieldId;
		public string value;

		public DataSetFieldValue()
		{
		}

		public DataSetFieldValue(int fieldId, string value)
		{
			this.fieldId = fieldId;
			this.value = value;
		}
	}

	public class DataSet
	{
		public int id;
		public int dataSetId;
		public string title;
		[XmlArray("fieldsValues")]
		[XmlArrayItem("fieldValue")]
		public List<DataSetFieldValue> fieldValues;

		public DataSet()
		{
		}

		public DataSet(int id, int dataSetId, string title)
		{
			this.id = id;
			this.dataSetId = dataSetId;
			this.title = title;
		}
	}

	public class DataSetField
	{
		public int id;
		public int stepId;
		public int stepOrder;
		public string txn;
		public int fieldType;
		public string parent;
		public int parentIndex;
		public int sapType;
		public string techName;
		public string fieldDesc;
		public int orderIndex;

		public DataSetField()
		{
		}

		/// <summary>
		/// The parameter order differs from the field order: parent and techName come before txn,
		/// and description is stored in fieldDesc. Check argument positions when calling.
		/// </summary>
		public DataSetField(int id, int stepId, int stepOrder, string parent, string techName, string txn, string description, int fieldType, int parentIndex, int sapType, int orderIndex)
		{
			this.id = id;
			this.stepId = stepId;
			this.stepOrder = stepOrder;
			this.parent = parent;
			this.techName = techName;
			this.txn = txn;
			this.fieldDesc = description;
			this.fieldType = fieldType;
			this.parentIndex = parentIndex;
			this.sapType = sapType;
			this.orderIndex = orderIndex;
		}
	}

	public class DownloadPlaybackDataResponse : AbsDownloadSapRecordingDataResponse
	{
		public string playbackXml;		
		public string taskCategory;
		public string duration;
		public int prevExecutionPausedStepIndex;
		public string prevPausedInstructionUid;
		public string prevExecutionRunResult;
		public string prevExecutionHtml;
		public string correlationValues;
		public bool autoIgnored;
		public int tableSearchLimit;
		public bool passwordPlayback;
		[XmlArray("overrideFieldsList")]
		[XmlArrayItem("overrideField")]
		public List<PlaybackOverrideField> overrideFields;
		/// <summary>
		/// Same item type as overrideFields, kept as a separate list under its own wrapper and item
		/// names.
		/// </summary>
		[XmlArray("overrideFieldsDescriptionsList")]
		[XmlArrayItem("overrideFieldDescription")]
		public List<PlaybackOverrideField> overrideDescriptionFields;	
		[XmlArray("whitelistFieldList")]
		[XmlArrayItem("whitelistField")]
		public List<PlaybackOverrideField> whiteListFields;
		public string pausedUserParams;
		[XmlArray("sapUserParamList")]
		[XmlArrayItem("userParameter")]
		public List<PlaybackSapUserParameters> sapUserParameters;
		[XmlElement("dataSetsXml")]
		public DataSets DataSetsXml;


		/// <summary>
		/// XmlElement on a List writes each item as a repeated recordingTypes element with no
		/// wrapper. PlayerTypes has no attribute, so it is wrapped in a PlayerTypes element.
		/// </summary>
		[XmlElement("recordingTypes")]
		public List<RecordingSystemType> RecordingTypes;
		public List<RecordingSystemType> PlayerTypes;

		public bool multiplePlayerEnabled;
		public DownloadPlaybackDataResponse()
		{			
		}
	}
}
