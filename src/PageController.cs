using UnityEngine;

/// <summary>
/// Base for sliding pages: subclasses tween in on Show, tween out on Hide, then destroy themselves
/// and raise OnHide.
/// </summary>
public abstract class PageController : MonoBehaviour
{
    public const float      SLIDE_TIME              = 0.3f;
    /// <summary>
    /// Slide distance as a fraction of the scaled UI height (width for a sideways slide); 1.2
    /// moves the page fully off screen with margin.
    /// </summary>
    public const float      SLIDE_OFFSET_MULTIPLIER = 1.2f; 

    public delegate void OnHideEvent(GameObject g);
	public event OnHideEvent OnHide;

	public delegate void OnDataEvent(PageController page, object o);
	public event OnDataEvent OnData;

    ////////////////////////////////////////////////////////////////////////////////////////

    public abstract void Show();
    public abstract void Hide();
    public abstract void Init(object o);

    ////////////////////////////////////////////////////////////////////////////////////////

    protected void DispatchHiddenEvent()
    {
        // Raised only when a listener exists.
        if(OnHide != null && this.gameObject != null)
        {
            OnHide(this.gameObject);
        }
    }

    protected void DispatchDataEvent(object o)
    {
        if(OnData != null)
        {
            OnData(this, o);
        }
    }
}
