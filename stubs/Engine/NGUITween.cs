// Stand-in for the NGUI toolkit's tweens: UITweener and TweenPosition, which move an object's local
// position over game time (in Update) and then run onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tweener whose onFinished is running.</summary>
	public static UITweener current;

	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float _elapsed;
	private bool _running;

	/// <summary>Applies the tween at factor 0 (start) to 1 (end).</summary>
	protected abstract void OnUpdate(float factor);

	/// <summary>Starts again from the beginning.</summary>
	protected void Restart()
	{
		_elapsed = 0f;
		_running = true;
	}

	protected void Update()
	{
		if (!_running) return;
		_elapsed += Time.deltaTime;
		float factor = duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;
		OnUpdate(factor);
		if (factor < 1f) return;
		_running = false;
		EventDelegate.Execute(onFinished, ref current, this);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}

	/// <summary>
	/// Tweens go's local position from where it is to pos over duration seconds, reusing the object's
	/// TweenPosition (so its onFinished list is kept).
	/// </summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = go.GetComponent<TweenPosition>();
		if (tween == null) tween = go.AddComponent<TweenPosition>();
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.duration = duration;
		tween.Restart();
		return tween;
	}
}
