/*
 * Three-answer question. Init fills the question and button labels from Copy and the first three
 * Answers, and keeps the values used for tracking. EnableButtons and DisableButtons are public so
 * callers can switch answering on and off; clicks do nothing until EnableButtons runs. A click
 * dispatches the chosen index 0, 1 or 2.
 */
using UnityEngine;

public class Mission2Section3 : AbstractMissionSection {
	
	public UIButton button1;
	public UIButton button2;
	public UIButton button3;
	public AudioClip buttonSound;
	public UILabel buttonLabel1;
	public UILabel buttonLabel2;
	public UILabel buttonLabel3;
	public UILabel questionLabel;
	
	private string trackingId = string.Empty;
	private string trackingQuestion = string.Empty;
	
	public override void Init (Data.MissionData data)
	{
		questionLabel.text = TextUtils.ProcessCharacters(data.Copy);
		// Answers must hold at least three entries, or indexing throws.
		buttonLabel1.text = TextUtils.ProcessCharacters(data.Answers [0]);
		buttonLabel2.text = TextUtils.ProcessCharacters(data.Answers [1]);
		buttonLabel3.text = TextUtils.ProcessCharacters(data.Answers [2]);
		trackingId = data.TrackingId;
		trackingQuestion = data.Copy;
	}
	
	public void EnableButtons ()
	{
		EventDelegate.Add (button1.onClick, HandleButtonClick);
		EventDelegate.Add (button2.onClick, HandleButtonClick);
		EventDelegate.Add (button3.onClick, HandleButtonClick);
	}
	
	public void DisableButtons ()
	{
		EventDelegate.Remove (button1.onClick, HandleButtonClick);
		EventDelegate.Remove (button2.onClick, HandleButtonClick);
		EventDelegate.Remove (button3.onClick, HandleButtonClick);
	}
	
	private void HandleButtonClick ()
	{
		// Unhooking before dispatch limits each enable to one answer.
		DisableButtons ();
		
		UIButton button = UIButton.current;
		int answer = -1;
		string answerString = string.Empty;
		if (button.Equals(button1)) {
			answer = 0;
			answerString = buttonLabel1.text;
		} else if (button.Equals(button2)) {
			answer = 1;
			answerString = buttonLabel2.text;
		} 
		else
		{
			answer = 2;
			answerString = buttonLabel3.text;
		}
			
		DispatchEvent (answer);
		AudioManager.PlayOneShot (buttonSound);
		
		// Tracks the question and displayed answer joined by a colon and space, for example "Which
		// one?: The red one".
		string questionAnswer = trackingQuestion + ": " + answerString;
		TrackingUtilWrapper.trackInteraction (TrackingUtilWrapper.LINKID_QUESTION_ANSWERED, trackingId, questionAnswer, string.Empty);
	}
}
