/*
 * Builds the mission selection list at Start. It adds one button for each mission of
 * DataManager.MissionType and attaches click handling only when the mission is available, then
 * lays out the grid and positions the scroll view. A click detaches every handler and raises
 * OnMissionSelected with that button's data, so only one selection is reported.
 */
using Data;
using UnityEngine;

using System;

public class MissionSelectController : MonoBehaviour {
	#region Member Variables
	public AudioClip buttonSound;
	public Transform _missionSelectButtonPrefab;
	public UIGrid _buttonHolderGrid;
	public UIScrollView _buttonHolder;
	private UIButton[] _buttons;
	#endregion
	
	#region Events
		public delegate void MissionSelectEvent(MissionSelectController controller, MissionData data);
		public event MissionSelectEvent OnMissionSelected;
	#endregion
	
	#region Initialization
	
	private void Start() {
		MissionData[] missions = DataManager.Instance.GetMissionsData();
		
		// The array is sized by all missions, but only matching types fill it. Trailing slots stay
		// null, and DisableButtons skips them.
		_buttons = new UIButton[missions.Length];
		_buttonHolderGrid.maxPerLine = 0;
		_buttonHolderGrid.cellWidth = Screen.width;
		
		int i = 0;
		foreach(MissionData missionData in missions) {
			
			if(missionData.Type == DataManager.MissionType) {
				
				GameObject missionButtonObject = NGUITools.AddChild(_buttonHolderGrid.gameObject, _missionSelectButtonPrefab.gameObject);
				MissionSelectButtonController controller = missionButtonObject.GetComponent<MissionSelectButtonController>();
				UIButton button = missionButtonObject.GetComponent<UIButton>();
				
				
				// DateAvailable is compared in ticks against local time. A mission with a future
				// date gets a button but no click handler.
				bool isAvailable = System.DateTime.Now.Ticks >= missionData.DateAvailable;
				if(isAvailable) {
					EventDelegate.Add(button.onClick, HandleButtonClick);
				}
				_buttons[i] = button;
				i++;
				
				bool isNew = DataManager.User.isMissionNew(missionData.Id);
				
				controller.Init(missionData, isAvailable, isNew);
			}
		}

		_buttonHolderGrid.Reposition();
		// Reducing cellHeight after Reposition changes only later layouts, not this one.
		_buttonHolderGrid.cellHeight -= 30f;

		_buttonHolder.ResetPosition();
		// Example: a scaled height of 768 gives y = 384 - 190 = 194.
		int y = (MainSceneController.Instance.GetScaledUIHeight() / 2) - 190;
		Vector3 holderPos = new Vector3 (_buttonHolder.transform.localPosition.x, y, _buttonHolder.transform.localPosition.z);
		_buttonHolder.transform.localPosition = holderPos;
	}
	
	private void Update() {
	}
	
	/// <summary>
	/// UIButton.current identifies which button was clicked, which gives that button's controller
	/// and data.
	/// </summary>
	private void HandleButtonClick() {
		DisableButtons();
		MissionSelectButtonController controller = UIButton.current.gameObject.GetComponent<MissionSelectButtonController>();

		if(OnMissionSelected != null) {
			OnMissionSelected(this, controller.Data);
		}

		AudioManager.PlayOneShot(this.buttonSound);
	}

	/// <summary>
	/// Removing every handler makes further clicks do nothing until the list is rebuilt.
	/// </summary>
	private void DisableButtons() {
		foreach(UIButton button in _buttons) {
			if(button != null) {
				EventDelegate.Remove(button.onClick, HandleButtonClick);
			}
		}
	}
	#endregion
}
