using UnityEngine;

/// <summary>
/// Shows the correct-answer screen with reward, title, copy and the "correct" image, always
/// downloaded under the cache name "correct_" plus the mission id. The toy and bio click handler
/// only logs which button was pressed and dispatches nothing.
/// </summary>
public class Mission2Section4 : AbstractMissionSection {

    public UILabel rewardLabel;
	public UILabel titleLabel;
	public UILabel copyLabel;
	
	public UITexture imageTexture;
	
	public UIButton toyButton;
	public UIButton bioButton;
	
	public override void Init (Data.MissionData data)
	{
		Debug.Log ("Section 4 Init");
		// Same "n0" formatting as the reward on other screens; int.Parse throws if Reward is not
		// numeric.
		rewardLabel.text = int.Parse(data.Reward).ToString ("n0");
		titleLabel.text = TextUtils.ProcessCharacters(data.CorrectTitle);
		copyLabel.text = TextUtils.ProcessCharacters(data.CorrectCopy);
		var loader = gameObject.AddComponent<ImageLoader> ();
		loader.OnImageLoaded += HandleOnImageLoaded;
		loader.LoadImage (data.Images["correct"] as string, data.Version, "correct_" + data.Id);
	}
	
	/// <summary>
	/// No spinner is used here; the handler only unhooks, removes the loader component and fits the
	/// texture centered.
	/// </summary>
	private void HandleOnImageLoaded (ImageLoader loader, Texture2D tex)
	{
		Debug.Log ("Section 4 HandleOnImageLoaded");
		loader.OnImageLoaded -= HandleOnImageLoaded;
		
		
		Destroy(loader);
		imageTexture.mainTexture = tex;
		ResizeImage (imageTexture, "center");
	}
	
	private void EnableButtons ()
	{
		EventDelegate.Add (toyButton.onClick, HandleButtonClick);
		EventDelegate.Add (bioButton.onClick, HandleButtonClick);
	}

	private void DisableButtons ()
	{
		EventDelegate.Remove (toyButton.onClick, HandleButtonClick);
		EventDelegate.Remove (bioButton.onClick, HandleButtonClick);
	}

	/// <summary>
	/// Both buttons are unhooked before the sender is checked, so only the first click is logged.
	/// </summary>
	private void HandleButtonClick ()
	{
		DisableButtons ();
		
		UIButton button = UIButton.current;
		if (button == toyButton) {
			Debug.Log ("toy button clicked");
		} else if (button == bioButton) {
			Debug.Log ("bio button clicked");
		}
	}
}
