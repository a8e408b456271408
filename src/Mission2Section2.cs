/*
 * Shows a mission's "full" image and its black bar. The image is loaded from resources or
 * downloaded under the cache name "full_" plus the mission id. A next click dispatches a null
 * event, plays a sound, tracks it and hides the bar. OnDestroy frees the texture according to how
 * it was loaded.
 */
using UnityEngine;

public class Mission2Section2 : AbstractMissionSection {
	
	public UIButton nextButton;
	public UITexture imageTexture;
	public AudioClip nextButtonSound;
	public GameObject _loader;
	public GameObject _blackBar;
	
	private Data.MissionData _data;
	
	public override void Init (Data.MissionData data)
	{
		if (data.Datasource == "resources")
		{
			HideLoader ();
			var loader = gameObject.AddComponent<ImageLoader>();
			loader.OnImageLoaded  += HandleOnImageLoaded;
			loader.LoadResource (data.Images["full"] as string);
		}
		else
		{
			_loader.SetActive (true);
			var loader = gameObject.AddComponent<ImageLoader>();
			loader.OnImageLoaded  += HandleOnImageLoaded;
			loader.LoadImage (data.Images["full"] as string, data.Version, "full_" + data.Id);
		}
		EventDelegate.Add (nextButton.onClick, HandleButtonClick);
		
		// _data is assigned after loading starts; the image handler doesn't read it, but OnDestroy
		// and the click handler do.
		_data = data;
		
		_blackBar.SetActive(true);
	}
	
	private void HandleOnImageLoaded (ImageLoader loader, Texture2D tex)
	{
		loader.OnImageLoaded  -= HandleOnImageLoaded;
		imageTexture.mainTexture = tex;
		Destroy (loader);
		HideLoader ();
		ResizeImage (imageTexture, "center");
	}
	
	void OnDestroy ()
	{
		try
		{
			if (_data.Datasource == "resources")
			{
				Resources.UnloadAsset (imageTexture.mainTexture);
			}
			else
			{
				Destroy (imageTexture.mainTexture);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning ("Can't destroy mission button: " + e);
		}
	}
	
	private void HideLoader ()
	{
		if (_loader.activeSelf) {
			_loader.SetActive (false);
		}
	}
	
	private void HandleButtonClick ()
	{
		DispatchEvent (null);
		AudioManager.PlayOneShot (nextButtonSound);
		TrackingUtilWrapper.trackNextButtonInteraction (TrackingUtilWrapper.LINKID_NEXT, _data.TrackingId);
		
		_blackBar.SetActive(false);
	}
}
