/*
 * Lets a component event play an AudioClip once through AudioManager.
 */
using UnityEngine;

public class TriggerAudioEvent : MonoBehaviour {
	public void PlayAudio(AudioClip clip)
	{
		AudioManager.PlayOneShot(clip);
	}
}
