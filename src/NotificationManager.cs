using System;
using System.Collections;

using UnityEngine;

public class NotificationManager : MonoBehaviour {

	private const string VIEWED = "viewed";
	private const string COMPLETED = "completed";
	private const string FALSE = "false";
	private const string TRUE = "true";

    public const string DATA_PATH = "data/notifications.json";
    /// <summary>
    /// The ids of gallery prompts (the item types NotificationController opens); they have no mission.
    /// </summary>
    private static readonly string[] GALLERY_IDS = { "Photo", "Bio", "Video" };

    public static NotificationManager Instance { get; private set; }

    private ArrayList _notificationList;

	private int _displayCounter;
	private int _displayCounterMax = 5;

	public class Notification {

        public const string RESOURCES = "resources";
        public const string SERVER = "server";

		public string Message { get; private set; }

		public string Id { get; private set; }

		public string Version { get; private set; }

        public string Datasource { get; set; }

		public Hashtable Data { get; private set; }

		public bool Viewed { get; private set; }

		public bool Completed { get; private set; }

		/// <summary>
		/// Data mirrors the properties as strings so Serialize can write it back unchanged; the
		/// setters below keep the two in sync.
		/// </summary>
		public static Notification Create(string copy, string id, string version, bool viewed, bool completed, string datasource) {
			Notification notification = new Notification ();
			notification.Message = copy;
			notification.Id = id;
			notification.Version = version;
			notification.Viewed = viewed;
			notification.Completed = completed;
            notification.Datasource = datasource;

			Hashtable dict = new Hashtable ();
			dict.Add ("notification", copy);
			dict.Add ("id", id);
			dict.Add ("version", version);
			dict.Add ( VIEWED, (viewed==true)?TRUE:FALSE);
			dict.Add ( COMPLETED, (completed==true)?TRUE:FALSE);
            dict.Add("datasource", datasource);

			notification.Data = dict;

			return notification;
		}

		public static Notification Create(Hashtable data) {
			string message = data ["notification"] as string;
			string id = data ["id"] as string;
			string version = data ["version"] as string;
            string datasource = RESOURCES; // Default to resources

            if(data.ContainsKey("datasource")) {
                datasource = data ["datasource"] as string;
            }

			// A missing key reads as null, which is not equal to "true", so a notification saved
			// without these flags loads as unviewed and incomplete.
			bool viewed = string.Equals((string)data [VIEWED], TRUE);
			bool completed = string.Equals((string)data [COMPLETED], TRUE);

			return Notification.Create (message, id, version, viewed, completed, datasource);
		}


		public void SetViewed(bool b) {
			Data [VIEWED] = (b == true)?TRUE:FALSE;
			Viewed = b;
		}

		public void SetComplete(bool b) {
			Data [COMPLETED] = (b == true)?TRUE:FALSE;
			Completed = b;
		}

		public override string ToString ()
		{
			return string.Format ("[Notification: Message={0}, Id={1}, Version={2}, Data={3}, Viewed={4}, Completed={5}]", Message, Id, Version, Data, Viewed, Completed);
		}
		
		
	}
	
	void Awake() {

        Debug.Log("NotificationManager.Awake");
        
        if (Instance == null) {
			Instance = this;
		}
				
		_notificationList = new ArrayList ();

	}

	public void Init() {
        Debug.Log("NotificationManager.Init");

        string notifications = FileUtility.Read (DATA_PATH);

		if (string.IsNullOrEmpty (notifications)) {
			_notificationList =  new ArrayList ();
		}else {
			ArrayList list = MiniJSON.JsonDecode (notifications) as ArrayList;
			
			_notificationList = new ArrayList();
			foreach(Hashtable notification in list) {
				_notificationList.Add(Notification.Create(notification));
			}
		}

	}

	// Update is called once per frame
	void Update () {
	
	}

	public bool NeedsNotification() {
		bool needs = false;
		// Returns true on the first call and then once every _displayCounterMax calls; with a max
		// of 5 the calls return true, false, false, false, false, true, and so on.
		if (_displayCounter == 0) {
			needs = true;
		}

		_displayCounter++;
		if (_displayCounter >= _displayCounterMax) {
			_displayCounter = 0;
		}

		return needs;
	}
	
	public void Save() {
        FileUtility.Write (DATA_PATH, Serialize ());
	}

    public void ResetNotifications() {
        foreach(Notification notification in _notificationList) {
            notification.SetComplete(false);
            notification.SetViewed(false);
        }

        Save();
    }

    public void UpdateMissions(Data.MissionDataCollection data) {

        // Iterate through data from server.
        foreach(Data.MissionData missionData in data.Missions) {
            // DateAvailable is compared against DateTime.Now.Ticks, so it has to be in local-time
            // ticks.
            DateTime now = DateTime.Now;

            // Only care about missions that are available, and have notifications attached.
            if(now.Ticks >= missionData.DateAvailable && !string.IsNullOrEmpty(missionData.Notification)) {

                // Look for existing notifications with same id.
                bool found = false;
                foreach(Notification notification in _notificationList) {
                    if(string.Equals(missionData.Id, notification.Id)) {
                        found = true;

                        break;
                    }
                }

                // If it doesn't exist, add it.
                if(!found) {
                    string datasource = Notification.RESOURCES;

                    // Any datasource other than exactly "server" is stored as resources.
                    if(missionData.Datasource.Equals(Notification.SERVER)) {
                        datasource = Notification.SERVER;
                    }

                    _notificationList.Add( Notification.Create(missionData.Notification, missionData.Id, missionData.Version, false, false, datasource));
                    Save();

                }

            }
        }

        // Update connection status, so we can remove server notifications.
        DataManager.UpdateConnectionStatus();
        Data.ConnectionStatus connectionStatus = DataManager.Instance.GetConnectionStatus();
        bool isOnline = false;
        if(connectionStatus == Data.ConnectionStatus.ONLINE) {
            isOnline = true;
        }

        // Make sure to remove notifications that don't have missions anymore.
        for(int i=0; i<_notificationList.Count; i++) {
            Notification notification = (Notification) _notificationList[i];

            // See if mission exists in server data.
            Data.MissionData missionData = DataManager.MissionData.GetMissionFromId(notification.Id);

            // If it doesn't, only remove the notification if it's not a mission from the server.
            if(missionData == null) {

                // Gallery prompts (ids Photo, Bio, Video) have no mission: keep them.
                if(System.Array.IndexOf(GALLERY_IDS, notification.Id) >= 0) {
                    continue;
                }

                // If we're online and it's a server datasource, don't remove it.
                if(isOnline && notification.Datasource.Equals(Notification.SERVER)) {
                    continue;
                }

                 // Remove the notification.
                _notificationList.Remove(notification);
                i--;
            }
        }
    }

    public void UpdateGalleryNotifications(Data.GalleryData data) {

        // The id is the gallery's item type, one of GALLERY_IDS.
        if(string.IsNullOrEmpty(data.Notification) || data.Albums.Length == 0 || data.Albums[0].Items.Length == 0) {
            return;
        }
        Data.Item item = data.Albums[0].Items[0];
        string id = item.Type.ToString();
        if(System.Array.IndexOf(GALLERY_IDS, id) < 0) {
            return;
        }

        // Add it if it doesn't exist, as UpdateMissions does.
        foreach(Notification notification in _notificationList) {
            if(string.Equals(id, notification.Id)) {
                return;
            }
        }
        // Stored as resources: GetNotification skips server ones while online, and offline there is no reply to add it.
        _notificationList.Add(Notification.Create(data.Notification, id, data.Version, false, false, Notification.RESOURCES));
        Save();
    }

	public Notification CurrentNotification {
		get;
		private set;
	}

	public void LoadNextNotification() {
		CurrentNotification = GetNotification ();
	}

	private Notification GetNotification() {
		if (_notificationList == null || _notificationList.Count == 0) {
			return null;
		}
		
		Notification notification = null;
		bool available = false;
		bool anyIncomplete = false;

        // Need to know connection status, so we can filter out server datasource notifications.
        DataManager.UpdateConnectionStatus();
        Data.ConnectionStatus connectionStatus = DataManager.Instance.GetConnectionStatus();
        bool isOnline = false;
        if(connectionStatus == Data.ConnectionStatus.ONLINE) {
            isOnline = true;
        }

		// Shuffle reorders the stored list in place, so the order written by Save also changes
		// after each pick.
		_notificationList = Shuffle (_notificationList);

		// Go through list backwards.
		for (int i = _notificationList.Count-1; i >= 0; i--) {
			notification = _notificationList[i] as Notification;

            // If we're online and datasource is server, skip.
            if(isOnline && notification.Datasource.Equals(Notification.SERVER)) {
                continue;
            }

			if (notification.Completed == false) {
				// At least one notification that passed the filter is still incomplete, so
				// resetting the viewed flags can bring something back.
				anyIncomplete = true;
			}

			// If it hasn't been viewed, and not completed, show it.
			if (notification.Viewed == false && notification.Completed == false) {
				available = true;

				notification.SetViewed (true);
				Save ();

				break;
			}

		}

		if (available == false) {
			notification = null;
		}

		// If not available, try resetting viewed values.
		if (available == false && anyIncomplete == true) {
			foreach(Notification n in _notificationList) {
				n.SetViewed (false);
			}

			notification = GetNotification ();
		}

		return notification;
	}

	private ArrayList Shuffle(ArrayList deck ) {
		int n = deck.Count;
		// A new System.Random is seeded from the clock, so shuffles started within the same clock
		// tick can produce the same order.
		System.Random random = new System.Random ();
		
		for (int i = 0; i < n; ++i) {
			// Picks r in [i, n) for a Fisher-Yates shuffle; with n=4 and i=1, r is 1 to 3.
			int r = i+(int)(random.NextDouble () * (n-i));
			var t = deck[r];
			deck[r] = deck[i];
			deck[i] = t;
		}
		
		return deck;
	}

	public string Serialize() {
		ArrayList list = new ArrayList ();
		foreach (Notification notification in _notificationList) {
			list.Add(notification.Data);
		}
		string json = MiniJSON.JsonEncode (list);
		
		return json;
	}


}
