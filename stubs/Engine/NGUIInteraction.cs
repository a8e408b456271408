// Stand-in for the NGUI toolkit's interaction parts: EventDelegate lists, UIButton, UIToggle,
// UIProgressBar/UISlider and UIEventListener. Touches arrive as messages by name, as Unity sends
// them: OnPress(bool) and OnClick() (GameObject.SendMessage).
using System.Collections.Generic;
using UnityEngine;

/// <summary>One entry of a callback list (onClick, onChange, onFinished).</summary>
public class EventDelegate
{
	public delegate void Callback();

	private Callback _callback;

	public EventDelegate(Callback callback)
	{
		_callback = callback;
	}

	public void Execute()
	{
		if (_callback != null) _callback();
	}

	private bool Matches(Callback callback)
	{
		return _callback != null && callback != null && _callback.Target == callback.Target && _callback.Method == callback.Method;
	}

	/// <summary>Adds the callback unless the same target and method are already in the list.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate del in list)
		{
			if (del.Matches(callback)) return del;
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	/// <summary>Removes the entry with the callback's target and method (a new delegate of the same method matches).</summary>
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Matches(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs the entries present at the start, over a copy, so a callback may remove itself or others;
	/// an entry removed by an earlier callback is skipped.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (list.Contains(del)) del.Execute();
		}
	}

	/// <summary>Executes the list with the sender as its class's `current` (UIButton.current, ...) meanwhile.</summary>
	internal static void Execute<T>(List<EventDelegate> list, ref T current, T sender)
	{
		T previous = current;
		current = sender;
		Execute(list);
		current = previous;
	}
}

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	private bool _isEnabled = true;

	/// <summary>A disabled button ignores clicks.</summary>
	public bool isEnabled
	{
		get { return _isEnabled; }
		set
		{
			_isEnabled = value;
			UpdateColor(value, false);
		}
	}

	/// <summary>Whether it shows the enabled or the disabled colour (nothing is drawn).</summary>
	public bool showsEnabled { get; private set; } = true;

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		showsEnabled = shouldBeEnabled;
	}

	/// <summary>The click message: runs onClick with current set, unless disabled.</summary>
	public void OnClick()
	{
		if (!_isEnabled) return;
		EventDelegate.Execute(onClick, ref current, this);
	}
}

public class UIToggle : MonoBehaviour
{
	/// <summary>Enabled toggles; a group is looked up among them.</summary>
	private static List<UIToggle> _list = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles sharing a non-zero group: turning one on turns the others off.</summary>
	public int group;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool _value;

	public bool value
	{
		get { return _value; }
		set { Set(value); }
	}

	private void Set(bool state)
	{
		if (_value == state) return;
		if (state && group != 0)
		{
			foreach (UIToggle other in _list.ToArray())
			{
				if (other != this && other.group == group) other.Set(false);
			}
		}
		_value = state;
		EventDelegate.Execute(onChange, ref current, this);
	}

	protected void OnEnable()
	{
		_list.Add(this);
	}

	protected void OnDisable()
	{
		_list.Remove(this);
	}

	/// <summary>The click message: a grouped toggle turns on, a lone one flips.</summary>
	public void OnClick()
	{
		value = group != 0 || !_value;
	}
}

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float _value = 1f;

	/// <summary>0 to 1; a change runs onChange with current set.</summary>
	public float value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == _value) return;
			_value = v;
			EventDelegate.Execute(onChange, ref current, this);
		}
	}
}

public class UISlider : UIProgressBar
{
}

/// <summary>Passes the press and click messages of its GameObject on to delegates.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	/// <summary>The object's listener, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	public void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	public void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}
}
