/*
 * Shows one notification as a prompt with yes and no buttons, then routes a yes to a gallery panel
 * or a mission. ShowNotification marks the notification viewed, starts the half-scan eye animation
 * and waits for an animation event, and only then are the message shown and the buttons enabled.
 * Either button ends in Hide, which raises OnComplete and deactivates the object. Enabling the
 * object again clears the label, the buttons and the notification through Reset.
 */
using UnityEngine;

public class NotificationController : MonoBehaviour {

	public UIButton _noButton;
	public UIButton _yesButton;
	public UILabel _txtLabel;

	public AudioClip halfScanSound;
	public AudioClip buttonSound;

	/// <summary>
	/// The notification currently shown; it is null after Reset until ShowNotification sets it.
	/// </summary>
	private NotificationManager.Notification _notification;

	public delegate void NotificationCompleteHandler();
	public event NotificationCompleteHandler OnComplete;

	// Use this for initialization
	void Start () {
  
    }

    private void OnEnable()
    {	
    	Reset();
    }

    /// <summary>
    /// Called from OnEnable, so each reuse of the object starts with no text, disabled buttons and
    /// no notification.
    /// </summary>
    private void Reset()
    {
    	DisableButtons();
		_txtLabel.text = string.Empty;
		_notification = null;
    }
	
	// Update is called once per frame
	void Update () {
  
    }

	public void ShowNotification(NotificationManager.Notification notification)
    {
		Debug.Log ("ShowNotification: "+notification.Id+": "+notification.Message);

		_notification = notification;
		_notification.SetViewed(true);

		TransitionController.SetAnimationState(TransitionController.State.Eye_HalfScan, 0, halfScanSound);
		AnimationEvents.Instance.OnAnimationEvent += HandleOnAnimationEvent;
    }

    private void HandleOnAnimationEvent(AnimationEvents.Type type)
    {
		// The handler unsubscribes on the first event it receives, whatever its type, so text and
		// buttons appear only when that first event is the half-scan midpoint.
		AnimationEvents.Instance.OnAnimationEvent -= HandleOnAnimationEvent;

    	if(type == AnimationEvents.Type.EyeScan_Half_Mid)
    	{
			_txtLabel.text = TextUtils.ProcessCharacters(_notification.Message);
			EnableButtons ();
		}
    }

    private void EnableButtons(){
		// This makes both buttons clickable and gives them the click handler, and DisableButtons
		// undoes both.
		_noButton.isEnabled = true;
		_yesButton.isEnabled = true;

		EventDelegate.Add(_noButton.onClick, OnButtonClick);
		EventDelegate.Add(_yesButton.onClick, OnButtonClick);
	}
	
	private void DisableButtons(){
		_noButton.isEnabled = false;
		_yesButton.isEnabled = false;

		EventDelegate.Remove(_noButton.onClick, OnButtonClick);
		EventDelegate.Remove(_yesButton.onClick, OnButtonClick);
	}

	private void OnButtonClick () {
		
		AudioManager.PlayOneShot(buttonSound);
		
		UIButton btn = UIButton.current;
		
		if (btn == _yesButton ) {
			
				//start mission
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSION_PROMPT, TrackingUtilWrapper.PAGE_HOME, _notification.Id+": yes", "");
			_notification.SetComplete(true);
			NotificationManager.Instance.Save();
			
			// Hide deactivates the object, but Reset runs only on enable, so _notification is
			// still set for the routing below.
			Hide();
			if(_notification.Id == "Photo") {
				MainSceneController.Instance.ShowPanel(MainSceneController.Panel.PhotoGallery, MainSceneController.Direction.Up);
			} else if (_notification.Id == "Bio") {
				MainSceneController.Instance.ShowPanel(MainSceneController.Panel.BioGallery, MainSceneController.Direction.Up);
			} else if (_notification.Id == "Video") {
				MainSceneController.Instance.ShowPanel(MainSceneController.Panel.VideoGallery, MainSceneController.Direction.Up);
			} else {			
				// Any other Id is looked up among all missions by exact match, and the first match
				// becomes the current mission.
				Data.MissionData[] missions = DataManager.Instance.GetMissionsData();
				
				Data.MissionData mission = null;
				
				foreach(Data.MissionData m in missions){
					if(m.Id == _notification.Id) {
						mission = m;
						break;
					}
				}

				if(mission != null) {
					DataManager.CurrentMission = mission;
					
					// Only identity and poll missions open the mission panel; a matched mission of
					// another type is still made current and tracked.
					if (DataManager.CurrentMission.Type == Data.MissionData.MissionType.Identity) {
						DataManager.MissionType = Data.MissionData.MissionType.Identity;
						MainSceneController.Instance.ShowPanel(MainSceneController.Panel.Mission, MainSceneController.Direction.Up);
					} else if (DataManager.CurrentMission.Type == Data.MissionData.MissionType.Poll) {
						DataManager.MissionType = Data.MissionData.MissionType.Poll;
						MainSceneController.Instance.ShowPanel(MainSceneController.Panel.Mission, MainSceneController.Direction.Up);
					}
					
					TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSION_SELECT, TrackingUtilWrapper.PAGE_MAIN_MENU, DataManager.CurrentMission.TrackingId, "");
				} else {
					Debug.LogWarning("Notification Id not matched: "+_notification.Id);
				}
			}
			
		}else if(btn == _noButton) {
			//close 
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSION_PROMPT, TrackingUtilWrapper.PAGE_HOME, _notification.Id+": no", "");
			Hide();
		}
	}
	
	//close down
	public void Hide() {
		DisableButtons();
		if(OnComplete != null) {
			OnComplete();
		}
		this.gameObject.SetActive(false);
	}
}
