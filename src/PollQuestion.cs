/*
 * Sets up a poll question with up to three picture answers and reports which one the user picks.
 * The first Init builds three answer buttons from a prefab, sizes them to fit the scaled UI and
 * lays them out. It also starts a thumbnail load for each answer and fills in the captions and the
 * question text. A click stores the answer index in DataManager.PollAnswerIndex, where the result
 * section reads it, records tracking strings and raises the section's event. Click handlers are
 * attached and detached only through EnableButtons and DisableButtons.
 */
using UnityEngine;

public class PollQuestion : AbstractMissionSection {

	public UILabel textQuestion;
	public GameObject answerButtonPrefab;
	public AudioClip buttonSound;
    /// <summary>
    /// AddButtons sets these once; answerButton0 being null means the buttons have not been built
    /// yet.
    /// </summary>
    private PollAnswerButton answerButton0;
    private PollAnswerButton answerButton1;
    private PollAnswerButton answerButton2;

	private Data.MissionData _data;
	/// <summary>
	/// The click handler for the chosen answer fills both tracking strings, and NextStep reads
	/// them.
	/// </summary>
	private string trackingString;
    private string trackingAnswerString;

    public override void Init(Data.MissionData data){
        
        _data = data;

        if(data.Datasource == "resources")
        {
            Debug.LogError("TODO from resources");
            return;
        }

        // Buttons are built only on the first Init; later calls only replace _data, which the
        // click handlers then read.
        if(answerButton0 == null)
        {
            AddButtons();
        }

		_data = data;
	}

    private void AddButtons()
    {
        int buttonsY = -45; 

        //calculate button size
        Vector2 dims = DataManager.Instance.GetScaledUIDimensions();
        // Width is a third of the scaled width less 40, capped at 352. For example, a width of
        // 1100 gives round(1060/3) = 353, which is capped to 352.
        float buttonWidth = Mathf.Round( (dims.x-40)/3 );
        if (buttonWidth > 352){
            buttonWidth = 352;
        }
        float ratio = 434f/352f;
        // Height keeps the 434:352 proportion, so a 352-wide button is 434 high.
        float buttonHeight = buttonWidth * ratio;
        
        float maxButtonHeight = dims.y - 78 - 78 - 90 - 10 - 10 - 10;
        
        // If that height does not fit the scaled height less the fixed margins, the height is cut
        // to fit and the width shrinks to keep the proportion. For example, a scaled height of 700
        // leaves 424, so a 352x434 button becomes about 344x424.
        if (maxButtonHeight < buttonHeight){
            buttonHeight = maxButtonHeight;
            buttonWidth = buttonHeight / ratio;
        }
        
        //answer 0
        GameObject answer0 = NGUITools.AddChild(gameObject, answerButtonPrefab);
        answerButton0 = answer0.GetComponent<PollAnswerButton>();
        
        Vector3 pos0 = answer0.transform.localPosition;
		// Answer 0 sits one button width plus 10 left of centre, answer 1 sits at centre, and
		// answer 2 mirrors answer 0 on the right. For example, width 300 gives x = -310, 0 and
		// 310.
		pos0.x = Mathf.Round(0 - (buttonWidth*1) - 10);
        pos0.y = buttonsY;
        answer0.transform.localPosition = pos0;
        
        UIWidget widget0 = answer0.GetComponent<UIWidget>();
        if (widget0 != null){
            widget0.width =  Mathf.RoundToInt(buttonWidth);
            widget0.height = Mathf.RoundToInt(buttonHeight);
        }
        
        //answer 1
        GameObject answer1 = NGUITools.AddChild(gameObject, answerButtonPrefab);
        answerButton1 = answer1.GetComponent<PollAnswerButton>();
        
        Vector3 pos1 = answer1.transform.localPosition;
        pos1.x = 0;
        pos1.y = buttonsY;
        answer1.transform.localPosition = pos1;
        
        UIWidget widget1 = answer1.GetComponent<UIWidget>();
        if (widget1 != null){
            widget1.width =  Mathf.RoundToInt(buttonWidth);
            widget1.height = Mathf.RoundToInt(buttonHeight);
        }

        //answer 2
        GameObject answer2 = NGUITools.AddChild(gameObject, answerButtonPrefab);
        answerButton2 = answer2.GetComponent<PollAnswerButton>();
        
        Vector3 pos2 = answer2.transform.localPosition;
		pos2.x = Mathf.RoundToInt((buttonWidth*1) + 10);
        pos2.y = buttonsY;
         answer2.transform.localPosition = pos2;
        
        UIWidget widget2 = answer2.GetComponent<UIWidget>();
        if (widget2 != null){
            widget2.width =  Mathf.RoundToInt(buttonWidth);
            widget2.height = Mathf.RoundToInt(buttonHeight);
        }
        
        // With two answers the first two buttons move to either side of centre, for example -160
        // and 160 for width 300, and answer 2 keeps its place. Answers[2] is only read when the
        // array length is not 2.
        if (_data.Answers.Length == 2 || string.IsNullOrEmpty(_data.Answers[2])){
            Debug.Log("2 ANSWER OFFSETS!");
            //only two:
            pos0 = answer0.transform.localPosition;
            pos0.x = Mathf.Round(0 - buttonWidth*0.5f - 10);
			answer0.transform.localPosition = pos0;
            
            pos1 = answer1.transform.localPosition;
            pos1.x = Mathf.Round(0 + buttonWidth*0.5f + 10);
            answer1.transform.localPosition = pos1;
        }

        

        if(_data.Datasource == "resources")
        {
            Debug.LogError("TODO from resources");
        }
        else
        {
            // Each answer with a thumb URL gets its own ImageLoader component, and its loader
            // object shows until the image arrives. A null or empty URL hides that answer's button
            // instead. The name passed combines the answer index and the mission Id.
            string image0Url = _data.Answer0Images["thumb"] as string;
            if (string.IsNullOrEmpty(image0Url)){
                answerButton0.answerButton.gameObject.SetActive(false);
            }else{
                answerButton0.loader.SetActive(true);
                ImageLoader loader0 = gameObject.AddComponent<ImageLoader>();
                loader0.OnImageLoaded += HandleAnswer0ImageLoaded;
			    loader0.LoadImage(image0Url, _data.Version, "answer_0_imagethumb_"+_data.Id);
            }
            
            string image1Url = _data.Answer1Images["thumb"] as string;
            if (string.IsNullOrEmpty(image1Url)){
                answerButton1.answerButton.gameObject.SetActive(false);
            }else{
                answerButton1.loader.SetActive(true);
                ImageLoader loader1 = gameObject.AddComponent<ImageLoader>();
                loader1.OnImageLoaded += HandleAnswer1ImageLoaded;
			    loader1.LoadImage(image1Url, _data.Version, "answer_1_imagethumb_"+_data.Id);
            }

            string image2Url = _data.Answer2Images["thumb"] as string;
            if (string.IsNullOrEmpty(image2Url)){
                answerButton2.answerButton.gameObject.SetActive(false);
            }else{
                answerButton2.loader.SetActive(true);
                ImageLoader loader2 = gameObject.AddComponent<ImageLoader>();
                loader2.OnImageLoaded += HandleAnswer2ImageLoaded;
			    loader2.LoadImage(image2Url, _data.Version, "answer_2_imagethumb_"+_data.Id);
            }
        }
        
        // Each caption is filled only when its answer exists and is not empty; otherwise it is
        // cleared.
        if (_data.Answers.Length >= 1){
            string answer0Text = _data.Answers[0];
            if (string.IsNullOrEmpty(answer0Text)){
                answerButton0.answerCaption.text = string.Empty;
            }else{
                answerButton0.answerCaption.text = TextUtils.ProcessCharacters(answer0Text);
            }
        }else{
            answerButton0.answerCaption.text = string.Empty;
        }
        
        if (_data.Answers.Length >= 2){
            string answer1Text = _data.Answers[1];
            if (string.IsNullOrEmpty(answer1Text)){
                answerButton1.answerCaption.text = string.Empty;
            }else{
                answerButton1.answerCaption.text = TextUtils.ProcessCharacters(answer1Text);
            }
        }else{
            answerButton1.answerCaption.text = string.Empty;
        }
        
        if (_data.Answers.Length >= 3){
            string answer2Text = _data.Answers[2];
            if (string.IsNullOrEmpty(answer2Text)){
                answerButton2.answerCaption.text = string.Empty;
            }else{
                answerButton2.answerCaption.text = TextUtils.ProcessCharacters(answer2Text);
            }
        }else{
            answerButton2.answerCaption.text = string.Empty;
        }
        
        textQuestion.text = TextUtils.ProcessCharacters(_data.Copy);
    }

    private void HandleAnswer0ImageLoaded(ImageLoader loader, Texture2D tex)
    {
        Debug.Log("HandleAnswer0ImageLoaded");
        
        // The handler unsubscribes and destroys its own loader component, so each load sets its
        // texture once.
        loader.OnImageLoaded -= HandleAnswer0ImageLoaded;
        
        answerButton0.imageTexture.mainTexture = tex;
        Destroy(loader);

        if(answerButton0.loader.activeSelf)
        {
            answerButton0.loader.SetActive(false);
        }
    }
    
    private void HandleAnswer1ImageLoaded(ImageLoader loader, Texture2D tex)
    {
        loader.OnImageLoaded -= HandleAnswer1ImageLoaded;
        
        answerButton1.imageTexture.mainTexture = tex;
        Destroy(loader);

        if(answerButton1.loader.activeSelf)
        {
            answerButton1.loader.SetActive(false);
        }
    }

    private void HandleAnswer2ImageLoaded(ImageLoader loader, Texture2D tex)
    {
        loader.OnImageLoaded -= HandleAnswer2ImageLoaded;
        
        answerButton2.imageTexture.mainTexture = tex;
        Destroy(loader);

        if(answerButton2.loader.activeSelf)
        {
            answerButton2.loader.SetActive(false);
        }
    }
    
    public void EnableButtons()
    {
        Debug.Log("EnableButtons!");
        // Each button has its own handler, so the index is known without checking
        // UIButton.current.
        EventDelegate.Add(answerButton0.answerButton.onClick, HandleButton0Click);
        EventDelegate.Add(answerButton1.answerButton.onClick, HandleButton1Click);
        EventDelegate.Add(answerButton2.answerButton.onClick, HandleButton2Click);
    }
    
    public void DisableButtons()
    {
        Debug.Log("DisableButtons!");
        EventDelegate.Remove(answerButton0.answerButton.onClick, HandleButton0Click);
        EventDelegate.Remove(answerButton1.answerButton.onClick, HandleButton1Click);
        EventDelegate.Remove(answerButton2.answerButton.onClick, HandleButton2Click);
    }
    
    private void HandleButton0Click()
    {
        // The chosen index is stored for the result section, which uses it to pick that answer's
        // full image.
        DataManager.PollAnswerIndex = 0;
        
        // The combined tracking string is the mission tracking Id, a colon and the answer's
        // tracking Id.
        trackingString = _data.TrackingId + ":" + _data.TrackingAnswer0Id;
        trackingAnswerString = _data.TrackingAnswer0Id;

        NextStep();
    }
    
    
    private void HandleButton1Click()
    {
        DataManager.PollAnswerIndex = 1;
        
        trackingString = _data.TrackingId + ":" + _data.TrackingAnswer1Id;
        trackingAnswerString = _data.TrackingAnswer1Id;

        NextStep();
    }

    private void HandleButton2Click()
    {
        DataManager.PollAnswerIndex = 2;
        
        trackingString = _data.TrackingId + ":" + _data.TrackingAnswer2Id;
        trackingAnswerString = _data.TrackingAnswer2Id;

        NextStep();
    }

    private void NextStep()
    {
        // The section's event is dispatched with no argument, before the sound and the three
        // tracking calls.
        DispatchEvent(null);
        
        AudioManager.PlayOneShot(buttonSound);
        
        // Tracking uses the strings the click handler just set, so NextStep must follow one of
        // those handlers.
        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_PRIME_VOTE, TrackingUtilWrapper.PAGE_VOTE_MISSIONS, trackingString, "");
		TrackingUtilWrapper.trackVotingInteraction(TrackingUtilWrapper.LINKID_VOTE_COUNT, TrackingUtilWrapper.PAGE_VOTE_MISSIONS);
		TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_VOTE_ANSWER, TrackingUtilWrapper.PAGE_VOTE_MISSIONS, trackingAnswerString, "");
    }


}
