/*
 * Applies the inspector-set states and delays to the three claws through ClawController. Each time
 * the component is enabled, a coroutine waits frame by frame until ClawController.Instance exists,
 * then passes all six values in one SetClawStates call.
 */
using System.Collections;
using UnityEngine;

public class SetClawState : MonoBehaviour 
{
	/// <summary>
	/// These maxima bound the inspector sliders below: 0 to 4 for the large and medium claw states,
	/// and 0 to 2 for the small one.
	/// </summary>
	private const int LARGE_CLAW_ANIMATION_MAX = 4;
	private const int MEDIUM_CLAW_ANIMATION_MAX = 4;
	private const int SMALL_CLAW_ANIMATION_MAX = 2;
		
	[System.Serializable]
	public class LargeClawVars
	{
		[Range(0, LARGE_CLAW_ANIMATION_MAX)]
		public int state;
		
		public float delay;
	};
	
	[System.Serializable]
	public class MediumClawVars
	{
		[Range(0, MEDIUM_CLAW_ANIMATION_MAX)]
		public int state;
		
		public float delay;
	};
	
	[System.Serializable]
	public class SmallClawVars
	{
		[Range(0, SMALL_CLAW_ANIMATION_MAX)]
		public int state;
		
		public float delay;
	};

	
	public LargeClawVars largeClaw;
	public MediumClawVars mediumClaw;
	public SmallClawVars smallClaw;
	
	
	void OnEnable()
	{
		StartCoroutine("SetStates");
	}

	IEnumerator SetStates()
	{
		while (ClawController.Instance == null)
		{
			yield return null;
		}

		ClawController.Instance.SetClawStates (largeClaw.state, largeClaw.delay, mediumClaw.state, mediumClaw.delay, smallClaw.state, smallClaw.delay);
	}

}
