/*
 * A page that slides up into view showing an offline vote image loaded from resources, and slides
 * back down and destroys itself when the home or continue button or the back key is pressed. The
 * image load starts in Show, alongside the slide. The image path is images/vote/ followed by the
 * localized Vote.OfflineImageResource string. OnShowComplete only wires the buttons and clears
 * _isMoving; Hide unhooks the buttons first, and OnHideComplete dispatches the hidden event before
 * destroying the object.
 */
using System.Diagnostics;
using UnityEngine;
using Data;

public class VoteOfflinePage : PageController
{
	public UIButton _homeButton;
	public UIButton _continueButton;
	
	public UITexture _imageTexture;
	
	private bool _isMoving;

	// Use this for initialization
	private void Start () 
	{
		
	}	
	
	// Update is called once per frame
	private void Update () {
		// The back key is ignored while a slide is running.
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
		// The start point is one offset below rest, where the offset is the scaled UI height times
		// SLIDE_OFFSET_MULTIPLIER, rounded.
		int mag = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		transform.localPosition = new Vector3(end.x, end.y - mag, end.z);
		
		UITweener t = TweenPosition.Begin(gameObject, SLIDE_TIME, end);
		EventDelegate.Add(t.onFinished, OnShowComplete);
		
		ImageLoader imageLoader = gameObject.AddComponent<ImageLoader>();
		imageLoader.OnImageLoaded += HandleOnImageLoaded;
			// The localized value supplies the file name, so each locale can point at its own
			// image; for example, a value "offline_en" loads images/vote/offline_en.
			string localImagePath = "images/vote/" + Localization.Localize("Vote.OfflineImageResource");
			UnityEngine.Debug.Log("loading offline resource: " + localImagePath);
		imageLoader.LoadResource( localImagePath );
	}
	
	private void HandleOnImageLoaded(ImageLoader loader, Texture2D tex)
	{
		loader.OnImageLoaded -= HandleOnImageLoaded;
		// The loader component is removed once it has delivered the texture.
		Destroy(loader);
		
		_imageTexture.mainTexture = tex;
		
		string align = "center";
		ResizeImage(_imageTexture, align);
	}
	
	private void OnShowComplete()
	{
		UnityEngine.Debug.Log("OnShowComplete");
		
		EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);
		
		// Buttons are wired only after the slide ends, so clicks during the slide do nothing.
		EnableButtons();

		_isMoving = false;
	}

	public override void Hide()
	{		
		_isMoving = true;
		
		DisableButtons();
		
		Vector3 end = transform.localPosition;		
		int mag = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		// The slide ends one offset below the resting position, where Show started.
		end.y -= mag;		
		
		UITweener t = TweenPosition.Begin(gameObject, SLIDE_TIME, end);
		EventDelegate.Add(t.onFinished, OnHideComplete);
	}
	
	private void OnHideComplete()
	{
		// UITweener.current is the finishing tween, so this detaches the callback that Hide added.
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
	
	private void HandleBtnClick()
	{
		if(!_isMoving)
		{
			UIButton btn = UIButton.current;
			// Both buttons share this handler, so UIButton.current is matched against the two
			// fields.
			if(_homeButton == btn || _continueButton == btn)
			{
				DisableButtons();
				Hide();
			}
		}
	}
	
	
	
	/// <summary>
	/// The height is the scaled UI height minus 220 and the width keeps the 780:450 shape, so a
	/// height of 1080 gives 860 by about 1491. "left" and "right" offset the image by half of how
	/// far it is wider than the UI.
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
			// Integer subtraction and halving happen before RoundToInt, so an odd difference is
			// truncated toward zero.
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
}
