/*
 * A settings sub-page that slides in and out like the settings page, wiring its home and back
 * buttons only while it rests. Home hides and destroys it, dispatching OnHide. Back and Escape
 * instead ask OnPanelRequest listeners for the settings panel and leave this page in place. Only
 * _isMoving gates the buttons; there is no one-tap latch as on the settings page.
 */
using UnityEngine;
using System;

public class SettingsSubPageController : PageController
{
    public NavButtons       nav;

    public delegate void PageChangeHandler(MainSceneController.Panel panel);
    public event PageChangeHandler OnPanelRequest;

    private bool            _isMoving;

    void Start()
    {
    }

    void Update()
    {
        // Escape matches the back button and needs a listener; it does nothing during a slide.
        if (Input.GetKeyDown(KeyCode.Escape) && !_isMoving && OnPanelRequest != null)
        {
            OnPanelRequest(MainSceneController.Panel.Settings);
        }
    }

    public override void Show()
    {
        _isMoving = true;

        Vector3 pos = this.transform.localPosition;
        int offset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
        this.transform.localPosition = new Vector3(pos.x, pos.y - offset, pos.z);

        UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, pos);
        EventDelegate.Add(tween.onFinished, OnShowComplete);
    }

    private void OnShowComplete()
    {
        Debug.Log("OnShowComplete");

        // Hide reuses this tweener, so this callback must come off before that slide ends.
        EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);

        EnableButtons();
        
        _isMoving = false;
    }

    public override void Hide()
    {
        _isMoving = true;

        DisableButtons();

        Vector3 pos = this.transform.localPosition;
        int offset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
        pos.y -= offset;

        UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, pos);
        EventDelegate.Add(tween.onFinished, OnHideComplete);
    }

    private void OnHideComplete()
    {
        EventDelegate.Remove(UITweener.current.onFinished, OnHideComplete);

        // OnHide listeners are told before the deferred Destroy removes the page.
        DispatchHiddenEvent();

        _isMoving = false;
        GameObject.Destroy(gameObject);
    }
    
    public override void Init(object o)
    {
    }

    private void HandleNavClick()
    {
        if (!_isMoving)
        {
            UIButton btn = UIButton.current;

            if (btn.Equals(nav.homeButton))
            {
                Hide();
                TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_HOME_TOUCH, TrackingUtilWrapper.PAGE_SETTINGS, "home touch: " + TrackingUtilWrapper.PAGE_SETTINGS, string.Empty);
            }
            else if (btn.Equals(nav.backButton))
            {
                if (OnPanelRequest != null)
                {
                    OnPanelRequest(MainSceneController.Panel.Settings);
                }
            }
        }
    }

	#region HELPERS

    /// <summary>
    /// Wired after the show slide ends and unwired at the start of Hide.
    /// </summary>
    private void EnableButtons()
    {
        EventDelegate.Add(nav.homeButton.onClick, HandleNavClick);
        EventDelegate.Add(nav.backButton.onClick, HandleNavClick);
    }

    private void DisableButtons()
    {
        EventDelegate.Remove(nav.homeButton.onClick, HandleNavClick);
        EventDelegate.Remove(nav.backButton.onClick, HandleNavClick);
    }

	#endregion
   
    [Serializable]
    public class NavButtons
    {
        public UIButton homeButton;
        public UIButton backButton;
    }
}
