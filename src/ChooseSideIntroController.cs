/*
 * Lets the player pick a faction with two toggles and keeps the next button disabled until one is
 * switched on. A toggle change records the faction and plays a sound. Clicking next dispatches the
 * chosen faction and the next event, then reports the choice as a tracked interaction. Hide
 * unhooks the toggle listeners before deactivating and dispatching the hidden event.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseSideIntroController : IntroSection
{
	public UIToggle autobotToggle;
	public UIToggle decepticonToggle;
	public UIButton nextButton;
	public AudioClip selectFactionSound;

	private Data.Faction _faction;

	private void Start()
	{
		nextButton.isEnabled = false;

		EventDelegate.Add(decepticonToggle.onChange, OnToggleChange);
		EventDelegate.Add(autobotToggle.onChange, OnToggleChange);
		EventDelegate.Add(nextButton.onClick, OnNextClick);
	}

	private void OnNextClick()
	{
		// Removing the handler first means later clicks do nothing, so the change and next events
		// fire only once.
		EventDelegate.Remove(nextButton.onClick, OnNextClick);
		
		DispatchChangeEvent(_faction);
		DispatchNextEvent();

		// If _faction matches neither value, the tracked label stays empty.
		string faction = string.Empty;
		if (_faction == Data.Faction.Autobot) { faction = "Autobot"; }
		else if (_faction == Data.Faction.Decepticon) { faction = "Decepticon"; }
		TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_CHOOSE_A_FACTION, TrackingUtilWrapper.PAGE_TUTORIAL, faction, string.Empty);
	}

	private void OnToggleChange()
	{
		// onChange also fires for a toggle turning off, so only the toggle being switched on
		// updates the faction.
		if(UIToggle.current.value)
		{
			// Any toggle other than autobotToggle counts as Decepticon.
			_faction = UIToggle.current == autobotToggle ? Data.Faction.Autobot : Data.Faction.Decepticon;
			nextButton.isEnabled = true;
			AudioManager.PlayOneShot(selectFactionSound);
		}
	}

	public override void Show()
	{
		gameObject.SetActive(true);
	}

	public override void Hide()
	{
		EventDelegate.Remove(decepticonToggle.onChange, OnToggleChange);
		EventDelegate.Remove(autobotToggle.onChange, OnToggleChange);
		gameObject.SetActive(false);
		DispatchHiddenEvent();
	}
}
