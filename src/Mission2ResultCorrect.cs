/*
 * Shows the result screen for a correct answer. Init stores the mission data, snaps the black bar
 * off-screen, formats the reward and loads the "reveal" image, either from bundled resources or by
 * download. After one second it slides the bar to the award position. SetBarState,
 * HandleTweenComplete and SetStateWithDelay then form a chain: reaching Award reveals the labels
 * and schedules a move to Arrow 3.5 seconds later. The three buttons share one click handler that
 * unhooks all of them before dispatching home, toy or bio. OnDestroy releases the texture in the
 * way that matches how it was loaded.
 */
using UnityEngine;
using System.Collections;

public class Mission2ResultCorrect : AbstractMissionSection {
	
	public UILabel rewardLabel;
	public UILabel correctLabel;
	
	public GameObject _loader;
	
	public UITexture imageTexture;
	
	public UIButton nextButton;
	
	public UIButton toyButton;
	public UIButton bioButton;
	
	public AudioClip buttonSound;
	
	/// <summary>
	/// Null is the default value of _state, so the first SetBarState(Off) call in Init is not
	/// skipped as a repeat.
	/// </summary>
	private enum BarState
	{
		Null,
		Off,
		Award,
		Arrow
	};
	
	/// <summary>
	/// Set as soon as a state is requested, before any tween ends, so HandleTweenComplete sees the
	/// target state rather than the one being left.
	/// </summary>
	private BarState _state;
	
	public Vector3 blackBarPositionShowAward;
	public Vector3 blackBarPositionShowArrow;
	public Vector3 blackBarPositionOffScreen;	
	
	public GameObject blackBar;
	
	private Data.MissionData _data;
	
	/// <summary>
	/// Event names passed to DispatchEvent by HandleButtonClick.
	/// </summary>
	public static string TOY = "toy";
	public static string BIO = "bio";
	public static string HOME = "home";

    /// <summary>
    /// Turns off the missions page back button so this screen can't be left through it; assumes the
    /// current panel is a MissionsPageController, since the as cast yields null otherwise.
    /// </summary>
    void Start() {
        Debug.Log("Result Correct Start");
        MissionsPageController currentPanel = MainSceneController.Instance.GetCurrentPanelController() as MissionsPageController;
        currentPanel._backButton.isEnabled = false;
        currentPanel.BackIsActive = false;
    }

	public override void Init(Data.MissionData data) {
		_data = data;
		SetBarState(BarState.Off, false);

		// Reward is a numeric string; "n0" adds group separators and drops decimals, so "12500"
		// becomes "12,500" in an English culture; int.Parse throws on non-numeric text.
		rewardLabel.text = int.Parse(data.Reward).ToString ("n0");

		// Bundled resources load locally, so the spinner is hidden; downloads show it until
		// HandleOnImageLoaded hides it.
		if (data.Datasource == "resources")
		{
			HideLoader ();
			var loader = gameObject.AddComponent<ImageLoader>();
			loader.OnImageLoaded += HandleOnImageLoaded;
			loader.LoadResource (data.Images["reveal"] as string);
		}
		else
		{
			_loader.SetActive (true);
			var loader = gameObject.AddComponent<ImageLoader>();
			loader.OnImageLoaded += HandleOnImageLoaded;
			loader.LoadImage (data.Images["reveal"] as string, data.Version, data.GetImageName ("reveal"));
		}
		
		StartCoroutine (SetStateWithDelay (BarState.Award, 1f, true));
		
		EnableButtons ();
	}
	
	IEnumerator SetStateWithDelay (BarState state, float delay, bool animated)
	{
		yield return new WaitForSeconds (delay);
		SetBarState (state, animated);
	}

	/// <summary>
	/// Repeated requests for the current state return early. Without animation, the labels and bar
	/// change at once. With animation, the labels are hidden immediately when they should not show,
	/// but for Award they appear only after the 0.3 second tween finishes in HandleTweenComplete.
	/// </summary>
	void SetBarState (BarState state, bool animated)
	{
		Debug.Log ("SetBarState " + state);
		if (state == _state) {
			return;
		}
		
		_state = state;
		
		bool shouldShowLabels = false;
		Vector3 positionToGo = Vector3.zero;
		
		switch (state) {
		case BarState.Off:
			shouldShowLabels = false;
			positionToGo = blackBarPositionOffScreen;
			break;
		case BarState.Arrow:
			shouldShowLabels = false;
			positionToGo = blackBarPositionShowArrow;
			break;
		case BarState.Award:
			shouldShowLabels = true;
			positionToGo = blackBarPositionShowAward;
			break;
		}
		
		if (!animated) {
			rewardLabel.gameObject.SetActive (shouldShowLabels);
			correctLabel.gameObject.SetActive (shouldShowLabels);
			blackBar.transform.localPosition = positionToGo;
		} else {
			if (!shouldShowLabels) {
				rewardLabel.gameObject.SetActive (false);
				correctLabel.gameObject.SetActive (false);
			}
			
			EventDelegate.Add (TweenPosition.Begin (blackBar, 0.3f, positionToGo).onFinished, HandleTweenComplete);
		}
	}
	
	void HandleTweenComplete ()
	{
		EventDelegate.Remove (UITweener.current.onFinished, HandleTweenComplete);
		
		// Only a finished Award tween schedules a follow-up, so the bar runs Off, then Award, then
		// Arrow, and stops there.
		if (_state == BarState.Award) {
			rewardLabel.gameObject.SetActive (true);
			correctLabel.gameObject.SetActive (true);
			StartCoroutine (SetStateWithDelay (BarState.Arrow, 3.5f, true));
		}
	}

	/// <summary>
	/// Each load adds its own ImageLoader component, so the handler unhooks from it and destroys
	/// it.
	/// </summary>
	private void HandleOnImageLoaded (ImageLoader loader, Texture2D tex)
	{
		loader.OnImageLoaded -= HandleOnImageLoaded;
		
		Destroy (loader);
		imageTexture.mainTexture = tex;
		HideLoader ();
		string alignment = "center";
		// Two mission ids align the image right or left; every other id is centered.
		if (_data.Id == "identity_weaponry_sword")
		{
			alignment = "right";
		}
		else if (_data.Id == "identity_weaponry_stinger")
		{
			alignment = "left";
		}
		ResizeImage (imageTexture, alignment);
	}
	
	/// <summary>
	/// Resource textures are unloaded with Resources.UnloadAsset, while downloaded ones are
	/// destroyed as objects; any exception, such as _data still being null if Init never ran, is
	/// only logged.
	/// </summary>
	void OnDestroy ()
	{
		try
		{
			if (_data.Datasource == "resources")
			{
				Resources.UnloadAsset (imageTexture.mainTexture);
			}
			else
			{
				Destroy (imageTexture.mainTexture);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning ("Can't destroy mission correct: " + e);
		}
	}
	
	private void HideLoader ()
	{
		if (_loader.activeSelf) {
			_loader.SetActive (false);
		}
	}
	
	private void EnableButtons ()
	{
		EventDelegate.Add (nextButton.onClick, HandleButtonClick);
		EventDelegate.Add (toyButton.onClick, HandleButtonClick);
		EventDelegate.Add (bioButton.onClick, HandleButtonClick);
	}

	private void DisableButtons ()
	{
		EventDelegate.Remove (nextButton.onClick, HandleButtonClick);
		EventDelegate.Remove (toyButton.onClick, HandleButtonClick);
		EventDelegate.Remove (bioButton.onClick, HandleButtonClick);
	}

	/// <summary>
	/// All three buttons are unhooked first, so a second click can't dispatch again;
	/// UIButton.current identifies the sender, and next also sets ShowEnergon before dispatching
	/// HOME.
	/// </summary>
	private void HandleButtonClick ()
	{
		DisableButtons ();
		
		UIButton button = UIButton.current;
		if (button == nextButton) {
			DataManager.ShowEnergon = true;
			DispatchEvent (HOME);		
		} else if (button == toyButton) {
			DispatchEvent (TOY);
		} else if (button == bioButton) {
			DispatchEvent (BIO);
		}
		
		AudioManager.PlayOneShot (buttonSound);
	}
}
