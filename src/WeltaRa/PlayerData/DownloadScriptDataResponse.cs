/*
 * Adds a playableScript string on top of every field of the playback response.
 */
using WeltaRa.Data.Enums;
using WeltaRa.Utils;
using System.Xml.Serialization;

namespace WeltaRa.PlayerData
{
	public class DownloadScriptDataResponse : DownloadPlaybackDataResponse
	{
		public string playableScript { get; set; }
        public DownloadScriptDataResponse()
		{            
		}
	}
}
