/*
 * Slides a movie-times page up into view, lets the user leave or open an external link, and on
 * leaving records a mission completion before sliding down and destroying itself. Show and Hide
 * each start a position tween and hook a completion callback. _isMoving is true from the start of
 * either tween until its callback runs, and it blocks Escape and button clicks in that time.
 * Buttons get their click handler only once the show tween finishes.
 */
using UnityEngine;

public class MovieTimesPageController : PageController {

	public UIButton _homeButton;
	public UIButton _backButton;
	public UIButton _noButton;
	public UIButton _yesButton;
	
	/// <summary>
	/// True while a slide tween runs; Show and Hide set it and their completion callbacks clear it.
	/// </summary>
	private bool _isMoving = false;
	
	// Use this for initialization
	void Start () {
  
    }
	
	// Update is called once per frame
	void Update () {
  
        // Escape goes through Hide, so leaving this way also records the mission.
        if(Input.GetKeyDown(KeyCode.Escape) && !_isMoving)
		{
			Debug.Log("Escape/Back");
			DisableButtons();
			Hide();
        }
    }
	
	public override void Show () {
		_isMoving = true;

		// The current local position is the resting place: the page is moved below it by the
		// offset and tweened back up to it.
		Vector3 destination = transform.localPosition;
		
		int offsetDistance = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		transform.localPosition = new Vector3(destination.x, destination.y - offsetDistance, destination.z);
		
		UITweener tweener = TweenPosition.Begin(gameObject, SLIDE_TIME, destination);
		EventDelegate.Add(tweener.onFinished, OnShowComplete);
	}
	
	private void OnShowComplete(){
		Debug.Log ("OnShowComplete");
		// The handler removes itself from the finished tweener's list, so it runs once per Show.
		EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);

		EnableButtons();
		TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_MOVIE_TIMES, "");
		_isMoving = false;
	}
	
	public override void Hide () {
		_isMoving = true;

		DisableButtons();

		// Every run of Hide completes this fixed mission with 215 energon and stores that amount
		// as the last energon amount.
		string missionId = "view_movie_times";
		int completeEnergon = 215;

		if(missionId != string.Empty) {
			Debug.Log ("Complete Mission: "+DataManager.User.UserId+", "+missionId+", "+completeEnergon);
			DataManager.Instance.CompleteMission(DataManager.User.UserId, missionId, completeEnergon);
			DataManager.LastEnergonAmount = completeEnergon;
		}
		
		//set destination
		Vector3 destination = transform.localPosition;
		
		int offsetDistance = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		destination.y -= offsetDistance;
		
		UITweener tweener = TweenPosition.Begin(gameObject, SLIDE_TIME, destination);
		EventDelegate.Add(tweener.onFinished, OnHideComplete);
	}
	
	private void OnHideComplete(){
		EventDelegate.Remove(UITweener.current.onFinished, OnHideComplete);
		DispatchHiddenEvent();
		_isMoving = false;
		Destroy (gameObject);
	}
	
	public override void Init (object o)
	{

	}
	
	private void EnableButtons(){
		EventDelegate.Add(_homeButton.onClick, HandleBtnClick);
		EventDelegate.Add(_backButton.onClick, HandleBtnClick);
		EventDelegate.Add(_noButton.onClick, HandleBtnClick);
		EventDelegate.Add(_yesButton.onClick, HandleBtnClick);
	}
	
	private void DisableButtons(){
		EventDelegate.Remove(_homeButton.onClick, HandleBtnClick);	
		EventDelegate.Remove(_backButton.onClick, HandleBtnClick);
		EventDelegate.Remove(_noButton.onClick, HandleBtnClick);
		EventDelegate.Remove(_yesButton.onClick, HandleBtnClick);
	}
	
	private void HandleBtnClick() {
		if(!_isMoving) {
			UIButton btn = UIButton.current;
			
			// Home, back and no all close the page; yes opens the link and leaves the page open.
			if (btn == _homeButton || btn == _backButton || btn == _noButton) {
				TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_HOME_TOUCH, TrackingUtilWrapper.PAGE_MOVIE_TIMES, "home click: movie times", "");
				DisableButtons();
				Hide();
			}else if(btn == _yesButton) {
				//open a browser
				string url = "http://links.example/movie-times";
				
				Debug.Log ("opening external url "+url);
				Application.OpenURL(url);
			}
		}
	}
}
