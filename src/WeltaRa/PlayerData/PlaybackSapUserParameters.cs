/*
 * Holds one SAP user parameter: a group id, a pid and a value, all strings and serialized by field
 * name.
 */
namespace WeltaRa.PlayerData
{
	public class PlaybackSapUserParameters
	{
		public string groupId;
		public string pid;
		public string value;

		public PlaybackSapUserParameters()
		{
		}

		public PlaybackSapUserParameters(string groupId, string pid, string value)
		{
			this.groupId = groupId;
			this.pid = pid;
			this.value = value;
		}
	}
}
