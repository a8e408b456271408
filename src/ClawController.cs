using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the large, medium and small claw animators through their "State" parameter.
/// </summary>
public class ClawController : MonoBehaviour
{
	private const string PARAMETER_STATE = "State";

	public Animator _largeClaw;
	public Animator _mediumClaw;
	public Animator _smallClaw;

	public static ClawController Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Each claw gets its state once its own delay has passed.
	/// </summary>
	public void SetClawStates(int largeState, float largeDelay, int mediumState, float mediumDelay, int smallState, float smallDelay)
	{
		StartCoroutine(SetState(_largeClaw, largeState, largeDelay));
		StartCoroutine(SetState(_mediumClaw, mediumState, mediumDelay));
		StartCoroutine(SetState(_smallClaw, smallState, smallDelay));
	}

	private IEnumerator SetState(Animator claw, int state, float delay)
	{
		yield return new WaitForSeconds(delay);
		claw.SetInteger(PARAMETER_STATE, state);
	}
}
