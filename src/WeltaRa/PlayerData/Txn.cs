/*
 * Transaction name and description pair, serialized as Txn items in the RequestedTxns list.
 */
namespace WeltaRa.PlayerData
{
	public class Txn
	{
		public string name;
		public string desc;

		public Txn(string name, string desc)
		{
			this.name = name;
			this.desc = desc;
		}

		public Txn()
		{
		}
	}
}
