/*
 * Shows numbered localized mission texts in a progressing text box. Update keeps the mission
 * button enabled only while the box reports it is complete. Clicking the button dispatches the
 * next event once.
 */
using System.Collections.Generic;

public class MissionIntroController : IntroSection
{
	public UIButton missionButton;

	public ProgressingTextBox textBox;

	private void Awake()
	{
		// Disabling the button in Awake means it is off before Start and before the first Update.
		missionButton.isEnabled = false;
	}

	private void Start()
	{
		EventDelegate.Add(missionButton.onClick, OnMissionClick);

		List<string> texts = new List<string>();
		
		string key = string.Empty;
		string localizedString = string.Empty;
		
		int i = 1;
		do
		{
			// Uses the same stop rule as the introduction texts: the first key that Localize
			// returns unchanged ends the loop.
			key = string.Format("Intro.CollectEnergon{0}", i);
			localizedString = Localization.Localize(key);
			if (localizedString != key)
			{
				texts.Add(localizedString);
			}
			
			i++;
		} while(localizedString != key);

		// The check i <= 2 is true only when key 1 was already missing. There is then no text, so
		// the button is enabled straight away.
		if(i <= 2)
		{
			missionButton.isEnabled = true;
		}

		textBox.Init(texts);
	}

	private void Update()
	{
		if(textBox.IsComplete && !missionButton.isEnabled)
		{
			missionButton.isEnabled = true;
		}
		else if(!textBox.IsComplete && missionButton.isEnabled)
		{
			// IsComplete is false in this branch, so this disables the button while the text is
			// still progressing.
			missionButton.isEnabled = textBox.IsComplete;
		}
	}

	private void OnMissionClick()
	{
		EventDelegate.Remove(missionButton.onClick, OnMissionClick);
		DispatchNextEvent();
	}

	public override void Show ()
	{
		gameObject.SetActive(true);
	}

	public override void Hide ()
	{
		gameObject.SetActive(false);
		DispatchHiddenEvent();
	}
}
