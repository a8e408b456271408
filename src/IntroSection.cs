using UnityEngine;

/// <summary>
/// IntroSection responsibility:
/// - Need to dispatch the event OnNext when the user advances past this section
/// - Need to react to the event OnChange and start this this section when dispatched
/// </summary>
public abstract class IntroSection : MonoBehaviour
{
	// Declare a delegate type for processing an arbitrary type of change event: 
	public delegate void OnHideEvent( IntroSection intro );
	public delegate void OnNextEvent( IntroSection intro );
	public delegate void OnChangeEvent( IntroSection intro, object o );

	// Declare an event of the delegate type
	public event OnNextEvent OnNext;
	public event OnHideEvent OnHide;
	public event OnChangeEvent OnChange;

	/// <summary>
	/// Subclasses must raise OnNext, OnChange and OnHide through these helpers, since events can
	/// only be invoked from the declaring class.
	/// </summary>
	public abstract void Show();
	public abstract void Hide();

	/// <summary>
	/// Each dispatcher checks for subscribers first; raising an event with none attached would
	/// throw.
	/// </summary>
	protected void DispatchChangeEvent( object o )
	{
		if ( OnChange != null ) {
			OnChange( this, o );
		}
	}

	protected void DispatchHiddenEvent()
	{
		if ( OnHide != null ) {
			OnHide( this );
		}
	}

	protected void DispatchNextEvent()
	{
		if ( OnNext != null ) {
			OnNext( this );
		}
	}
}
