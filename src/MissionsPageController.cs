/*
 * Runs the missions and voting page: it slides in from below, fills its content holder with either
 * the mission selection menu or one mission page, and on home slides back down and destroys
 * itself. Show picks the title and tracking section from DataManager.MissionType. When the
 * slide-in tween ends, a coroutine loads DataManager.CurrentMission, where null means the menu.
 * Picking a mission in the menu, or a GoMenu event from a mission page, calls LoadMission again,
 * which replaces the previous panel. The _isMoving flag blocks back, home and Escape from the
 * start of a slide until it settles.
 */
using UnityEngine;
using System.Collections;
using System;

using Data;

public class MissionsPageController : PageController
{
	public UILabel			_titleLabel;
	public UIButton			_backButton;
    public UIButton         _homeButton;
    public Transform        _contentHolder; 
    /// <summary>
    /// Holds the Menu, Identity and Poll panels that LoadMission instantiates into _contentHolder.
    /// </summary>
    public MissionPrefabs   prefabs;

    /// <summary>
    /// Gates Escape in Update together with _isMoving; it is set back to true each time the page
    /// finishes showing.
    /// </summary>
    public bool BackIsActive = true;

    // refs
    private IMission    _missionPage;
    /// <summary>
    /// Last mission picked from the menu; GoHome uses its tracking id as the page name for the
    /// home-touch event.
    /// </summary>
    private MissionData _currentData;
    /// <summary>
    /// Root of the panel now in _contentHolder, menu or mission page. _missionPage is null while
    /// the menu shows, which makes ShowPrevious go home instead of stepping back.
    /// </summary>
    private Transform   _currentPanel;

    /// <summary>
    /// True from the start of Show or Hide until the slide settles; for Show, that is after the
    /// first panel has been loaded.
    /// </summary>
    private bool        _isMoving;

    public GameObject _lowerGrid;


    void Start()
    {
    }

    public override void Show()
    {
        // Set first so that Escape and button clicks are ignored for the whole slide.
        _isMoving = true;

        string title = string.Empty;
        if (DataManager.MissionType == MissionData.MissionType.Poll)
        {
            TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_VOTE, TrackingUtilWrapper.PAGE_VOTE_SUB_MENU, string.Empty);
           
            // The page is pushed below its resting position and tweened back up to pos. With a
            // scaled UI height of 800, the offset is round(800 × 1.2) = 960 units.
            Vector3 pos = this.transform.localPosition;
            int offset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
            this.transform.localPosition = new Vector3(pos.x, pos.y - offset, pos.z);

            title = Localization.Localize("Vote.Title");
            this._titleLabel.text = title;
            
            UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, pos);
            EventDelegate.Add(tween.onFinished, OnShowComplete);
        }
        else
        {
           // Same slide as the poll branch; only the tracking section and the title key differ.
           TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_MISSIONS, TrackingUtilWrapper.PAGE_MISSIONS_SUB_MENU, string.Empty);
            
            Vector3 pos = this.transform.localPosition;
            int offset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
            this.transform.localPosition = new Vector3(pos.x, pos.y - offset, pos.z);

            title = Localization.Localize("Missions.Title");
            this._titleLabel.text = title;

            UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, pos);
            EventDelegate.Add(tween.onFinished, OnShowComplete);      
        }
    }

    private void OnShowComplete()
    {
        // TweenPosition.Begin reuses this object's tweener, so this callback must remove itself or
        // Hide's slide would fire it too.
        EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);

        StartCoroutine(WaitUponShowComplete());
    }

    IEnumerator WaitUponShowComplete()
    {
        // Buttons are enabled and _isMoving is cleared only after LoadMission, so back and home
        // always find a menu or mission page in place.
        yield return new WaitForEndOfFrame();

        BackIsActive = true;

        LoadMission(DataManager.CurrentMission);

        EnableButtons();

        _isMoving = false;

    }

    /// <summary>
    /// Null shows the selection menu, or the vote-closed panel when a poll is closed. An Identity
    /// or Poll mission builds that page, passes it the data and listens for its events; non-null
    /// data also becomes DataManager.CurrentMission.
    /// </summary>
    private void LoadMission(MissionData missionData)
    {
        // Destroy all previous panels
        if (_currentPanel != null)
        {
            _titleLabel.text = string.Empty;
            // Detach first, because Destroy only takes effect at the end of the frame and the old
            // panel would otherwise sit beside the new one in _contentHolder until then.
            _currentPanel.parent = null;
            GameObject.Destroy(_currentPanel.gameObject);
            _currentPanel = null;
        }

        // lower  grid
        _lowerGrid.SetActive(missionData != null);

        Transform instance = null;

        if (missionData == null)
        {
            // A closed poll hands over to the vote-closed panel and returns before any menu is
            // built.
            if ((DataManager.MissionType == MissionData.MissionType.Poll) && (DataManager.Instance.PollIsClosed()))
            {
                Debug.LogError("POLL IS CLOSED, NEED TO CALL SHOW PANEL!");
                MainSceneController.Instance.ShowPanel(MainSceneController.Panel.VoteClosed, MainSceneController.Direction.Up);

                return;
            }
            // Cleared so that back from the menu goes home.
            _missionPage = null;

            // Mission Select
            if (DataManager.MissionType == MissionData.MissionType.Identity)
            {
                this._titleLabel.text = Localization.Localize("Missions.Title");
            }
            else if (DataManager.MissionType == MissionData.MissionType.Poll)
            {
                this._titleLabel.text = Localization.Localize("Vote.Title");
            }

            instance = GameObject.Instantiate(this.prefabs.Menu) as Transform;
            instance.SetParent(this._contentHolder, true);

            MissionSelectController sel = instance.GetComponent<MissionSelectController>();
            // HandleMissionSelected unsubscribes on the first pick.
            sel.OnMissionSelected += HandleMissionSelected; 
        }
        else
        {
            DataManager.CurrentMission = missionData;

            // Identity missions show Title_2; the Poll branch below overwrites it with Title.
            this._titleLabel.text = TextUtils.ProcessCharacters(missionData.Title_2);

            if(missionData.Type == MissionData.MissionType.Identity)
            {
                Debug.Log("Identity Mission Load");

                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSION_SELECT, TrackingUtilWrapper.PAGE_MISSIONS_SUB_MENU, DataManager.CurrentMission.TrackingId, string.Empty);

                Transform prefab = null;

                prefab = prefabs.Identity;

                GameObject go = NGUITools.AddChild(this._contentHolder.gameObject, prefab.gameObject);
                instance = go.transform;
                
                // The prefab root must carry a component that implements IMission; its events come
                // back through HandleOnMissionEvent.
                this._missionPage = (IMission)instance.GetComponent(typeof(IMission));
                this._missionPage.OnMissionEvent += HandleOnMissionEvent;

                // Init runs after subscribing, so any event raised during setup is heard.
                this._missionPage.Init(missionData);
            }
            else if (missionData.Type == MissionData.MissionType.Poll)
            {
                this._titleLabel.text = TextUtils.ProcessCharacters(missionData.Title);

                Debug.Log("Poll Mission Load");

                Transform prefab = null;
                
                prefab = prefabs.Poll;

                GameObject go = NGUITools.AddChild(this._contentHolder.gameObject, prefab.gameObject);
                instance = go.transform;

                this._missionPage = (IMission)instance.GetComponent(typeof(IMission));
                this._missionPage.OnMissionEvent += HandleOnMissionEvent;

                this._missionPage.Init(missionData);
            }

            Debug.Log("Current mission is " + DataManager.CurrentMission.Id);
        } 

        // Stays null if missionData has a type other than Identity or Poll.
        this._currentPanel = instance;
    }


    void Update()
    {
        // Escape acts like the back button, but only while BackIsActive is set and no slide is
        // running.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (BackIsActive && !_isMoving)
            {
                Debug.Log("Escape/Back");
                ShowPrevious();
            }
        }
    }

    /// <summary>
    /// GoHome slides the page away, and GoMenu swaps the mission page for the selection menu;
    /// GoBack and GoNext change nothing here.
    /// </summary>
    private void HandleOnMissionEvent(IMission mission, MissionEvents.MissionEvent e)
    {
        switch (e)
        {
            case MissionEvents.MissionEvent.GoBack:
                
                break;

            case MissionEvents.MissionEvent.GoHome:

                GoHome();
                break;
                
            case MissionEvents.MissionEvent.GoMenu:

                Debug.Log("go menu");

                LoadMission(null);

                break;

            case MissionEvents.MissionEvent.GoNext:
                break;
        }
    }

    private void HandleMissionSelected(MissionSelectController controller, MissionData data)
    {
        // Unsubscribing first means a second pick on the same menu does nothing, and LoadMission
        // destroys that menu anyway.
        controller.OnMissionSelected -= HandleMissionSelected;

        LoadMission(data);

        _currentData = data;

        if (data.Type == MissionData.MissionType.Identity)
        {
            TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSIONS_PLAY, TrackingUtilWrapper.PAGE_MISSIONS_SUB_MENU, data.TrackingId, string.Empty);
        }
    }

    public override void Hide()
    {
        // Raising _isMoving and unwiring the buttons before the slide means one home tap cannot
        // start a second hide.
        _isMoving = true;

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

        _isMoving = false;
        // Destroy is deferred to the end of the frame, so gameObject is still valid when
        // DispatchHiddenEvent hands it to OnHide listeners.
        GameObject.Destroy(gameObject);
        DispatchHiddenEvent();
    }

    public override void Init(object o)
    {
    }

    private void ShowNext()
    {
        if (!_isMoving)
        {
            if (!_missionPage.IsMoving())
            {
                _missionPage.Next();
            }
        }
    }
    private void ShowPrevious()
    {
        // With a mission page loaded, back is passed to that page when neither it nor this page is
        // moving; from the menu, back goes home.
        if (this._missionPage != null)
        {
            if (!_isMoving)
            {
                if (!_missionPage.IsMoving())
                {
                    _missionPage.Back();
                }
            }
        }
        else
        {
            GoHome();
        }
    }
    private void GoHome()
    {
        // Hide sets _isMoving, so further calls are ignored until the page is gone.
        if (!_isMoving)
        {
            Debug.Log("go home");

            DisableButtons();

            Hide();

            if (_currentData != null)
            {
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_HOME_TOUCH, _currentData.TrackingId, "home touch: " + _currentData.TrackingId, string.Empty);
            }
            else
            {
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_HOME_TOUCH, TrackingUtilWrapper.PAGE_MISSIONS_SUB_MENU, "home touch: " + TrackingUtilWrapper.PAGE_MISSIONS_SUB_MENU, string.Empty);
            }

        }
    }

    private void UpdateDisplay()
    {
    }

    private void EnableButtons()
    {
        // Wired only after the show slide and removed at the start of Hide, so clicks reach
        // HandleBtnClick only while the page rests.
        EventDelegate.Add(_backButton.onClick, HandleBtnClick);
        EventDelegate.Add(_homeButton.onClick, HandleBtnClick);
    }

    private void DisableButtons()
    {
		EventDelegate.Remove(_backButton.onClick, HandleBtnClick);
		EventDelegate.Remove(_homeButton.onClick, HandleBtnClick);
    }

    private void HandleBtnClick()
    {
        if (!_isMoving)
        {
			// Both buttons share this handler; UIButton.current tells which one was clicked.
			UIButton btn = UIButton.current;

			if(btn == this._homeButton)
			{
				GoHome();
			}
			else if(btn == this._backButton)
			{
				ShowPrevious();
			}
        }
    }
}
