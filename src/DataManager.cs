using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data hub: the player's profile, the energon totals, the tracking counters, the stored image
/// table, the queue of completed missions not yet accepted by the backend, and the content
/// (missions, galleries, ads). Everything is loaded when the scene wakes; the content is then
/// refreshed from the backend.
/// </summary>
public class DataManager : MonoBehaviour
{
	public const string IMAGES_PATH = "data/images.json";
	public const string MISSION_QUEUE_PATH = "data/missionqueue.json";

	/// <summary>
	/// Content kinds in the order they are asked for, and the backend method answering each. A kind
	/// names its saved copy "data/KIND.json" and its bundled copy "json/KIND" in Resources.
	/// </summary>
	private static readonly string[] KINDS = { "missions", "videos", "photos", "bios", "toys", "more", "ads" };
	private static readonly string[] METHODS = {
		ServerHandler.SERVER_GET_MISSIONS, ServerHandler.SERVER_GET_VIDEOS, ServerHandler.SERVER_GET_PHOTOS,
		ServerHandler.SERVER_GET_BIOS, ServerHandler.SERVER_GET_TOYS, ServerHandler.SERVER_GET_MORE, ServerHandler.SERVER_GET_ADS
	};

	public delegate void DataLoadedHandler(object data);
	public event DataLoadedHandler OnDataLoaded;

	public static DataManager Instance { get; private set; }

	public static Data.UserData User { get; private set; }
	public static Data.EnergonData Energon { get; private set; }
	public static Data.TrackingData TrackingCounters { get; private set; }

	public static Data.MissionDataCollection MissionData { get; private set; }
	public static Data.GalleryData PhotoData { get; private set; }
	public static Data.GalleryData BioData { get; private set; }
	public static Data.GalleryData VideoData { get; private set; }
	public static Data.GalleryData MoreData { get; private set; }
	public static Data.GalleryData ToyData { get; private set; }

	/// <summary>
	/// Images ImageLoader has saved, by name: a table with the image's "version" and "path".
	/// </summary>
	public static Hashtable StoredImageData { get; private set; }

	/// <summary>
	/// Completed missions the backend has not accepted yet: tables of "mission_id", "energon" and
	/// "time" (seconds since 1970, UTC).
	/// </summary>
	public static ArrayList MissionCompleteQueue { get; private set; }

	public static Data.MissionData CurrentMission { get; set; }
	public static Data.MissionData.MissionType MissionType { get; set; }
	public static Data.AdvertisingData CurrentAd { get; set; }
	public static int LastEnergonAmount { get; set; }
	public static int PollAnswerIndex { get; set; }
	public static bool ShowEnergon { get; set; }

	/// <summary>
	/// True when a returning player starts on the main page; the main page clears it after its
	/// first eye scan.
	/// </summary>
	public static bool SkipIntro { get; set; }

	/// <summary>
	/// A returning player whose profile was saved by a build older than
	/// PublishConfiguration.FRANCHISE_MINIMUM_BUILD_NUMBER goes through the intro again.
	/// </summary>
	public static bool ForceFranchiseIntro { get; private set; }

	/// <summary>
	/// Set when a content reply says a newer app is out.
	/// </summary>
	public static bool DisplayUpdatePanel { get; private set; }
	public static bool AlreadyDisplayedUpdatePanel { get; set; }

	private static Data.ConnectionStatus _connectionStatus;
	private static Data.AdvertisingDataCollection _ads;
	private static Dictionary<string, string> _versions = new Dictionary<string, string>();

	/// <summary>
	/// Content requests go through _server one at a time; mission completions through a
	/// ServerHandler of their own, whose replies go to ProcessMissionCompleteCall.
	/// </summary>
	private ServerHandler _server;
	private ServerHandler _missionServer;
	/// <summary>
	/// Index in KINDS of the next content kind to ask for, and the method of the content request
	/// waiting for its reply (null when none).
	/// </summary>
	private int _nextKind;
	private string _asking;

	void Awake()
	{
		Instance = this;

		// A new scene starts a new session.
		CurrentMission = null;
		MissionType = Data.MissionData.MissionType.Identity;
		CurrentAd = null;
		LastEnergonAmount = 0;
		PollAnswerIndex = 0;
		ShowEnergon = false;
		DisplayUpdatePanel = false;
		AlreadyDisplayedUpdatePanel = false;
		_connectionStatus = Data.ConnectionStatus.UNKNOWN;

		string json = FileUtility.Read(Data.UserData.USER_PATH);
		bool returning = json != null;
		User = returning ? Data.UserData.Deserialize(json) : Data.UserData.Create();
		User.UserType = returning ? Data.UserData.USERTYPE_RETURNING : Data.UserData.USERTYPE_NEW;
		// Read before anything saves the profile, since a save writes the running build number.
		ForceFranchiseIntro = returning && User.BuildNumber < PublishConfiguration.FRANCHISE_MINIMUM_BUILD_NUMBER;
		SkipIntro = returning && !string.IsNullOrEmpty(User.UserName) && !ForceFranchiseIntro;

		json = FileUtility.Read(Data.EnergonData.ENERGON_PATH);
		Energon = json != null ? Data.EnergonData.Deserialize(json) : Data.EnergonData.Create();

		json = FileUtility.Read(Data.TrackingData.TRACKING_PATH);
		TrackingCounters = json != null ? Data.TrackingData.Deserialize(json) : Data.TrackingData.Create();

		json = FileUtility.Read(IMAGES_PATH);
		StoredImageData = json != null ? MiniJSON.JsonDecode(json) as Hashtable : new Hashtable();

		json = FileUtility.Read(MISSION_QUEUE_PATH);
		MissionCompleteQueue = json != null ? MiniJSON.JsonDecode(json) as ArrayList : new ArrayList();

		foreach (string kind in KINDS)
		{
			LoadContent(kind);
		}
	}

	void Start()
	{
		NotificationManager.Instance.Init();
		NotificationManager.Instance.UpdateMissions(MissionData);

		_server = gameObject.AddComponent<ServerHandler>();
		_server.OnServerEvent += HandleOnServerEvent;
		_missionServer = gameObject.AddComponent<ServerHandler>();
		_missionServer.OnServerEvent += (server, response) => ProcessMissionCompleteCall(response);
		_nextKind = 0;
		AskNext();
	}

	////////
	// Content

	/// <summary>
	/// The saved server copy if there is one, else the bundled copy (items from "resources"), else
	/// nothing: an empty list.
	/// </summary>
	private static void LoadContent(string kind)
	{
		string datasource = Data.Item.SERVER;
		string json = FileUtility.Read(ContentPath(kind));
		if (json == null)
		{
			datasource = Data.Item.RESOURCE;
			TextAsset bundled = Resources.Load("json/" + kind) as TextAsset;
			json = bundled != null ? bundled.text : null;
		}

		Hashtable content = json != null ? MiniJSON.JsonDecode(json) as Hashtable : null;
		if (content == null)
		{
			content = new Hashtable();
			content[ItemsKey(kind)] = new ArrayList();
		}
		ApplyContent(kind, content, datasource);
	}

	private static string ContentPath(string kind)
	{
		return "data/" + kind + ".json";
	}

	private static string ItemsKey(string kind)
	{
		switch (kind)
		{
			case "missions": return ServerHandler.KEY_MISSIONS;
			case "ads": return ServerHandler.KEY_ADS;
			default: return ServerHandler.KEY_ALBUMS;
		}
	}

	private static void ApplyContent(string kind, Hashtable content, string datasource)
	{
		string version = content[ServerHandler.KEY_VERSION] as string;
		_versions[kind] = version ?? "0";

		switch (kind)
		{
			case "missions": MissionData = Data.MissionDataCollection.Create(content); break;
			case "ads": _ads = Data.AdvertisingDataCollection.Create(content); break;
			case "videos": VideoData = CreateGallery(content, datasource); break;
			case "photos": PhotoData = CreateGallery(content, datasource); break;
			case "bios": BioData = CreateGallery(content, datasource); break;
			case "toys": ToyData = CreateGallery(content, datasource); break;
			case "more": MoreData = CreateGallery(content, datasource); break;
		}
	}

	/// <summary>
	/// A gallery's item count is the number of items in all its albums.
	/// </summary>
	private static Data.GalleryData CreateGallery(Hashtable content, string datasource)
	{
		ArrayList list = content[ServerHandler.KEY_ALBUMS] as ArrayList;
		Data.Album[] albums = new Data.Album[list.Count];
		int itemCount = 0;
		for (int i = 0; i < albums.Length; i++)
		{
			albums[i] = Data.Album.Create(list[i] as Hashtable, datasource, i);
			itemCount += albums[i].Items.Length;
		}
		return Data.GalleryData.Create(content[ServerHandler.KEY_VERSION] as string, content[ServerHandler.KEY_NOTIFICATION] as string, albums, itemCount);
	}

	/// <summary>
	/// Asks for the next content kind with the version held. One request at a time: ServerHandler
	/// tracks a single request, and a second one started before the first replies takes its place.
	/// </summary>
	private void AskNext()
	{
		_asking = null;
		if (_nextKind >= KINDS.Length)
		{
			return;
		}

		string kind = KINDS[_nextKind];
		_asking = METHODS[_nextKind];
		_nextKind++;

		string version = _versions[kind];
		switch (kind)
		{
			case "missions": _server.GetMissions(version); break;
			case "videos": _server.GetVideos(version); break;
			case "photos": _server.GetPhotos(version); break;
			case "bios": _server.GetBios(version); break;
			case "toys": _server.GetToys(version); break;
			case "more": _server.GetMore(version); break;
			case "ads": _server.GetAds(PublishConfiguration.Version, version); break;
		}
	}

	/// <summary>
	/// The reply's "method" names the call it answers. A content reply with items replaces that
	/// content, is saved as received and updates the notifications; any other reply keeps what was
	/// there.
	/// </summary>
	private void HandleOnServerEvent(ServerHandler server, Hashtable response)
	{
		string method = response != null ? response[ServerHandler.KEY_SERVER_METHOD] as string : null;
		if (method == null)
		{
			method = _asking;
		}

		int index = Array.IndexOf(METHODS, method);
		if (index < 0)
		{
			return;
		}

		string kind = KINDS[index];
		if (response != null)
		{
			if (response[ServerHandler.KEY_APP_UPDATE] as string == "true")
			{
				DisplayUpdatePanel = true;
			}

			if (response[ItemsKey(kind)] is ArrayList)
			{
				ApplyContent(kind, response, Data.Item.SERVER);
				FileUtility.Write(ContentPath(kind), MiniJSON.JsonEncode(response));
				UpdateNotifications(kind);
			}
		}

		if (method == _asking)
		{
			AskNext();
		}
	}

	private static void UpdateNotifications(string kind)
	{
		switch (kind)
		{
			case "missions": NotificationManager.Instance.UpdateMissions(MissionData); break;
			case "videos": NotificationManager.Instance.UpdateGalleryNotifications(VideoData); break;
			case "photos": NotificationManager.Instance.UpdateGalleryNotifications(PhotoData); break;
			case "bios": NotificationManager.Instance.UpdateGalleryNotifications(BioData); break;
		}
	}

	public Data.MissionData[] GetMissionsData()
	{
		return MissionData.Missions;
	}

	public Data.AdvertisingDataCollection GetAdData()
	{
		return _ads;
	}

	// Each raises OnDataLoaded with that gallery.
	public void GetBioData() { DispatchDataLoaded(BioData); }
	public void GetPhotoData() { DispatchDataLoaded(PhotoData); }
	public void GetToyData() { DispatchDataLoaded(ToyData); }
	public void GetVideoData() { DispatchDataLoaded(VideoData); }
	public void GetMoreData() { DispatchDataLoaded(MoreData); }

	private void DispatchDataLoaded(object data)
	{
		if (OnDataLoaded != null)
		{
			OnDataLoaded(data);
		}
	}

	////////
	// Polls

	/// <summary>
	/// Polls whose date has come.
	/// </summary>
	private List<Data.MissionData> AvailablePolls()
	{
		List<Data.MissionData> polls = new List<Data.MissionData>();
		foreach (Data.MissionData mission in MissionData.Missions)
		{
			if (mission.Type == Data.MissionData.MissionType.Poll && DateTime.Now.Ticks >= mission.DateAvailable)
			{
				polls.Add(mission);
			}
		}
		return polls;
	}

	public bool PollsExist()
	{
		return AvailablePolls().Count > 0;
	}

	/// <summary>
	/// True when the player has completed every available poll.
	/// </summary>
	public bool PollIsClosed()
	{
		foreach (Data.MissionData poll in AvailablePolls())
		{
			if (!User.isMissionComplete(poll.Id))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The available poll with the latest date (the last listed of equal dates), or null.
	/// </summary>
	public Data.MissionData GetPollClosedData()
	{
		Data.MissionData latest = null;
		foreach (Data.MissionData poll in AvailablePolls())
		{
			if (latest == null || poll.DateAvailable >= latest.DateAvailable)
			{
				latest = poll;
			}
		}
		return latest;
	}

	////////
	// Missions

	/// <summary>
	/// Marks the mission complete (as a poll or a regular mission) and reports it through
	/// ServerHandler.CompleteMission, which queues it and credits the energon to the player at once.
	/// A mission already complete is not credited again.
	/// </summary>
	public void CompleteMission(int userId, string missionId, int energon)
	{
		if (User.isMissionComplete(missionId))
		{
			return;
		}

		Data.MissionData mission = MissionData.GetMissionFromId(missionId);
		if (mission != null && mission.Type == Data.MissionData.MissionType.Poll)
		{
			User.completePollMission(missionId);
		}
		else
		{
			User.completeMission(missionId);
		}

		_missionServer.CompleteMission(userId, missionId, energon);

		// Saved here as well, since a send that fails in transit brings no reply.
		User.Save();
	}

	/// <summary>
	/// Takes the player's total and the two sides' totals from a success reply, where present, and
	/// saves the profile and the totals.
	/// </summary>
	public static void ProcessMissionCompleteCall(Hashtable response)
	{
		if (response == null || response[ServerHandler.KEY_RESULT] as string != ServerHandler.RESULT_SUCCESS)
		{
			return;
		}

		if (response.ContainsKey(ServerHandler.KEY_ENERGON_TOTAL))
		{
			User.Energon = Convert.ToInt32(response[ServerHandler.KEY_ENERGON_TOTAL]);
		}
		TakeEnergonTotals(response);
		User.Save();
		Energon.Save();
	}

	/// <summary>
	/// Takes both sides' totals into Energon from a backend reply that carries them; false when it
	/// does not.
	/// </summary>
	public static bool TakeEnergonTotals(Hashtable response)
	{
		if (!response.ContainsKey(ServerHandler.KEY_ENERGON_AUTOBOT) || !response.ContainsKey(ServerHandler.KEY_ENERGON_DECEPTICON))
		{
			return false;
		}
		Energon.SetEnergon(Convert.ToInt64(response[ServerHandler.KEY_ENERGON_AUTOBOT]), Convert.ToInt64(response[ServerHandler.KEY_ENERGON_DECEPTICON]));
		return true;
	}

	public void AddMissionToMissionCompleteQueue(string missionId, int energon)
	{
		Hashtable entry = new Hashtable();
		entry[ServerHandler.KEY_MISSION_ID] = missionId;
		entry[ServerHandler.KEY_ENERGON] = energon.ToString();
		entry[ServerHandler.KEY_TIME] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		MissionCompleteQueue.Add(entry);
		SaveMissionCompleteQueue();
	}

	/// <summary>Takes the missions that a request carried, and that the backend accepted, off the queue.</summary>
	public void RemoveFromMissionCompleteQueue(ArrayList sent)
	{
		foreach (object entry in sent)
		{
			MissionCompleteQueue.Remove(entry);
		}
		SaveMissionCompleteQueue();
	}

	public void ClearMissionCompleteQueue()
	{
		MissionCompleteQueue.Clear();
		SaveMissionCompleteQueue();
	}

	private void SaveMissionCompleteQueue()
	{
		FileUtility.Write(MISSION_QUEUE_PATH, MiniJSON.JsonEncode(MissionCompleteQueue));
	}

	////////
	// Player

	/// <summary>
	/// Starts over with a new, empty player (saved), an empty mission queue and every notification
	/// unseen again.
	/// </summary>
	public void ClearUserData()
	{
		User = Data.UserData.Create();
		User.Save();
		ClearMissionCompleteQueue();
		NotificationManager.Instance.ResetNotifications();
		SkipIntro = false;
		ForceFranchiseIntro = false;
	}

	public void SaveImageData()
	{
		FileUtility.Write(IMAGES_PATH, MiniJSON.JsonEncode(StoredImageData));
	}

	////////
	// Connection

	/// <summary>
	/// NONE in the test offline mode or without a network, else ONLINE.
	/// </summary>
	public static void UpdateConnectionStatus()
	{
		bool offline = PublishConfiguration.TestOfflineMode || Application.internetReachability == NetworkReachability.NotReachable;
		_connectionStatus = offline ? Data.ConnectionStatus.NONE : Data.ConnectionStatus.ONLINE;
	}

	/// <summary>
	/// The status found by the last UpdateConnectionStatus; UNKNOWN before the first.
	/// </summary>
	public Data.ConnectionStatus GetConnectionStatus()
	{
		return _connectionStatus;
	}

	////////
	// Screen

	public int GetScaledUIWidth()
	{
		return MainSceneController.Instance.GetScaledUIWidth();
	}

	public Vector2 GetScaledUIDimensions()
	{
		return new Vector2(GetScaledUIWidth(), MainSceneController.Instance.GetScaledUIHeight());
	}
}
