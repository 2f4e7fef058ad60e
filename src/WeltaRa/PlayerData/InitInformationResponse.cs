/*
 * Initialization response with a browser type, a writeXmlToLog flag, a reissued uid and a nested
 * CaptureConfig of integer thresholds, delay and count. XmlSerializer writes each one as a child
 * element named after its field.
 */
using WeltaRa.Data.Enums;
using WeltaRa.Utils;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
    public class InitInformationResponse : PlayerBaseResponse
    {
        public string browserType;		
		public bool writeXmlToLog;
		public string newReissuedUid;
		public CaptureConfig captureConfig;

        public InitInformationResponse()
		{
		}
	}

	/// <summary>
	/// Has only the implicit parameterless constructor, which is enough for XmlSerializer.
	/// </summary>
	public class CaptureConfig
	{
		public int tierOneSuspicionThreshold;
		public int tierTwoSuspicionThreshold;
		public int fitToDisplayThreshold;
		public int delayMs;
		public int maxCount;
	}
}
