/*
 * A page that slides up into view, shows the poll-closed image from DataManager, and slides back
 * down and destroys itself when the home or continue button or the back key is pressed. Show
 * starts the slide one offset below the resting position. OnShowComplete wires the buttons and
 * loads the image, either from resources or remotely depending on the data's Datasource. _isMoving
 * blocks clicks and the back key while a slide runs, and the button handlers are unhooked before
 * Hide, so a second press cannot start another slide.
 */
using System.Diagnostics;
using UnityEngine;
using Data;

public class VoteClosed : PageController
{
	public UIButton _homeButton;
	public UIButton _continueButton;
	
	public UITexture _imageTexture;
	
	/// <summary>
	/// True from the start of Show or Hide until its tween finishes; HandleBtnClick and Update both
	/// check it.
	/// </summary>
	private bool _isMoving;
	
	public GameObject _loader;

	// Use this for initialization
	private void Start () 
	{
		
	}	
	
	// Update is called once per frame
	private void Update () {
		if (Input.GetKeyDown(KeyCode.Escape) && !_isMoving)
		{
			UnityEngine.Debug.Log("Escape/Back");
			DisableButtons();
			Hide();
		}
	}
	
	public override void Show()
	{
		_isMoving = true;
		
		Vector3 end = transform.localPosition;
		// The offset is the scaled UI height times SLIDE_OFFSET_MULTIPLIER, rounded. For example,
		// a height of 768 with a multiplier of 1 starts the page 768 units below its resting spot.
		int mag = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		transform.localPosition = new Vector3(end.x, end.y - mag, end.z);
		
		UITweener t = TweenPosition.Begin(gameObject, SLIDE_TIME, end);
		EventDelegate.Add(t.onFinished, OnShowComplete);
	}
	
	private void HandleOnImageLoaded(ImageLoader loader, Texture2D tex)
	{
		// Unsubscribes and removes the loader component, because OnShowComplete adds a new
		// ImageLoader each time it runs.
		loader.OnImageLoaded -= HandleOnImageLoaded;
		Destroy(loader);
		_imageTexture.mainTexture = tex;
		string align = "center";
		ResizeImage(_imageTexture, align);
		HideLoader();
	}
	
	private void OnShowComplete()
	{
		UnityEngine.Debug.Log("OnShowComplete");
		
		// UITweener.current is the tween whose onFinished is firing, so this removes the callback
		// from the tween that Show started.
		EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);
		
		EnableButtons();
		
		ShowLoader();
		Data.MissionData data = DataManager.Instance.GetPollClosedData();
		if( data.Datasource == "resources" )
		{
			UnityEngine.Debug.Log("load from resources");
			// On this path the loader is hidden before the resource load starts;
			// HandleOnImageLoaded hides it again once the texture arrives.
			HideLoader();
			ImageLoader imageLoader = gameObject.AddComponent<ImageLoader>();
			imageLoader.OnImageLoaded += HandleOnImageLoaded;
			// data.Images["full"] is cast with as, so an entry that isn't a string becomes null.
			imageLoader.LoadResource( data.Images["full"] as string );
		}
		else
		{
			ImageLoader imageLoader = gameObject.AddComponent<ImageLoader>();
			imageLoader.OnImageLoaded += HandleOnImageLoaded;
			// The remote load gets data.Version and a name built as "full_" plus the mission id;
			// for example, id 7 gives "full_7".
			imageLoader.LoadImage( data.Images["full"] as string, data.Version, "full_" + data.Id);
		}

		// Cleared as soon as the load starts, without waiting for the image, so the buttons and
		// back key work while the image is still loading.
		_isMoving = false;
	}

	public override void Hide()
	{		
		_isMoving = true;
		
		DisableButtons();
		
		Vector3 end = transform.localPosition;		
		int mag = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		// Hide ends one offset below the resting position, which is the same point Show started
		// from.
		end.y -= mag;		
		
		UITweener t = TweenPosition.Begin(gameObject, SLIDE_TIME, end);
		EventDelegate.Add(t.onFinished, OnHideComplete);
	}
	
	private void OnHideComplete()
	{
		EventDelegate.Remove(UITweener.current.onFinished, OnHideComplete);
		
		_isMoving = false;

		DispatchHiddenEvent();		
		// The page is destroyed after its hidden event is dispatched, so each showing needs a new
		// instance.
		Destroy(gameObject);
	}

	public override void Init (object o)
	{

	}
	
	
	private void EnableButtons()
	{
		EventDelegate.Add(_homeButton.onClick, HandleBtnClick);
		EventDelegate.Add(_continueButton.onClick, HandleBtnClick);
	}
	private void DisableButtons()
	{
		EventDelegate.Remove(_homeButton.onClick, HandleBtnClick);
		EventDelegate.Remove(_continueButton.onClick, HandleBtnClick);

	}
	
	/// <summary>
	/// Both buttons share this handler, so UIButton.current is checked against the two fields to
	/// see which one fired.
	/// </summary>
	private void HandleBtnClick()
	{
		if(!_isMoving)
		{
			UIButton btn = UIButton.current;
			if(_homeButton == btn || _continueButton == btn)
			{
				DisableButtons();
				Hide();
			}
		}
	}
	
	
	
	/// <summary>
	/// Sets the image height to the scaled UI height minus 220 and keeps the 780:450 shape. For a
	/// UI height of 768, the height is 548, the ratio is about 1.218 and the width is 950. "center"
	/// puts the image at the origin; "right" and "left" shift it by half of how far it is wider
	/// than the UI, in opposite directions.
	/// </summary>
	public void ResizeImage(UITexture ImageHolder, string align = "center")
	{
		//get dimensions of texture
		//hardcore for now..
		int resImageWidth = 780;
		int resImageHeight = 450;
		
		//resize and locate based on device
		//calculate scale based on screen height
		int newImageHeight = MainSceneController.Instance.GetScaledUIHeight() - 110 - 110;
		float ratio = (float) newImageHeight / (float) resImageHeight;
		
		int newImageWidth = Mathf.RoundToInt(resImageWidth * ratio);
		
		ImageHolder.width = newImageWidth;
		ImageHolder.height = newImageHeight;
		
		//extra width to account for portrait version of app..
		// keep top aligned, left/right align bottom corners based on device
		if( align == "center")
		{
			ImageHolder.gameObject.transform.localPosition = new Vector3(0,0,0);
		}
		else if(align == "right")
		{
			// The subtraction and halving use integer math, so an odd difference is truncated
			// toward zero before RoundToInt sees it.
			int leftOffset = Mathf.RoundToInt(
				(newImageWidth - MainSceneController.Instance.GetScaledUIWidth()) / 2);
			ImageHolder.gameObject.transform.localPosition = new Vector3(-leftOffset, 0, 0);
		}
		else if(align == "left")
		{
			int rightOffset = Mathf.RoundToInt(
				(newImageWidth - MainSceneController.Instance.GetScaledUIWidth()) / 2);
			ImageHolder.gameObject.transform.localPosition = new Vector3(rightOffset, 0, 0);
		}		
	}
	
	private void HideLoader()
	{
		// Checked first so SetActive is called only when the state actually changes.
		if(_loader.activeSelf) _loader.SetActive(false);
	}	
	private void ShowLoader()
	{
		if(!_loader.activeSelf) _loader.SetActive(true);
	}
}
