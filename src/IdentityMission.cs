/*
 * Runs a mission as a fixed sequence of steps: Intro, Image, Question, Result. ShowStep slides the
 * old section out, and its tween completion calls OnSlideOutComplete. That method activates the
 * next section, subscribes to its event, passes it Data and slides it in; OnSlideInComplete then
 * clears the moving flag. Section events drive Next and Back, and the Question event is scored
 * against Data.CorrectAnswer. Start reaches OnSlideOutComplete at once and reads Data, so Init
 * must run before Start.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Data;

public class IdentityMission : MonoBehaviour, IMission {

	public event MissionEvents.MissionEventHandler OnMissionEvent;
	
	/// <summary>
	/// Declaration order matters because Next and Back use enum arithmetic and comparisons. Null is
	/// the default value, so the first ShowStep(Intro) is never skipped as a repeat.
	/// </summary>
	private enum Step {
		Null,
		Intro,
		Image,
		Question,
		Result
	}

	private Step _previousStep;
	private Step _currentStep;

	private Transform _currentSection;
	private AbstractMissionSection _currentMission;

	private UITweener _slideTween;

	/// <summary>
	/// Step-to-section lookup. Result maps to null because its section is chosen at runtime from
	/// the answer.
	/// </summary>
	private Hashtable _sectionTable;

	private bool _isMoving;

	[Serializable]
	public class Sections {
		public Transform Intro;
		public Transform Image;
		public Transform Question;
		public Transform ResultCorrect;
		public Transform ResultWrong;
	}
	public Sections _sections;

	public AudioClip correctSound;
	public AudioClip incorrectSound;


	public MissionData Data {
		get;
		private set;
	}

	/// <summary>
	/// There is no current section yet, so ShowStep(Intro) skips the slide-out.
	/// </summary>
	private void Start() {
		_sectionTable = new Hashtable();
		_sectionTable.Add(Step.Null, null);
		_sectionTable.Add(Step.Intro, _sections.Intro);
		_sectionTable.Add(Step.Image, _sections.Image);
		_sectionTable.Add(Step.Question, _sections.Question);
		_sectionTable.Add(Step.Result, null);


		_isMoving = false;
		ShowStep(Step.Intro);
	}

	private void Update() {
	}

	/// <summary>
	/// Next stops at Result, so a call made there does nothing.
	/// </summary>
	public void Next() {
		if(_currentStep < Step.Result) {
			ShowStep(_currentStep + 1);
		}
	}
	
	/// <summary>
	/// Back unsubscribes first because the section is left without firing its event. From Result it
	/// returns to Question. At Intro it raises GoMenu instead.
	/// </summary>
	public void Back() {
		if(_currentStep > Step.Intro) {
			_currentMission.OnMissionEvent -= HandleOnMissionEvent;
			ShowStep(_currentStep - 1);
		} else {
			if(OnMissionEvent != null) {
				OnMissionEvent(this, MissionEvents.MissionEvent.GoMenu);
			}
		}
	}

	public void Reset() {
	}

	public void Init(MissionData data) {
		this.Data = data;
		TrackingUtilWrapper.trackPage (TrackingUtilWrapper.SECTION_MISSIONS, data.TrackingId, string.Empty);
	}

	/// <summary>
	/// Repeat requests for the current step are ignored. Moving forward slides the old section left
	/// by the scaled UI width times the offset multiplier; moving back slides it right.
	/// </summary>
	private void ShowStep(Step step) {
		Debug.Log("go to step: " + step);
		if(_currentStep == step) {
			return;
		}

		_previousStep = _currentStep;
		_currentStep = step;

		if(_currentSection != null) {
			Debug.Log ("Sliding out old step");
			_isMoving = true;
			// The answer buttons are disabled so no answer can register while the question slides
			// away.
			if(_previousStep == Step.Question) {
				Mission2Section3 m = (Mission2Section3)_currentSection.GetComponent(typeof(Mission2Section3));
				m.DisableButtons();
			}
			Vector3 nextPosition = _currentSection.localPosition;
			int slideAmount = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIWidth() * PageController.SLIDE_OFFSET_MULTIPLIER);
			if(_previousStep < _currentStep) {
				nextPosition.x -= slideAmount;
			} else {
				nextPosition.x += slideAmount;
			}
			_slideTween = TweenPosition.Begin(_currentSection.gameObject, PageController.SLIDE_TIME, nextPosition);
			EventDelegate.Add(_slideTween.onFinished, OnSlideOutComplete);
		} else {
			Debug.Log ("skipping out slide");
			OnSlideOutComplete();
		}
	}

	/// <summary>
	/// The handler is removed from the tween before it is dropped, so a later tween does not call
	/// back here. The old section is then hidden.
	/// </summary>
	private void OnSlideOutComplete() {
		Debug.Log ("OnSlideOutComplete");
		if(_slideTween != null) {
			EventDelegate.Remove(_slideTween.onFinished, OnSlideOutComplete);
			_slideTween = null;
		}

		if(_currentSection != null) {
			_currentSection.gameObject.SetActive(false);
			_currentSection = null;
		}

		// At Result, the correct or wrong section is picked from the stored answer. Completion is
		// tracked only for a correct answer.
		if(_currentStep == Step.Result) {
			_currentSection = this.Data.AnsweredCorrectly ? _sections.ResultCorrect : _sections.ResultWrong;
			
			if(this.Data.AnsweredCorrectly) {
				_currentSection = _sections.ResultCorrect;
				string extraData = this.Data.TrackingId + ": complete";
				TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSION_COMPLETE, this.Data.TrackingId, extraData, string.Empty);
			} else {
				_currentSection = _sections.ResultWrong;
			}
		} else {
			_currentSection = _sectionTable[_currentStep] as Transform;
		}

		_currentSection.gameObject.SetActive(true);

		_currentMission = (AbstractMissionSection)_currentSection.GetComponent(typeof(AbstractMissionSection));
		_currentMission.OnMissionEvent += HandleOnMissionEvent;
		_currentMission.Init(Data);

		// The new section starts one slide width away on the side opposite to the exit and tweens
		// back to its resting position. Example: forward, rest x = 0, slide 500, so it starts at
		// 500 and moves to 0.
		Vector3 nextPosition = _currentSection.localPosition;
		int slideAmount = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIWidth() * PageController.SLIDE_OFFSET_MULTIPLIER);
		int offset = slideAmount;
		if(_previousStep > _currentStep) {
			offset *= -1;
		}
		_currentSection.localPosition = new Vector3(nextPosition.x + offset, nextPosition.y, nextPosition.z);
		Debug.Log ("sliding in " + _currentSection);

		_slideTween = TweenPosition.Begin(_currentSection.gameObject, PageController.SLIDE_TIME, nextPosition);
		EventDelegate.Add(_slideTween.onFinished, OnSlideInComplete);
	}

	private void OnSlideInComplete() {
		Debug.Log ("OnSlideInComplete");
		if(_slideTween != null) {
			EventDelegate.Remove(_slideTween.onFinished, OnSlideInComplete);
			_slideTween = null;
		}

		// Answers are allowed only once the question has fully slid in.
		if(_currentStep == Step.Question) {
			Mission2Section3 m = (Mission2Section3)_currentSection.GetComponent(typeof(Mission2Section3));
			m.EnableButtons();
		}
		_isMoving = false;
	}

	public bool IsMoving() {
		return _isMoving;
	}

	/// <summary>
	/// Unsubscribing first means each section reports at most once per showing; the next ShowStep
	/// subscribes again.
	/// </summary>
	private void HandleOnMissionEvent (AbstractMissionSection section, object o){
		_currentMission.OnMissionEvent -= HandleOnMissionEvent;

		switch (_currentStep) {
		case Step.Null:
			Next();
			break;
		case Step.Intro:
			Next();
			break;
		case Step.Image:
			Next();
			break;
		// Here o must be a boxed int answer index, and CorrectAnswer and Reward must parse as
		// integers or Parse throws. A correct answer completes the mission for the user and stores
		// the reward in LastEnergonAmount before moving to Result.
		case Step.Question:
			int answer = (int)o;
			int correct = Int32.Parse(Data.CorrectAnswer);
			
			bool isCorrect = (answer == correct);
			Data.SetAnsweredCorrectly(isCorrect);
			
			if(isCorrect) {
				DataManager.Instance.CompleteMission(DataManager.User.UserId, Data.Id, Int32.Parse(Data.Reward));
				DataManager.LastEnergonAmount = Int32.Parse(Data.Reward);
				AudioManager.PlayOneShot(correctSound);
			} else {
				AudioManager.PlayOneShot(incorrectSound);
			}
			Next();
			break;
		// The wrong-result section sends the player back to the question. The correct-result
		// section passes a link id string, and only HOME changes the panel.
		case Step.Result:
			if(_currentMission is Mission2ResultWrong) {
				Back();
			} else if(_currentMission is Mission2ResultCorrect) {
				String linkId = (String)o;
				if(linkId == Mission2ResultCorrect.HOME) {
					MainSceneController.Instance.ShowPanel(MainSceneController.Panel.Null, MainSceneController.Direction.Up);
				} else if(linkId == Mission2ResultCorrect.TOY) {
					Debug.Log ("show toy");
				} else if(linkId == Mission2ResultCorrect.BIO) {
					Debug.Log ("show bio");
				}
			}
			break;
		}
	}
}
