/*
 * Checks a player's start through the Play harness: the first intro screen, the menu reached after
 * the full intro, and a returning player's start from a saved folder. It also checks the locale
 * chosen from the device culture and the tracking counters kept across restarts. Results come from
 * the printed screen, the game's output and log, and the JSON files in the data folder.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>A new player starts, plays the intro to the main page, and comes back.</summary>
public class StartTests
{
	[Fact]
	public void NewPlayerSeesTheFirstIntroScreen()
	{
		using (Play play = new Play())
		{
			play.Run("wait 3");
			// With a new empty folder, after three seconds the screen holds only the intro's next
			// button.
			Assert.Equal("button nextButton\n", play.Screen().Replace("\r", ""));
		}
	}

	[Fact]
	public void IntroEndsOnTheMainPageWithTheSavedPlayer()
	{
		using (Play play = new Play())
		{
			play.PlayIntro();
			play.Run("tap _noButton", "wait 2");
			string screen = play.Screen();
			foreach (string button in new[] { "missions", "videos", "photos", "movieBios", "toys", "vote", "more" })
				Assert.Contains("button " + button + "\n", screen);
			Assert.Contains("label badgeCount: 3", screen);
			Assert.Contains("texture thumb", screen);
			Assert.Contains("label _autobotEnergonLabel: 0", screen);
			string user = play.File("data/userdata.json");
			Assert.Matches("\"username\":\"KR [A-Za-z]+ [A-Za-z]+\"", user);
			Assert.Contains("\"faction\":\"1\"", user);
			// Log holds what the game wrote to standard error, which Play redirects there.
			Assert.Contains("User Not Created", play.Log.ToString());
		}
	}

	[Fact]
	public void ReturningPlayerSkipsTheIntro()
	{
		string data = Play.PlayedFolder(side: "decepticonToggle");
		// Group 1 captures the saved name, which is checked later on the player page.
		string name = Regex.Match(File.ReadAllText(Path.Combine(data, "data/userdata.json")), "\"username\":\"([^\"]+)\"").Groups[1].Value;
		using (Play play = new Play(data))
		{
			play.Run("wait 0.2");
			// After only 0.2 seconds there is still no intro button, so the intro is skipped from
			// the very start.
			Assert.DoesNotContain("nextButton", play.Screen());
			play.Run("wait 4");
			Assert.Contains("[sound] scanSound", play.Output);
			Assert.Contains("HandleOnAnimationEvents: EyeScan_Full_Complete", play.Log.ToString());
			play.Run("tap _noButton", "wait 2", "tap _userNavButton", "wait 2");
			Assert.Contains("myName: " + name, play.Screen());
			Assert.Equal(Data.Faction.Decepticon, DataManager.User.Faction);
		}
	}

	[Theory]
	[InlineData("de-DE", "Missionen")]
	[InlineData("fr-CA", "Missions")]
	[InlineData("ja-JP", "Missions")]
	public void DeviceLocalePicksASupportedLocale(string device, string title)
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo(device);
		try
		{
			using (Play play = new Play())
			{
				play.Run("wait 1");
				// Japanese falls back to en_US, French Canadian maps to fr_FR, and German keeps
				// de_DE.
				string expected = device == "ja-JP" ? "en_US" : device == "fr-CA" ? "fr_FR" : "de_DE";
				Assert.Equal(expected, LocalizationSetup.instance.CurrentLocale);
				Assert.Equal(title, Localization.Localize("Missions.Title"));
			}
		}
		finally
		{
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void CountedStepsAreTrackedAndGoOnAfterARestart()
	{
		string data = Play.NewFolder();
		using (Play play = new Play(data))
		{
			string output = play.PlayIntro();
			// The first next tap of the intro is tracked with info1=1, and by the end the saved
			// count is 3.
			Assert.Contains("[track] interaction linkid=next section=intro info1=1", output);
			Assert.Contains("\"next_counter\":\"3\"", play.File("data/tracking.json"));
		}
		using (Play play = new Play(data))
		{
			play.Run("wait 4", "tap _noButton", "wait 2", "tap _settingsButton", "wait 2", "tap resetButton", "wait 1", "tap yesButton", "wait 3");
			Assert.Contains("\"reset_counter\":\"1\"", play.File("data/tracking.json"));
			// After the restart and the reset, the first next tap is tracked as info1=4, so the
			// count goes on from the saved 3 rather than starting over.
			Assert.Contains("info1=4", play.Run("tap nextButton"));
		}
	}
}
