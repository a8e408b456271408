/*
 * Drives the settings page over a data folder that has already been through the intro, in sessions
 * of the Play harness. Each test reaches the page through OpenSettings, then checks where it is by
 * two signs: the main scene's current panel name and the printed screen lines. Results are also
 * read from what the game printed (the [sound] and [url] lines) and from the JSON files it saved.
 * Tests that check persistence open a second Play over the same folder, which starts the game
 * fresh from the saved files.
 */
using System.Globalization;
using Xunit;

/// <summary>The settings page, its help and credits pages, the privacy link and the reset.</summary>
public class SettingsTests
{
	/// <summary>A returning player's start, to the main page's menu, then the settings page.</summary>
	static void OpenSettings(Play play)
	{
		// The four-second wait covers the returning player's start before _noButton is tapped, and
		// each two-second wait gives the next page time to open before the following tap.
		play.Run("wait 4", "tap _noButton", "wait 2", "tap _settingsButton", "wait 2");
	}

	/// <summary>
	/// A null panel name means the main scene reports no current panel, which is how the menu is
	/// told apart from a page; instantiated pages carry the "(Clone)" suffix.
	/// </summary>
	static string PanelName()
	{
		PageController panel = MainSceneController.Instance.GetCurrentPanelController();
		return panel == null ? null : panel.name;
	}

	static void AssertOnMenu(Play play)
	{
		Assert.Null(PanelName());
		string screen = play.Screen();
		// The trailing newline makes each check match a whole screen line, so a longer button name
		// that begins the same way does not pass.
		Assert.Contains("button missions\n", screen);
		Assert.Contains("button _settingsButton\n", screen);
		Assert.DoesNotContain("resetButton", screen);
	}

	static void AssertOnSettings(Play play)
	{
		Assert.Equal("Settings(Clone)", PanelName());
		Assert.Contains("button resetButton\n", play.Screen());
	}

	/// <summary>
	/// The defaults read 0.50 for music and 1.00 for effects; the effects volume then sets 0.3 as
	/// the level of the slide-in sound.
	/// </summary>
	[Fact]
	public void EachVolumeIsSavedUnderItsOwnKeyAndTheEffectsVolumeIsPlayed()
	{
		string data = Play.PlayedFolder();
		using (Play play = new Play(data))
		{
			OpenSettings(play);
			string screen = play.Screen();
			Assert.Contains("slider musicSlider 0.50\n", screen);
			Assert.Contains("slider effectsSlider 1.00\n", screen);
			// Music is set after effects, so if both used one key, both sliders would read back
			// 0.8 and the check below would fail.
			play.Run("slide effectsSlider 0.3", "slide musicSlider 0.8", "tap homeButton", "wait 2");
			Assert.Contains("[sound] slideInSound 0.3", play.Run("tap _userNavButton", "wait 1"));
		}
		using (Play play = new Play(data))
		{
			// The second session is a fresh start, so the scan sound playing at 0.3 shows the
			// effects volume was loaded from disk.
			Assert.Contains("[sound] scanSound 0.3", play.Run("wait 4"));
			play.Run("tap _noButton", "wait 2", "tap _settingsButton", "wait 2");
			Assert.Contains("slider musicSlider 0.80\nslider effectsSlider 0.30\n", play.Screen());
		}
	}

	[Fact]
	public void ResetAsksFirstThenStartsANewPlayerWhoseIntroCanBePlayedAgain()
	{
		using (Play play = new Play(Play.PlayedFolder()))
		{
			// This marker is checked before the reset so that its absence afterwards shows the
			// reset cleared the notifications.
			Assert.Contains("\"viewed\":\"true\"", play.File("data/notifications.json"));
			OpenSettings(play);
			play.Run("tap resetButton", "wait 1");
			Assert.Contains("button yesButton\n", play.Screen());

			// No closes the question and the page's buttons work again.
			play.Run("tap noButton", "wait 1");
			Assert.DoesNotContain("yesButton", play.Screen());
			// Help opening after No shows the page's buttons respond again.
			play.Run("tap helpButton", "wait 2");
			Assert.Equal("HelpPanel(Clone)", PanelName());
			play.Run("tap backButton", "wait 2");

			// Asked again, yes: the question's handlers did not stack, so one reset is counted.
			play.Run("tap resetButton", "wait 1", "tap yesButton", "wait 3");
			// Only the first intro screen's button remains. Carriage returns are stripped so the
			// exact comparison also holds with Windows line endings.
			Assert.Equal("button nextButton\n", play.Screen().Replace("\r", ""));
			Assert.Equal("", DataManager.User.UserName);
			Assert.Equal(Data.UserData.USERTYPE_NEW, DataManager.User.UserType);
			Assert.Contains("\"username\":\"\"", play.File("data/userdata.json"));
			Assert.DoesNotContain("\"viewed\":\"true\"", play.File("data/notifications.json"));
			// The counter is 1 even though the reset question was opened twice.
			Assert.Contains("\"reset_counter\":\"1\"", play.File("data/tracking.json"));

			// The intro plays through again, to the main page, with the new player saved.
			play.PlayIntro("decepticonToggle");
			string screen = play.Screen();
			Assert.Contains("button missions\n", screen);
			Assert.Contains("label _autobotEnergonLabel: 0\n", screen);
			Assert.Equal(Data.Faction.Decepticon, DataManager.User.Faction);
			Assert.Matches("\"username\":\"KR [A-Za-z]+ [A-Za-z]+\"", play.File("data/userdata.json"));
			// Decepticon is saved as faction "2", where the Autobot intro in StartTests saves "1".
			Assert.Contains("\"faction\":\"2\"", play.File("data/userdata.json"));
		}
	}

	[Fact]
	public void HelpAndCreditsOpenAndReturnByBackEscapeOrHome()
	{
		using (Play play = new Play(Play.PlayedFolder()))
		{
			OpenSettings(play);
			play.Run("tap helpButton", "wait 2");
			Assert.Equal("HelpPanel(Clone)", PanelName());
			// The exact comparison shows the help page has no buttons other than home and back.
			Assert.Equal("button homeButton\nbutton backButton\n", play.Screen().Replace("\r", ""));
			play.Run("tap backButton", "wait 2");
			AssertOnSettings(play);

			play.Run("tap creditsButton", "wait 2");
			Assert.Equal("Credits(Clone)", PanelName());
			play.Run("key escape", "wait 2");
			AssertOnSettings(play);

			play.Run("tap creditsButton", "wait 2", "tap homeButton", "wait 2");
			AssertOnMenu(play);
		}
	}

	[Fact]
	public void PrivacyPolicyAndUserAgreementAskThenOpenTheirLinkOfThePlayersLanguage()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		// The culture is set before the game starts, so the locale it picks, and so the link it
		// opens, follows it.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			using (Play play = new Play(Play.PlayedFolder()))
			{
				OpenSettings(play);
				play.Run("tap privacyPolicyButton", "wait 1");
				Assert.Contains("button yesButton\n", play.Screen());
				// Declining prints no [url] line and leaves the player on the settings page.
				Assert.DoesNotContain("[url]", play.Run("tap noButton", "wait 1"));
				AssertOnSettings(play);
				Assert.DoesNotContain("yesButton", play.Screen());

				string output = play.Run("tap privacyPolicyButton", "wait 1", "tap yesButton", "wait 1");
				Assert.Contains("[url] https://privacy.example/de_DE/", output);
				Assert.DoesNotContain("yesButton", play.Screen());
				output = play.Run("tap userAgreementButton", "wait 1", "tap yesButton", "wait 1");
				Assert.Contains("[url] https://agreement.example/de_DE/", output);
				// Credits still opens after both questions, so the closed dialogs left the page's
				// buttons working.
				play.Run("tap creditsButton", "wait 2");
				Assert.Equal("Credits(Clone)", PanelName());
			}
		}
		finally
		{
			// The culture is restored even when an assertion fails, so later tests start with the
			// culture they had before.
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void HomeBackAndEscapeLeaveSettingsForTheMenu()
	{
		using (Play play = new Play(Play.PlayedFolder()))
		{
			OpenSettings(play);
			play.Run("tap homeButton", "wait 2");
			AssertOnMenu(play);
			play.Run("tap _settingsButton", "wait 2", "tap backButton", "wait 2");
			AssertOnMenu(play);

			// Escape leaves even while the reset question is open, and the question is gone next time.
			play.Run("tap _settingsButton", "wait 2", "tap resetButton", "wait 1", "key escape", "wait 2");
			AssertOnMenu(play);
			play.Run("tap _settingsButton", "wait 2");
			AssertOnSettings(play);
			Assert.DoesNotContain("yesButton", play.Screen());
			// The saved name still starts with the initials, so leaving by escape did not carry
			// out the reset.
			Assert.Contains("\"username\":\"KR", play.File("data/userdata.json"));
		}
	}
}
