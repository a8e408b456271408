/*
 * Funnels the app's analytics calls into TrackingUtil through static methods, with the string
 * constants declared here supplying link ids, sections, pages and info values. Every public method
 * first runs standardInits. It hands TrackingUtil the current locale, registration flag and user
 * type from DataManager, and on the first call only it sets up measurement with the server and id
 * fields. The counter methods then raise one field of DataManager.TrackingCounters, call Save, and
 * send the new count as the first info string. trackInteraction and trackPage pass on what they
 * are given, and all methods are static, so no instance is needed.
 */
using UnityEngine;

public class TrackingUtilWrapper : MonoBehaviour {

	/// <summary>
	/// Static, so measurement setup happens once for the loaded class rather than once per
	/// component. standardInits sets it after the first initMeasurement call, and nothing here
	/// resets it.
	/// </summary>
	private static bool _initMeasurementAlreadySet = false;

	// pages sections
	public static string SECTION_HOME = "home";
	public static string SECTION_MISSIONS = "missions";
	public static string SECTION_CHARACTERS = "characters";
	public static string SECTION_TOYS = "toys";
	public static string SECTION_VIDEOS = "videos";
	public static string SECTION_VOTE = "vote";

	// pages
	public static string PAGE_MAIN_MENU = "main menu";
	public static string PAGE_INFO_PANEL = "info panel";
	public static string PAGE_VOTE_SUB_MENU = "vote sub menu";
	public static string PAGE_VOTE_MISSIONS = "vote mission pages";
	public static string PAGE_MISSIONS_SUB_MENU = "missions sub menu";
	public static string PAGE_MISSION_1 = "mission 1";
	public static string PAGE_MISSION_2 = "mission 2";
	public static string PAGE_MISSION_3 = "mission 3";
	public static string PAGE_MISSION_4 = "mission 4";
	public static string PAGE_MISSION_5 = "mission 5";
	public static string PAGE_MISSION_6 = "mission 6";
	public static string PAGE_MISSION_7 = "mission 7";
	public static string PAGE_MISSION_8 = "mission 8";
	public static string PAGE_PHOTO_GALLERY = "photo gallery";
	public static string PAGE_CHARACTERS_BIOS_GRID = "character bios grid";
	public static string PAGE_PRODUCT_GRID = "product grid";
	public static string PAGE_MOVIE_TIMES = "movie times";
	public static string PAGE_MORE_TRANSFORMERS = "more transformers";
	public static string PAGE_PRODUCT = "product";
	public static string PAGE_WHERE_TO_BUY = "where to buy";
	public static string PAGE_CHARACTER_BIOS = "character bios";
	public static string PAGE_AD = "ad";

	public static string PAGE_SCAN = "scan";
	public static string PAGE_TUTORIAL = "tutorial";
	public static string PAGE_SETTINGS = "settings";

    public static string PAGE_TRAILERS_AND_VIDEOS = "trailers and videos";
    public static string PAGE_INTRO = "intro";
    public static string PAGE_HOME = "home";

	public static string PAGE_BUILDER = "bot_builder"; // bot builder section
    public static string PAGE_EYE_SEE = "eye_see"; // eye see section

	/// <summary>
	/// Link ids name the interaction being reported and go in the linkid argument of
	/// trackInteraction or of a counter method.
	/// </summary>
	public static string LINKID_SWIPE = "swipe";
	public static string LINKID_CHOOSE_A_FACTION = "choose_a_faction";
	public static string LINKID_NEXT = "next";							// 1: counter
	public static string LINKID_CHOOSE_YOUR_LETTERS = "choose_your_letters";
	public static string LINKID_RESET_APP_DATA = "reset_app_data";		// 1: counter

	// directional button
	public static string LINKID_MISSION_PROMPT = "mission_prompt";
    public static string LINKID_NAV_TOUCH = "nav_touch";
	
	// banners
	public static string LINKID_AD_TOUCH = "ad_touch";
	public static string LINKID_AD_TOUCH_THROUGH = "ad_touch_through";
	
	// voting
	public static string LINKID_VOTE_SELECT = "vote_select"; // 1: voteCounter
	
	// missions
    public static string LINKID_MISSION_SELECT = "mission_select";
	public static string LINKID_MISSION_COMPLETE = "mission_complete";
	public static string LINKID_QUESTION_ANSWERED = "question_answered";
	public static string LINKID_HOME_TOUCH = "home_touch";
	
	// see!
	public static string LINKID_SEE_TOY_TOUCH = "see_toy_touch"; // 1: productInteractionCounter
	public static string LINKID_SEE_CHARACTER_BIO_TOUCH = "see_character_bio_touch"; // 1: productInteractionCounter
	public static string LINKID_VIDEO_WATCHED = "video_watched";
	public static string LINKID_VIDEO_STOPPED = "video_stopped";
	public static string LINKID_VIDEO_TIME_SPENT = "video_time_spent";
	public static string LINKID_CHARACTER_BIO = "character_bio";
	public static string LINKID_PRODUCT_INTERACTION = "product_interaction";

	// settings
	public static string LINKID_SETTINGS_TOUCH = "settings_touch";
	public static string LINKID_DYNAMIC_ADS_TOUCH = "dynamic_ads_touch";
	public static string LINKID_MISSIONS_PLAY = "missions_play";
	public static string LINKID_PHOTO_GALLERY_TOUCH = "photo_gallery_touch";
	public static string LINKID_TOY_TOUCH = "toy_touch";
	public static string LINKID_TOY_FILTER_TOUCH = "toy_filter_touch";
	public static string LINKID_SETTINGS_SELECTION = "settings_selection";
	
	// tutorial
	public static string LINKID_CONTINUE = "continue";
	
	// start playing
	public static string LINKID_MORE_TRANSFORMERS_TOUCH = "more_transformers_touch";
	/// <summary>
	/// The values sent differ from the field names: the tracker receives begin_building,
	/// ar_activate_scan and ar_activate_grimlock, so reports must be searched by those strings.
	/// </summary>
	public static string LINKID_BUILDING_NOTIFICATION = "begin_building";
	public static string LINKID_MOVIE_NOTIFICATION = "movie_notification";
	public static string LINKID_GRIMLOCK_AR_NOTIFICATION = "ar_activate_scan";
	public static string LINKID_GRIMLOCK_AR_ACTIVATE = "ar_activate_grimlock";
	public static string LINKID_GRIMLOCK_AR_SYMBOL_SCANNED = "ar_symbol_scanned";
	
	
	/// <summary>
	/// Has the same value "scan" as PAGE_SCAN.
	/// </summary>
	public static string LINKID_SCAN_TOUCH = "scan";
	public static string LINKID_SCAN_SUCCESS = "scan_success";
	
	
	/// <summary>
	/// Bot builder link ids. Counter methods exist below for completed, move, customized and added,
	/// but they take linkid as a parameter, so the caller chooses which constant goes with which
	/// counter.
	/// </summary>
	public static string LINKID_BOT_ADD_PART = "add_part";
	public static string LINKID_BOT_PICK_COLOR = "pick_color";
	public static string LINKID_BOT_COMPLETED = "bot_completed";
	public static string LINKID_BOT_MOVE = "make_bot_move";
	public static string LINKID_BOT_CUSTOMIZED = "bot_customized";
	public static string LINKID_BOT_ADDED = "bot_added";
	public static string LINKID_BOT_GALLERY_COUNT = "gallery_count";
	
	
	public static string LINKID_RECRUIT_MORE = "recruit_more_autobots";
	
	
	public static string LINKID_PRIME_VOTE = "prime_vote";
	
	
	public static string LINKID_VOTE_COUNT = "vote_count";
	
	public static string LINKID_VOTE_ANSWER = "vote_answer";
	
	
	public static string LINKID_AR_ACTIVATED = "ar_activated";
	public static string LINKID_AR_STOPPED = "ar_stopped";
	public static string LINKID_AR_TIME_SPENT = "ar_time_spent";
	
	
	/// <summary>
	/// Info values, passed as info1 or info2 to trackInteraction, or as the info argument of
	/// trackPage.
	/// </summary>
	public static string INFO_USER_AGREEMENT = "user agreement";
	public static string INFO_FACTION_SELECTION = "faction selection";
	public static string INFO_NAME_SELECTION = "name selection";
	public static string INFO_POST_BUILD = "post build";
	public static string INFO_SAVE_IMAGE = "save image to device";
	public static string INFO_BEAT_THAT_BOT = "beat that bot";
	/// <summary>
	/// Used only by the first standardInits call. Changing either field later has no effect on
	/// measurement setup, because initMeasurement is not called again.
	/// </summary>
	private static string SERVER_URL = "metrics.example";
	private static string TRANSACTION_ID = "YOUR_TRACKING_ID";


	//---------------- PUBLIC METHODS ------------------------------

	public static void trackInteraction(string linkid, string section, string info1 = "", string info2 = "") {
		standardInits ();
		TrackingUtil.trackInteraction (linkid, section, info1, info2);
	}

	/// <summary>
	/// Every counter method below follows the same steps: increment the field, call Save, then send
	/// the new count as info1 with an empty info2. For example, a VoteCounter of 4 becomes 5, is
	/// saved, and "5" is sent. Save runs before the send, so the stored count already includes this
	/// event when TrackingUtil sees it.
	/// </summary>
	public static void trackVotingInteraction(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.VoteCounter += 1;
		DataManager.TrackingCounters.Save ();
		// Concatenating with "" gives the number's decimal string, so 12 becomes "12".
		string counterString = "" + DataManager.TrackingCounters.VoteCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}

	public static void trackNextButtonInteraction(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.NextCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.NextCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	/// <summary>
	/// The count belongs to the counter field, not to the linkid. Calling this with two different
	/// link ids adds both to the same running number.
	/// </summary>
	public static void trackResetButtonInteraction(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.ResetCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.ResetCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackSettingsTouchInteraction(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.SettingsTouchCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.SettingsTouchCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	/// <summary>
	/// Any linkid passed here adds to ProductInteractionCounter, so different product-related
	/// events share one count.
	/// </summary>
	public static void trackProductInteraction(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.ProductInteractionCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.ProductInteractionCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackSwipeInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.SwipeInteractionCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.SwipeInteractionCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackScanTouchInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.ScanTouchCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.ScanTouchCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackBotCompletedInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.BotCompletedCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.BotCompletedCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackBotMoveInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.BotMoveCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.BotMoveCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackBotCustomizedInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.BotCustomizedCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.BotCustomizedCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackBotAddedInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.BotAddedCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.BotAddedCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackARActivatedInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.ARActivatedCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.ARActivatedCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}
	
	public static void trackARStoppedInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.ARStoppedCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.ARStoppedCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}

	/// <summary>
	/// Same increment, Save and send steps as the other counter methods, using
	/// ARActivateGrimlockCounter.
	/// </summary>
	public static void trackARActivateGrimlockInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.ARActivateGrimlockCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.ARActivateGrimlockCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);

	}
	
	public static void trackRecruitMoreInteractions(string linkid, string section) {
		standardInits ();
		DataManager.TrackingCounters.RecruitMoreCounter += 1;
		DataManager.TrackingCounters.Save ();
		string counterString = "" + DataManager.TrackingCounters.RecruitMoreCounter;
		TrackingUtil.trackInteraction (linkid, section, counterString, string.Empty);
	}

	/// <summary>
	/// Before sending, sets TrackingUtil.UserType from DataManager.User.UserType as stored.
	/// standardInits has already passed that value to initialize, with null or empty replaced by
	/// "".
	/// </summary>
	public static void trackPage(string section, string page, string info = "") {
		standardInits ();
		TrackingUtil.UserType = DataManager.User.UserType;
		TrackingUtil.trackPage (section, page, info);
	}
	/// <summary>
	/// Runs before every event. initialize is called each time, so a change in locale, registration
	/// or user type shows up on the next event; initMeasurement runs only on the first call.
	/// </summary>
	private static void standardInits() {
		// A null or empty user type becomes "", so initialize never receives null here.
		string usertype = string.IsNullOrEmpty (DataManager.User.UserType) ? "" : DataManager.User.UserType;
		TrackingUtil.initialize (LocalePlugin.LocaleWrapper.GetLocaleCode(), DataManager.User.IsRegistered, usertype);

		if (!_initMeasurementAlreadySet) {
			TrackingUtil.initMeasurement (SERVER_URL, TRANSACTION_ID);
			_initMeasurementAlreadySet = true;		
		}
	}
}
