/*
 * Slides a gallery page up into view, asks DataManager for the gallery data that matches _type,
 * lays the albums out as a grid under galleryContainer and then loads item images one after
 * another. Control runs Show, OnShowComplete, WaitUponShowComplete, LoadData, then OnDataReceived,
 * which calls BuildGrid (filling _queue) and starts LoadImages to drain it. Clicking an item opens
 * the slide viewer, plays a video or asks before opening a link. _isMoving blocks buttons, Escape
 * and item clicks while a tween runs. Hide reports a mission read from the first item, slides the
 * page down and destroys it when the tween ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GalleryPageController : PageController {

	/// <summary>
	/// Holds the prefab that slideViewer.Init receives for Photo, Bio and Toy items, one field
	/// each; Video and More items use no slide.
	/// </summary>
	[Serializable]
	public class Slides {
		public GameObject photoPrefab;
		public GameObject bioPrefab;
		public GameObject toyPrefab;
	}
	
	/// <summary>
	/// Confirmation shown before leaving the app for a More item's URL; both buttons route to
	/// HandleLeavingPanelClick, which tells them apart.
	/// </summary>
	[Serializable]
	public class LeavingPanel {
		public UIButton noButton;
		public UIButton yesButton;
		public GameObject panel;
	}

	public LeavingPanel leavingPanel;
	public Slides slidePrefabs;
	public SlideViewer slideViewer;
	
	public GameObject headerPrefab;
	public GameObject itemPrefab;
	public Transform galleryContainer;
	public UILabel titleLabel;
	
	/// <summary>
	/// Picks the DataManager request in LoadData, the title key and tracked page in SetTitle, the
	/// user count updated on load, and whether photo textures are unloaded in OnDestroy.
	/// </summary>
	public MainSceneController.Panel _type;
	public UIButton _backButton;
	public UIButton _homeButton;
	public GameObject _loader;

	private Data.GalleryData defaultData;
	private string leavingURL;
	/// <summary>
	/// Grid metrics set in LoadData before any data is requested, so BuildGrid and AddPhotos can
	/// rely on them.
	/// </summary>
	private float _itemWidth;
	private float _itemHeight;
	private int _columnCount;

	private ServerHandler 				_serverHandler;

	/// <summary>
	/// GalleryItems in the order they were created; LoadImages walks it in that order.
	/// </summary>
	private List<GalleryItem>				_queue;
	private Data.Album[]				_albums;

	/// <summary>
	/// Set at the start of Show and Hide; cleared once the show sequence has started the data
	/// request, or once the hide tween finishes.
	/// </summary>
	private bool							_isMoving;

	void Start() {
		_queue = new List<GalleryItem> ();
        
		// The viewer stays inactive until an item click activates it.
		slideViewer.gameObject.SetActive (false);
	}

	public override void Show() {
		_isMoving = true;
		
		Vector3 localPos = this.transform.localPosition;
		
		// The page starts one scaled UI height times SLIDE_OFFSET_MULTIPLIER below its resting
		// place and tweens back to localPos.
		int amount = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		this.transform.localPosition = new Vector3(localPos.x, localPos.y - amount, localPos.z);
		UITweener tween = TweenPosition.Begin(this.gameObject, SLIDE_TIME, localPos);
		// OnShowComplete removes itself through UITweener.current, so it fires only once.
		EventDelegate.Add(tween.onFinished, OnShowComplete);	
	}

	public void SetTitle() {
		string key = string.Empty;
		switch(_type) {
		case MainSceneController.Panel.BioGallery:
			key = "BioGallery.Title";
            TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_CHARACTERS, TrackingUtilWrapper.PAGE_CHARACTERS_BIOS_GRID, string.Empty);
			break;

		case MainSceneController.Panel.MoreGallery:
			key = "MoreGallery.Title";
            TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_MORE_TRANSFORMERS, string.Empty);
			break;

		case MainSceneController.Panel.PhotoGallery:
			key = "PhotoGallery.Title";
            TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_PHOTO_GALLERY, string.Empty);
			break;

		case MainSceneController.Panel.VideoGallery:
			key = "VideoGallery.Title";
            TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_VIDEOS, TrackingUtilWrapper.PAGE_TRAILERS_AND_VIDEOS, string.Empty);
			break;
		}
		
		titleLabel.text = TextUtils.ProcessCharacters(Localization.Localize(key));
	}
	
	void OnShowComplete() {
		EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);
		StartCoroutine(WaitUponShowComplete());	
	}
	
	/// <summary>
	/// Back and Home get handlers only here, after the tween plus one frame, so clicks during the
	/// slide-in do nothing.
	/// </summary>
	IEnumerator WaitUponShowComplete() {
		yield return new WaitForEndOfFrame();
		
		EventDelegate.Add(_backButton.onClick, OnButtonClick);
		EventDelegate.Add(_homeButton.onClick, OnButtonClick);
		
		ShowLoader();
		
		LoadGallery(_type);
		
		// Cleared as soon as the request is made, not when data arrives; if Hide runs first,
		// _albums is still null, both mission lookups land in their catch blocks, and OnDestroy
		// drops the pending subscription.
		_isMoving = false;
	}

	public void LoadGallery(MainSceneController.Panel type) {
		LoadData(type);
	}

	private void LoadData(MainSceneController.Panel type) {
		// With a width of 1010: 1010/240 = 4.2, floored to 4 columns; 1010/4 in integer division
		// gives 252, so each item is 252 wide and 240 tall.
		int width = MainSceneController.Instance.GetScaledUIWidth();
		Vector2 defaultDimens = new Vector2(240, 240);
		
		_columnCount = (int)Mathf.Floor(width / defaultDimens.x);
		_itemWidth = width / _columnCount;
		_itemHeight = defaultDimens.y;
		
		// The handler unsubscribes itself in OnDataReceived (or OnDestroy), so each load fires it
		// at most once.
		DataManager.Instance.OnDataLoaded += OnDataReceived;
		
		switch(type) {
			case MainSceneController.Panel.BioGallery:
			DataManager.Instance.GetBioData();
			break;
			
			case MainSceneController.Panel.PhotoGallery:
			DataManager.Instance.GetPhotoData();
			break;
			
			case MainSceneController.Panel.ToyGallery:
			DataManager.Instance.GetToyData();
			break;

			case MainSceneController.Panel.VideoGallery:
			DataManager.Instance.GetVideoData();
			break;

			case MainSceneController.Panel.MoreGallery:
			DataManager.Instance.GetMoreData();
			break;
		}
	}
	
	/// <summary>
	/// OnDataLoaded is shared, so this handler unsubscribes at once; the payload is assumed to be a
	/// GalleryData.
	/// </summary>
	private void OnDataReceived(object data) {
		Debug.Log("OnDataReceived: " + data);
		
		HideLoader();
		
		DataManager.Instance.OnDataLoaded -= OnDataReceived;

		defaultData = (Data.GalleryData)data;
		_albums = defaultData.Albums;
		
		Debug.Log("albums: " + MiniJSON.JsonEncode(_albums));

		// BuildGrid must run first, because it fills _queue, which the LoadImages coroutine then
		// walks.
		BuildGrid();
		StartCoroutine(LoadImages());

		// Update user counts.
		// This is used for achievements.
		
		switch(_type) {
			case MainSceneController.Panel.BioGallery:
				if(DataManager.BioData.ItemCount != DataManager.User.BiosCount) {
					DataManager.User.BiosCount = DataManager.BioData.ItemCount;
					DataManager.User.Save();
				}
				break;
				
			case MainSceneController.Panel.PhotoGallery:
				if(DataManager.PhotoData.ItemCount != DataManager.User.PhotosCount) {
					DataManager.User.PhotosCount = DataManager.PhotoData.ItemCount;
					DataManager.User.Save();
				}
				break;
				
			case MainSceneController.Panel.VideoGallery:
				if(DataManager.VideoData.ItemCount != DataManager.User.VideosCount) {
					DataManager.User.VideosCount = DataManager.VideoData.ItemCount;
					DataManager.User.Save();
				}
				break;

			case MainSceneController.Panel.MoreGallery:
				if(DataManager.MoreData.ItemCount != DataManager.User.MoreCount) {
					DataManager.User.MoreCount = DataManager.MoreData.ItemCount;
					DataManager.User.Save();
				}
				break;
		}
	}
	
	/// <summary>
	/// The activeSelf checks here and in ShowLoader skip redundant SetActive calls.
	/// </summary>
	private void HideLoader() {
		if(_loader.activeSelf) {
			_loader.SetActive(false);
		}
	}
	
	private void ShowLoader() {
		if(!_loader.activeSelf) {
			_loader.SetActive(true);
		}
	}
	
	/// <summary>
	/// Ignored mid-tween; otherwise both handlers come off before Hide, so a second click can't
	/// start another hide.
	/// </summary>
	void OnButtonClick() {
		
		if(_isMoving) {
			return;
		}
		
		EventDelegate.Remove(_backButton.onClick, OnButtonClick);
		EventDelegate.Remove(_homeButton.onClick, OnButtonClick);
		
		Hide();
	}
	
	/// <summary>
	/// Escape closes an open slide first and hides the page only when no slide is showing.
	/// </summary>
	void Update() {
		if(_isMoving) {
			return;
		} else if(Input.GetKeyDown(KeyCode.Escape)) {
			// If we're showing slide, back and hide slide.
			if(slideViewer.IsActive()) {
				slideViewer.OnBackClicked();
			} else {
				// Hide myself.
				EventDelegate.Remove(_backButton.onClick, OnButtonClick);
				EventDelegate.Remove(_homeButton.onClick, OnButtonClick);
				Hide();
			}
		}
	} 
	
	public override void Init(object o) {
		
	}

	private void BuildGrid() {
		// Rows go downward from y = 212; a header takes 150 units. Example: a titled album with 5
		// items in 4 columns puts its header at 212 and its rows at 62 and -178; AddPhotos returns
		// -418, and the next album starts at -378.
		int y = 212;
		foreach(Data.Album album in _albums) {
            // Only show album header if it has a title.
			if(!string.IsNullOrEmpty(album.Title)) {
				y = AddHeader(album.Title, y);
			}

			y = AddPhotos(album.Items, y);
			// Adding 40 moves y back up, so the next album begins 200 units below the previous
			// album's last row instead of 240.
			y += 40;
		}

        // Refresh scrollview.
        UIScrollView scrollView = galleryContainer.GetComponent<UIScrollView>();
        if(scrollView != null) {
            scrollView.ResetPosition();
        }
	}
	
	private int AddHeader(string title, int y) {
		GameObject header  = Instantiate(headerPrefab, new Vector3(0, y, 0), Quaternion.identity) as GameObject;
		header.transform.SetParent(galleryContainer, true);
		
		header.GetComponentInChildren<UILabel>().text = TextUtils.ProcessCharacters(title);
		
		// The returned y is where the album's first row of items goes.
		return y - 150;
	}
	
	private int AddPhotos(Data.Item[] photos, int y) {
		int amount = 0;

        GameObject newObject;
        float xPos = 0;
        float yPos = y;

        int screenWidth = MainSceneController.Instance.GetScaledUIWidth();
        // Shifts column 0 so items are centred in their columns: a width of 1000 with 250-wide
        // items gives -375, so the columns sit at -375, -125, 125 and 375.
        float marginOffset = 0 - screenWidth / 2 + _itemWidth / 2;

		foreach(Data.Item item in photos) {
			// Column and row come from the running index, so item 5 of 4 columns lands in column 1
			// of row 1.
			int col = amount % _columnCount;
			int row = amount / _columnCount;
			
			amount++;
			
			// Create item.
			xPos = (col * _itemWidth) + marginOffset;
			yPos = y - (row * _itemHeight);
            
			newObject = Instantiate(itemPrefab, new Vector3(xPos, yPos, 0), Quaternion.identity) as GameObject;
			newObject.transform.SetParent(galleryContainer, true);
			
			GalleryItem itemController = newObject.GetComponent<GalleryItem>();
			// Every item's click goes to HandleOnClick, which reads the Data.Item back from the
			// GalleryItem.
			UIEventListener.Get(itemController.gameObject).onClick += HandleOnClick;

			itemController.Init( item, (int)_itemWidth, false );
			_queue.Add( itemController );
		}
		
		
		// Gives the y of the row below the last one; an empty album never enters the loop and
		// still takes one item height.
		return (int)yPos - (int)_itemHeight;
	}

	/// <summary>
	/// Each item starts loading only after the previous one reports ImageLoaded, so images arrive
	/// one at a time in grid order.
	/// </summary>
	private IEnumerator LoadImages() {
		foreach(GalleryItem item in _queue) {
			item.LoadImage();
			
			while(item.ImageLoaded == false) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Clicks are dropped while the page tweens; the item's Type decides whether it gets a slide, a
	/// video, or the leaving panel.
	/// </summary>
	private void HandleOnClick(GameObject go) {

		if(_isMoving) {
			return;
		}

		GalleryItem controller = go.GetComponent<GalleryItem>();
		Data.Item item = controller.Item;
		
		Debug.Log("item type: " + item.Type);

		switch(item.Type) {
		case Data.Item.ItemType.Photo:
			slideViewer.gameObject.SetActive(true);
			// The viewer is given every album plus the clicked item to show first.
			slideViewer.Init(slidePrefabs.photoPrefab, _albums, true);
			slideViewer.ShowSlide(item);
                
            TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_PHOTO_GALLERY_TOUCH, TrackingUtilWrapper.PAGE_PHOTO_GALLERY, item.Id, string.Empty);
			break;
			
		case Data.Item.ItemType.Video:
                // Track video watched.
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIDEO_WATCHED, TrackingUtilWrapper.PAGE_TRAILERS_AND_VIDEOS, item.Title, string.Empty);

                // Start tracking time.
                DateTime start = System.DateTime.Now;
                
                // start is taken before playback begins, so TrackVideoData measures from this
                // click.
                Debug.Log("play video at path: " + item.Path);
			Handheld.PlayFullScreenMovie(item.Path, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);

                // See how long the video lasts for, then end tracking.
                StartCoroutine(TrackVideoData(item, start));
			break;
			
		case Data.Item.ItemType.Bio:
			slideViewer.gameObject.SetActive(true);
			slideViewer.Init(slidePrefabs.bioPrefab, _albums, true);
			slideViewer.ShowSlide(item);

                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_CHARACTER_BIO, TrackingUtilWrapper.PAGE_CHARACTERS_BIOS_GRID, item.Id, string.Empty);
			break;
			
		case Data.Item.ItemType.Toy:
			slideViewer.gameObject.SetActive(true);
			slideViewer.Init(slidePrefabs.toyPrefab, _albums, true);
			slideViewer.ShowSlide(item);

                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_TOY_TOUCH, TrackingUtilWrapper.PAGE_PRODUCT_GRID, item.Id, string.Empty);
                TrackingUtilWrapper.trackProductInteraction(TrackingUtilWrapper.LINKID_PRODUCT_INTERACTION, TrackingUtilWrapper.PAGE_PRODUCT_GRID);
			break;
		case Data.Item.ItemType.More:
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MORE_TRANSFORMERS_TOUCH, TrackingUtilWrapper.PAGE_MORE_TRANSFORMERS, item.Id, string.Empty);
			// The URL is kept until the leaving panel's Yes button opens it.
			leavingURL = item.Path;
			
			leavingPanel.panel.SetActive(true);
			// Handlers are added on each More click and removed by whichever panel button fires
			// next.
			EventDelegate.Add(leavingPanel.yesButton.onClick, HandleLeavingPanelClick);
			EventDelegate.Add(leavingPanel.noButton.onClick, HandleLeavingPanelClick);
			break;
		}
		
	}
    
    /// <summary>
    /// Waits SLIDE_TIME, then reports the video as stopped and the elapsed seconds rounded up, so
    /// 2.3 s is sent as "3".
    /// </summary>
    private IEnumerator TrackVideoData(Data.Item item, DateTime start) {
        yield return new WaitForSeconds(SLIDE_TIME);

        // Mark the video as stopped.
        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIDEO_STOPPED, TrackingUtilWrapper.PAGE_TRAILERS_AND_VIDEOS, item.Id, string.Empty);

        // Get end time and determine the total seconds spent watching the video.
        DateTime end = System.DateTime.Now;
        double timeSpent = System.Math.Ceiling((end - start).TotalSeconds);
        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VIDEO_TIME_SPENT, TrackingUtilWrapper.PAGE_TRAILERS_AND_VIDEOS, timeSpent.ToString(), string.Empty);
    }

	private void HandleLeavingPanelClick() {
		EventDelegate.Remove (leavingPanel.yesButton.onClick, HandleLeavingPanelClick);
		EventDelegate.Remove (leavingPanel.noButton.onClick, HandleLeavingPanelClick);
		
		// UIButton.current names the button that fired, since both share this handler.
		UIButton button = UIButton.current;
		
		if (button == leavingPanel.yesButton) {
			leavingPanel.panel.SetActive (false);
			Debug.Log ("opening " + leavingURL);
			Application.OpenURL (leavingURL);
		} else if (button == leavingPanel.noButton) {
			leavingPanel.panel.SetActive (false);
		}
	}
	
	/// <summary>
	/// Mission id and reward come from the first item of the first album's Hash; a missing album or
	/// item, a null _albums or a failed parse ends in the catch blocks.
	/// </summary>
	public override void Hide() {
		
		_isMoving = true;
		
		EventDelegate.Remove(_backButton.onClick, OnButtonClick);
		EventDelegate.Remove(_homeButton.onClick, OnButtonClick);

		// Update missions progress if there are missions.
		string missionId = string.Empty;
		try {
			missionId = _albums [0].Items [0].Hash ["mission_id"] as string;
		} catch (Exception e) {
			Debug.LogWarning ("Mission Id Exception: " + e.ToString ());
			missionId = string.Empty;
		}

		int energon = 0;
		try {
			energon = int.Parse (_albums [0].Items [0].Hash ["reward"] as string);
		} catch (Exception e) {
			Debug.LogWarning ("Mission Reward Exception: " + e.ToString ());
			// A reward that fails to read also clears missionId, so a mission is completed only
			// when both values were read.
			missionId = string.Empty;
		}

		if (missionId != string.Empty) {
			Debug.Log ("Complete Mission: " + DataManager.User.UserId + ", " + missionId + ", " + energon.ToString ());
		
			DataManager.Instance.CompleteMission (DataManager.User.UserId, missionId, energon);
            DataManager.LastEnergonAmount = energon;
		}
		
		Vector3 localPos = this.transform.localPosition;
		
		// Slides down by the same offset Show used, measured from where the page is now.
		int amount = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
		localPos.y -= amount;
		
		UITweener tween = TweenPosition.Begin(this.gameObject, SLIDE_TIME, localPos);
		EventDelegate.Add(tween.onFinished, OnHideComplete);
	}
	
	/// <summary>
	/// Listeners hear the hidden event while _isMoving is cleared and the page still exists; it is
	/// then destroyed, so each page is shown only once.
	/// </summary>
	void OnHideComplete() {
		EventDelegate.Remove(UITweener.current.onFinished, OnHideComplete);
		
		DispatchHiddenEvent();
		
		_isMoving = false;
		
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Drops any subscription still waiting on data, and for photo galleries unloads the textures
	/// SlideablePhoto holds.
	/// </summary>
	void OnDestroy() {
		// A page left before its data arrived stops listening for it.
		DataManager.Instance.OnDataLoaded -= OnDataReceived;

		if(_serverHandler != null) {
			Destroy(_serverHandler);
			_serverHandler = null;
		}

		switch(_type) {
		case MainSceneController.Panel.PhotoGallery:
			// Unload textures for slideable photos.
			SlideablePhoto.UnloadTextures();
			break;
		}
	}
}
