/*
 * Sends the app's requests to one PHP endpoint per method and reports the replies, real or fake,
 * through a single OnServerEvent callback. Most public request methods either build a fake reply
 * when PublishConfiguration.UseFakeData is set, or fill a Hashtable and start a CallServer
 * coroutine. CallServer turns that table into JSON, encrypts it, Base64-encodes it and posts it as
 * the form field "data". The reply goes the reverse way before DispatchResponse hands it to
 * listeners. Network, transport and decoding failures become an error table tagged with the
 * method, except mission completion, which falls back to a locally computed result. Missions go
 * into DataManager's queue first and come off only after the server confirms success; a small
 * static helper at the end builds HTTP Basic authorization headers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LocalePlugin;

public class ServerHandler : MonoBehaviour
{
	public const float TIME_OUT = 15;
	/// <summary>
	/// Replies are compared with RESULT_SUCCESS under this key; error tables built here put
	/// KEY_RESULT_ERROR in it instead.
	/// </summary>
	public const string KEY_RESULT = "result";
	public const string RESULT_SUCCESS = "success";
	public const string KEY_RESULT_ERROR = "error";
	public const string KEY_RESULT_CODE = "code";
	public const string KEY_RESULT_MESSAGE = "message";
	/// <summary>
	/// Added to server replies and error tables so one shared listener can tell which request
	/// produced them; it holds one of the SERVER_* endpoint stems.
	/// </summary>
	public const string KEY_SERVER_METHOD = "method";
	public const string KEY_ADS = "ads";
	public const string KEY_IMAGE = "image";
	public const string KEY_EXTRA_IMAGES = "extra_images";
	public const string KEY_THUMB = "thumb";
	public const string KEY_FULL = "full";
	public const string KEY_REVEAL = "reveal";
	public const string KEY_CORRECT = "correct";
	public const string KEY_LINK = "link";
	public const string KEY_DATASOURCE = "datasource";
	public const string KEY_INTERNAL_LINK = "internal_link";
	public const string KEY_EXTERNAL_LINK = "external_link";
	public const string KEY_USERNAME = "username";
	public const string KEY_FACTION = "faction";
	public const string KEY_LOCALE = "locale";
	public const string KEY_COUNTRY = "country";
	public const string KEY_LANGUAGE = "language";
	public const string KEY_USER_ID = "user_id";
	public const string KEY_MISSION_ID = "mission_id";
	public const string KEY_ENERGON = "energon";
	public const string KEY_KEY = "key";
	public const string KEY_ENERGON_TOTAL = "total_energon";
	public const string KEY_ENERGON_AUTOBOT = "autobot";
	public const string KEY_ENERGON_DECEPTICON = "decepticon";
	public const string KEY_VERSION = "version";
	public const string KEY_BUILD_NUMBER = "build_number";
	public const string KEY_APP_VERSION = "app_version";
	public const string KEY_DATE_AVAILABLE = "date_available";
	public const string KEY_NOTIFICATION = "notification";
	public const string KEY_ALBUMS = "albums";
	public const string KEY_MISSIONS = "missions";
	public const string KEY_ID = "id";
	public const string KEY_TITLE = "title";
	public const string KEY_TITLE_2 = "title_2";
	public const string KEY_INTRO = "intro_copy";
	public const string KEY_CORRECT_TITLE	= "correct_title";
	public const string KEY_CORRECT_COPY	= "correct_copy";
	public const string KEY_APP_UPDATE = "app_update";
	public const string KEY_DATA_UPDATE = "data_update";
	public const string KEY_COLOR = "color";
	public const string KEY_TRACKING_ID = "tracking_id";
	public const string KEY_TRACKING_ANSWER_0_ID = "tracking_answer0_id";
	public const string KEY_TRACKING_ANSWER_1_ID = "tracking_answer1_id";
	public const string KEY_TRACKING_ANSWER_2_ID = "tracking_answer2_id";
	public const string KEY_COPY = "copy";
	public const string KEY_DESCRIPTION = "description";
	public const string KEY_PATH = "path";
	public const string KEY_VIDEO = "video";
	public const string KEY_ITEMS = "items";
	public const string KEY_IMAGES = "images";
	public const string KEY_SM_IMAGE = "small_image";
	public const string KEY_LG_IMAGE = "large_image";
	public const string KEY_STATUS = "status";
	public const string KEY_ANSWERS = "answers";

	public const string KEY_CORRECT_ANSWER = "correct_answer";
	public const string KEY_TYPE = "type";
	public const string KEY_IOS_LINK = "ios_link";
	public const string KEY_ANDROID_LINK = "android_link";

	public const string KEY_ANSWER_0_IMAGES = "answer_0_image";
	public const string KEY_ANSWER_1_IMAGES = "answer_1_image";
	public const string KEY_ANSWER_2_IMAGES = "answer_2_image";

	public const string TYPE_VIDEO = "video";
	public const string TYPE_PHOTO = "photo";
	public const string TYPE_BIO = "bio";
	public const string TYPE_TOY = "toy";
	public const string TYPE_MORE = "more";

	// Mission
	public const string KEY_REWARD = "reward";

	// Queued Missions
	public const string KEY_COUNT = "count";
	public const string KEY_TIME = "time";
	/// <summary>
	/// These hold the same strings as KEY_RESULT_CODE and KEY_RESULT_MESSAGE, so both pairs address
	/// the same entries of a table.
	/// </summary>
	public const string KEY_ERROR_CODE = "code";
	public const string KEY_ERROR_MESSAGE = "message";

	/// <summary>
	/// The only form field posted; its value is the Base64 of the encrypted JSON request table.
	/// </summary>
	private const string KEY_DATA = "data";

	/// <summary>
	/// Endpoint stems: CallServer appends ".php" to PublishConfiguration.Server plus one of these,
	/// and the same stem goes into the reply's method key.
	/// </summary>
	public const string SERVER_CREATE_USER = "create_user";
	public const string SERVER_COMPLETE_MISSION = "complete_mission";
	public const string SERVER_GET_ADS = "get_ads";
	public const string SERVER_GET_ENERGON = "get_energon";
	public const string SERVER_GET_STATUS = "get_status";
	public const string SERVER_GET_VIDEOS = "get_videos";
	public const string SERVER_GET_PHOTOS = "get_photos";
	public const string SERVER_GET_BIOS = "get_bios";
	public const string SERVER_GET_MISSIONS = "get_missions";
	public const string SERVER_GET_MORE = "get_more";
	public const string SERVER_GET_TOYS = "get_franchise_toys";

	public const string SERVER_METHOD_ADS = "GetAds";
	public const string SERVER_METHOD_ENERGON = "GetEnergon";
	public const string SERVER_METHOD_STATUS = "GetStatus";
	public const string SERVER_METHOD_VIDEOS = "GetVideos";
	public const string SERVER_METHOD_PHOTOS = "GetPhotos";
	public const string SERVER_METHOD_BIOS = "GetBios";
	public const string SERVER_METHOD_MISSIONS = "GetMissions";
	public const string SERVER_METHOD_MORE = "GetMore";
	public const string SERVER_METHOD_TOYS = "GetToys";
	
	/// <summary>
	/// The latest request, for StopAllCalls; each CallServer reads and disposes its own request.
	/// </summary>
	public WWW _www;

	/// <summary>
	/// Listeners get the handler and the reply table; the table is null when a decrypted reply does
	/// not decode to a JSON object.
	/// </summary>
	public delegate void ServerEvent(ServerHandler server, Hashtable response);
	/// <summary>
	/// With no subscriber, a reply is not delivered anywhere.
	/// </summary>
	public event ServerEvent OnServerEvent;

	/// <summary>
	/// Created on first use by EncryptHash. CallServer decrypts with it later, which relies on the
	/// request having been encrypted before its reply is read.
	/// </summary>
	private EncryptionUtil crypto;

	private enum RequestType
	{
		Get,
		Post,
	};

	/// <summary>
	/// Stops every coroutine on this component, including ones unrelated to server calls, so a
	/// waiting CallServer ends without dispatching, then releases the latest request.
	/// </summary>
	public void StopAllCalls() 
	{
		// Exceptions from stopping or disposing are logged and swallowed, so callers never see
		// them.
		try 
		{
			StopCoroutine("CallServer");
			StopAllCoroutines();
			
			if(_www != null) {
				_www.Dispose();
				_www = null;
				
				System.GC.Collect();
			}
		} 
		catch(System.Exception e) 
		{
			Debug.LogError("Error stopping server calls: " + e);
		}
	}

	/// <summary>
	/// Unlike the other content requests, the app version here comes from the caller rather than
	/// PublishConfiguration.Version. The table holds the three locale fields plus app_version,
	/// version and build_number.
	/// </summary>
	public void GetAds(string appversion, string version) 
	{
		if (PublishConfiguration.UseFakeData)
		{
			GenerateFakeResponseGetAds();
		}
		else
		{
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_APP_VERSION, appversion);
			localeTable.Add(KEY_VERSION, version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_ADS, localeTable));
		}
	}

	public void CreateUser(string userName, string faction) {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseCreateUser(userName, faction);
		} 
		else 
		{
			
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_USERNAME, userName);
			// Only the first letter of the faction is sent, lower-cased, so "Autobot" becomes "a".
			// An empty faction makes Substring throw before any request starts.
			localeTable.Add(KEY_FACTION, faction.Substring(0,1).ToLower());
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_CREATE_USER, localeTable));
		}
	}
	
	public void CompleteMission(int userid, string missionId, int energon) 
	{

		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseCompleteMission();
		} 
		else 
		{
			// The mission is queued and its reward counted before any network step. It therefore
			// stays recorded when the send fails or the user is unregistered.
			DataManager.Instance.AddMissionToMissionCompleteQueue(missionId, energon);
			// Energon is added only here; the local result tables later report this updated
			// User.Energon as total_energon.
			DataManager.User.Energon += energon;

			// only send to server if user is registered...
			if (DataManager.User.IsRegistered) 
			{
				// A copy, so the reply takes off the queue only the missions this request carried.
				ArrayList args = new ArrayList(DataManager.MissionCompleteQueue);
			
				// build the table that will send mission data to the server
				Hashtable missionTable = new Hashtable();
				// The whole queue is sent, including missions left over from earlier failed sends.
				// For example, two queued missions plus this one go out as three.
				missionTable.Add(KEY_USER_ID, DataManager.User.UserId);
				missionTable.Add(KEY_MISSIONS, args);
				missionTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
				missionTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
				StartCoroutine(CallServer(SERVER_COMPLETE_MISSION, missionTable));
			} 
			else 
			{
				// Unregistered users get the same local result that a failed send produces, so
				// listeners handle both cases alike.
				Hashtable localResult = GenerateMissionCompleteResult();
				DispatchResponse(localResult);
			}
		}
	}

	/// <summary>
	/// Builds a success reply from local state only: the user's current energon total, the cached
	/// faction totals and data_update "false". It has no method key.
	/// </summary>
	private Hashtable GenerateMissionCompleteResult()
	{
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_ENERGON_TOTAL, DataManager.User.Energon);
		localResult.Add(KEY_DATA_UPDATE, "false");
		localResult.Add(KEY_ENERGON_AUTOBOT, DataManager.Energon.AutobotEnergon);
		localResult.Add(KEY_ENERGON_DECEPTICON, DataManager.Energon.DecepticonEnergon);
		return localResult;
	}

	public void GetEnergon() {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseGetEnergon();
		} 
		else 
		{
			// Sends no locale fields, only the app version and build number.
			Hashtable localeTable = new Hashtable();
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_ENERGON, localeTable));
		}
	}
	
	public void GetStatus() 
	{
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseGetStatus();
		}
	}
	
	/// <summary>
	/// GetVideos, GetPhotos, GetBios, GetMissions, GetToys and GetMore share one shape. Each sends
	/// the locale fields plus the caller's content version, the app version and the build number to
	/// its own endpoint.
	/// </summary>
	public void GetVideos(string version) {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseGetVideos();
		} 
		else 
		{
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_VERSION, version);
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_VIDEOS, localeTable));
		}
	}

	public void GetPhotos(string version) {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseGetPhotos();
		}
		else 
		{
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_VERSION, version);
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_PHOTOS, localeTable));
		}
	}
	
	public void GetBios(string version) {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseGetBios();
		} 
		else 
		{
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_VERSION, version);
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_BIOS, localeTable));
		}
	}
	
	public void GetMissions(string version) {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeMissionData();
		} 
		else 
		{
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_VERSION, version);
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_MISSIONS, localeTable));
		}
	}

	public void GetToys(string version) {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseToys();
		} 
		else 
		{
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_VERSION, version);
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_TOYS, localeTable));
		}
	}
	
	public void GetMore(string version) {
		if(PublishConfiguration.UseFakeData) 
		{
			GenerateFakeResponseMore();
		} 
		else 
		{
			Hashtable localeTable = GenerateLocaleTable();
			localeTable.Add(KEY_VERSION, version);
			localeTable.Add(KEY_APP_VERSION, PublishConfiguration.Version);
			localeTable.Add(KEY_BUILD_NUMBER, PublishConfiguration.BuildNumber);
			StartCoroutine(CallServer(SERVER_GET_MORE, localeTable));
		}
	}
	
	/// <summary>
	/// The table is serialized with MiniJSON before encryption, so its values must be types
	/// MiniJSON can encode; nested Hashtables and ArrayLists, such as the mission list, go out as
	/// JSON objects and arrays.
	/// </summary>
	private string EncryptHash(Hashtable hash)
	{
		if(crypto == null) crypto = new EncryptionUtil();

		var hashString = MiniJSON.JsonEncode(hash);
		
		string encryptedString = crypto.Encrypt(hashString);

		return encryptedString;
	}

	/// <summary>
	/// Converts to UTF-8 and then to Base64, so the ciphertext string travels as plain ASCII in a
	/// form field.
	/// </summary>
	private string Base64Encode(string source) {
		
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(source);
		string encoded64 = System.Convert.ToBase64String(bytes);
		
		return encoded64;
	}
	
	/// <summary>
	/// Reverses Base64Encode. Malformed input throws FormatException, which CallServer catches and
	/// turns into an error response.
	/// </summary>
	private string Base64Decode(string encoded) {
		
		byte[] bytes = System.Convert.FromBase64String(encoded);
		string decoded64 = System.Text.Encoding.UTF8.GetString(bytes);

		return decoded64;
	}

	/// <summary>
	/// For complete_mission, the local success result stands in for an error, so a mission send
	/// never reports failure to listeners. Any other method gets code 100, message "server
	/// offline", data_update "false" and the method name. The default empty method yields an error
	/// table with an empty method.
	/// </summary>
	private Hashtable GenerateErrorResponse(string method = "")
	{
		Hashtable errorHash = new Hashtable();
		if (method == SERVER_COMPLETE_MISSION)
		{
			errorHash = GenerateMissionCompleteResult();
		}
		else
		{
			errorHash = new Hashtable();
			errorHash.Add(KEY_RESULT, KEY_RESULT_ERROR);
			errorHash.Add(KEY_RESULT_CODE, 100);
			errorHash.Add(KEY_RESULT_MESSAGE, "server offline");
			errorHash.Add(KEY_DATA_UPDATE, "false");
			errorHash.Add(KEY_SERVER_METHOD, method);
		}
		return errorHash;
	}

	/// <summary>
	/// Starts most request tables with country, locale and language from LocaleWrapper. Callers
	/// then add their own keys, which must differ from these because Hashtable.Add throws on a
	/// duplicate key.
	/// </summary>
	private Hashtable GenerateLocaleTable() 
	{
		string locale = LocaleWrapper.GetLocaleCode();
		string country = LocaleWrapper.GetCountryCode();
		string language = LocaleWrapper.GetLanguageCode();
		
		var localeTable = new Hashtable();
		localeTable.Add(KEY_COUNTRY, country);
		localeTable.Add(KEY_LOCALE, locale);
		localeTable.Add(KEY_LANGUAGE, language);
		return localeTable;
	}

	// --------------------------------------------------
	// PRIVATE METHODS
	// --------------------------------------------------

	IEnumerator CallServer(string method, Hashtable data) 
	{
		// The connection status is refreshed before it is read. With NONE or UNKNOWN, no request
		// is built and the method's error reply goes out at once; for complete_mission that reply
		// is the local result.
		DataManager.UpdateConnectionStatus();
		Data.ConnectionStatus networkStatus = DataManager.Instance.GetConnectionStatus();
		if (networkStatus == Data.ConnectionStatus.NONE || networkStatus == Data.ConnectionStatus.UNKNOWN)
		{
			var errorHash = GenerateErrorResponse(method);
			DispatchResponse(errorHash);
			yield break;
		}

		WWWForm form = new WWWForm();

		// Outgoing order is JSON, then encryption, then Base64. The reply is read in the exact
		// reverse order further down.
		string encryptedOutgoingHash = EncryptHash(data);
		string encodedOutgoingData = Base64Encode(encryptedOutgoingHash);

		
		form.AddField(KEY_DATA, encodedOutgoingData);
		
		// For example, a Server value ending in "/api/" with method "get_ads" produces a URL
		// ending in "/api/get_ads.php".
		var url = string.Format("{0}{1}.php", PublishConfiguration.Server, method);
		var headers = new Hashtable();
		// Basic authorization is added only when the URL text contains UAT_PASSWORD.
		if (url.Contains(WWWHeaders.UAT_PASSWORD))
		{
			headers = WWWHeaders.AddAuthorizationHeader(form.headers, WWWHeaders.UAT_USERNAME, WWWHeaders.UAT_PASSWORD);
		}
		WWW www = new WWW(url, form.data, headers);
		// Published for StopAllCalls. A later CallServer overwrites it, so only the newest request
		// can be reached from outside.
		_www = www;
		
		// StopAllCalls stops this wait along with every other coroutine, without a response.
		while(!www.isDone) 
		{
			yield return null;
		}

		if (www != null) 
		{
			// A transport error ends the call here, before any decoding is attempted.
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("error: " + www.error);
				var errorHash = new Hashtable();
				// A failed mission send dispatches the local result and leaves the queue intact
				// for the next attempt.
				if (method == SERVER_COMPLETE_MISSION)
				{
					errorHash = GenerateMissionCompleteResult();
					DispatchResponse(errorHash);
				}
				else
				{
					errorHash = GenerateErrorResponse(method);
					DispatchResponse(errorHash);
					yield break;
				}
				yield break;
			}
			string decrypted = string.Empty;
			try 
			{
				// Decrypt uses the crypto instance that EncryptHash created for this call's
				// request. Any exception from Base64 or decryption is logged with the raw reply
				// text and becomes an error response.
				decrypted = crypto.Decrypt(Base64Decode(www.text));
			} 
			catch(System.Exception e) 
			{
				Debug.LogWarning("Bad Server Call " + www.text);
				Debug.LogWarning("exception is " + e);
				var errorHash = GenerateErrorResponse(method);
				DispatchResponse(errorHash);
				yield break;
			}
			
			// The "as" cast gives null for text that is not a JSON object, and that null is still
			// dispatched below.
			Hashtable resultTable = MiniJSON.JsonDecode(decrypted) as Hashtable;
			// Only a reply that says success takes the missions it was sent off the queue, so a
			// reply that fails to decode or reports an error, and a mission queued meanwhile, stay
			// for the next send.
			if (method == SERVER_COMPLETE_MISSION && resultTable != null && resultTable[KEY_RESULT] as string == RESULT_SUCCESS)
			{
				// data[KEY_MISSIONS] is the ArrayList copy built in CompleteMission, so only the
				// missions actually sent are removed.
				DataManager.Instance.RemoveFromMissionCompleteQueue((ArrayList)data[KEY_MISSIONS]);
			}

			// Tags the reply with its endpoint stem so a shared listener can route it.
			if (resultTable != null) resultTable.Add(KEY_SERVER_METHOD, method);
			DispatchResponse(resultTable);
		}	
		
		if(www != null) 
		{
			www.Dispose();
			// The shared field is cleared only if it still points at this request. A newer request
			// started in the meantime therefore stays reachable by StopAllCalls.
			if (_www == www) _www = null;
			
			System.GC.Collect();
		}
	}



	// --------------------------------------------------
	// SERVER RESPONSES
	// --------------------------------------------------

	public void GenerateFakeResponseGetAds() {
		
		// Add top level fields
		Hashtable localResult = new Hashtable();
		// Fake reply holding two identical ad entries, each with image, thumb and link. It is
		// dispatched directly rather than from a coroutine, so listeners run before GetAds
		// returns.
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		
		// Add advertisement list;
		ArrayList list = new ArrayList();
		
		// Add advertisement #1
		Hashtable ad1 = new Hashtable
		{
			{KEY_IMAGE, "http://local.example/images/ads/en_US/ad1.png"},
			{KEY_THUMB, "http://local.example/images/ads/en_US/thumb1.png"},
			{KEY_LINK, "http://www.brand.example/en_us/"}
		};
		
		// Add advertisement #2
		Hashtable ad2 = new Hashtable
		{
			{KEY_IMAGE, "http://local.example/images/ads/en_US/ad1.png"},
			{KEY_THUMB, "http://local.example/images/ads/en_US/thumb1.png"},
			{KEY_LINK, "http://www.brand.example/en_us/"}
		};

		list.Add(ad1);
		list.Add(ad2);
		
		// Load advertisement 
		localResult.Add(KEY_ADS, list);
		DispatchResponse(localResult);

	}

	public void GenerateFakeResponseCreateUser(string userName, string faction) {
		// Fake registration ignores both arguments and always reports user id 10.
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_USER_ID, 10);
		
		DispatchResponse(localResult);
	}
	
	public void GenerateFakeResponseCompleteMission(List<Hashtable> missionlist) {
		// This public overload ignores its list and reports a fixed total_energon of 1000;
		// CompleteMission calls the private no-argument overload instead.
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_ENERGON_TOTAL, 1000);

		DispatchResponse(localResult);
	}
	
	public void GenerateFakeResponseGetEnergon() {
		// Fixed faction totals, 125000 and 13000, with no per-user total.
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_ENERGON_AUTOBOT, 125000);
		localResult.Add(KEY_ENERGON_DECEPTICON, 13000);
		
		DispatchResponse(localResult);
	}
	
	public void GenerateFakeResponseGetStatus() 
	{
		Hashtable localResult = new Hashtable();
		// The status value is the string "false", not a boolean.
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_STATUS, "false");
		
		DispatchResponse(localResult);
	}
	
	public void GenerateFakeResponseGetVideos() {
		// Two albums with ids "0" and "1", built by GenerateVideoAlbum, under content version
		// "183".
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_VERSION, "183");
		
		ArrayList list = new ArrayList()
		{
			GenerateVideoAlbum("Album Title 1", 13, 0),
			GenerateVideoAlbum("Album Title 2", 8, 1),
		};

		localResult.Add(KEY_ALBUMS, list);
		
		DispatchResponse(localResult);
	}
	
	public void GenerateFakeResponseGetBios() {
		// A single untitled album holding 30 bios, under content version "3".
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_VERSION, "3");
		
		ArrayList list = new ArrayList()
		{
			GenerateBioAlbum("", 30, 0),
		};
		
		localResult.Add(KEY_ALBUMS, list);
		
		DispatchResponse(localResult);
	}
	
	public void GenerateFakeResponseToys() {
		Debug.LogError("ERR: Method to create fake TOY data not written yet.");
	}
	
	public void GenerateFakeResponseMore() {
		Debug.LogError("ERR: Method to create fake MORE data not written yet.");
	}

	private Hashtable GenerateVideoAlbum(string title, int videoCount, int id)
	{
		// Album ids are stringified ints, so id 1 becomes "1", and every album carries version
		// "2".
		var videoCollection = new Hashtable();
		videoCollection.Add(KEY_ID, id.ToString());
		videoCollection.Add(KEY_TITLE, title);
		videoCollection.Add(KEY_VERSION, "2");
		
		ArrayList videoList = GenerateVideos(videoCount);
		videoList.Add(GenerateVideos(10));
		
		videoCollection.Add(KEY_ITEMS, videoList);
		return videoCollection;
	}

	private ArrayList GenerateVideos(int count)
	{
		// A count of zero or less returns an empty list, since the loop never runs.
		ArrayList videos = new ArrayList();
		for (int i = 0; i < count; i++) {
			videos.Add(GenerateVideo());
		}
		
		return videos;
	}




	private Hashtable GenerateVideo()
	{
		var video = new Hashtable();
		// Each fake video gets a new random 13-digit id; all other fields are fixed.
		video.Add(KEY_ID, GenerateId(13));
		video.Add(KEY_VERSION, "9");
		video.Add(KEY_TYPE, "video");
		video.Add(KEY_TITLE, "asdfasdfasdf");
		video.Add(KEY_SM_IMAGE, "http://videos.media.example/img/PUBLISHER_ID/201402/2683/PUBLISHER_ID_3147591336001_video-still-for-video-3113512298001.jpg?pubId=PUBLISHER_ID");
		video.Add(KEY_VIDEO, "http://videos.media.example/video/PUBLISHER_ID/201401/763/PUBLISHER_ID_3113560643001_CB-Intro-FINAL-960.mp4?pubId=PUBLISHER_ID&videoId=3113468605001");
		return video;
	}

	/// <summary>
	/// Used by CompleteMission in fake mode. It reports user_id "-2" as a string and no energon
	/// totals, and leaves the queue and User.Energon unchanged.
	/// </summary>
	private void GenerateFakeResponseCompleteMission() {
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_USER_ID, "-2");
		
		DispatchResponse(localResult);
	}
	
	private void GenerateFakeResponseGetPhotos() {
		// Three albums with ids "0" to "2" holding 23, 13 and 3 photos.
		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_RESULT, RESULT_SUCCESS);
		localResult.Add(KEY_VERSION, "23");
		
		ArrayList list = new ArrayList()
		{
			GeneratePhotoAlbum("Album Title 1", 23, 0),
			GeneratePhotoAlbum("Album Title 2", 13, 1),
			GeneratePhotoAlbum("Album Title 3", 3, 2)	
		};
		
		localResult.Add(KEY_ALBUMS, list);
		
		DispatchResponse(localResult);
	}
	
	private Hashtable GeneratePhotoAlbum(string title, int photoCount, int id)
	{
		var photoCollection = new Hashtable();
		photoCollection.Add(KEY_ID, id.ToString());
		photoCollection.Add(KEY_TITLE, title);
		photoCollection.Add(KEY_VERSION, "2");
		
		ArrayList photoList = GeneratePhotos(photoCount);
		
		photoCollection.Add(KEY_ITEMS, photoList);
		return photoCollection;
	}
	
	private ArrayList GeneratePhotos(int count)
	{
		ArrayList photos = new ArrayList();
		for (int i = 0; i < count; i++) {
			photos.Add(GeneratePhoto());
		}
		
		return photos;
	}
	
	private Hashtable GeneratePhoto()
	{
		var photo = new Hashtable();
		photo.Add(KEY_ID, GenerateId(13));
		photo.Add(KEY_VERSION, "9");
		photo.Add(KEY_TYPE, TYPE_PHOTO);
		photo.Add(KEY_TITLE, "asdfasdfasdf");
		// The small and large images share one URL.
		photo.Add(KEY_SM_IMAGE, "http://videos.media.example/img/PUBLISHER_ID/201402/2683/PUBLISHER_ID_3147591336001_video-still-for-video-3113512298001.jpg?pubId=PUBLISHER_ID");
		photo.Add(KEY_LG_IMAGE, "http://videos.media.example/img/PUBLISHER_ID/201402/2683/PUBLISHER_ID_3147591336001_video-still-for-video-3113512298001.jpg?pubId=PUBLISHER_ID");
		return photo;
	}
	
	private Hashtable GenerateBioAlbum(string title, int count, int id)
	{
		var bioCollection = new Hashtable();
		bioCollection.Add(KEY_ID, id.ToString());
		bioCollection.Add(KEY_TITLE, title);
		bioCollection.Add(KEY_VERSION, "2");
		
		ArrayList bioList = GenerateBios(count);
		
		bioCollection.Add(KEY_ITEMS, bioList);
		return bioCollection;
	}
	
	private ArrayList GenerateBios(int count)
	{
		ArrayList bios = new ArrayList();
		for (int i = 0; i < count; i++) {
			bios.Add(GenerateBio());
		}
		return bios;
	}
	
	private Hashtable GenerateBio()
	{
		var bio = new Hashtable();
		bio.Add(KEY_ID, GenerateId(13));
		bio.Add(KEY_VERSION, "9");
		bio.Add(KEY_TYPE, TYPE_BIO);
		bio.Add(KEY_TITLE, "Character Name");
		// The copy starts with a faction line followed by a newline, then the description text.
		bio.Add(KEY_COPY, "Decepticon\nLonger character description that will need to fit in the space designed or will need to scroll based on the length. Longer character description that will need to fit in the space designed or will need to scroll based on the length.Longer character description that will need to fit in the space designed or will need to scroll based on the length.");
		bio.Add(KEY_SM_IMAGE, "http://videos.media.example/img/PUBLISHER_ID/201402/2683/PUBLISHER_ID_3147591336001_video-still-for-video-3113512298001.jpg?pubId=PUBLISHER_ID");
		bio.Add(KEY_LG_IMAGE, "http://videos.media.example/img/PUBLISHER_ID/201402/2683/PUBLISHER_ID_3147591336001_video-still-for-video-3113512298001.jpg?pubId=PUBLISHER_ID");
		return bio;
	}
	
	private Hashtable GenerateRandomMission(int id) {
		// The output depends only on id. For example, id 3 gives id "m_3", title "Mission 3" and
		// image paths ending in "m3.jpg", with the correct answer at index "0" of three answers.
		Hashtable missionTable = new Hashtable();
		
		missionTable.Add(KEY_VERSION, "4");
		
		missionTable.Add(KEY_ID, string.Format("m_{0}", id));
		missionTable.Add(KEY_TYPE, "identity");
		missionTable.Add(KEY_TITLE, string.Format("Mission {0}", id));
		missionTable.Add(KEY_TITLE_2
		                 , "Autobot Spotted");
		missionTable.Add(KEY_INTRO, "An Autobot was spotted in Hong Kong.\nPlease identify the Autobot based on the following evidence.");
		
		missionTable.Add(KEY_SM_IMAGE, string.Format("/missions/thumbs/m{0}.jpg", id));
		missionTable.Add(KEY_REWARD, "1000");
		missionTable.Add(KEY_LG_IMAGE, string.Format("/missions/full/m{0}.jpg", id));
		missionTable.Add(KEY_COPY, "Who is this Autobot?");

		missionTable.Add(KEY_ANSWERS, new ArrayList { "AUTOBOT HOUND", "OPTIMUS PRIME", "RATCHET" });
		missionTable.Add(KEY_CORRECT_ANSWER, "0");
		return missionTable;
	}
	
	private void GenerateFakeMissionData() 
	{
		// The version is a random six-digit number drawn on every call. The reply holds five
		// missions, m_0 to m_4, and no result key.
		int version = Random.Range(100000, 999999);

		Hashtable localResult = new Hashtable();
		localResult.Add(KEY_VERSION, version.ToString());

		ArrayList missions = new ArrayList();
		for (int i = 0; i < 5; i++) {
			missions.Add(GenerateRandomMission(i));
		}
	
		localResult.Add(KEY_MISSIONS, missions);

		DispatchResponse(localResult);
	}

	private string GenerateId(int length)
	{
		// Appends one random digit per pass, so length 13 gives a 13-character digit string and
		// length 0 an empty string.
		string id = string.Empty;
		for (int i = 0; i < length; i++) {
			id = string.Format("{0}{1}", id, Random.Range(0,9));
		}
		return id;
	}



	/// <summary>
	/// Every reply this class produces, whether real, fake or error, passes through here; the event
	/// is raised only when it has a subscriber.
	/// </summary>
	private void DispatchResponse(Hashtable response)
	{
		if (OnServerEvent != null)
		{
			OnServerEvent(this, response);
		}
	}
}

/// <summary>
/// Holds the credentials and helpers that CallServer uses to add HTTP Basic authorization.
/// </summary>
public static class WWWHeaders
{
	public static string UAT_PASSWORD = "UAT_PASSWORD_PLACEHOLDER";
	public static string UAT_USERNAME = "UAT_USERNAME_PLACEHOLDER";

	public static string CreateAuthorization(string aUserName, string aPassword)
	{
		// Joins the name and password with a colon and Base64-encodes the ASCII bytes, so "a" and
		// "b" give "Basic YTpi"; with Encoding.ASCII, characters outside ASCII become "?".
		return "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(aUserName + ":" + aPassword));
	} 
	
	public static Hashtable AddAuthorizationHeader(this Hashtable aHeaders, string aUserName, string aPassword)
	{
		// Adds to the same table and returns it; Hashtable.Add throws ArgumentException if an
		// Authorization entry is already present.
		aHeaders.Add("Authorization",CreateAuthorization(aUserName, aPassword));
		return aHeaders;
	}
}
