/*
 * Fills a user panel from DataManager with the user's name, faction shield and totals, plus a
 * button for each identity mission. Show slides the panel in from the left and attaches click
 * handlers only when the slide ends. _isMoving blocks the back key and clicks while the panel
 * moves. A mission click dispatches that mission's data, and close or back slides the panel out to
 * the left, raises the hidden event and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class UserNavPageController : PageController
{
    #region variables

    public Transform MissionButtonPrefab;
    public UIGrid missionButtonHolder;
    public UIScrollView missionButtonScrollView;
    public UIButton closeButton;
    public UILabel autobotEnergonLabel;
    public UILabel decepticonEnergonLabel;
    public UILabel myEnergonLabel;
    public UILabel myName;
    public UIRoot uiRoot;
    public EnergonMap energonMap;
    public UIButton recruitButton;
    public UILabel serverStatusLabel;
    public UISprite autoBotShieldSprite;
    public UISprite decepticonShieldSprite;

    public AudioClip slideInSound;
    public AudioClip slideOutSound;

    /// <summary>
    /// Every button routed to HandleButtonClicks: the close button first, then each mission button
    /// added by AddMissionButtons.
    /// </summary>
    public ArrayList buttonList;
    /// <summary>
    /// True while Show or Hide tweens, and checked by the back key and both click handlers.
    /// </summary>
    private bool _isMoving;

    #endregion variables

    #region Base Methods

    // Use this for initialization
    private void Start()
    {
        Populate();
    }

    // Update is called once per frame
    private void Update()
    {
        // Back works only while no slide is running, and it plays the slide-out sound as the close
        // button does.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!_isMoving)
            {
                Debug.Log("Escape/Back");
                Hide();
                AudioManager.PlayOneShot(slideOutSound);
            }
        }
    }

    private void Populate()
    {
        // Populating button List so that we can iterate through them as the buttons are defined
        // in the prefab!
        buttonList = new ArrayList();
        buttonList.Add(closeButton);

        Data.UserData user = DataManager.User;
        myName.text = user.UserName;
        // Exactly one shield shows when Faction is one of the two checked values. For any other
        // value both stay hidden.
        autoBotShieldSprite.gameObject.SetActive(user.Faction == Data.Faction.Autobot);
        decepticonShieldSprite.gameObject.SetActive(user.Faction == Data.Faction.Decepticon);
        myEnergonLabel.text = user.Energon.ToString();
        Data.EnergonData energonData = DataManager.Energon;
        autobotEnergonLabel.text = energonData.AutobotEnergon.ToString();
        decepticonEnergonLabel.text = energonData.DecepticonEnergon.ToString();

        // See if any missions need to be added...
        AddMissionButtons();
    }

    private void HandleButtonClicks()
    {
        if (!_isMoving)
        {
            // All handlers, the recruit one included, are removed before acting, so later clicks
            // are ignored.
            DisableButtons();
            UIButton src = UIButton.current;

            if (src == closeButton)
            {
                Hide();
                AudioManager.PlayOneShot(slideOutSound);
            }
            else
            {
                MissionButtonController missionButton = src.gameObject.GetComponent<MissionButtonController>();
                // Passes the mission's data out through DispatchDataEvent and logs the selection
                // with its tracking ID.
                DispatchDataEvent(missionButton.Data);
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_MISSION_SELECT, TrackingUtilWrapper.PAGE_INFO_PANEL, missionButton.Data.TrackingId, string.Empty);
            }
        }
    }

    private void HandleRecruitButtonClick()
    {
        if (!_isMoving)
        {
            TrackingUtilWrapper.trackRecruitMoreInteractions(TrackingUtilWrapper.LINKID_RECRUIT_MORE, TrackingUtilWrapper.PAGE_INFO_PANEL);

            string subject = WWW.EscapeURL(Localization.Localize("Recruit.Subject")).Replace("+", "%20");
            string body = WWW.EscapeURL(Localization.Localize("Recruit.Message")).Replace("+", "%20");
            string url = "mailto:?subject=" + subject + "&body=" + body;

            Debug.Log("opening external url " + url);
            Application.OpenURL(url);
        }
    }

    private void EnableButtons()
    {
        for (int i = 0; i < buttonList.Count; i++)
        {
            EventDelegate.Add(((UIButton)buttonList[i]).onClick, HandleButtonClicks);
        }
        EventDelegate.Add(recruitButton.onClick, HandleRecruitButtonClick);
    }

    private void DisableButtons()
    {
        for (int i = 0; i < buttonList.Count; i++)
        {
            EventDelegate.Remove(((UIButton)buttonList[i]).onClick, HandleButtonClicks);
        }
        EventDelegate.Remove(recruitButton.onClick, HandleRecruitButtonClick);
    }

    /// <summary>
    /// Adds a button for each identity mission, enabled only once its available time has passed,
    /// then lays the buttons out and shifts the scroll view.
    /// </summary>
    private void AddMissionButtons()
    {
        // Add missions
        Data.MissionData[] missions = DataManager.Instance.GetMissionsData();
        foreach (var m in missions)
        {
            // Only identity missions get a button on this panel; polls do not.
            if (m.Type != Data.MissionData.MissionType.Identity)
                continue;

            Transform click = Instantiate(MissionButtonPrefab) as Transform;
            click.SetParent(missionButtonHolder.transform, false);
            click.localPosition = new Vector3(0f, -((Screen.height * 0.5f) - 50f), 0f);

            // Disable if not in the date range
            bool enabled = System.DateTime.Now.Ticks >= m.DateAvailable;
            click.GetComponent<UIButton>().isEnabled = enabled;

            click.GetComponent<MissionButtonController>().Init(m, enabled);
            buttonList.Add(click.GetComponent<UIButton>());
        }
        missionButtonHolder.Reposition();
        missionButtonScrollView.ResetPosition();

        // For a scaled height of 1024, diff is 512 - 45 = 467, so the scroll view moves 50 left
        // and 467 down from where it was.
        int diff = Mathf.RoundToInt((MainSceneController.Instance.GetScaledUIHeight() / 2f) - 45f);

        Vector3 v3 = new Vector3(
            missionButtonScrollView.transform.localPosition.x - 50,
            missionButtonScrollView.transform.localPosition.y - diff,
            missionButtonScrollView.transform.localPosition.z);

        missionButtonScrollView.transform.localPosition = v3;
    }

    public override void Show()
    {
        _isMoving = true;
        // Position
        // Slide in
        Vector3 showPos = gameObject.transform.localPosition;
        // The panel starts one Screen.width to the left, in screen pixels rather than scaled UI
        // units, and tweens back to its resting position over SLIDE_TIME.
        Vector3 scrolledInPos = new Vector3(showPos.x - Screen.width, showPos.y, showPos.z);

        // Slide in
        gameObject.transform.localPosition = scrolledInPos;
        UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, showPos);
        EventDelegate.Add(tween.onFinished, OnShowComplete);
        AudioManager.PlayOneShot(slideInSound);
        TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_HOME, TrackingUtilWrapper.PAGE_INFO_PANEL, string.Empty);

        StartCoroutine(ResetScrollViewPosition());
    }

    /// <summary>
    /// yield return 0 waits one frame, so the scroll view is reset after this frame's changes from
    /// Show.
    /// </summary>
    private IEnumerator ResetScrollViewPosition()
    {
        yield return 0;
        missionButtonScrollView.ResetPosition();
    }

    /// <summary>
    /// Handlers are attached only here, after the slide-in, and the callback unhooks itself from
    /// the tweener.
    /// </summary>
    private void OnShowComplete()
    {
        EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);
        EnableButtons();
        _isMoving = false;
    }

    /// <summary>
    /// Refreshes energonMap's counts, then slides the panel one Screen.width to the left in a fixed
    /// 0.2 seconds rather than SLIDE_TIME.
    /// </summary>
    public override void Hide()
    {
        _isMoving = true;
        energonMap.UpdateEnergonCounts();

        // Position
        // Slide Off
        Vector3 cur = gameObject.transform.localPosition;
        cur.x -= Screen.width;
        UITweener tween = TweenPosition.Begin(gameObject, 0.2f, cur);
        EventDelegate.Add(tween.onFinished, OnHideTweenComplete);
    }

    /// <summary>
    /// The hidden event fires only now, after the slide-out has finished.
    /// </summary>
    private void OnHideTweenComplete()
    {
        UITweener tween = UITweener.current;
        EventDelegate.Remove(tween.onFinished, OnHideTweenComplete);
        DispatchHiddenEvent();
        _isMoving = false;
        Destroy(gameObject);
    }
    #endregion Base Methods

    public override void Init(object o)
    {
        // Nothing to do here
    }
}
