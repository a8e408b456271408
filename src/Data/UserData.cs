/*
 * Holds the player's profile and progress and converts it to and from a flat JSON object stored at
 * USER_PATH. Create fills defaults and swaps any null mission table for an empty one before
 * handing everything to Init. Deserialize parses each stored string and goes through Create, so
 * tables missing from the file also end up empty. Mission progress lives in four Hashtables keyed
 * by mission id whose values are the string "true". isMissionComplete and isMissionNew read them,
 * and the complete and attempt methods write them, with the attempt methods also keeping the
 * attempt counts in step.
 */
using System;
using System.Collections;

namespace Data
{
	public class UserData
	{
		public const string USER_PATH = "data/userdata.json";
		
		#region Consts
		
		private const string KEY_LOCALE = "locale";
		private const string KEY_BUILD_NUMBER = "build_number";
		private const string KEY_FACTION = "faction";
		private const string KEY_USERNAME = "username";
		private const string KEY_ENERGON = "energon";
		private const string KEY_USER_ID = "user_id";
		private const string KEY_MISSIONS_COMPLETE = "missions_complete";
		private const string KEY_MISSIONS_ATTEMPTED = "missions_attempted";
		private const string KEY_MISSIONS_COUNT = "missions_count";
		private const string KEY_POLL_MISSIONS_COMPLETE = "poll_missions_complete";
		private const string KEY_POLL_MISSIONS_ATTEMPTED = "poll_missions_attempted";
		private const string KEY_POLL_MISSIONS_COUNT = "poll_missions_count";
		private const string KEY_PHOTOS_COUNT = "photos_count";
		private const string KEY_BIOS_COUNT = "bios_count";
		private const string KEY_MORE_COUNT = "more_count";
		private const string KEY_TOYS_COUNT = "toys_count";
		private const string KEY_VIDEOS_COUNT = "videos_count";

		#endregion
		
		public UserData() {}
		
		public string Locale { get; set;}
		public static string USERTYPE_NEW = "new";
		public static string USERTYPE_RETURNING = "returning";

		public int BuildNumber { get; set; }
		public Faction Faction { get; set; }
		public int Energon { get; set; }
		public string UserName { get; set; }
		public int UserId { get; set; }		
		public int MissionsCount { get; set; }
		public int PollMissionsCount { get; set; }
		public int PhotosCount { get; set; }
		public int BiosCount { get; set; }
		public int MoreCount { get; set; }
		public int ToysCount { get; set; }
		public int VideosCount { get; set; }
		public Hashtable MissionsComplete { get; set; } 
		public Hashtable MissionsAttempted { get; set; } 
		public Hashtable PollMissionsComplete { get; set; } 
		public Hashtable PollMissionsAttempted { get; set; } 
		public string UserType { get; set; }

		/// <summary>
		/// Assigns every field as given with no null checks, so calling it directly with null
		/// tables leaves the mission methods to throw when they index them.
		/// </summary>
		public void Init (string locale,
						  int buildNumber,
		                  Faction faction,
		                  int energon,
		                  string username,
		                  int userId,
		                  Hashtable missionsComplete,
		                  Hashtable missionsAttempted,
		                  int missionsCount,
		                  Hashtable pollMissionsComplete,
		                  Hashtable pollMissionsAttempted,
		                  int pollMissionsCount,
		                  int photosCount,
		                  int biosCount,
		                  int moreCount,
		                  int toysCount,
		                  int videosCount)
		{
			Locale = locale;
			BuildNumber = buildNumber;
			Faction = faction;
			Energon = energon;
			UserName = username;
			UserId = userId;
			MissionsComplete = missionsComplete;
			MissionsAttempted = missionsAttempted;
			MissionsCount = missionsCount;
			PollMissionsComplete = pollMissionsComplete;
			PollMissionsAttempted = pollMissionsAttempted;
			PollMissionsCount = pollMissionsCount;
			PhotosCount = photosCount;
			BiosCount = biosCount;
			MoreCount = moreCount;
			ToysCount = toysCount;
			VideosCount = videosCount;
		}		
		
		public static UserData Create (string locale = "",
										int buildNumber = 0,
		                               Faction faction = Faction.Null,
						               int energon = 0,
						               string username = "",
						               int userId = -1,
						               Hashtable missionsComplete = null,
						               Hashtable missionsAttempted = null,
						               int missionsCount = 0,
						               Hashtable pollMissionsComplete = null,
						               Hashtable pollMissionsAttempted = null,
						               int pollMissionsCount = 0,
						               int photosCount = 0,
						               int biosCount = 0,
						               int moreCount = 0,
						               int toysCount = 0,
						               int videosCount = 0)
		{
			// Empty tables here let the mission methods index without null checks; a Hashtable
			// returns null for an absent key, which then compares unequal to "true".
			if (missionsComplete == null) {
				missionsComplete = new Hashtable();
			}
			
			if (missionsAttempted == null) {
				missionsAttempted = new Hashtable();
			}
			
			if (pollMissionsComplete == null) {
				pollMissionsComplete = new Hashtable();
			}
			
			if (pollMissionsAttempted == null) {
				pollMissionsAttempted = new Hashtable();
			}
			
			UserData data = new UserData();
			data.Init(locale, buildNumber, faction, energon, username, userId, missionsComplete, missionsAttempted, missionsCount,
					  pollMissionsComplete, pollMissionsAttempted, pollMissionsCount, photosCount, biosCount, moreCount, toysCount, videosCount); 
			return data;
		}
		
		public static UserData Deserialize (string json) 
		{
			Hashtable hash = MiniJSON.JsonDecode(json) as Hashtable;

			string locale = (string)hash[KEY_LOCALE];
			
			// build_number and poll_missions_count are the only optional numbers and default to 0;
			// every other numeric key is required, and a missing one reaches int.Parse as null and
			// throws.
			int buildNumber = 0; 
			if (hash.ContainsKey (KEY_BUILD_NUMBER)) {
				buildNumber = int.Parse((string)hash[KEY_BUILD_NUMBER]);
			}


			// The cast accepts any integer, including one that names no Faction member.
			Faction faction = ((Faction)int.Parse((string)hash[KEY_FACTION]));
			string username = (string) hash[KEY_USERNAME];
			int energon = int.Parse((string)hash[KEY_ENERGON]);
			int userId = int.Parse((string)hash[KEY_USER_ID]);
			
			// A missing table casts to null and Create replaces it with an empty one; a value of
			// another type throws InvalidCastException.
			Hashtable missionsComplete = (Hashtable) hash[KEY_MISSIONS_COMPLETE];
			Hashtable missionsAttempted = (Hashtable) hash[KEY_MISSIONS_ATTEMPTED];
			int missionsCount = int.Parse((string)hash[KEY_MISSIONS_COUNT]);
			
			Hashtable pollMissionsComplete = (Hashtable) hash[KEY_POLL_MISSIONS_COMPLETE];
			Hashtable pollMissionsAttempted = (Hashtable) hash[KEY_POLL_MISSIONS_ATTEMPTED];
			int pollMissionsCount = 0;
			if (hash.ContainsKey (KEY_POLL_MISSIONS_COUNT)) {
				pollMissionsCount = int.Parse((string)hash[KEY_POLL_MISSIONS_COUNT]);
			}
			
			int photosCount = int.Parse((string) hash[KEY_PHOTOS_COUNT]);
			int biosCount = int.Parse((string) hash[KEY_BIOS_COUNT]);
			int moreCount = int.Parse((string) hash[KEY_MORE_COUNT]);
			int toysCount = int.Parse((string) hash[KEY_TOYS_COUNT]);
			int videosCount = int.Parse((string) hash[KEY_VIDEOS_COUNT]);

			UserData userData = Create(locale, buildNumber, faction, energon, username, userId, 
							missionsComplete, missionsAttempted, missionsCount,
							pollMissionsComplete, pollMissionsAttempted, pollMissionsCount,
							photosCount, biosCount, moreCount, toysCount, videosCount);
			
			return userData;
		}

		public string Serialize () 
		{
			Hashtable hash = new Hashtable();
			
			// Writes the current locale code and PublishConfiguration.BuildNumber, not the Locale
			// and BuildNumber properties, so a load followed by a save stores the values current
			// at save time.
			hash.Add(KEY_LOCALE, LocalePlugin.LocaleWrapper.GetLocaleCode());
			hash.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber.ToString());

			// Numbers are written as strings, matching the string casts in Deserialize.
			hash.Add(KEY_FACTION, ((int) Faction).ToString());
			hash.Add(KEY_USERNAME, UserName);
			hash.Add(KEY_ENERGON, Energon.ToString ());
			hash.Add(KEY_USER_ID, UserId.ToString());			
			// Mission tables are added as nested objects rather than strings; Deserialize casts
			// them back to Hashtable.
			hash.Add(KEY_MISSIONS_COMPLETE, MissionsComplete);
			hash.Add(KEY_MISSIONS_ATTEMPTED, MissionsAttempted);			
			hash.Add(KEY_MISSIONS_COUNT, MissionsCount.ToString());			
			hash.Add(KEY_POLL_MISSIONS_COMPLETE, PollMissionsComplete);
			hash.Add(KEY_POLL_MISSIONS_ATTEMPTED, PollMissionsAttempted);			
			hash.Add(KEY_POLL_MISSIONS_COUNT, PollMissionsCount.ToString());	
			hash.Add(KEY_PHOTOS_COUNT, PhotosCount.ToString());			
			hash.Add(KEY_BIOS_COUNT, BiosCount.ToString());			
			hash.Add(KEY_MORE_COUNT, MoreCount.ToString());			
			hash.Add(KEY_TOYS_COUNT, ToysCount.ToString());			
			hash.Add(KEY_VIDEOS_COUNT, VideosCount.ToString());			
			
			string json = MiniJSON.JsonEncode(hash);
			
			return json;
		}

		/// <summary>
		/// True when either the regular or the poll table holds the string "true" for the id; any
		/// other value, including a bool true, counts as incomplete.
		/// </summary>
		public bool isMissionComplete (string missionId) {

			bool isMissionComplete = false;

			// test normal missions first
			if (string.Equals (MissionsComplete[missionId] as string, "true") ) {
				isMissionComplete = true;
			}

			// test polls
			if (string.Equals (PollMissionsComplete[missionId] as string, "true") ) {
				isMissionComplete = true;
			}
			
			return isMissionComplete;
		}
		
		/// <summary>
		/// Marks completion only; MissionsAttempted and MissionsCount are left untouched.
		/// </summary>
		public void completeMission (string missionId) {
			MissionsComplete[missionId] = "true";
		}
		
		public void completePollMission (string missionId) {
			PollMissionsComplete[missionId] = "true";
		}

		/// <summary>
		/// A mission is new until its id is marked attempted in either table.
		/// </summary>
		public bool isMissionNew (string missionId) {
			
			bool isMissionNew = true;

			if (string.Equals (MissionsAttempted[missionId] as string, "true") ) {
				isMissionNew = false;
			}


			if (string.Equals (PollMissionsAttempted[missionId] as string, "true") ) {
				isMissionNew = false;
			}
			
			return isMissionNew;
		}

		/// <summary>
		/// MissionsCount becomes the number of distinct attempted ids, so repeats do not inflate
		/// it: attempting "a", "b", then "a" again leaves it at 2.
		/// </summary>
		public void attemptMission (string missionId) {
			MissionsAttempted[missionId] = "true";
			MissionsCount = MissionsAttempted.Keys.Count;
		}
			
		/// <summary>
		/// Same rule as attemptMission, counted over the poll table only.
		/// </summary>
		public void attemptPollMission (string missionId) {
			PollMissionsAttempted[missionId] = "true";
			PollMissionsCount = PollMissionsAttempted.Keys.Count;
		}

		/// <summary>
		/// Passes the JSON from Serialize, with the current locale and build number, to
		/// FileUtility.Write under USER_PATH.
		/// </summary>
		public void Save() 
		{
			FileUtility.Write(USER_PATH, Serialize());
		}
		
		/// <summary>
		/// UserId defaults to -1 in Create, so a fresh profile is not registered; 0 also counts as
		/// unregistered.
		/// </summary>
		public bool IsRegistered {
			get {
				return UserId > 0;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[UserData: Faction={0}, Energon={1}, UserName={2}, UserId={3}, MissionsComplete={4}, plus counts...]", Faction, Energon, UserName, UserId, MissionsComplete);
		}

	}
}
