/*
 * Intro step of a poll. Init shows the processed intro copy and records a poll attempt for this
 * mission id in the user's data, saving it at once.
 */
using UnityEngine;

public class PollIntro : AbstractMissionSection {
	
	public UIButton nextButton;
	public UILabel copyLabel;
	public AudioClip nextButtonSound;
	
	private Data.MissionData _data;
	
	public override void Init (Data.MissionData data)
	{
		_data = data;
		Populate ();
		DataManager.User.attemptPollMission(_data.Id);
		DataManager.User.Save();
	}
	
	private void Populate ()
	{
		copyLabel.text = TextUtils.ProcessCharacters(_data.Intro);
	}
	
	/// <summary>
	/// Hooked only while enabled; a click dispatches a null event and plays a sound.
	/// </summary>
	public void OnEnable ()
	{
		EventDelegate.Add (nextButton.onClick, HandleButtonClick);
	}
	
	public void OnDisable ()
	{
		EventDelegate.Remove (nextButton.onClick, HandleButtonClick);
	}
	
	private void HandleButtonClick ()
	{
		DispatchEvent (null);
		AudioManager.PlayOneShot (nextButtonSound);
	}
	
}
