/*
 * Loads numbered localized intro texts into a progressing text box and keeps the next button
 * disabled until the box reports it is complete.
 */
using System.Collections.Generic;

public class IntroduceIntroController : IntroSection
{
	public UIButton nextButton;

	public ProgressingTextBox textBox;

	private void Start()
	{
		EventDelegate.Add(nextButton.onClick, OnNextClick);
		nextButton.isEnabled = false;

		List<string> texts = new List<string>();

		string key = string.Empty;
		string localizedString = string.Empty;

		int i = 1;
		do
		{
			// Keys run Intro.Introduction1, 2 and so on, until Localize returns the key unchanged,
			// which counts as missing. If keys 1 to 3 exist, the loop stops at 4 with three texts.
			// A gap ends the loop, so later numbers are dropped.
			key = string.Format("Intro.Introduction{0}", i);
			localizedString = Localization.Localize(key);
			if (localizedString != key)
			{
				texts.Add(localizedString);
			}

			i++;
		} while(localizedString != key);
		
		textBox.Init(texts);
	}

	private void Update()
	{
		// This only ever enables the button. Once enabled, it stays enabled.
		if(textBox.IsComplete && !nextButton.isEnabled)
		{
			nextButton.isEnabled = true;
		}
	}

	public void OnNextClick()
	{
		EventDelegate.Remove(nextButton.onClick, OnNextClick);
		DispatchNextEvent();

		TrackingUtilWrapper.trackNextButtonInteraction(TrackingUtilWrapper.LINKID_NEXT, TrackingUtilWrapper.PAGE_TUTORIAL);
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
