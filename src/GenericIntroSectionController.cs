/*
 * A plain intro page with only a next button. One click dispatches the next event and tracks it.
 * Hide deactivates the page and dispatches the hidden event.
 */
using UnityEngine;

public class GenericIntroSectionController : IntroSection
{
	public UIButton nextButton;

	private void Start()
	{
		EventDelegate.Add(nextButton.onClick, OnClick);
	}

	private void OnClick()
	{
		EventDelegate.Remove(nextButton.onClick, OnClick);
		DispatchNextEvent();

		TrackingUtilWrapper.trackNextButtonInteraction(TrackingUtilWrapper.LINKID_NEXT, TrackingUtilWrapper.PAGE_INTRO);
	}

	private void Update()
	{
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
