/*
 * Holds the two faction energon totals and raises OnEnergonChange whenever SetEnergon replaces
 * them. The totals round-trip through a two-key JSON object, which Save writes to ENERGON_PATH.
 */
using System.Collections;

namespace Data
{
	public class EnergonData
	{
		public const string ENERGON_PATH = "data/energon.json";
		public delegate void EnergonChangeEvent(long autobotEnergon, long decepticonEnergon);
		
		private const string KEY_ENERGON_DECEPTICON = "energon_decepticon";
		private const string KEY_ENERGON_AUTOBOT = "energon_autobot";
		
		public EnergonData() {}

		public event EnergonChangeEvent OnEnergonChange;

		public long AutobotEnergon { get; private set; }		
		public long DecepticonEnergon { get; private set; }		

		public static EnergonData Create (long autobotEnergon = 0, long decepticonEnergon = 0)
		{
			EnergonData data = new EnergonData();
			
			// Runs before any caller can subscribe, so creation never raises OnEnergonChange.
			data.SetEnergon(autobotEnergon, decepticonEnergon);
			
			return data;
		}

		public void SetEnergon (long autobotEnergon, long decepticonEnergon)
		{
			AutobotEnergon = autobotEnergon;
			DecepticonEnergon = decepticonEnergon;
			
			if (OnEnergonChange != null) {
				OnEnergonChange(AutobotEnergon, DecepticonEnergon);
			}
		}
		
		public string Serialize () 
		{
			Hashtable hash = new Hashtable();
			
			// Values go in as strings because Deserialize casts each one to string before
			// long.Parse; a missing key gives null and long.Parse throws.
			hash.Add(KEY_ENERGON_DECEPTICON, DecepticonEnergon.ToString());
			hash.Add(KEY_ENERGON_AUTOBOT, AutobotEnergon.ToString());			
			
			string json = MiniJSON.JsonEncode(hash);
			
			return json;
		}
		
		public static EnergonData Deserialize (string json) 
		{
			Hashtable hash = MiniJSON.JsonDecode(json) as Hashtable;
			
			long autobotEnergon = long.Parse((string)hash[KEY_ENERGON_AUTOBOT]);
			long decepticonEnergon = long.Parse((string)hash[KEY_ENERGON_DECEPTICON]);
			
			// Returns a new instance, so handlers attached to an earlier EnergonData are not
			// carried over.
			EnergonData energonData = Create(autobotEnergon, decepticonEnergon);
			
			return energonData;
		}
		
		public void Save() 
		{
			FileUtility.Write(ENERGON_PATH, Serialize());
		}
		public override string ToString ()
		{			
			return string.Format ("[EnergonData: AutobotEnergon={0}, DecepticonEnergon={1}]", AutobotEnergon, DecepticonEnergon);
		}

	}
}
