/*
 * Runs the home screen through a small state machine (Notification, NavOpen, NewScene). The state
 * machine decides whether to play the energon reward or full eye-scan animation, show a queued
 * notification, or open the full menu with ad, energon map and navigation buttons. Animation and
 * notification completion callbacks feed back into SetState, so a typical run goes Start or
 * re-enable, then Notification or NewScene, then an animation or notification, and finally
 * NavOpen. Menu clicks share one handler that maps the pressed button to a panel and raises
 * OnPanelRequest. Alongside this, each enable rotates to the next advertisement thumbnail, and a
 * one-shot energon reward tab slides in and out after state changes. Most shared state lives in
 * DataManager flags such as SkipIntro, ShowEnergon and LastEnergonAmount.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainPageController : PageController {

	/// <summary>
	/// Inspector-assigned menu buttons; Start copies them into _menuButtonList, which ShowMenu and
	/// HideMenu iterate.
	/// </summary>
	public MenuButtons _menuButtons;
	
	/// <summary>
	/// Update prompt shown by ShowMenu only while DataManager.AlreadyDisplayedUpdatePanel is still
	/// false, which ShowMenu then sets.
	/// </summary>
	public UpdatePanel _updatePanel;
	public GameObject _advertisement;
	
	public EnergonMap _energonMap;
	public UILabel _autobotEnergonLabel;
	public UILabel _decepticonEnergonLabel;

	public AudioClip navButtonSound;
	/// <summary>
	/// Indexed by _eyeAnimationCounter (0 to 3) in AnimateEye; if fewer than four sounds are
	/// assigned, the missing entries only log a warning.
	/// </summary>
	public AudioClip[] eyeAnimationSounds;
	public AudioClip scanSound;
	public AudioClip energonRewardSound;
	public AudioClip piecesMoveHackSound;
	
	public delegate void PageChangeHandler(MainSceneController.Panel panel);
	/// <summary>
	/// Raised by ShowPanel with the panel a button asked for; the listener performs the actual page
	/// change.
	/// </summary>
	public event PageChangeHandler OnPanelRequest;
	
		
	public UIScrollView _buttonScrollView;
	public UIGrid _buttonGrid;
	public GameObject _rulerLines;
	
	public GameObject _energonTab;
	public UILabel _energonAmountLabel;
	/// <summary>
	/// Distance in UI units the reward tab slides down into view, and also how far above half the
	/// UI height it starts.
	/// </summary>
	private int _energonTabHeight = 61;
	/// <summary>
	/// Hidden Y position computed in ShowEnergonTab and reused as the slide-up target and as the
	/// reset position in HideEnergonTab.
	/// </summary>
	private int _yEnergonTabStart;
	/// <summary>
	/// Tween currently moving the tab, or null when idle; HideEnergonTab uses it to detach
	/// whichever completion handler is attached.
	/// </summary>
	private UITweener _energonTabTween;
	
	public UIButton _openNavButton;
	public UIButton _userNavButton;
	public UIButton _settingsButton;

	public NotificationController _notificationController;
	
	/// <summary>
	/// Cycles 0 to 3 to pick the next ambient eye animation state and its sound.
	/// </summary>
	private int _eyeAnimationCounter;
	private bool _eyeIsAnimating;
	private int _adIndex;
	/// <summary>
	/// True until Start's first SetState finishes, so OnEnable, which Unity calls before Start,
	/// does not also enter the notification state.
	/// </summary>
	private bool firstRun = true;
	
	// Use this for initialization
	private void Start() {
		_notificationController.gameObject.SetActive( false );
		TransitionController.SetAnimationState( TransitionController.State.Blade_Pos5, 0, piecesMoveHackSound );
		
		// Menu button array
		_menuButtonList = new UIButton[] {
			_menuButtons.missions,
			_menuButtons.videos,
			_menuButtons.photos,
			_menuButtons.movieBios,
			_menuButtons.toys,
			_menuButtons.vote,
			_menuButtons.more
		};

		// Notification is the normal entry; with SkipIntro the page starts in NewScene, which
		// plays the energon explosion or the full eye scan instead.
		State state = State.Notification;
		if( DataManager.SkipIntro ) {
			state = State.NewScene;
		}
		
		// Listen for navigation clicks
		EventDelegate.Add( _userNavButton.onClick, OnButtonClick );
		// Menu buttons are not wired here; ShowMenu adds OnButtonClick to them each time the menu
		// opens.
		EventDelegate.Add( _settingsButton.onClick, OnButtonClick );
		_openNavButton.gameObject.SetActive( false );

		// Must run after _menuButtonList is filled, because a NavOpen reached from here calls
		// ShowMenu, which iterates that list.
		SetState( state );
		firstRun = false;

		_eyeAnimationCounter = 0;
		BlackTransition.Disable();
		
		// Centres the 1060-wide button strip on wider screens by shifting the scroll view, grid
		// and rulers right by half the extra width. With integer division, a 1280-wide screen
		// gives 640 - 530 = 110; narrower or equal screens leave the positions unchanged.
		int uiWidth = 1060;
		int screenWidth = DataManager.Instance.GetScaledUIWidth();
		if( screenWidth/2 > uiWidth/2 ) {
			int offsetAmount = Mathf.RoundToInt( (screenWidth/2) - (uiWidth/2) );
			
			Vector3 scrollViewPos = _buttonScrollView.gameObject.transform.localPosition;
			_buttonScrollView.gameObject.transform.localPosition = new Vector3( scrollViewPos.x + offsetAmount, scrollViewPos.y, scrollViewPos.z );
			
			Vector3 gridPos = _buttonGrid.transform.localPosition;
			_buttonGrid.transform.localPosition = new Vector3( gridPos.x + offsetAmount, gridPos.y, gridPos.z );
			
			Vector3 rulersPos = _rulerLines.transform.localPosition;
			_rulerLines.transform.localPosition = new Vector3( rulersPos.x + offsetAmount, rulersPos.y, rulersPos.z );
		}
	}
	
	/// <summary>
	/// Sets each menu badge to items available minus items the user has seen, e.g. 12 missions with
	/// 9 seen shows 3. Toys count as 0 when ToyData is null, and the vote button gets no badge.
	/// </summary>
	private void CheckNotificationIcons() {

		// Missions
		NotificationIconController missionNotificationIcon = _menuButtons.missions.GetComponentInChildren<NotificationIconController>();
		int missionCount = DataManager.MissionData.ItemCount - DataManager.User.MissionsCount;
		missionNotificationIcon.SetCount( missionCount );
		
		// Videos
		int videoCount = DataManager.VideoData.ItemCount - DataManager.User.VideosCount;
		NotificationIconController videosIcon = _menuButtons.videos.GetComponentInChildren<NotificationIconController>();
		videosIcon.SetCount( videoCount );

		// Photos
		NotificationIconController photoNotificationIcon = _menuButtons.photos.GetComponentInChildren<NotificationIconController>();
		int photoCount = DataManager.PhotoData.ItemCount - DataManager.User.PhotosCount;
		photoNotificationIcon.SetCount( photoCount );

		// Bios
		NotificationIconController biosNotificationIcon = _menuButtons.movieBios.GetComponentInChildren<NotificationIconController>();
		int biosCount = DataManager.BioData.ItemCount - DataManager.User.BiosCount;
		biosNotificationIcon.SetCount( biosCount );
		
		// Toys
		NotificationIconController toysNotificationIcon = _menuButtons.toys.GetComponentInChildren<NotificationIconController>();
		int toyCount = 0;
		if( DataManager.ToyData != null ) {
			toyCount = DataManager.ToyData.ItemCount - DataManager.User.ToysCount;
		}
		toysNotificationIcon.SetCount( toyCount );
		
		// More
		NotificationIconController moreNotificationIcon = _menuButtons.more.GetComponentInChildren<NotificationIconController>();
		int moreCount = DataManager.MoreData.ItemCount - DataManager.User.MoreCount;
		moreNotificationIcon.SetCount( moreCount );
	}

	public void StartAmbientEyeAnimations() {
		if( !_eyeIsAnimating ) {
			// The _eyeIsAnimating guard keeps repeated calls from stacking several repeating
			// invokes; the first animation runs at once, then every 5 seconds.
			InvokeRepeating( "AnimateEye", 0f, 5f );
			_eyeIsAnimating = true;
		}	
	}
	
	public void StopAmbientEyeAnimations() {
		// CancelInvoke with no argument cancels every pending Invoke on this component, including
		// a scheduled SlideUpEnergonTab.
		this.CancelInvoke();
		_eyeIsAnimating = false;
	}
	
	public void AnimateEye() {
		// While SkipIntro is set the scan sequence owns the eye, so ambient animations are skipped
		// even though the repeat keeps firing.
		if( DataManager.SkipIntro ) return;
		
		if( _eyeIsAnimating ) {
			TransitionController.SetAnimationState(
				TransitionController.State.Eye_Ambient1 + _eyeAnimationCounter, // Hack, as we know which animation states refer to ambient eye animations
				0
			);

			try {
				// An out-of-range index, when fewer than four sounds are assigned, lands in the
				// catch and is only logged.
				AudioClip sfx = eyeAnimationSounds[ _eyeAnimationCounter ];
				AudioManager.PlayOneShot( sfx );
			}
			catch( Exception ex ) {
				Debug.LogWarning( "Missing Ambient Eye animation sound " + _eyeAnimationCounter + ", " + ex );
			}
			
			// Wraps 0, 1, 2, 3, 0 so the four consecutive ambient states are used in turn.
			_eyeAnimationCounter++;
			if( _eyeAnimationCounter >= 4 ) _eyeAnimationCounter = 0;
		}
	}
	
	private void Show3dEye() {
		// The idle state is set only on activation, so calling this while the eye is already
		// visible does not restart its animation.
		if( !MainSceneController.Instance._3dEye.activeSelf ) {
			MainSceneController.Instance._3dEye.SetActive( true );
			TransitionController.SetAnimationState( TransitionController.State.Eye_Idle1, 0 );
		}
	}
	
	public void Hide3dEye() {
		if( MainSceneController.Instance._3dEye.activeSelf ) {
			MainSceneController.Instance._3dEye.SetActive( false );
		}
	}
	
	public void ShowEnergonTab() {
		// Shows each reward once: the amount is copied to the label and zeroed, so later calls do
		// nothing until DataManager records a new reward.
		if( DataManager.LastEnergonAmount > 0 ) {
			_energonAmountLabel.text = DataManager.LastEnergonAmount.ToString();
			DataManager.LastEnergonAmount = 0;
						
			// Starts just above the visible area at half the scaled UI height plus the tab height.
			// For example, height 768 gives 384 + 61 = 445, and the tween lowers the tab 61 units
			// to 384 over half a second.
			_yEnergonTabStart = Mathf.CeilToInt( MainSceneController.Instance.GetScaledUIHeight()/2 ) + _energonTabHeight;
			_energonTab.gameObject.transform.localPosition = new Vector3( _energonTab.transform.localPosition.x, _yEnergonTabStart, _energonTab.transform.localPosition.z );
			_energonTab.gameObject.SetActive( true );
			
			Vector3 newPos = new Vector3( _energonTab.transform.localPosition.x, _energonTab.transform.localPosition.y - _energonTabHeight, _energonTab.transform.localPosition.z );
			_energonTabTween = TweenPosition.Begin( _energonTab.gameObject, 0.5f, newPos );
			EventDelegate.Add( _energonTabTween.onFinished, OnSlideDownTweenComplete );
		}
	}
	
	private void OnSlideDownTweenComplete() {
		// The handler is removed before another tween starts on the same object so it cannot fire
		// again on a later tween.
		EventDelegate.Remove( _energonTabTween.onFinished, OnSlideDownTweenComplete );
		_energonTabTween = null;
		
		// Keeps the tab visible for 2 seconds; a CancelInvoke from HideEnergonTab or
		// StopAmbientEyeAnimations cancels this step.
		this.Invoke( "SlideUpEnergonTab", 2f );
	}
	
	private void SlideUpEnergonTab() {
		Vector3 newPos = new Vector3( _energonTab.transform.localPosition.x, _yEnergonTabStart, _energonTab.transform.localPosition.z );
		_energonTabTween = TweenPosition.Begin( _energonTab.gameObject, 0.5f, newPos );
		EventDelegate.Add( _energonTabTween.onFinished, OnSlideUpTweenComplete );
	}
	
	private void OnSlideUpTweenComplete() {
		EventDelegate.Remove( _energonTabTween.onFinished, OnSlideUpTweenComplete );
		_energonTabTween = null;

		_energonTab.gameObject.SetActive( false );
	}
	
	public void HideEnergonTab() {
		if( _energonTab.activeSelf ) {
			// Stops a pending slide-up; because CancelInvoke cancels all invokes, the AnimateEye
			// repeat is cancelled as well.
			this.CancelInvoke();
			
			_energonTab.gameObject.transform.localPosition = new Vector3( _energonTab.transform.localPosition.x, _yEnergonTabStart, _energonTab.transform.localPosition.z );
			
			// Either slide handler may be attached depending on which tween was running, so
			// removal of both is attempted and failures are only logged.
			if( _energonTabTween != null ) {
				try {
					EventDelegate.Remove( _energonTabTween.onFinished, OnSlideDownTweenComplete );
				} catch( Exception e ) { Debug.LogWarning( "Can't remove event: " + e ); }
				try {
					EventDelegate.Remove( _energonTabTween.onFinished, OnSlideUpTweenComplete );
				} catch( Exception e ) { Debug.LogWarning( "Can't remove event: " + e ); }
				_energonTabTween = null;
			}

			_energonTab.gameObject.SetActive( false );
		}
	}
	
	/////////
	// Navigation Events
	private void OnButtonClick() {
		
		HideEnergonTab();
		
		// One handler serves every button; UIButton.current identifies the sender during the click
		// callback.
		UIButton button = UIButton.current;
		// Stays empty for the open-nav, user and settings buttons, so only the menu buttons send
		// the nav-touch tracking event at the end.
		string trackLabel = string.Empty;
		if( button == _openNavButton ) {
			SetState( State.NavOpen );
			AudioManager.PlayOneShot( navButtonSound );
		}
		else if( button == _menuButtons.movieBios ) {
			ShowPanel( MainSceneController.Panel.BioGallery );
			AudioManager.PlayOneShot( navButtonSound );
			trackLabel = "nav touch: bios";
		}
		else if( button == _menuButtons.photos ) {
			ShowPanel( MainSceneController.Panel.PhotoGallery );
			AudioManager.PlayOneShot( navButtonSound );
			trackLabel = "nav touch: photos";
		}
		else if( button == _menuButtons.toys ) {
			// Connection status is refreshed right before the choice, so the toy gallery opens
			// only when currently online and the offline panel otherwise.
			DataManager.UpdateConnectionStatus();
			Data.ConnectionStatus status = DataManager.Instance.GetConnectionStatus();
			if( status == Data.ConnectionStatus.ONLINE ) {
				ShowPanel( MainSceneController.Panel.ToyGallery );
			} else {
				ShowPanel( MainSceneController.Panel.ToysOffline );
			}
			AudioManager.PlayOneShot( navButtonSound );
			trackLabel = "nav touch: toys";
		}
		else if( button == _menuButtons.videos ) {
			ShowPanel( MainSceneController.Panel.VideoGallery );
			AudioManager.PlayOneShot( navButtonSound );
			trackLabel = "nav touch: videos";
		}
		else if( button == _menuButtons.more ) {
			ShowPanel( MainSceneController.Panel.MoreGallery );
			AudioManager.PlayOneShot( navButtonSound );	
			trackLabel = "nav touch: more";
		}
		else if( button == _menuButtons.missions ) {
			// CurrentMission and MissionType are set before ShowPanel so they are already in place
			// when the panel listener runs.
			DataManager.CurrentMission = null;
			DataManager.MissionType = Data.MissionData.MissionType.Identity;
			ShowPanel( MainSceneController.Panel.Mission );
			AudioManager.PlayOneShot( navButtonSound );
			trackLabel = "nav touch: missions";
		}
		else if( button == _menuButtons.vote ) {
			DataManager.UpdateConnectionStatus();
			Data.ConnectionStatus status = DataManager.Instance.GetConnectionStatus();
			// Vote needs both a connection and existing polls. A closed poll shows VoteClosed, an
			// open one reuses the Mission panel with MissionType Poll, and any other case shows
			// VoteOffline.
			if( status == Data.ConnectionStatus.ONLINE && DataManager.Instance.PollsExist() ) {
				if( DataManager.Instance.PollIsClosed() ) {
					ShowPanel( MainSceneController.Panel.VoteClosed );
				} else {
					DataManager.CurrentMission = null;
					DataManager.MissionType = Data.MissionData.MissionType.Poll;
					ShowPanel( MainSceneController.Panel.Mission );
				}
			} else {
				ShowPanel( MainSceneController.Panel.VoteOffline );
			}
			AudioManager.PlayOneShot( navButtonSound );
			trackLabel = "nav touch: vote";
		}
		else if( button == _userNavButton ) {
			DataManager.CurrentMission = null;
			ShowPanel( MainSceneController.Panel.UserInfo );
		}
		else if( button == _settingsButton ) {
			ShowPanel( MainSceneController.Panel.Settings );
			TrackingUtilWrapper.trackSettingsTouchInteraction(TrackingUtilWrapper.LINKID_SETTINGS_TOUCH,
			                                                  TrackingUtilWrapper.PAGE_MAIN_MENU);
		}
		
		if( trackLabel != string.Empty ) {
			TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_NAV_TOUCH,
		                                     TrackingUtilWrapper.PAGE_HOME,
		                                     trackLabel,
		                                     string.Empty);
		}
	}
	
	private void ShowPanel( MainSceneController.Panel panel ) {
		// Ambient eye repeats stop before the request and the 3D eye is hidden after it.
		StopAmbientEyeAnimations();
		
		if( OnPanelRequest != null ) OnPanelRequest( panel );
		
		// Hide 3d eye
		Hide3dEye();
	}
	
	// Update is called once per frame
	private void Update() {
	}
	
	private void OnEnable() {
		LoadAd();
		// Each enable loads the next ad. After the first run, re-enabling re-enters Notification
		// so pending rewards or notifications are shown; SetState ignores this if the state is
		// already Notification.
		if( !firstRun && !DataManager.SkipIntro ) SetState( State.Notification );
	}
	
	////////
	// Advertising
	private void LoadAd() {
		
		Data.AdvertisingDataCollection ads = DataManager.Instance.GetAdData();
		// Nothing happens without ad data; otherwise _adIndex wraps to 0 once it passes the end,
		// e.g. index 3 with 3 ads shows ad 0.
		if( ads != null && ads.Ads != null && ads.Ads.Length > 0 ) {
			Data.AdvertisingData[] adsList = ads.Ads;
			if( _adIndex >= adsList.Length ) _adIndex = 0;
			
			Data.AdvertisingData data = adsList[_adIndex];
			DataManager.CurrentAd = data;
			
			// NewAdIsResource records where this texture comes from so SetAdTexture can later free
			// it the matching way. Each load adds a fresh ImageLoader, which HandleOnAdImageLoaded
			// detaches and destroys.
			if( data.Datasource == "resources" ) {
				NewAdIsResource = true;
				ImageLoader loader = this.gameObject.AddComponent<ImageLoader>();
				loader.OnImageLoaded += HandleOnAdImageLoaded;
				loader.LoadResource( data.ImageThumb );				
			}
			else {
				NewAdIsResource = false;
				ImageLoader loader = this.gameObject.AddComponent<ImageLoader>();
				loader.OnImageLoaded += HandleOnAdImageLoaded;
				loader.LoadImage( data.ImageThumb, data.Version, "thumb_" + data.Id );
			}
		}
	}
	
	private void HandleOnAdImageLoaded( ImageLoader loader, Texture2D tex ) {
		loader.OnImageLoaded -= HandleOnAdImageLoaded;
		Destroy( loader );
		
		// The texture swap is deferred to a coroutine because the ad object may be inactive when
		// the image arrives.
		StartCoroutine( SetAdTexture( tex ) );
	}
	
	// Need to wait for other Unity lifecycle + instantiation of each new 
	// image texture, then destroy the old one? Started having flashes
	// of black/white StaticNoise material textures (probably old images being destroyed
	// at odd times)
	private bool OldAdIsResource;
	private bool NewAdIsResource;
	/// <summary>
	/// Waits until the ad is shown, then frees the previous texture: Resources.UnloadAsset for one
	/// loaded from Resources, Destroy for one created at runtime. Errors there are logged and the
	/// swap continues.
	/// </summary>
	private IEnumerator SetAdTexture( Texture2D tex ) {
		while( !_advertisement.activeSelf ) {
			yield return null;
		}
		
		UITexture smallAd = _advertisement.GetComponentInChildren<UITexture>();
		if( smallAd.mainTexture != null ) {
			try {
				if( OldAdIsResource ) {
					Resources.UnloadAsset( smallAd.mainTexture );
				}
				else {
					Destroy( smallAd.mainTexture );
				}
			} catch( Exception e ) {
				Debug.LogWarning( "Cant destroy old ad: " + e );
			}
		}
		// From here the flag describes the texture being installed, which becomes the old one on
		// the next call.
		OldAdIsResource = NewAdIsResource;
		
		smallAd.mainTexture = tex;
		EventDelegate.Add( _advertisement.GetComponent<UIButton>().onClick, HandleAdClick );
		
		// The index advances only once a texture is in place, so each enable moves on to the next
		// ad in turn.
		_adIndex++;
	}
	
	private void HandleAdClick() {
		HideEnergonTab();
		ShowPanel( MainSceneController.Panel.AdvertisingPanel );
	}
	
	////
	// State
	private enum State {
		/// <summary>
		/// Null is the default value of _state, so the first SetState call never matches it and
		/// always runs.
		/// </summary>
		Null,
		Demo,
		NavOpen,
		NavClosed,
		Notification,
		NewScene
	}
	
	private UIButton[] _menuButtonList;
	
	private State _state;
	private void SetState( State state ) {
		// Repeated requests for the current state are ignored; NewScene never assigns _state, so
		// this check does not block it.
		if( state.Equals( _state ) ) return;

		Debug.Log( "MainPagecontroller.SetState " + state );

		switch( state ) {
			case State.NavOpen: {

				// NavOpen shows the full home layout: the notification is dismissed, the menu is
				// wired, and the ad, map, enabled settings and user buttons, and the eye are all
				// shown.
				HideNotification();
				ShowMenu();
			
				ShowAd();
			
				ShowMap();
				ShowSettingsButton();
				Show3dEye();

				_settingsButton.isEnabled = true;
				
				ShowUserNavButton();
				_userNavButton.isEnabled = true;
			
				_state = state;
			}
			break;
		
			case State.NewScene: {
				// A pending reward plays first. Its completion event calls NewScene again, and
				// because ShowEnergon was cleared, that second call runs the full eye scan.
				if( DataManager.ShowEnergon ) {
					Debug.Log( "show energon explosion" );
					ShowEnergonExplosion();
				}
				else {
					Debug.Log( "show eye full scan" );
					HideMenu();
					HideMap();
					HideAd();
					HideSettingsButton();
					HideUserNavButton();
					Show3dEye();
				
					// Subscribed before the animation starts so its first event reaches
					// HandleOnAnimationEvents.
					AnimationEvents.Instance.OnAnimationEvent += HandleOnAnimationEvents;
					TransitionController.SetAnimationState( TransitionController.State.Eye_FullScan, 0, scanSound );
				}
			}
			break;
		
			case State.Notification: {

				// Priority order: pending energon reward, then a queued notification, then
				// straight to NavOpen.
				if( DataManager.ShowEnergon ) {
					ShowEnergonExplosion();
				}
				else if( NotificationManager.Instance.NeedsNotification() ) {
			
					NotificationManager.Instance.LoadNextNotification();
					NotificationManager.Notification notification = NotificationManager.Instance.CurrentNotification;
					if( notification != null ) {
				
						DataManager.CurrentMission = null;
				
						HideMenu();
						HideMap();
						HideAd();
						ShowSettingsButton();
						// Settings and user buttons stay visible but disabled while the
						// notification is up; NavOpen re-enables them.
						_settingsButton.isEnabled = false;
						ShowUserNavButton();
						_userNavButton.isEnabled = false;
						
						ShowNotification( notification );
						
						_state = state;
					}
					else {
						// LoadNextNotification produced nothing, so the menu opens instead.
						_state = state;
						SetState( State.NavOpen );
					}
				}
				else {
					_state = state;
					SetState( State.NavOpen );
				}
		
			}
			break;
		}
		
		// Runs after every state change that passes the guard, including nested ones. The inner
		// call consumes LastEnergonAmount, so the outer call finds zero and does nothing.
		ShowEnergonTab();
		
	}

	/// <summary>
	/// Hides all home controls, plays the reward animation and waits for its completion event.
	/// ShowEnergon is cleared so the following state change does not replay the animation.
	/// </summary>
	private void ShowEnergonExplosion() {
		HideMenu();
		HideMap();
		HideAd();
		HideSettingsButton();
		HideUserNavButton();
		Show3dEye();
		
		TransitionController.Instance.ShowEnergonAnimation( energonRewardSound );
		AnimationEvents.Instance.OnAnimationEvent += HandleOnAnimationEvents;
		
		DataManager.ShowEnergon = false;
	}

	private void HandleOnAnimationEvents( AnimationEvents.Type type ) {
		Debug.Log( "MainPageController.HandleOnAnimationEvents: " + type );
		// Each subscription handles a single event: it is removed first and re-added only for
		// EyeScan_Full_Mid, to keep waiting for the scan's end. Other event types leave it
		// detached.
		AnimationEvents.Instance.OnAnimationEvent -= HandleOnAnimationEvents;
		switch( type ) {
		case AnimationEvents.Type.EyeScan_Full_Mid: {
			AnimationEvents.Instance.OnAnimationEvent += HandleOnAnimationEvents;
		}
			break;
		
		case AnimationEvents.Type.EnergonAnimationComplete: {
			if( DataManager.SkipIntro ) {
				SetState( State.NewScene );
			}
			else {
				SetState( State.Notification );
			}
		}
			break;
		
		case AnimationEvents.Type.EyeScan_Full_Complete: {
			// Ends the skipped intro: clearing SkipIntro lets the page proceed to notifications
			// and lets ambient eye animations play from then on.
			if( DataManager.SkipIntro ) {
				DataManager.SkipIntro = false;
				SetState( State.Notification );
			}
		}
			break;
		}
	}
	
	private void ShowNotification( NotificationManager.Notification notification ) {
		// Frees unreferenced assets before the notification loads its content.
		Resources.UnloadUnusedAssets();
		Show3dEye();
		_notificationController.gameObject.SetActive( true );
		// Completion leads to NavOpen through HandleOnNotificationComplete, which detaches itself.
		_notificationController.OnComplete += HandleOnNotificationComplete;
		_notificationController.ShowNotification( notification );
	}
	
	private void HandleOnNotificationComplete() {
		_notificationController.OnComplete -= HandleOnNotificationComplete;
		
		SetState( State.NavOpen );
	}

	private void HideNotification() {
		if( _notificationController.gameObject.activeSelf ) {
			// Detached before Hide so that dismissing the notification from NavOpen does not call
			// back into SetState.
			_notificationController.OnComplete -= HandleOnNotificationComplete;
			_notificationController.Hide();
		}
	}
	
	
	
	
	private void ShowMenu() {

		// Buttons
		foreach( UIButton button in _menuButtonList ) {
			button.gameObject.SetActive( true );
			if( button.isEnabled ) {
				EventDelegate.Add( button.onClick, OnButtonClick );
			}
		}
		
		CheckNotificationIcons();
		StartAmbientEyeAnimations();
		Show3dEye();

		if( DataManager.DisplayUpdatePanel && !DataManager.AlreadyDisplayedUpdatePanel ) {
			_updatePanel.panel.SetActive( true );
			EventDelegate.Add( _updatePanel.yesButton.onClick, HandleUpdatePanelClick );
			EventDelegate.Add( _updatePanel.noButton.onClick, HandleUpdatePanelClick );
			DataManager.AlreadyDisplayedUpdatePanel = true;
		}
	}

	private void HandleUpdatePanelClick() {
		// Both listeners are removed first because either button closes the panel, and the prompt
		// is not shown again.
		EventDelegate.Remove( _updatePanel.yesButton.onClick, HandleUpdatePanelClick );
		EventDelegate.Remove( _updatePanel.noButton.onClick, HandleUpdatePanelClick );
		
		UIButton button = UIButton.current;
		if( button == _updatePanel.yesButton ) {
			_updatePanel.panel.SetActive( false );
			string launchURL = "http://www.brand-site.example/";
			launchURL = "http://play.google.com/store/apps/details?id=com.example.fanapp";
			Application.OpenURL( launchURL );
		} else if( button == _updatePanel.noButton ) {
			_updatePanel.panel.SetActive( false );
		}
	}

	public void HideMenu() {
		foreach( UIButton button in _menuButtonList ) {
			EventDelegate.Remove( button.onClick, OnButtonClick );
			button.gameObject.SetActive( false );
		}
	}

	
	private void ShowAd() {
		if( !_advertisement.activeSelf ) {
			_advertisement.SetActive( true );	
		}
	}
	
	public void HideAd() {
		if( _advertisement.activeSelf ) {
			_advertisement.SetActive( false );	
		}
	}
	
	private void ShowMap() {
		// Energon totals are read from DataManager.Energon only when the map is being activated,
		// so an already visible map keeps its labels.
		if( !_energonMap.gameObject.activeSelf ) {
			Data.EnergonData energonData = DataManager.Energon;
			_autobotEnergonLabel.text = energonData.AutobotEnergon.ToString();
			_decepticonEnergonLabel.text = energonData.DecepticonEnergon.ToString();
		
			_energonMap.gameObject.SetActive( true );
			Debug.Log( "MainPage show energon map" );
		}
	}
	
	public void HideMap() {
		if( _energonMap.gameObject.activeSelf ) {
			_energonMap.gameObject.SetActive( false );
		}
	}
	
	private void ShowUserNavButton() {
		if( !_userNavButton.gameObject.activeSelf ) {
			_userNavButton.gameObject.SetActive( true );
		}
	}
	
	private void HideUserNavButton() {
		if( _userNavButton.gameObject.activeSelf ) {
			_userNavButton.gameObject.SetActive( false );
		}
	}
	
	private void ShowSettingsButton() {
		if( !_settingsButton.gameObject.activeSelf ) {
			_settingsButton.gameObject.SetActive( true );
		}
	}
	
	private void HideSettingsButton() {
		if( _settingsButton.gameObject.activeSelf ) {
			_settingsButton.gameObject.SetActive( false );
		}
	}

	///////
	// PageController override
	public override void Show() {
		// Showing the page only brings back the eye; the rest of the layout comes from SetState.
		Show3dEye();
	}
	
	public override void Hide() {
		// Stops the ambient repeats and hides the eye around the hidden event.
		StopAmbientEyeAnimations();
		DispatchHiddenEvent();
		Hide3dEye();
	}
	
	public override void Init( object o ) {
	}
	
	
		
	//////////
	// Unity class repr
	[Serializable]
	public class MenuButtons {
		/// <summary>
		/// Serializable so the buttons can be assigned in the inspector; Start lists them in the
		/// order ShowMenu and HideMenu use.
		/// </summary>
		public UIButton missions;
		public UIButton videos;
		public UIButton photos;
		public UIButton movieBios;
		public UIButton toys;
		public UIButton vote;
		public UIButton more;
	}
	
	/// <summary>
	/// Serializable so the inspector can assign the prompt's panel and its two buttons.
	/// </summary>
	[Serializable]
	public class UpdatePanel {
		public UIButton noButton;
		public UIButton yesButton;
		public GameObject panel;
	}
}
