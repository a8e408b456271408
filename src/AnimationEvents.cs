using System;
using UnityEngine;

/// <summary>
/// Sits on the animated objects (the eye, the energon particles). Their animation clips call
/// FireAnimationEvent, and every event is raised on Instance, so listeners subscribe in one place.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
	public enum Type
	{
		EyeScan_Half_Mid,
		EyeScan_Full_Mid,
		EyeScan_Full_Complete,
		EnergonAnimationComplete
	}

	public delegate void AnimationEventHandler(Type type);
	public event AnimationEventHandler OnAnimationEvent;

	/// <summary>
	/// The first one that woke and is still alive.
	/// </summary>
	public static AnimationEvents Instance { get; private set; }

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Called by the animation clips with the name of a Type member.
	/// </summary>
	public void FireAnimationEvent(string type)
	{
		Type eventType = (Type)Enum.Parse(typeof(Type), type);
		if (Instance != null && Instance.OnAnimationEvent != null)
		{
			Instance.OnAnimationEvent(eventType);
		}
	}
}
