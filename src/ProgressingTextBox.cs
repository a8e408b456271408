/*
 * Pages through a list of strings using next and back buttons. Init stores the pages and resets to
 * page 0. Each click moves _progress, and UpdateCopy plays a half-scan eye animation. The label
 * only changes when the next animation event arrives, and clicks are ignored while _isUpdating
 * waits for it. IsComplete marks that the last page is showing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ProgressingTextBox : MonoBehaviour {
	public bool IsComplete {get; private set;}

	public UIButton nextButton;
	public UIButton backButton;
	
	public UILabel copyLabel;
	
	public AudioClip halfScanSound;

	private int _progress;
	private List<string> _copyList;
	private bool _isUpdating;

	public void Init(List<string> copy) {
		_copyList = copy;
		_progress = 0;
		UpdateButtons();
		UpdateCopy();

		// if there's only one page, it's complete
		if (_copyList.Count <= 1) {
			IsComplete = true;
		}
	}

	void Start () {
		EventDelegate.Add(nextButton.onClick, OnButtonClick);
		EventDelegate.Add(backButton.onClick, OnButtonClick);
	}

	void OnButtonClick() {
		if (_isUpdating) {
			return;
		}

		UIButton button = UIButton.current;
		if(button.Equals(nextButton)) {
			_progress++;
			UpdateCopy();
			UpdateButtons();
		} else if (button.Equals(backButton)) {
			_progress--;
			UpdateButtons();
			UpdateCopy();
		}

		// With three pages, reaching index 2 sets it true, and going back to 1 sets it false
		// again.
		IsComplete = _progress == _copyList.Count - 1;
	}

	void UpdateButtons() {
		nextButton.isEnabled = _progress < _copyList.Count -1;
		backButton.isEnabled = _progress > 0;
	}

	void UpdateCopy() {
		_isUpdating = true;

		AnimationEvents.Instance.OnAnimationEvent += HandleOnAnimationEvent;
		TransitionController.SetAnimationState(TransitionController.State.Eye_HalfScan, 0, halfScanSound);
	}


	void HandleOnAnimationEvent(AnimationEvents.Type type) {
		// The handler unsubscribes first, so each UpdateCopy consumes exactly one animation event.
		AnimationEvents.Instance.OnAnimationEvent -= HandleOnAnimationEvent;

		copyLabel.text = _copyList[_progress];
		_isUpdating = false;
	}
	
	void OnDestroy() {
		AnimationEvents.Instance.OnAnimationEvent -= HandleOnAnimationEvent;
		EventDelegate.Remove(nextButton.onClick, OnButtonClick);
		EventDelegate.Remove(backButton.onClick, OnButtonClick);
	}
}
