/*
 * Plays the missions list, identity missions, polls, start prompts and the player panel through
 * Play. Each test checks the screen dump, the run output and the saved profile and prompt files,
 * plus the energon totals when a Backend is used. NewPlayer plays the intro for a folder and
 * declines the first prompt, and Home asserts the menu is back. Several tests reuse one data
 * folder across starts, so what one game saves decides what the next shows. Showing counts active
 * objects by name for sprites the dump leaves out.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The missions list, an identity mission, polls, prompts and the player panel.</summary>
public class MissionTests
{
	/// <summary>
	/// The Scout row stops at the locked label, so tests can append Play or Done.
	/// </summary>
	const string Scout = "button _missionSelectButtonPrefab(Clone)\nlabel _rewardLabel: 500\nlabel _missionNameLabel: Scout Sighted\nlabel _missionNumberLabel: Mission 1\nlabel _lockedLabel: ";
	const string ScoutPrompt = "label _txtLabel: A scout was sighted. Can you name it?";
	const string RaiderPrompt = "label _txtLabel: A raider was seen over the city. Name it and earn energon!";
	/// <summary>
	/// Goes from a mission's intro page to its question with two next taps, waiting two seconds
	/// after each.
	/// </summary>
	static readonly string[] IdentityRun = { "tap nextButton", "wait 2", "tap nextButton", "wait 2" };

	/// <summary>A new player plays the intro and answers the first prompt "no": the menu shows.</summary>
	static Play NewPlayer(string data = null, string server = "http://127.0.0.1:9/", bool offline = true)
	{
		// PlayIntro runs the first-start intro, and the no tap dismisses the prompt that follows
		// it.
		Play play = new Play(data, server, offline);
		play.PlayIntro();
		play.Run("tap _noButton", "wait 2");
		return play;
	}

	static string Screen(Play play)
	{
		return play.Screen().Replace("\r", "");
	}

	/// <summary>How many active objects have this name (sprites and icons that show does not print).</summary>
	static int Showing(string name)
	{
		return Commands.Active().Count(g => g.name == name);
	}

	static string Home(Play play)
	{
		// Asserts that the menu's missions and user buttons show and returns the screen for
		// further checks.
		string screen = Screen(play);
		Assert.Contains("button missions\n", screen);
		Assert.Contains("button _userNavButton\n", screen);
		return screen;
	}

	[Fact]
	public void MissionListShowsEachMissionAndALockedOneCannotBeOpened()
	{
		using (Play play = NewPlayer())
		{
			play.Run("tap missions", "wait 2");
			string screen = Screen(play);
			Assert.StartsWith("label _titleLabel: Missions\nbutton _backButton\nbutton _homeButton\n", screen);
			// The first two missions are playable and the third is locked with a disabled button;
			// the two new indicators match the two unlocked missions.
			Assert.Contains(Scout + "Play\ntexture _textureHolder 4x4\n", screen);
			Assert.Contains("button _missionSelectButtonPrefab(Clone)\nlabel _rewardLabel: 750\nlabel _missionNameLabel: Medic Spotted\nlabel _missionNumberLabel: Mission 2\nlabel _lockedLabel: Play\ntexture _textureHolder 4x4\n", screen);
			Assert.Contains("button (disabled) _missionSelectButtonPrefab(Clone)\nlabel _rewardLabel: 1000\nlabel _missionNameLabel: Leader Found\nlabel _missionNumberLabel: Mission 3\nlabel _lockedLabel: Locked\ntexture _textureHolder 4x4\n", screen);
			Assert.Equal(2, Showing("_unlockedSprite"));
			Assert.Equal(1, Showing("_lockedSprite"));
			Assert.Equal(2, Showing("_newIndicatorSprite"));

			// Tapping the locked third mission logs no mission_select, leaves the screen as it was
			// and records no attempt.
			string output = play.Run("tap _missionSelectButtonPrefab(Clone) 3", "wait 2");
			Assert.DoesNotContain("mission_select", output);
			Assert.Equal(screen, Screen(play));
			Assert.Contains("\"missions_attempted\":{}", play.File("data/userdata.json"));
		}
	}

	[Fact]
	public void IdentityMissionWrongThenRightAnswerCreditsTheReward()
	{
		using (Play play = NewPlayer())
		{
			play.Run("tap missions", "wait 2", "tap _missionSelectButtonPrefab(Clone)", "wait 2");
			// The attempt is saved as soon as the mission opens, before any answer.
			Assert.Contains("\"missions_attempted\":{\"identity_scout\":\"true\"}", play.File("data/userdata.json"));
			Assert.Equal("label _titleLabel: Mission 1\nbutton _backButton\nbutton _homeButton\nbutton nextButton\n"
				+ "label copyLabel: A fast scout was seen near the old harbour.\\nLook at the evidence and name the scout.\n", Screen(play));
			play.Run("tap nextButton", "wait 2");
			Assert.Contains("texture imageTexture 8x6", Screen(play));
			play.Run("tap nextButton", "wait 2");
			string question = Screen(play);
			Assert.EndsWith("button button1\nbutton button2\nbutton button3\nlabel buttonLabel1: THE SCOUT\nlabel buttonLabel2: THE MEDIC\n"
				+ "label buttonLabel3: THE LEADER\nlabel questionLabel: Who is this scout?\n", question);

			// A wrong answer plays incorrectSound, shows a page with only next, and leaves energon
			// at 0; next brings back the identical question.
			Assert.Contains("[sound] incorrectSound", play.Run("tap button2", "wait 2"));
			Assert.Equal("label _titleLabel: Mission 1\nbutton _backButton\nbutton _homeButton\nbutton nextButton\n", Screen(play));
			Assert.Contains("\"energon\":\"0\"", play.File("data/userdata.json"));
			play.Run("tap nextButton", "wait 2");
			Assert.Equal(question, Screen(play));

			// The right answer saves 500 energon and the completion at once, and the result page
			// disables back.
			Assert.Contains("[sound] correctSound", play.Run("tap button1", "wait 2"));
			string result = Screen(play);
			Assert.Contains("label rewardLabel: 500\n", result);
			Assert.Contains("button (disabled) _backButton\n", result);
			string user = play.File("data/userdata.json");
			Assert.Contains("\"energon\":\"500\"", user);
			Assert.Contains("\"missions_complete\":{\"identity_scout\":\"true\"}", user);

			// Next plays the reward sound over an energon-only screen; a second later the menu
			// shows behind it, and three seconds after that the overlay is gone.
			Assert.Contains("[sound] energonRewardSound", play.Run("tap nextButton", "wait 0.5"));
			Assert.Equal("label _energonAmountLabel: 500\n", Screen(play));
			play.Run("wait 1");
			Assert.Contains("label _energonAmountLabel: 500\n", Home(play));
			play.Run("wait 3");
			Assert.DoesNotContain("_energonAmountLabel", Home(play));
		}
	}

	[Fact]
	public void BackAndEscapeStepBackAndHomeLeaves()
	{
		using (Play play = NewPlayer())
		{
			play.Run("tap missions", "wait 2");
			string list = Screen(play);
			play.Run("tap _missionSelectButtonPrefab(Clone)", "wait 2", "tap _backButton", "wait 2");
			Assert.Equal(list, Screen(play));
			play.Run("tap _backButton", "wait 2");
			Home(play);

			play.Run("tap missions", "wait 2", "tap _missionSelectButtonPrefab(Clone) 2", "wait 2", "key escape", "wait 2");
			Assert.Contains("label _titleLabel: Missions\n", Screen(play));
			play.Run("key escape", "wait 2");
			Home(play);

			play.Run("tap missions", "wait 2", "tap _missionSelectButtonPrefab(Clone) 2", "wait 2", "tap _homeButton", "wait 2");
			Home(play);
		}
	}

	[Fact]
	public void ACompletedMissionShowsDoneAndIsNotCreditedAgain()
	{
		using (Play play = NewPlayer())
		{
			// The same mission is played and answered correctly twice.
			for (int i = 0; i < 2; i++)
			{
				play.Run("tap missions", "wait 2", "tap _missionSelectButtonPrefab(Clone)", "wait 2");
				play.Run(IdentityRun);
				play.Run("tap button1", "wait 2", "tap nextButton", "wait 5");
			}
			// Energon stays at 500 and the mission queue names identity_scout once, so the second
			// win is neither credited nor queued.
			string user = play.File("data/userdata.json");
			Assert.Contains("\"energon\":\"500\"", user);
			Assert.Single(Regex.Matches(play.File("data/missionqueue.json"), "identity_scout"));

			play.Run("tap missions", "wait 2");
			// The list marks the scout Done with its completed sprite, and the new indicators drop
			// from two to one.
			Assert.Contains(Scout + "Done\n", Screen(play));
			Assert.Equal(1, Showing("_completedSprite"));
			Assert.Equal(1, Showing("_newIndicatorSprite"));
		}
	}

	[Fact]
	public void PollsFromTheBackendAreListedPlayedAndCredited()
	{
		// Online with a reachable backend, the vote list comes from the backend's polls.
		using (Backend backend = new Backend())
		using (Play play = NewPlayer(null, backend.Url, false))
		{
			play.Run("tap vote", "wait 2");
			string list = Screen(play);
			Assert.StartsWith("label _titleLabel: Vote\n", list);
			Assert.Contains("label _rewardLabel: 250\nlabel _missionNameLabel: Favourite Fighter\nlabel _missionNumberLabel: Poll 1\nlabel _lockedLabel: Play\n", list);
			Assert.Contains("label _rewardLabel: 300\nlabel _missionNameLabel: Best Ride\nlabel _missionNumberLabel: Poll 2\nlabel _lockedLabel: Play\n", list);

			play.Run("tap _missionSelectButtonPrefab(Clone)", "wait 2");
			Assert.Contains("label copyLabel: Tell us who you would want at your side.\n", Screen(play));
			play.Run("tap nextButton", "wait 2");
			Assert.EndsWith("label textQuestion: Who is your favourite fighter?\n"
				+ "texture imageTexture 6x6\nlabel answerCaption: THE LEADER\nbutton answerButton\n"
				+ "texture imageTexture 6x6\nlabel answerCaption: THE SCOUT\nbutton answerButton\n"
				+ "texture imageTexture 6x6\nlabel answerCaption: THE MEDIC\nbutton answerButton\n", Screen(play));

			// The second answer button is logged as a vote_answer carrying that answer's id.
			Assert.Contains("vote_answer section=vote mission pages info1=scout", play.Run("tap answerButton 2", "wait 2"));
			string result = Screen(play);
			Assert.Contains("texture imageTexture 12x8\n", result);
			// A poll has no wrong answer: the result shows its reward and thanks, and the poll is
			// saved as complete.
			Assert.Contains("label rewardLabel: 250\nlabel correctLabel: Thanks for voting!\n", result);
			Assert.Contains("\"poll_missions_complete\":{\"poll_favourite\":\"true\"}", play.File("data/userdata.json"));

			// After the overlay, the menu shows 250 in the autobot total, and the backend holds
			// 250 for this player and for that total.
			play.Run("tap nextButton", "wait 0.5");
			Assert.Equal("label _energonAmountLabel: 250\n", Screen(play));
			play.Run("wait 4");
			Assert.Contains("label _autobotEnergonLabel: 250\n", Home(play));
			int id = int.Parse(Regex.Match(play.File("data/userdata.json"), "\"user_id\":\"(\\d+)\"").Groups[1].Value);
			Assert.Equal(250, backend.Server.UserEnergon(id));
			Assert.Equal(250, backend.Server.AutobotEnergon);
		}
	}

	[Fact]
	public void TwoAnswerPollIsLaidOutAsTwoAndAllDoneClosesTheVote()
	{
		using (Backend backend = new Backend())
		using (Play play = NewPlayer(null, backend.Url, false))
		{
			play.Run("tap vote", "wait 2", "tap _missionSelectButtonPrefab(Clone) 2", "wait 2", "tap nextButton", "wait 2");
			Assert.EndsWith("texture imageTexture 6x6\nlabel answerCaption: THE TRUCK\nbutton answerButton\n"
				+ "texture imageTexture 6x6\nlabel answerCaption: THE JET\nbutton answerButton\nlabel answerCaption: \n", Screen(play));
			// Three PollAnswerButton objects exist for two answers; the third has an empty
			// caption.
			PollAnswerButton[] answers = Commands.Active().Select(g => g.GetComponent<PollAnswerButton>()).Where(a => a != null).ToArray();
			Assert.Equal(3, answers.Length);
			float x0 = answers[0].transform.localPosition.x, x1 = answers[1].transform.localPosition.x;
			// The two answers mirror each other about x = 0, each half its width plus 10 from the
			// centre; a width of 200 would give ±110.
			Assert.True(x0 < 0 && x1 == -x0, x0 + " " + x1);
			Assert.Equal(Mathf.Round(answers[0].GetComponent<UIWidget>().width * 0.5f + 10), x1);

			// Poll 2 is answered first and listed as Done; poll 1 is then answered with its third
			// button, leaving none to play.
			play.Run("tap answerButton", "wait 2", "tap nextButton", "wait 5", "tap vote", "wait 2");
			Assert.Contains("label _lockedLabel: Done\n", Screen(play));
			play.Run("tap _missionSelectButtonPrefab(Clone)", "wait 2", "tap nextButton", "wait 2", "tap answerButton 3", "wait 2", "tap nextButton", "wait 5");

			play.Run("tap vote", "wait 2");
			// With every poll done, vote shows a closed page with a 12x8 image instead of the
			// list; continue, home and escape each lead back to the menu.
			Assert.Equal("button _homeButton\nbutton _continueButton\ntexture _imageTexture 12x8\n", Screen(play));
			play.Run("tap _continueButton", "wait 2");
			Home(play);
			play.Run("tap vote", "wait 2", "tap _homeButton", "wait 2");
			Home(play);
			// Escape leaves too; this fifth return to the main page brings the prompt back (one in five).
			play.Run("tap vote", "wait 2", "key escape", "wait 2");
			Assert.DoesNotContain("_continueButton", Screen(play));
			Assert.Contains(ScoutPrompt, Screen(play));
		}
	}

	[Fact]
	public void VoteIsOfflineWithoutConnectionOrPolls()
	{
		// The offline page differs from the all-done page only by its 4x4 image.
		const string offlinePage = "button _homeButton\nbutton _continueButton\ntexture _imageTexture 4x4\n";
		using (Play play = NewPlayer())
		{
			play.Run("tap vote", "wait 2");
			Assert.Equal(offlinePage, Screen(play));
			play.Run("tap _continueButton", "wait 2");
			Home(play);
			play.Run("tap vote", "wait 2", "key escape", "wait 2");
			Home(play);
		}
		// Online, but the backend cannot be reached: the bundled content has no polls.
		using (Play play = NewPlayer(offline: false))
		{
			// This is the same page as with no connection, and home returns to the menu.
			play.Run("tap vote", "wait 2");
			Assert.Equal(offlinePage, Screen(play));
			play.Run("tap _homeButton", "wait 2");
			Home(play);
		}
	}

	[Fact]
	public void PromptYesOpensTheMissionAndACompletedPromptDoesNotComeBack()
	{
		string data = Play.NewFolder();
		using (Play play = new Play(data, offline: true))
		{
			// The intro's output includes halfScanSound, and while the prompt shows, the user and
			// settings buttons are disabled.
			string output = play.PlayIntro();
			Assert.Contains("[sound] halfScanSound", output);
			Assert.Equal("button (disabled) _userNavButton\nbutton (disabled) _settingsButton\nbutton _noButton\nbutton _yesButton\n" + ScoutPrompt + "\n", Screen(play));
			// Yes is tracked with the prompt's id and answer and opens that mission's intro; the
			// saved prompt becomes both viewed and completed.
			Assert.Contains("info1=identity_scout: yes", play.Run("tap _yesButton", "wait 2"));
			Assert.Contains("label copyLabel: A fast scout was seen near the old harbour.", Screen(play));
			Assert.Contains("\"completed\":\"true\"", play.File(NotificationManager.DATA_PATH));
			Assert.Contains("\"viewed\":\"true\"", play.File(NotificationManager.DATA_PATH));
		}
		// A second start with the same folder offers no prompt, because the saved one is
		// completed.
		using (Play play = new Play(data, offline: true))
		{
			play.Run("wait 4");
			Assert.DoesNotContain("_yesButton", Home(play));
		}
	}

	[Fact]
	public void PromptAnsweredNoComesBackAndTheServerPromptShowsOnlyOffline()
	{
		string data = Play.NewFolder();
		using (Backend backend = new Backend())
		{
			using (Play play = new Play(data, backend.Url))
			{
				play.PlayIntro();
				// Online the server's prompt (the raider) is skipped: the bundled one shows.
				Assert.Contains(ScoutPrompt, Screen(play));
				play.Run("tap _noButton", "wait 2", "tap missions", "wait 2", "tap _homeButton", "wait 2");
				Assert.DoesNotContain("_txtLabel", Home(play));
				// Each brace-delimited object is one saved prompt: only the scout was viewed, none
				// is completed, and the scout comes from resources while the rest come from the
				// server.
				string saved = play.File(NotificationManager.DATA_PATH);
				Assert.Matches("\\{[^}]*\"id\":\"identity_scout\"[^}]*\\}", saved);
				foreach (Match m in Regex.Matches(saved, "\\{[^}]*\\}"))
				{
					bool scout = m.Value.Contains("identity_scout");
					Assert.Contains(scout ? "\"viewed\":\"true\"" : "\"viewed\":\"false\"", m.Value);
					Assert.Contains("\"completed\":\"false\"", m.Value);
					Assert.Contains(scout ? "\"datasource\":\"resources\"" : "\"datasource\":\"server\"", m.Value);
				}
			}
			// A second online start offers the unanswered scout prompt again.
			using (Play play = new Play(data, backend.Url))
			{
				play.Run("wait 4");
				Assert.Contains(ScoutPrompt, Screen(play));
			}
		}
		// Offline, the saved server prompt for the raider is shown instead, and yes opens its
		// mission.
		using (Play play = new Play(data, offline: true))
		{
			play.Run("wait 4");
			Assert.Contains(RaiderPrompt, Screen(play));
			play.Run("tap _yesButton", "wait 2");
			Assert.Contains("label copyLabel: Something flew low over the city last night.", Screen(play));
		}
	}

	[Fact]
	public void PlayerPanelShowsThePlayerAndOpensAMission()
	{
		string data = Play.NewFolder();
		// The empty block creates the profile and closes the game, so the files below can be
		// edited before the next start.
		using (Play play = NewPlayer(data))
		{
		}
		string userPath = Path.Combine(data, "data", "userdata.json");
		// The profile's energon is set to 650, and the two faction totals go into energon.json;
		// the panel then shows all three.
		File.WriteAllText(userPath, File.ReadAllText(userPath).Replace("\"energon\":\"0\"", "\"energon\":\"650\""));
		File.WriteAllText(Path.Combine(data, "data", "energon.json"), "{\"energon_autobot\":\"1200\",\"energon_decepticon\":\"3400\"}");
		using (Play play = new Play(data, offline: true))
		{
			play.Run("wait 4", "tap _noButton", "wait 2", "tap _userNavButton", "wait 2");
			string panel = Screen(play);
			// The panel lists the three missions with the third disabled, then the close button
			// and the three energon figures.
			Assert.StartsWith("button MissionButtonPrefab(Clone)\nlabel _titleLabel: Scout Sighted\nlabel _title2Label: Mission 1\n"
				+ "button MissionButtonPrefab(Clone)\nlabel _titleLabel: Medic Spotted\nlabel _title2Label: Mission 2\n"
				+ "button (disabled) MissionButtonPrefab(Clone)\nlabel _titleLabel: Leader Found\nlabel _title2Label: Mission 3\n"
				+ "button closeButton\nlabel autobotEnergonLabel: 1200\nlabel decepticonEnergonLabel: 3400\nlabel myEnergonLabel: 650\n", panel);
			// Only the name's pattern is checked: a fixed first word and two letter-only words.
			Assert.Matches("label myName: KR [A-Za-z]+ [A-Za-z]+\n", panel);
			// One shield shows; the two arrows and one lock match the two open missions and the
			// locked one.
			Assert.Equal(1, Showing("autoBotShieldSprite"));
			Assert.Equal(0, Showing("decepticonShieldSprite"));
			Assert.Equal(2, Showing("_arrowIcon"));
			Assert.Equal(1, Showing("_lockedIcon"));
			Assert.Equal(2, Showing("_isNewIcon"));

			// Recruit opens a mailto link with a URL-encoded subject and body and no recipient.
			Assert.Contains("[url] mailto:?subject=Join%20me%20in%20the%20energon%20war&body=I%20am%20collecting%20energon%20for%20my%20side.%20Get%20the%20app%20and%20help%20us%20win!\n",
				play.Run("tap recruitButton", "wait 1").Replace("\r", ""));
			play.Run("tap closeButton", "wait 2");
			Home(play);
			play.Run("tap _userNavButton", "wait 2", "key escape", "wait 2");
			Home(play);

			// The second mission button opens the medic mission and records it in the profile.
			play.Run("tap _userNavButton", "wait 2", "tap MissionButtonPrefab(Clone) 2", "wait 2");
			Assert.Contains("label copyLabel: Someone is repairing wounded fighters in the hills.", Screen(play));
			Assert.Contains("identity_medic", play.File("data/userdata.json"));
		}
	}
}
