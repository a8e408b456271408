/*
 * Intro step of a mission. Init shows the processed intro text and records an attempt for this
 * mission id in the user's data, saving it at once.
 */
using UnityEngine;

public class Mission2Section1 : AbstractMissionSection {
	
	public UIButton nextButton;
	public UILabel copyLabel;
	public AudioClip nextButtonSound;
	
	private Data.MissionData _data;
	
	public override void Init (Data.MissionData data)
	{
		_data = data;
		Populate ();
		DataManager.User.attemptMission(_data.Id);
		DataManager.User.Save();
	}
	
	private void Populate ()
	{
		copyLabel.text = TextUtils.ProcessCharacters(_data.Intro);
	}
	
	/// <summary>
	/// The next button is hooked only while the component is enabled; a click dispatches a null
	/// event, plays a sound and tracks it.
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
		TrackingUtilWrapper.trackNextButtonInteraction (TrackingUtilWrapper.LINKID_NEXT, _data.TrackingId);
	}
	
}
