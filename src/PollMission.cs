/*
 * Runs a poll as three steps, Intro, Question and Result, each a child section with an
 * AbstractMissionSection component. ShowStep slides the current section out sideways.
 * OnSlideOutComplete then activates the next section, subscribes to its event, passes it Data and
 * slides it in from the opposite side, and OnSlideInComplete enables question buttons and clears
 * the moving flag. Section events advance the step, and on the question step they also complete
 * the mission with its reward. Init must run before Start so Data is set when the first section is
 * initialised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PollMission : MonoBehaviour, IMission {

	[System.Serializable]
	public class Sections
	{
		public Transform Intro;
		public Transform Question;
		public Transform Result;
	};
	
	/// <summary>
	/// Declaration order matters, because Next and Back step by adding or subtracting one and slide
	/// direction compares values.
	/// </summary>
	private enum Step
	{
		Null,
		Intro,
		Question,
		Result
	};
	
	private Step _previousStep;
	private Step _currentStep;
	private Transform _currentSection;
	private AbstractMissionSection _currentMission;
	private UITweener _slideTween;
	private System.Collections.Hashtable _sectionTable;
	private bool _isMoving;
	
	public Sections _sections;
	
	public AudioClip correctSound;

    public event MissionEvents.MissionEventHandler OnMissionEvent;

	public Data.MissionData Data
    {
        get;
        private set;
	}
	
	/// <summary>
	/// _currentStep starts as Null, so ShowStep(Intro) isn't skipped; with no current section it
	/// goes straight to OnSlideOutComplete.
	/// </summary>
	void Start ()
	{
		_sectionTable = new System.Collections.Hashtable ();
		_sectionTable.Add (Step.Null, null);
		_sectionTable.Add (Step.Intro, _sections.Intro);
		_sectionTable.Add (Step.Question, _sections.Question);
		_sectionTable.Add (Step.Result, _sections.Result);
		
		_isMoving = false;
		ShowStep (Step.Intro);
	}
	
	void Update ()
	{
	}
	
	public void Next ()
	{
		// Next stops at Result; Back from Intro instead raises GoMenu when there are listeners.
		if (_currentStep < Step.Result) {
			ShowStep (_currentStep + 1);
		}
	}
	
	public void Back ()
	{
		if (_currentStep > Step.Intro) {
			// The next section is subscribed in OnSlideOutComplete, so the one being left is
			// unsubscribed here.
			_currentMission.OnMissionEvent -= HandleOnMissionEvent;
			ShowStep (_currentStep - 1);
		} else if (OnMissionEvent != null) {
			OnMissionEvent(this, MissionEvents.MissionEvent.GoMenu);
		}
	}
	
	public void Reset ()
	{
	}
	
	public void Init (Data.MissionData data)
	{
		Data = data;
	}
	
	/// <summary>
	/// Requests for the current step are ignored; moving forward slides the old section left by
	/// slideAmount, moving back slides it right.
	/// </summary>
	private void ShowStep (Step step)
	{
		Debug.Log ("go to step: " + step);
		if (_currentStep == step) {
			return;
		}
		
		_previousStep = _currentStep;
		_currentStep = step;
		
		if (_currentSection != null) {
			Debug.Log ("Sliding out old step");
			_isMoving = true;
			
			// Answer buttons are turned off before the question slides away.
			if (_previousStep == Step.Question) {
				PollQuestion question = (PollQuestion)_currentSection.GetComponent (typeof(PollQuestion));
				question.DisableButtons ();
			}
			
			Vector3 targetPosition = _currentSection.localPosition;
			
			// Slide distance is the scaled UI width times SLIDE_OFFSET_MULTIPLIER, rounded; for
			// example, a width of 1024 with a multiplier of 1.5 gives 1536.
			int slideAmount = Mathf.RoundToInt (MainSceneController.Instance.GetScaledUIWidth () * PageController.SLIDE_OFFSET_MULTIPLIER);
			if (_previousStep < _currentStep) {
				targetPosition.x -= slideAmount;
			} else {
				targetPosition.x += slideAmount;
			}

			_slideTween = TweenPosition.Begin (_currentSection.gameObject, PageController.SLIDE_TIME, targetPosition);
			EventDelegate.Add (_slideTween.onFinished, OnSlideOutComplete);
		} else {
			Debug.Log ("skipping out slide");
			OnSlideOutComplete ();
		}
	}

	private void OnSlideOutComplete ()
	{
		Debug.Log ("OnSlideOutComplete");
		
		if (_slideTween != null) {
			EventDelegate.Remove (_slideTween.onFinished, OnSlideOutComplete);
			_slideTween = null;
		}
		
		if (_currentSection != null) {
			_currentSection.gameObject.SetActive (false);
			_currentSection = null;
		}
		
		if (_currentStep == Step.Result) {
			_currentSection = _sections.Result;
		} else {
			_currentSection = _sectionTable [_currentStep] as Transform;
		}
		
		_currentSection.gameObject.SetActive (true);
		
		_currentMission = (AbstractMissionSection)_currentSection.GetComponent (typeof(AbstractMissionSection));
		_currentMission.OnMissionEvent += HandleOnMissionEvent;
		_currentMission.Init (this.Data);
		
		// The incoming section is moved to its resting x plus offsetX and tweened back: from the
		// right when going forward, from the left when going back.
		Vector3 targetPosition = _currentSection.localPosition;
		
		int slideAmount = Mathf.RoundToInt (MainSceneController.Instance.GetScaledUIWidth () * PageController.SLIDE_OFFSET_MULTIPLIER);
		int offsetX = slideAmount;
		if (_previousStep > _currentStep) {
			offsetX *= -1;
		}

		_currentSection.localPosition = new Vector3 (targetPosition.x + offsetX, targetPosition.y, targetPosition.z);
		Debug.Log ("sliding in " + _currentSection);
		_slideTween = TweenPosition.Begin (_currentSection.gameObject, PageController.SLIDE_TIME, targetPosition);
		EventDelegate.Add (_slideTween.onFinished, OnSlideInComplete);
	}
	
	private void OnSlideInComplete ()
	{
		Debug.Log ("OnSlideInComplete");
		
		if (_slideTween != null) {
			EventDelegate.Remove (_slideTween.onFinished, OnSlideInComplete);
			_slideTween = null;
		}
		
		if (_currentStep == Step.Question) {
			PollQuestion question = (PollQuestion)_currentSection.GetComponent (typeof(PollQuestion));
			question.EnableButtons ();
		}
		
		_isMoving = false;
	}
	
	public bool IsMoving()
	{
		return _isMoving;
	}
	
	/// <summary>
	/// Each section event is handled once, because the handler unsubscribes first. The question
	/// step completes the mission with Data.Reward parsed as an int, stores that amount, plays the
	/// correct sound and advances. The result step closes the panel upward.
	/// </summary>
	private void HandleOnMissionEvent (AbstractMissionSection section, object o)
	{
		_currentMission.OnMissionEvent -= HandleOnMissionEvent;
		switch (_currentStep) {
		case Step.Null:
			Next ();
			break;
		case Step.Intro:
			Next ();
			break;
		case Step.Question:
			DataManager.Instance.CompleteMission (DataManager.User.UserId, Data.Id, int.Parse (Data.Reward));
            DataManager.LastEnergonAmount = int.Parse(Data.Reward);
			AudioManager.PlayOneShot (correctSound);
			Next ();
			break;
		case Step.Result:
			MainSceneController.Instance.ShowPanel (MainSceneController.Panel.Null, MainSceneController.Direction.Up);
			break;
		}
	}
}
