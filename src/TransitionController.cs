/*
 * Drives the blade and eye Animators that play screen transitions, reached through a static
 * Instance set in Awake. SetAnimationState does nothing if no instance exists yet or if the state
 * is State.Null. Otherwise it applies the state at once, or waits in a coroutine for the given
 * delay first. Applying a state sets the animators' State integer and Play Trigger, choosing which
 * animators by the enum range the state falls in, then plays the optional sound clip.
 */
using System.Collections;
using UnityEngine;

public class TransitionController : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake to whichever instance woke last, so with more than one in a scene the last
	/// Awake wins.
	/// </summary>
	public static TransitionController Instance { get; private set; }
	
	public Animator _eyeAnimator;
	public Animator _bladeAnimator;
	
	public Animator _gridAnimator;
	
	private const string PARAMETER_STATE = "State";
	private const string PARAMETER_TRIGGER = "Play Trigger";
	
	public GameObject _energonParticleAnimation;
	
	/// <summary>
	/// The numeric values matter: ChangeAnimationState picks animators by comparing a state with
	/// Eye_FullScan and Eye_Idle1, and sends the value, or an offset of it, to the Animator.
	/// </summary>
	public enum State : int
	{
		Null = -1,
		
		Intro = 0,
		
		Blade_Pos1 = 1,
		Blade_Pos2 = 2,
		Blade_Pos3 = 3,
		Blade_Pos4 = 4,
		Blade_Pos5 = 5,
		
		Eye_FullScan = 6,
		Eye_HalfScan = 7,
		
		Eye_Idle1 = 8,
		Eye_Ambient1 = 9,
		Eye_Ambient2 = 10,
		Eye_Ambient3 = 11,
		Eye_Ambient4 = 12,
		Eye_Ambient5 = 13
		
	}

    void Awake () 
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public static void SetAnimationState (State state, float delay = 0f, AudioClip soundClip = null)
	{
        Debug.Log("TransitionController setAnimationState: " + state);
		if(Instance != null)
		{
			Instance.InternalSetAnimationState(state, delay, soundClip);
		}
	}
	
	private void InternalSetAnimationState (State state, float delay = 0f, AudioClip soundClip = null)
	{
        Debug.Log("TransitionController InternalSetAnimationState: " + state);
		if(state == State.Null) return;
		
		// A delay of zero or less applies the state in this frame. A positive delay uses the
		// coroutine overload, which needs this component's GameObject to be active in order to
		// run.
		if(delay > 0f)
		{
			StartCoroutine( ChangeAnimationState(state, delay, soundClip) );
		}
		else ChangeAnimationState(state, soundClip);
		
	}
	
	private IEnumerator ChangeAnimationState (State state, float seconds, AudioClip soundClip = null)
	{
        Debug.Log("TransitionController ChangeAnimationState: " + state);
		yield return new WaitForSeconds(seconds);
		
		ChangeAnimationState(state, soundClip);
		
		yield break;
	}
	
	private void ChangeAnimationState (State state, AudioClip soundClip = null)
	{
        Debug.Log("TransitionController ChangeAnimationState2: " + state);
        if (state == State.Intro)
        {
            _bladeAnimator.SetTrigger(PARAMETER_TRIGGER);
            _bladeAnimator.SetInteger(PARAMETER_STATE, (int)state);

            _eyeAnimator.SetTrigger(PARAMETER_TRIGGER);
            _eyeAnimator.SetInteger(PARAMETER_STATE, (int)state);
        }
        else if (state < State.Eye_FullScan) // blades
		{
            _bladeAnimator.SetTrigger(PARAMETER_TRIGGER);
            _bladeAnimator.SetInteger(PARAMETER_STATE, (int)state);

            _eyeAnimator.SetTrigger(PARAMETER_TRIGGER);
            _eyeAnimator.SetInteger(PARAMETER_STATE, (int)state);
		}
		else if(state > State.Eye_Idle1)// ambient
		{	
			_eyeAnimator.SetInteger(PARAMETER_STATE,  state - State.Eye_Idle1 );
			_eyeAnimator.SetTrigger(PARAMETER_TRIGGER);
			
		}
		else // eye
		{
			_eyeAnimator.SetInteger(PARAMETER_STATE, (int)state );
			_eyeAnimator.SetTrigger(PARAMETER_TRIGGER);
		}
		
		if(soundClip != null) 
		{
			AudioManager.PlayOneShot(soundClip);
		}
	}
	
	public void ShowEnergonAnimation(AudioClip rewardSound)
	{
		_energonParticleAnimation.SetActive(true);
		AudioManager.PlayOneShot(rewardSound);
	}
}
