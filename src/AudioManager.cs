using UnityEngine;

/// <summary>
/// Plays the sound effects through this object's AudioSource at the effects volume set in
/// Settings.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;
	private static float _sfxVolume = 1f;

	private AudioSource _source;

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		_source = GetComponent<AudioSource>();
		_sfxVolume = PlayerPrefs.GetFloat(SettingsPageController.KEY_VOLUME_SFX, 1f);
	}

	/// <summary>
	/// A null clip, or no AudioManager in the scene, plays nothing.
	/// </summary>
	public static void PlayOneShot(AudioClip clip)
	{
		if (clip == null || _instance == null)
		{
			return;
		}
		_instance._source.PlayOneShot(clip, _sfxVolume);
	}

	public static void SetSFXVolume(float volume)
	{
		_sfxVolume = volume;
	}
}
