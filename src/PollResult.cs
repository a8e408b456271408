/*
 * Shows the outcome of a poll mission: the full image of the chosen answer, plus the reward and a
 * correct-answer text on a black bar that slides in and out. Init starts the image load and puts
 * the bar off screen at once, then after one second animates it to the award position. When that
 * tween ends the labels appear, and after 3.5 more seconds the bar slides to the arrow position.
 * The next button dispatches a home event and flags energon to be shown.
 */
using UnityEngine;
using System;
using System.Collections;

public class PollResult : AbstractMissionSection {

	public GameObject _loader;
    public UITexture imageTexture;
	public UILabel rewardLabel;
	public UILabel correctLabel;
	public UIButton nextButton;
	public AudioClip buttonSound;

	/// <summary>
	/// Null is the default, so the first SetBarState call, with Off, is not skipped.
	/// </summary>
	private enum BarState {
		Null = 0,
		Off,
		Award,
		Arrow
	}

	private BarState _state;

	public Vector3 blackBarPositionShowAward;
	public Vector3 blackBarPositionShowArrow;
	public Vector3 blackBarPositionOffScreen;
	public GameObject blackBar;


	private Data.MissionData _data;

	private void Start(){
		Debug.Log ("Result Start");
		// On start the current panel is cast to a missions page, and its back button is disabled
		// for this section.
		MissionsPageController cont = MainSceneController.Instance.GetCurrentPanelController() as MissionsPageController;

		cont._backButton.isEnabled = false;
		cont.BackIsActive = false;
	}

	public override void Init(Data.MissionData data){
		_data = data;
		SetBarState(BarState.Off, false);

		// The reward string is parsed as an integer and shown with group separators; for example,
		// 1500 becomes 1,500 under an English culture.
		rewardLabel.text = int.Parse(data.Reward).ToString("n0");
		correctLabel.text = TextUtils.ProcessCharacters(data.CorrectCopy);

        if(data.Datasource == "resources")
        {
            Debug.LogError("TODO load image from resources");
        }
        else
        {
            _loader.SetActive(true);

            string imageUrl = _data.Answer0Images["full"] as string;

            string imageName = "answer_0_imagefull_" + _data.Id;
            
            // The index stored by the poll question picks which answer's full image and name to
            // load; any value other than 1 or 2 uses answer 0.
            if(DataManager.PollAnswerIndex == 1)
            {
                imageUrl = _data.Answer1Images["full"] as string;
                imageName = "answer_1_imagefull_" + _data.Id;
            }
            else if(DataManager.PollAnswerIndex == 2)
            {
                imageUrl = _data.Answer2Images["full"] as string;
                imageName = "answer_2_imagefull_" + _data.Id;
            }
            
            Debug.Log("imageUrl is "+imageUrl);
            
            ImageLoader loader = gameObject.AddComponent<ImageLoader>();
            loader.OnImageLoaded += HandleOnImageLoaded;

			loader.LoadImage(imageUrl, _data.Version, imageName);
            
            
        }

        StartCoroutine(SetStateWithDelay(BarState.Award, 1f, true));
		EnableButtons();
	}

	private IEnumerator SetStateWithDelay(BarState state, float delay, bool animated){
		yield return new WaitForSeconds(delay);
		SetBarState(state, animated);
	}

	private void SetBarState(BarState state, bool animated){
		Debug.Log ("SetBarState "+state);

		// Asking for the current state does nothing, so no extra tween or callback is started.
		if(state == _state) {
			return;
		}

		_state = state;

		bool showAward = false;
		Vector3 pos = Vector3.zero;

		switch(state){
		case BarState.Off:
			showAward = false;
			pos = blackBarPositionOffScreen;
			break;
		case BarState.Arrow:
			showAward = false;
			pos = blackBarPositionShowArrow;
			break;
		case BarState.Award:
			showAward = true;
			pos = blackBarPositionShowAward;
			break;
		}

		if(!animated) {
			rewardLabel.gameObject.SetActive(showAward);
			correctLabel.gameObject.SetActive(showAward);
			blackBar.transform.localPosition = pos;
		} else {
			// Moving away from the award state hides the labels at once; moving to it shows them
			// only when the tween ends.
			if(!showAward){
				rewardLabel.gameObject.SetActive(false);
				correctLabel.gameObject.SetActive(false);
			}

			TweenPosition tweenPos = TweenPosition.Begin(blackBar, 0.3f, pos);
			EventDelegate.Add(tweenPos.onFinished, HandleTweenComplete);
		}
	}

	private void HandleTweenComplete(){
		EventDelegate.Remove(UITweener.current.onFinished, HandleTweenComplete);

		if(_state == BarState.Award) {
			rewardLabel.gameObject.SetActive(true);
			correctLabel.gameObject.SetActive(true);
			StartCoroutine(SetStateWithDelay(BarState.Arrow, 3.5f, true));
		}
	}

	private void HandleOnImageLoaded(ImageLoader loader, Texture2D tex){
		loader.OnImageLoaded -= HandleOnImageLoaded;
		Destroy(loader);
		
		imageTexture.mainTexture = tex;

        HideLoader();

		string justification = "center";

		// Two specific mission Ids align the image right or left, and every other mission centres
		// it.
		if(_data.Id == "identity_weaponry_sword")
		{
			justification = "right";
		}
		else if(_data.Id == "identity_weaponry_stinger")
		{
			justification = "left";
		}

		ResizeImage(imageTexture, justification);
    }

	void OnDestroy () {
		try
		{
			// For the resources data source the texture is unloaded as an asset, otherwise it is
			// destroyed; any exception is logged as a warning and not rethrown.
			if(_data.Datasource == "resources")
			{
				Resources.UnloadAsset(imageTexture.mainTexture);
			}
			else
			{
				Destroy(imageTexture.mainTexture);
			}
		}
		catch(Exception e)
		{
			Debug.LogWarning("Can't destroy mission correct: " + e);
		}
	}

    private void HideLoader()
    {
        if(_loader.activeSelf)
        {
            _loader.SetActive(false);
        }
    }

	private void EnableButtons(){
		EventDelegate.Add(nextButton.onClick, HandleButtonClick);
	}
	
	private void DisableButtons(){
		EventDelegate.Remove(nextButton.onClick, HandleButtonClick);
	}
	
	private void HandleButtonClick(){
		// Detaching the handler first keeps a second click from dispatching again.
		DisableButtons();
         
		DataManager.ShowEnergon = true;
		DispatchEvent("home");
		AudioManager.PlayOneShot(buttonSound);
	}

}
