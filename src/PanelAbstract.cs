using UnityEngine;
using System.Collections;

/// <summary>
/// Panel that slides by tweening its anchor offset between a showing and a hidden offset.
/// </summary>
[RequireComponent(typeof(UIAnchor))]
public class PanelAbstract : MonoBehaviour
{
	public enum PanelState{Showing, Hidden, CloseRequested, NextPanelRequested, PreviousPanelRequested};
    public delegate void PanelHandler(object source, PanelState state); 
    public event PanelHandler PanelStateChangeEvent;

	public GameObject backgroundBlocker;
	public bool isHideable;	
    public bool hiddenOnStart = true;
    public Vector2 showingAnchorOffset = new Vector2(0f, 0f);
    public Vector2 hiddenAnchorOffset = new Vector2(0f, 0f);
    public float animationTime = 0.5f;

    private bool _isInitialized = false;
    protected UIAnchor anchor;
    protected bool _isShowing = false;

    public bool GetHasPanelStateChangeEvent()
    {
        return (PanelStateChangeEvent != null);
    }

    public bool GetIsShowing()
    {
        return _isShowing;
    }

    public void ClearIsShowing()
    {
        _isShowing = false;
    }

    // Use this for initialization
    void Start()
    {
		
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// This must be called somewhere before the panel can show.
    /// Initializes the Panel, primarily reading the Panel's anchor component for values like the showing location
    /// </summary>
    public virtual void Init()
    {
        _isInitialized = true;

        // anchor node must exist
        anchor = gameObject.GetComponent<UIAnchor>();

        //  show/hide and record starting position
        if (hiddenOnStart)
        {
            anchor.relativeOffset = hiddenAnchorOffset;
        }
        else
        {
            anchor.relativeOffset = showingAnchorOffset;
        }

        // if we are showing at start, record that we already are
        if(!hiddenOnStart)
        {
            _isShowing = true;
        }
    }

    /// <summary>
    /// Triggers the Panel top show, makes the backgroundblocker (if there is one) active
    /// </summary>
    public virtual void Show()
    {
        // Showing an open panel does nothing, so no second tween and no repeat Showing event.
        if(_isShowing)
            return;

		// make backGround blocker active. We want to block anything from seeing touches
		if (backgroundBlocker != null)
		{
			backgroundBlocker.SetActive(true);
		}

        // iTween calls OnTweenUpdate by name each frame with the offset, and OnShowComplete by
        // name at the end.
        Hashtable args = iTween.Hash("from", anchor.relativeOffset, "to", showingAnchorOffset, "time", animationTime,
            "onupdate", "OnTweenUpdate", "onupdatetarget", gameObject, "oncomplete", "OnShowComplete", "oncompletetarget", gameObject);
        Animate(args);
        // Marked as showing at once, before the tween ends, so a Hide during the slide is allowed.
        _isShowing = true;
    }

    /// <summary>
    /// Triggers the 'Panel' to hide, makes the backGroundblocker inactive if there is one.
    /// </summary>
    public void Hide()
    {
        if(!_isShowing)
            return;
        _isShowing = false;

		// make backGround blocker inactive as we are transitioning away from the panel.
		if (backgroundBlocker != null)
		{
			backgroundBlocker.SetActive(false);
		}

		Hashtable args = iTween.Hash("from", anchor.relativeOffset, "to", hiddenAnchorOffset, "time", animationTime,
			"onupdate", "OnTweenUpdate", "onupdatetarget", gameObject, "oncomplete", "OnHideComplete", "oncompletetarget", gameObject);
		Animate(args);
    }

    public virtual void OnHideComplete()
    {
        dispatchPanelStateEvent(PanelState.Hidden);
    }

    public virtual void OnShowComplete()
    {
        dispatchPanelStateEvent(PanelState.Showing);
    }

    protected void dispatchPanelStateEvent(PanelState state)
    {
        if (PanelStateChangeEvent != null)
            PanelStateChangeEvent(this, state);
    }

    public void OnTweenUpdate(Vector2 newValue)
    {
        anchor.relativeOffset = newValue;
    }

    protected void Animate(Hashtable args)
    {
        // Panels not marked hideable never move; only the state flag changes.
        if (isHideable && _isInitialized)
        {
            iTween.ValueTo(gameObject, args);
        }
        else
        {
            Debug.LogWarning(string.Format("Panel.Show cannot be called. hideable: {0} initialized: {1}", isHideable, _isInitialized));
        }   
    }
}
