/*
 * Runs an intro sequence as a chain of sections, one shown at a time, keyed by the State enum.
 * Start indexes the inspector-configured States entries, plays the full eye scan, and waits for
 * its animation event before showing IdentifyHuman. Changing state is two-phase: if a section is
 * showing, the new state is queued, the section is hidden, and its OnHide callback shows the
 * queued one. Sections report choices through OnChange (faction or initials) and advance through
 * OnNext. Entering initials builds a user name, saves it and creates the user on the server.
 */
using UnityEngine;
using System.Collections;

public class IntroPageController : PageController
{
	private const string IS_REGISTERED = "isRegistered";

	/// <summary>
	/// Inspector entry tying one State to its section, plus an optional transition animation and
	/// sound played when that state is shown.
	/// </summary>
	[System.Serializable]
	public class States
	{
		public IntroPageController.State state = IntroPageController.State.NullState;
		public IntroSection section = null;
		public TransitionController.State transitionState;	
		public AudioClip transitionSound = null;
	}

	public enum State
	{
		NullState,
		IdentifyHuman,
		IntroduceLifeForm,
		ChooseSide,
		Mission1Intro,
		DVDMessage,
		Mission1,
        EnterInitials,
		UserName,
	};

	private State _state = State.NullState;
	/// <summary>
	/// State queued while the current section hides; HandleOnHide passes it back into SetState.
	/// </summary>
	private State _nextState = State.NullState;

	private IntroSection _currentSection = null;

	public States[] stateObjects;

	Data.Faction _faction;
	string _userName = null;

	public AudioClip fullScanSound;
  public AudioClip hideBladesSound;
	public AudioClip buttonSound;

	/// <summary>
	/// Built in Start from stateObjects; every State passed to SetState needs one entry, and
	/// Hashtable.Add throws if a state is listed twice.
	/// </summary>
	private Hashtable _stateHash;
	
	public void SetState (State state)
	{
		Debug.Log ("SetState " + state);

		// SetState(UserName) runs twice: once to queue it and once from HandleOnHide. On the
		// second call _nextState is already UserName, so tracking fires only once.
		if(state == State.UserName && _nextState != State.UserName ) {
			TrackingUtilWrapper.trackInteraction( 
				TrackingUtilWrapper.LINKID_MISSION_COMPLETE, 
				TrackingUtilWrapper.PAGE_MISSION_1, 
				"mission 1: complete",
				string.Empty
			);
		}

		// With no section showing, the target is shown now; otherwise it is queued and the current
		// section is hidden first.
		if(_currentSection == null) {
			_state = state;
			_nextState = State.NullState;
			States target = _stateHash[state] as States;
			
			if(target.transitionState != TransitionController.State.Null)
			{
				TransitionController.SetAnimationState( target.transitionState, 0.0f, target.transitionSound);
			}

			_currentSection = target.section;
			// Both handlers are removed in HandleOnNext, so a section re-shown later does not
			// stack duplicate subscriptions.
			_currentSection.OnChange += HandleOnChange;
			_currentSection.Show ();
			_currentSection.OnNext += HandleOnNext;
		}
		else {
			_nextState = state;
			_currentSection.OnHide += HandleOnHide;
			_currentSection.Hide();
		}
	}

	void HandleOnChange (IntroSection intro, object o)
	{
		if(intro is EnterInitialsIntroController) {
			string initials = (string)o;
			SaveUserName(initials);
		}
		else if (intro is ChooseSideIntroController) {
			DataManager.User.Faction = (Data.Faction)(int)o;
			DataManager.User.Save();
		}
	}
	
	void HandleOnNext (IntroSection intro)
	{
		_currentSection.OnNext -= HandleOnNext;
		_currentSection.OnChange -= HandleOnChange;

		Debug.Log ("Intro.HandleOnNext, state is " + _state + " username is " + DataManager.User.UserName +
			", ForceFranchiseIntro is "+ DataManager.ForceFranchiseIntro);

		// Worked path: IdentifyHuman → IntroduceLifeForm → ChooseSide. From ChooseSide (3), the
		// target Mission1Intro becomes 3 + 3 = Mission1 (6), skipping Mission1Intro and
		// DVDMessage. Then come EnterInitials and UserName, and leaving UserName hides the page.
		if((int)_state < (int)State.UserName) {
			State targetState = _state + 1;

			if(targetState == State.ChooseSide && DataManager.ForceFranchiseIntro && !string.IsNullOrEmpty(DataManager.User.UserName) && !PublishConfiguration.OverrideShowIntroPanel) {
				// do not show intro if user is already registered and guiding them through setting up their faction
				Hide ();
			}
			else {
			
				// skip over DVDMessage state since it is only needed for specific pages in the idea flow
				if(targetState == State.DVDMessage) {
					targetState = _state + 2;
				}
				else if(targetState == State.Mission1Intro) {
					targetState = _state + 3;
				}
				
				SetState ( targetState );
			}
		}
		else {
			Hide ();
		}

		AudioManager.PlayOneShot (buttonSound);
	}

	/// <summary>
	/// Clearing _currentSection makes the following SetState take the show branch.
	/// </summary>
	void HandleOnHide (IntroSection intro)
	{
		_currentSection.OnHide -= HandleOnHide;
		_currentSection = null;
		
		SetState (_nextState);
	}

	
	/// <summary>
	/// Sets this as the current page and starts the full scan; the first section waits for the
	/// scan-complete event.
	/// </summary>
	void Start ()
	{
		_stateHash = new Hashtable();
		
		foreach(States state in stateObjects)
		{
			_stateHash.Add(state.state, state);
		}

		PageUtility.SetCurrentPage( this );
		
		AnimationEvents.Instance.OnAnimationEvent += HandleOnFullScreenIdentityScanComplete;

		Debug.Log ("Intro Full Scan");
		TransitionController.SetAnimationState (TransitionController.State.Eye_FullScan, 1.0f, fullScanSound);
		
		if(!MainSceneController.Instance._3dEye.activeSelf) {
			MainSceneController.Instance._3dEye.SetActive(true);
		}
	}

	void HandleOnFullScreenIdentityScanComplete (AnimationEvents.Type type)
	{
		// Other animation event types are ignored, and the handler unsubscribes so IdentifyHuman
		// is set only once.
		if(type == AnimationEvents.Type.EyeScan_Full_Complete) {
			AnimationEvents.Instance.OnAnimationEvent -= HandleOnFullScreenIdentityScanComplete;
			SetState(State.IdentifyHuman);
		}
	}

	void LoadData ()
	{
		
	}

	/// <summary>
	/// True only when the stored value is exactly 1; a missing key reads as 0.
	/// </summary>
	private bool GetRegistered ()
	{
		return PlayerPrefs.GetInt(IS_REGISTERED, 0) == 1 ? true : false;
	}

	private void SetRegistered ()
	{
		PlayerPrefs.SetInt(IS_REGISTERED, 1);
	}

	public override void Show ()
	{
	}

	/// <summary>
	/// Signals listeners that the intro is done, records tracking and plays the blade sound.
	/// </summary>
	public override void Hide ()
	{
		DispatchHiddenEvent ();
		TrackingUtilWrapper.trackNextButtonInteraction( TrackingUtilWrapper.LINKID_NEXT, TrackingUtilWrapper.PAGE_TUTORIAL );
		AudioManager.PlayOneShot (hideBladesSound);
	}

	public override void Init (object o)
	{

	}

	/// <summary>
	/// Unlike HandleOnNext, this skips only DVDMessage: Mission1Intro (4) → Mission1 (6).
	/// </summary>
	void NextState ()
	{
		Debug.Log ("NextState " + _state);

		if((int)_state < (int)State.UserName) {
			State targetState = _state + 1;

			// skip over DVD message state since it is only needed for the idea Mission flow
			if(targetState == State.DVDMessage) {
				targetState = _state + 2;
			}

			SetState (targetState);
		}
	}

	/// <summary>
	/// Steps back one state and jumps over DVDMessage, e.g. Mission1 (6) → Mission1Intro (4).
	/// </summary>
	void PreviousState ()
	{
		if((int)_state < (int)State.UserName) {
			State targetState = _state - 1;

			// skip over DVD message state since it is only needed for the idea Mission flow
			if(targetState == State.DVDMessage) {
				targetState = targetState - 1;
			}

			SetState (targetState);
		}
	}

	/// <summary>
	/// Any faction other than Autobot draws from the "decepticon" lists. The name is the initials
	/// plus one random first and last name, e.g. "ABC &lt;first&gt; &lt;last&gt;".
	/// </summary>
	void SaveUserName (string initials)
	{
		Data.Faction faction = DataManager.User.Faction;
		string filePath = "json/username_list";
		string jsonString = (Resources.Load(filePath) as TextAsset).text;
		Hashtable nameHash = MiniJSON.JsonDecode(jsonString) as Hashtable;
		
		string category = faction == Data.Faction.Autobot ? "autobot" : "decepticon";
		Hashtable categoryHash = nameHash[category] as Hashtable;
		
		ArrayList firstNames = categoryHash["first"] as ArrayList;
		ArrayList lastNames = categoryHash["last"] as ArrayList;
		
		string firstName = firstNames[Random.Range(0, firstNames.Count)] as string;
		string lastName = lastNames[Random.Range(0, lastNames.Count)] as string;
		
		DataManager.User.UserName = string.Format("{0} {1} {2}", initials, firstName, lastName);
		DataManager.User.Save();

		// One ServerHandler component per request; HandleOnServerEvent unsubscribes and destroys
		// it.
		ServerHandler server = gameObject.AddComponent<ServerHandler>();
		server.OnServerEvent += HandleOnServerEvent;
		server.CreateUser(DataManager.User.UserName, DataManager.User.Faction.ToString());
	}

	void HandleOnServerEvent (ServerHandler server, Hashtable response)
	{
		server.OnServerEvent -= HandleOnServerEvent;
		Destroy(server);

		// On success the user id is read through ToString, so a numeric or string JSON value both
		// parse. Any other result logs the whole encoded response.
		string result = response["result"] as string;
		if(result.Equals("success"))
		{
			int userID = int.Parse(response["user_id"].ToString());
			DataManager.User.UserId = userID;
			DataManager.User.Save();

			DataManager.ProcessMissionCompleteCall(response);

		}
		else
		{
			string text = MiniJSON.JsonEncode(response);
			Debug.LogError("User Not Created.  Server Response: " + text);
		}
	}
}
