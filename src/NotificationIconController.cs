/*
 * Shows a notification count badge: SetCount stores the count and redraws it, and Awake finds the
 * first child sprite and label and draws once.
 */
using UnityEngine;

public class NotificationIconController : MonoBehaviour {

	private UISprite icon;
	private UILabel label;

	private int _notificationCount;

	public void SetCount(int count) {
		_notificationCount = count;
		UpdateDisplay();
	}

	// Use this for initialization
	void Awake () {
		icon = this.gameObject.GetComponentInChildren<UISprite>();
		label = this.gameObject.GetComponentInChildren<UILabel>();

		UpdateDisplay();
	}

	private void UpdateDisplay() {
		// A count of zero or less hides both the icon and the label.
		icon.gameObject.SetActive(_notificationCount > 0);
		label.gameObject.SetActive(_notificationCount > 0);
		label.text = _notificationCount.ToString();
	}
}
