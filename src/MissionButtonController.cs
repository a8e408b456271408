/*
 * Sets up a mission list button. It shows the two titles and exactly one status icon: complete
 * takes priority over the arrow for available missions, otherwise the lock is shown. The new
 * marker appears only for a mission that is both available and new.
 */
using UnityEngine;
using Data;

public class MissionButtonController : MonoBehaviour {

	#region Member Variables

	public UILabel _titleLabel;
	public UILabel _title2Label;
	public GameObject _arrowIcon;
	public GameObject _lockedIcon;
	public GameObject _completeIcon;
	public GameObject _isNewIcon;

	#endregion

	#region Initialization

	public MissionData Data {
		get;
		private set;
	}

	public void Init (MissionData data, bool isAvailable) {
		Data = data;
		_titleLabel.text = TextUtils.ProcessCharacters(data.Title);
		_title2Label.text = TextUtils.ProcessCharacters(data.Title_2);
		_arrowIcon.gameObject.SetActive(false);
		_lockedIcon.gameObject.SetActive(false);
		_completeIcon.gameObject.SetActive(false);
		if(DataManager.User.isMissionComplete(data.Id)) {
			_completeIcon.gameObject.SetActive(true);
		} else if(isAvailable) {
			_arrowIcon.gameObject.SetActive(true);
		} else {
			_lockedIcon.gameObject.SetActive(true);
		}

		_isNewIcon.SetActive(false);
		if(isAvailable && DataManager.User.isMissionNew(data.Id)) {
			_isNewIcon.SetActive(true);
		}
	}
	#endregion
}
