/*
 * Intro step that shows the stored user name and, on a click of the next button, unsubscribes the
 * handler before dispatching the next event, so only the first click advances.
 */
using UnityEngine;

public class UserNameIntroController : IntroSection  {

	public UIButton nextButton;
	public UILabel usernameLabel;

	// Use this for initialization
	void Start () {
		EventDelegate.Add(nextButton.onClick, OnNextClick);
		usernameLabel.text = DataManager.User.UserName;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	private void OnNextClick(){
		EventDelegate.Remove(nextButton.onClick, OnNextClick);
		DispatchNextEvent();
	}

	public override void Show(){
		gameObject.SetActive(true);
	}

	public override void Hide(){
		gameObject.SetActive(false);
		// Dispatched after deactivation, so listeners run with this section already inactive.
		DispatchHiddenEvent();
	}


}
