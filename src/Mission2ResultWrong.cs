/*
 * Shows the wrong-answer screen, where Init hooks the next button and keeps the data, and a click
 * dispatches a null event, plays a sound and tracks it with the mission's tracking id.
 */
using UnityEngine;

public class Mission2ResultWrong : AbstractMissionSection {
	
	public UIButton nextButton;
	public AudioClip nextButtonSound;
	
	private Data.MissionData _data;
	
	public override void Init (Data.MissionData data)
	{
		Debug.Log ("Result Wrong Init");
		EventDelegate.Add (nextButton.onClick, HandleNextButtonClick);
		
		_data = data;
	}
	
	private void HandleNextButtonClick ()
	{
		DispatchEvent (null);
		AudioManager.PlayOneShot (nextButtonSound);
		
		TrackingUtilWrapper.trackNextButtonInteraction (TrackingUtilWrapper.LINKID_NEXT, _data.TrackingId);
	}
}
