/*
 * Slides in from below and, once settled, wires its buttons and both volume sliders; Hide unwires
 * them, slides down, notifies OnHide listeners and destroys the page. A tap on any settings or nav
 * button clears _buttonsEnabled, so later taps are ignored until a confirmation panel's handler or
 * EnableButtons sets it again. Reset and the two links open confirmation panels whose own buttons
 * are wired only while that panel shows. Help and credits are passed to whoever listens on
 * OnPanelRequest.
 */
using UnityEngine;
using System;

using Data;

/// <summary>
/// Settings page: volume sliders, reset confirmation, help, credits and the privacy and user
/// agreement links, with home and back navigation.
/// </summary>
public class SettingsPageController : PageController 
{
	/// <summary>
	/// PlayerPrefs keys; Start reads them to place the sliders and HandleSliderChange writes them.
	/// </summary>
	public const string 	KEY_VOLUME_MUSIC 		= "volume_music";
	public const string		KEY_VOLUME_SFX 			= "volume_soundfx";

    public SettingsButtons  settings;
    public Sliders          volume;
    public NavButtons       nav;
    public ResetPanel       resetPanel;
    public LeavingPanel     leavingPanel;

    /// <summary>
    /// Raised by ShowPanel for help and credits; with no listener, those buttons only send
    /// tracking.
    /// </summary>
    public delegate void PageChangeHandler(MainSceneController.Panel panel);
    public event PageChangeHandler OnPanelRequest;

    private bool            _isMoving;
    /// <summary>
    /// One-tap latch for the settings and nav buttons, cleared by the first tap.
    /// </summary>
    private bool            _buttonsEnabled = true;
    /// <summary>Localisation key of the link that the leaving panel's yes opens.</summary>
    private string          _leavingLink;

    ////////////////////////////////////////////////////////////////////////////////////////

    void Start()
	{
        // Defaults apply until a change is saved: effects at full volume, music at half.
        volume.effectsSlider.value = PlayerPrefs.GetFloat (KEY_VOLUME_SFX, 1f);
        volume.musicSlider.value = PlayerPrefs.GetFloat (KEY_VOLUME_MUSIC, 0.5f);
    }

    void Update()
    {
        // Escape hides the page directly, skipping the nav-button latch and tracking.
        if (Input.GetKeyDown(KeyCode.Escape) && !_isMoving)
        {
            Hide();
        }
    }

    public override void Show()
    {
        _isMoving = true;

        Vector3 pos = this.transform.localPosition;
        // Example: a scaled UI height of 640 gives round(768.0) = 768, so the page starts 768
        // units below its resting place and tweens up to it.
        int offset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
        this.transform.localPosition = new Vector3(pos.x, pos.y - offset, pos.z);
        
        UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, pos);
        EventDelegate.Add(tween.onFinished, OnShowComplete);
	}

    private void OnShowComplete()
    {
		Debug.Log("OnShowComplete");

        // TweenPosition.Begin reuses this object's tweener, so the callback must come off or
        // Hide's slide would call it again.
        EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);

        // Buttons and sliders respond only once the slide has ended.
        EnableButtons();
        TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_SETTINGS, string.Empty);


        _isMoving = false;
    }

    public override void Hide()
    {
        _isMoving = true;

        // Unwiring first means no click or slider change lands during or after the slide.
        DisableButtons();
        
        Vector3 pos = this.transform.localPosition;
        int offset  = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
        pos.y -= offset;

        UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, pos);
        EventDelegate.Add(tween.onFinished, OnHideComplete);
    }

    private void OnHideComplete()
    {
        EventDelegate.Remove(UITweener.current.onFinished, OnHideComplete);

        // Listeners hear of the hide before Destroy, which only takes effect at the end of the
        // frame.
        DispatchHiddenEvent();

        _isMoving = false;
        GameObject.Destroy(gameObject);
    }
    
    public override void Init(object o)
    {
    }

    /// <summary>
    /// Both sliders call this; each change is saved under that slider's key, and an effects change
    /// is sent to the effects volume.
    /// </summary>
    private void HandleSliderChange()
    {
		// UIProgressBar.current is the slider whose onChange is firing; any slider that is not the
		// music one is handled as effects.
		UISlider slider = UIProgressBar.current as UISlider;

		// No music plays in the game, so the music volume is only kept for its slider.
		if (slider == volume.musicSlider)
		{
			PlayerPrefs.SetFloat(KEY_VOLUME_MUSIC, slider.value);
			return;
		}

		PlayerPrefs.SetFloat(KEY_VOLUME_SFX, slider.value);

		AudioManager.SetSFXVolume(slider.value);

		Debug.Log("Effects slider changed.  value: " + slider.value);
    }

    private void HandleNavClick()
    {
        if (!_isMoving)
        {
            if (!_buttonsEnabled)
            {
                return;
            }

            // Both nav buttons hide the page, so the latch is never reset on this path.
            _buttonsEnabled = false;

            UIButton btn = UIButton.current;
            
            // Back and home both leave the page for the menu it was opened from.
            if (btn.Equals(nav.homeButton) || btn.Equals(nav.backButton))
            {
                Hide();
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_HOME_TOUCH, TrackingUtilWrapper.PAGE_SETTINGS, "home touch: " + TrackingUtilWrapper.PAGE_SETTINGS, string.Empty);
            }
        }
    }

    private void HandleSettingsClick()
    {
        if (!_isMoving)
        {
            if (!_buttonsEnabled)
            {
                return;
            }

            // Help and credits leave the latch cleared. Reset and the links set it again when
            // their panel's no, or the link's yes, is tapped.
            _buttonsEnabled = false;

            UIButton btn = UIButton.current;

            if (btn.Equals(settings.resetButton))
            {
                resetPanel.panel.SetActive(true);
                // The panel's buttons are wired only while it shows; HandleResetPanelClick unwires
                // both on either tap.
                EventDelegate.Add(resetPanel.yesButton.onClick, HandleResetPanelClick);
				EventDelegate.Add(resetPanel.noButton.onClick, HandleResetPanelClick);

				TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_SETTINGS_SELECTION, TrackingUtilWrapper.PAGE_SETTINGS, "reset", string.Empty);
			}
            else if (btn.Equals(settings.helpButton))
            {
                ShowPanel(MainSceneController.Panel.HelpPanel);
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_SETTINGS_SELECTION, TrackingUtilWrapper.PAGE_SETTINGS, "help", string.Empty);
            }
            else if(btn.Equals(settings.privacyPolicyButton) || btn.Equals(settings.userAgreementButton))
            {
                // Both links leave the app through the same question; yes opens the tapped one.
                bool privacy = btn.Equals(settings.privacyPolicyButton);
                _leavingLink = privacy ? "Setting.PrivacyBody" : "Setting.UserAgreementBody";
                leavingPanel.panel.SetActive(true);
                EventDelegate.Add(leavingPanel.yesButton.onClick, HandleLeavingPanelClick);
                EventDelegate.Add(leavingPanel.noButton.onClick, HandleLeavingPanelClick);

				TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_SETTINGS_SELECTION, TrackingUtilWrapper.PAGE_SETTINGS, privacy ? "privacy policy" : "user agreement", string.Empty);
			}
            else if(btn.Equals(settings.creditsButton))
            {
                ShowPanel(MainSceneController.Panel.Credits);
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_SETTINGS_SELECTION, TrackingUtilWrapper.PAGE_SETTINGS, "credits", string.Empty);
            }
           
        }
    }

    private void ShowPanel(MainSceneController.Panel panel)
    {
        // Nothing is raised during a slide or with no listener, and the latch stays cleared either
        // way.
        if (!_isMoving && OnPanelRequest != null)
        {
            OnPanelRequest(panel);
        }
    }

    private void HandleResetPanelClick()
	{
		// During a slide the tap is ignored and both handlers stay wired.
		if(!_isMoving)
		{
			EventDelegate.Remove(resetPanel.yesButton.onClick, HandleResetPanelClick);
			EventDelegate.Remove(resetPanel.noButton.onClick, HandleResetPanelClick);

			UIButton btn = UIButton.current;

			if(btn == resetPanel.yesButton)
			{
                // Yes clears the saved user data, runs the transition with the reset sound, marks
                // the user as new and returns to the intro; the panel and the latch are left as
                // they are.
                DataManager.Instance.ClearUserData();

                TransitionController.SetAnimationState( TransitionController.State.Blade_Pos1, 0f, resetPanel.resetSound );

                DataManager.User.UserType = UserData.USERTYPE_NEW;
				MainSceneController.Instance.ShowIntro();

			    TrackingUtilWrapper.trackResetButtonInteraction(TrackingUtilWrapper.LINKID_RESET_APP_DATA, TrackingUtilWrapper.PAGE_SETTINGS);
            }
			else if(btn == resetPanel.noButton)
			{
                _buttonsEnabled = true;

				resetPanel.panel.SetActive(false);
			}
		}
	}

	private void HandleLeavingPanelClick()
	{
		if(!_isMoving)
		{
			EventDelegate.Remove(leavingPanel.yesButton.onClick, HandleLeavingPanelClick);
			EventDelegate.Remove(leavingPanel.noButton.onClick, HandleLeavingPanelClick);

			UIButton btn = UIButton.current;

			// Example: after a privacy tap, yes localises "Setting.PrivacyBody" and opens the
			// resulting string as a URL.
			if(btn == leavingPanel.yesButton)
			{
                _buttonsEnabled = true;

                leavingPanel.panel.SetActive(false);

                // The link comes from localisation, so each language can point to its own page.
                String link = Localization.Localize(_leavingLink);
                Application.OpenURL(link);
			}
			else if(btn == leavingPanel.noButton)
			{
                _buttonsEnabled = true;

                leavingPanel.panel.SetActive(false);
			}
		}
	}

	#region HELPERS
                
	/// <summary>
	/// Pairs with DisableButtons: the same five settings buttons, two nav buttons and two slider
	/// change lists are wired here and unwired there, so each list holds a handler only between
	/// show and hide.
	/// </summary>
	private void EnableButtons()
	{
        _buttonsEnabled = true;

        EventDelegate.Add(settings.resetButton.onClick, HandleSettingsClick);
        EventDelegate.Add(settings.helpButton.onClick, HandleSettingsClick);
        EventDelegate.Add(settings.userAgreementButton.onClick, HandleSettingsClick);
        EventDelegate.Add(settings.privacyPolicyButton.onClick, HandleSettingsClick);
        EventDelegate.Add(settings.creditsButton.onClick, HandleSettingsClick);

        EventDelegate.Add(nav.homeButton.onClick, HandleNavClick);
        EventDelegate.Add(nav.backButton.onClick, HandleNavClick);

        EventDelegate.Add(volume.musicSlider.onChange, HandleSliderChange);
        EventDelegate.Add(volume.effectsSlider.onChange, HandleSliderChange);
    }

	private void DisableButtons()
	{
        _buttonsEnabled = false;

        EventDelegate.Remove(settings.resetButton.onClick, HandleSettingsClick);
        EventDelegate.Remove(settings.helpButton.onClick, HandleSettingsClick);
        EventDelegate.Remove(settings.userAgreementButton.onClick, HandleSettingsClick);
        EventDelegate.Remove(settings.privacyPolicyButton.onClick, HandleSettingsClick);
        EventDelegate.Remove(settings.creditsButton.onClick, HandleSettingsClick);

        EventDelegate.Remove(nav.homeButton.onClick, HandleNavClick);
        EventDelegate.Remove(nav.backButton.onClick, HandleNavClick);

        EventDelegate.Remove(volume.musicSlider.onChange, HandleSliderChange);
        EventDelegate.Remove(volume.effectsSlider.onChange, HandleSliderChange);
    }
	#endregion

	#region INNER CLASSES
   
    /// <summary>
    /// Serializable so Unity shows these reference groups in the Inspector and saves them with the
    /// page.
    /// </summary>
    [Serializable]
    public class SettingsButtons
    {
        public UIButton resetButton;
        public UIButton helpButton;
        public UIButton userAgreementButton;
        public UIButton privacyPolicyButton;
        public UIButton creditsButton;
    }

    [Serializable]
    public class Sliders
    {
        public UISlider musicSlider;
        public UISlider effectsSlider;
    }

    [Serializable]
    public class NavButtons
    {
        public UIButton homeButton;
        public UIButton backButton;
    }

    [Serializable]
    public class ResetPanel
    {
        public UIButton noButton;
        public UIButton yesButton;
        public GameObject panel;

        /// <summary>
        /// Handed to TransitionController.SetAnimationState when a reset is confirmed.
        /// </summary>
        public AudioClip resetSound;
    }

    [Serializable]
    public class LeavingPanel
    {
        public UIButton noButton;
        public UIButton yesButton;
        public GameObject panel;
    }
	#endregion
}
