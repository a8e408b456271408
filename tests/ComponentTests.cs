/*
 * Builds single game components by hand inside Host.Build, advances the engine with Host.Step or
 * Host.Run for a given number of seconds, and checks positions, states, logs and printed output.
 * Tests that need no running game use Hosted, which captures the Console streams and resets Host
 * before and after; tests that need the game, a backend or its data use Play instead. Some tests
 * set shared statics such as Application.persistentDataPath or Resources.Folder, and
 * Resources.Folder is put back in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The components that the main scene does not use. Each test is the host: it builds the
/// component's objects as a Unity scene would and drives the component's own code.
/// </summary>
public class ComponentTests
{
	/// <summary>A fresh engine with the game's printed output and log kept; reset again at the end.</summary>
	sealed class Hosted : IDisposable
	{
		/// <summary>
		/// Out collects what the game prints to standard output and Log its error stream; the other
		/// two fields keep the previous writers for Dispose.
		/// </summary>
		public readonly StringWriter Out = new StringWriter(), Log = new StringWriter();
		readonly TextWriter _out = Console.Out, _error = Console.Error;

		public Hosted()
		{
			Console.SetOut(Out);
			Console.SetError(Log);
			Host.Reset();
		}

		public void Dispose()
		{
			// Host is reset before the writers go back, so any output from the teardown still
			// lands in the test's buffers.
			Host.Reset();
			Console.SetOut(_out);
			Console.SetError(_error);
		}
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale as created instead of
		// preserving its world placement.
		g.transform.SetParent(parent.transform, false);
		return g;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>A movie times page with its four buttons, as its scene holds it.</summary>
	static MovieTimesPageController MoviePage(GameObject parent, string name)
	{
		// With no parent the page is a root object, as in the movie times test, which builds it on
		// its own.
		GameObject g = parent == null ? new GameObject(name) : Child(parent, name);
		MovieTimesPageController page = g.AddComponent<MovieTimesPageController>();
		page._homeButton = Add<UIButton>(g, "_homeButton");
		page._backButton = Add<UIButton>(g, "_backButton");
		page._noButton = Add<UIButton>(g, "_noButton");
		page._yesButton = Add<UIButton>(g, "_yesButton");
		return page;
	}

	static void AssertAt(float x, float y, Vector2 offset)
	{
		// Offsets are compared to three decimal places because slid values carry float rounding.
		Assert.Equal(x, offset.x, 3);
		Assert.Equal(y, offset.y, 3);
	}

	[Fact]
	public void NavButtonShowsItsPageOnceTheNavPageIsHidden()
	{
		using (Play play = new Play())
		{
			// The prefab holds a nav page with two buttons and two inactive movie times pages;
			// NavController, built below, is expected to clone it under the panel holder.
			GameObject prefab = GameObject.CreatePrefab("GameNav", g =>
			{
				GameNavPageController home = Add<GameNavPageController>(g, "NavPage");
				home.pageButtons = new GameNavPageController.PageButton[2];
				string[] names = { "movieTimes", "scan" };
				for (int i = 0; i < 2; i++)
				{
					MovieTimesPageController page = MoviePage(g, names[i] + "Page");
					page.gameObject.SetActive(false);
					home.pageButtons[i] = new GameNavPageController.PageButton
					{
						type = i == 0 ? GameNavPageController.Buttons.MovieTimes : GameNavPageController.Buttons.Scan,
						button = Add<UIButton>(home.gameObject, names[i] + "Button"),
						page = page
					};
				}
			});
			GameObject holder = null;
			// Past the intro page's Start, which makes it PageUtility's current page, so the nav page takes that place.
			play.Run("wait 1");
			Host.Build(() =>
			{
				holder = new GameObject("PanelHolder");
				NavController nav = new GameObject("NavController").AddComponent<NavController>();
				nav._panelHolder = holder.transform;
				nav._gameNavPrefab = prefab;
			});
			Host.Run(0.2f);
			GameNavPageController navPage = holder.GetComponentInChildren<GameNavPageController>();
			// The clone is named GameNav(Clone) and sits directly under PanelHolder.
			Assert.Equal("GameNav(Clone)", navPage.transform.parent.name);
			Assert.Same(holder.transform, navPage.transform.parent.parent);

			// Both buttons are tapped in the same frame, and only the first page shows: it starts
			// 922 units below its place and reaches 0 within half a second.
			navPage.pageButtons[0].button.OnClick();
			navPage.pageButtons[1].button.OnClick();
			GameObject movies = navPage.pageButtons[0].page.gameObject, scan = navPage.pageButtons[1].page.gameObject;
			Assert.False(navPage.gameObject.activeSelf);
			Assert.True(movies.activeSelf);
			Assert.False(scan.activeSelf);
			Assert.Equal(-922f, movies.transform.localPosition.y);
			Host.Run(0.5f);
			Assert.Equal(0f, movies.transform.localPosition.y);
			Assert.False(scan.activeSelf);

			// The next page shows once the current page has slid out and reports hidden; a second
			// tap while it slides out does not hide it again.
			PageUtility.Show(navPage.pageButtons[1].page, null);
			PageUtility.Show(navPage.pageButtons[1].page, null);
			Host.Run(0.25f);
			Assert.False(scan.activeSelf);
			Host.Run(0.3f);
			Assert.True(scan.activeSelf);
			// Unity's overloaded == reports a destroyed object as null while the reference itself
			// is not null, so this checks that the movie page was destroyed, which Assert.Null
			// would not.
			Assert.True(movies == null);
		}
	}

	[Fact]
	public void MovieTimesOpensTheLinkAndEveryExitCompletesTheMissionOnce()
	{
		using (Backend backend = new Backend())
		using (Play play = new Play(null, backend.Url))
		{
			play.PlayIntro();
			// The id is read after the intro has registered the player, so the server's energon
			// for it can be checked at the end.
			int user = DataManager.User.UserId;
			foreach (string exit in new[] { "_noButton", "_homeButton", "_backButton", "escape" })
			{
				MovieTimesPageController page = null;
				Host.Build(() => page = MoviePage(null, "MovieTimes"));
				page.Init(null);
				page.Show();
				// The output is cut from this point so each round sees only its own URL lines.
				int start = play.Output.Length;
				// A tap on yes straight after Show opens nothing; half a second later the same tap
				// opens the link and the page stays open.
				page._yesButton.OnClick();
				Assert.DoesNotContain("[url]", play.Output.Substring(start));
				play.Run("wait 0.5");
				if (exit == "_noButton")
				{
					page._yesButton.OnClick();
					Assert.Contains("[url] http://links.example/movie-times", play.Output.Substring(start));
					play.Run("wait 0.5");
					Assert.True(page != null);
				}
				if (exit == "escape")
					play.Run("key escape");
				else
					Array.Find(page.GetComponentsInChildren<UIButton>(true), b => b.name == exit).OnClick();
				play.Run("wait 0.5");
				Assert.True(page == null);
			}
			Assert.True(DataManager.User.isMissionComplete("view_movie_times"));
			// All four rounds together credit 215 energon on the server, so the mission counts
			// once however many exits complete it.
			Assert.Equal(215, backend.Server.UserEnergon(user));
		}
	}

	[Fact]
	public void SceneManagerHidesTheCurrentSceneAndLoadsTheOther()
	{
		using (Hosted host = new Hosted())
		{
			// With no SceneObject in the starting level there is no scene to hide, and any scene loads.
			Application.RegisterLevel("BotBuilderScene", () => new GameObject("BotBuilderScene"));
			Host.Build(() => new GameObject("SceneManager").AddComponent<SceneManager>());
			SceneManager.Instance.ShowScene(SceneManager.Scene.BotBuilder);
			// The level swap happens on Host.Step, not inside ShowScene.
			Host.Step();
			Assert.Equal("BotBuilderScene", Application.loadedLevelName);

			Application.RegisterLevel("IntroScene", () =>
			{
				GameObject scene = new GameObject("IntroScene");
				scene.tag = "SceneObject";
				scene.AddComponent<IntroSceneController>();
			});
			Application.RegisterLevel("MainScene", () =>
			{
				GameObject scene = new GameObject("MainScene");
				scene.tag = "SceneObject";
				scene.AddComponent<MenuSceneController>();
			});
			Application.LoadLevel("IntroScene");
			Host.Step();
			IntroSceneController intro = GameObject.FindGameObjectWithTag("SceneObject").GetComponent<IntroSceneController>();
			// Awake, with no level load after it, finds the current level's controller by its tag.
			Host.Build(() => UnityEngine.Object.DontDestroyOnLoad(new GameObject("SceneManager").AddComponent<SceneManager>()));

			// This SceneManager was passed to DontDestroyOnLoad, so it outlives the switch to
			// MainScene, while the intro's controller is destroyed.
			SceneManager.Instance.ShowScene(SceneManager.Scene.Main);
			Host.Step();
			Assert.Equal("MainScene", Application.loadedLevelName);
			Assert.True(intro == null);
			MenuSceneController menu = GameObject.FindGameObjectWithTag("SceneObject").GetComponent<MenuSceneController>();
			Assert.NotNull(menu);

			// Asking for the scene already loaded changes nothing: the menu survives and the hide
			// message is not logged.
			SceneManager.Instance.ShowScene(SceneManager.Scene.Main);
			Host.Step();
			Assert.True(menu != null);
			Assert.DoesNotContain("do stuff to hide the scene here!", host.Log.ToString());

			SceneManager.Instance.ShowScene(SceneManager.Scene.Intro);
			// The hide message is written inside ShowScene, before the Step that loads IntroScene.
			Assert.Contains("do stuff to hide the scene here!", host.Log.ToString());
			Host.Step();
			Assert.Equal("IntroScene", Application.loadedLevelName);
			Assert.True(menu == null);
		}
	}

	[Fact]
	public void PanelSlidesItsAnchorAndReportsItsState()
	{
		using (Hosted host = new Hosted())
		{
			PanelAbstract panel = null, fixedPanel = null;
			GameObject blocker = null;
			Host.Build(() =>
			{
				panel = new GameObject("Panel").AddComponent<PanelAbstract>();
				panel.isHideable = true;
				// While hidden the panel sits one full anchor height down at (0,-1); showing moves
				// it to (0,0).
				panel.hiddenAnchorOffset = new Vector2(0f, -1f);
				blocker = Child(panel.gameObject, "blocker");
				blocker.SetActive(false);
				panel.backgroundBlocker = blocker;
				fixedPanel = new GameObject("FixedPanel").AddComponent<PanelAbstract>();
				// With hiddenOnStart false and isHideable left unset, this panel stays at its
				// showing offset.
				fixedPanel.hiddenOnStart = false;
				fixedPanel.showingAnchorOffset = new Vector2(0.5f, 0f);
			});
			List<PanelAbstract.PanelState> states = new List<PanelAbstract.PanelState>();
			panel.PanelStateChangeEvent += (source, state) => states.Add(state);
			fixedPanel.PanelStateChangeEvent += (source, state) => states.Add(state);
			UIAnchor anchor = panel.GetComponent<UIAnchor>(), fixedAnchor = fixedPanel.GetComponent<UIAnchor>();
			panel.Init();
			fixedPanel.Init();
			// Init places each panel straight away, the hideable one at its hidden offset and the
			// fixed one at its showing offset.
			AssertAt(0f, -1f, anchor.relativeOffset);
			AssertAt(0.5f, 0f, fixedAnchor.relativeOffset);

			panel.Show();
			Assert.True(blocker.activeSelf);
			Host.Run(0.25f);
			// A quarter second in, the offset lies strictly between its ends, and the slide is
			// done by 0.55 s.
			Assert.InRange(anchor.relativeOffset.y, -0.9f, -0.1f);
			Host.Run(0.3f);
			AssertAt(0f, 0f, anchor.relativeOffset);
			// Only the end of a slide raises PanelStateChangeEvent: Showing after Show and Hidden
			// after Hide.
			Assert.Equal(new[] { PanelAbstract.PanelState.Showing }, states);

			panel.Hide();
			Assert.False(blocker.activeSelf);
			Host.Run(0.6f);
			AssertAt(0f, -1f, anchor.relativeOffset);
			Assert.Equal(new[] { PanelAbstract.PanelState.Showing, PanelAbstract.PanelState.Hidden }, states);

			// The non-hideable panel neither moves nor raises an event, and the log line checked
			// below is the only trace of the call.
			fixedPanel.Hide();
			Host.Run(0.6f);
			AssertAt(0.5f, 0f, fixedAnchor.relativeOffset);
			Assert.Equal(2, states.Count);
			Assert.Contains("Panel.Show cannot be called. hideable: False", host.Log.ToString());
		}
	}

	[Fact]
	public void ScrollButtonClicksOnATapButNotOnADrag()
	{
		using (Hosted host = new Hosted())
		{
			GameObject list = null;
			ScrollButton button = null;
			Host.Build(() =>
			{
				list = new GameObject("List");
				GameObject item = Child(list, "item");
				item.AddComponent<UIButton>();
				button = item.AddComponent<ScrollButton>();
			});
			int clicks = 0;
			button.onButtonClick += go => clicks++;
			Host.Step();

			// A press and release with the list unmoved is a tap and raises one click.
			button.gameObject.SendMessage("OnPress", true);
			button.gameObject.SendMessage("OnPress", false);
			Assert.Equal(1, clicks);

			button.gameObject.SendMessage("OnPress", true);
			// Moving the parent list 40 units between press and release makes it a drag, so no
			// click is raised.
			list.transform.localPosition = new Vector3(0f, -40f, 0f);
			button.gameObject.SendMessage("OnPress", false);
			Assert.Equal(1, clicks);
		}
	}

	[Fact]
	public void OtherButtonsFollowTheFirstButtonsEnabledState()
	{
		using (Hosted host = new Hosted())
		{
			UIButton[] buttons = null;
			Host.Build(() =>
			{
				GameObject g = new GameObject("button");
				g.AddComponent<UIButton>();
				g.AddComponent<UIButton>();
				g.AddComponent<UIButtonMultiFix>();
				// GetComponents returns the buttons in the order they were added, so buttons[0] is
				// the first one.
				buttons = g.GetComponents<UIButton>();
			});
			Host.Step();
			buttons[0].isEnabled = false;
			Host.Step();
			// The change reaches the second button only after a frame has run.
			Assert.False(buttons[1].showsEnabled);
			buttons[0].isEnabled = true;
			Host.Step();
			Assert.True(buttons[1].showsEnabled);
		}
	}

	[Fact]
	public void ColorsMapNamesAndColours()
	{
		using (Hosted host = new Hosted())
		{
			Color blue = Colors.GetColor("Blue_3");
			Assert.Equal(0.075f, blue.r);
			Assert.Equal(0.58f, blue.g);
			Assert.Equal(0.843f, blue.b);
			// Names are matched by case, so blue_3 is rejected with an ArgumentException or a
			// subclass of it.
			Assert.ThrowsAny<ArgumentException>(() => Colors.GetColor("blue_3"));
			Assert.Equal(Colors.ColorNames.Purple_1, Colors.GetColorName(new Color(0.6752f, 0.6349f, 0.941f)));
			Assert.Equal(Colors.ColorNames.Black, Colors.GetColorName(new Color(0.2f, 0.2f, 0.2f, 0.5f)));
			Assert.Equal(Colors.ColorNames.Grey, Colors.GetColorName(new Color(0.1f, 0.2f, 0.3f)));
		}
	}

	[Fact]
	public void PrefabListGivesFontsAndLocalizesLabels()
	{
		string folder = Play.NewFolder(), resources = Resources.Folder;
		// Each FontMap line maps a localization key to an index into FontsForLanguage, and keys
		// not listed get the Default.Font index, 0 here.
		File.WriteAllText(Path.Combine(folder, "FontMap.txt"), "Default.Font = 0\nMenu.Title = 2\n");
		// Resources.Load reads from Resources.Folder, so it points at the test folder until the
		// finally block restores it.
		Resources.Folder = folder;
		try
		{
			using (Hosted host = new Hosted())
			{
				Font[] fonts = new Font[3];
				for (int i = 0; i < 3; i++)
					fonts[i] = new Font { name = "font" + i, material = new Material() };
				PrefabList list = null;
				GameObject page = null;
				UILabel title = null, body = null;
				Host.Build(() =>
				{
					list = new GameObject("PrefabList").AddComponent<PrefabList>();
					list.FontMap = Resources.Load("FontMap") as TextAsset;
					list.FontsForLanguage = fonts;
					page = new GameObject("Page");
					GameObject table = Child(page, "table");
					table.AddComponent<UITable>();
					title = Add<UILabel>(table, "title");
					title.gameObject.AddComponent<UILocalize>().key = "Menu.Title";
					body = Add<UILabel>(table, "body");
				});
				Host.Step();
				Assert.Same(fonts[2], list.GetFontForLocalizationKey("Menu.Title"));
				Assert.Same(fonts[0], list.GetFontForLocalizationKey("Other.Key"));

				// The label with a UILocalize key gets its mapped font and that font's material,
				// while the body label has no key and gets font 0; the title is also moved to z -1
				// and the body placed at x equal to the title's width.
				list.LocalizeTextInGameObject(page);
				Assert.Same(fonts[2], title.trueTypeFont);
				Assert.Same(fonts[2].material, title.material);
				Assert.Same(fonts[0], body.trueTypeFont);
				Assert.Equal(-1f, title.transform.localPosition.z);
				Assert.Equal((float)title.width, body.transform.localPosition.x);
			}
		}
		finally
		{
			Resources.Folder = resources;
		}
	}

	[Fact]
	public void SetClawStateSetsTheClawsAfterTheirDelaysOnceClawControllerExists()
	{
		using (Hosted host = new Hosted())
		{
			Host.Build(() =>
			{
				SetClawState setter = new GameObject("SetClawState").AddComponent<SetClawState>();
				setter.largeClaw = new SetClawState.LargeClawVars { state = 3, delay = 0.5f };
				setter.mediumClaw = new SetClawState.MediumClawVars { state = 2, delay = 1f };
				setter.smallClaw = new SetClawState.SmallClawVars { state = 1, delay = 0f };
			});
			// The setter runs for half a second before any ClawController exists.
			Host.Run(0.5f);
			ClawController claws = null;
			Host.Build(() =>
			{
				claws = new GameObject("Claws").AddComponent<ClawController>();
				claws._largeClaw = Add<Animator>(claws.gameObject, "Large");
				claws._mediumClaw = Add<Animator>(claws.gameObject, "Medium");
				claws._smallClaw = Add<Animator>(claws.gameObject, "Small");
			});
			// Delays count from when the controller appears: 0.2 s later only the small claw
			// (delay 0) is set, the large one (0.5) is set by 0.7 s, and the medium one (1.0) is
			// still 0 at 0.7 s and set by 1.2 s.
			Host.Run(0.2f);
			Assert.Equal(1, claws._smallClaw.GetInteger("State"));
			Assert.Equal(0, claws._largeClaw.GetInteger("State"));
			Host.Run(0.5f);
			Assert.Equal(3, claws._largeClaw.GetInteger("State"));
			Assert.Equal(0, claws._mediumClaw.GetInteger("State"));
			Host.Run(0.5f);
			Assert.Equal(2, claws._mediumClaw.GetInteger("State"));
		}
	}

	[Fact]
	public void SandboxNotificationsAreLoadedByNotificationManager()
	{
		using (Hosted host = new Hosted())
		{
			// Sandbox writes and NotificationManager reads data/notifications.json under this
			// fresh persistentDataPath.
			Application.persistentDataPath = Play.NewFolder();
			Host.Build(() => new GameObject("Sandbox").AddComponent<Sandbox>());
			Host.Step();
			ArrayList written = MiniJSON.JsonDecode(File.ReadAllText(Path.Combine(Application.persistentDataPath, "data", "notifications.json"))) as ArrayList;
			Assert.Equal(8, written.Count);

			NotificationManager manager = null;
			Host.Build(() => manager = new GameObject("NotificationManager").AddComponent<NotificationManager>());
			manager.Init();
			ArrayList loaded = MiniJSON.JsonDecode(manager.Serialize()) as ArrayList;
			Assert.Equal(8, loaded.Count);
			for (int i = 0; i < 8; i++)
			{
				Hashtable a = (Hashtable)written[i], b = (Hashtable)loaded[i];
				// Ids are six-digit strings with no leading zero, and id, version and viewed come
				// back unchanged after the round trip through the file.
				Assert.Matches("^[1-9][0-9]{5}$", (string)a["id"]);
				Assert.Equal("hello", b["notification"]);
				foreach (string key in new[] { "id", "version", "viewed" })
					Assert.Equal(a[key], b[key]);
			}
		}
	}

	[Fact]
	public void LocalizationOverrideSwitchesTheLocaleOnTheNextLateUpdate()
	{
		using (Play play = new Play())
		{
			play.Run("wait 1");
			LocalizationSetup setup = LocalizationSetup.instance;
			setup.LanguageCodeOverride = "de";
			// A region not listed for the language gets the locale LanguagesToLocales gives it.
			setup.LocaleCodeOverride = "AT";
			setup.UpdateLanguageFromOverride = true;
			// A single step applies the override and clears the flag, loading the German prefab
			// list path and strings at that point.
			Host.Step();
			Assert.False(setup.UpdateLanguageFromOverride);
			Assert.Equal("de_DE", setup.CurrentLocale);
			Assert.Equal("Localization/de_DE/de_DE_PrefabList", setup.AttemptedPath);
			Assert.Equal("Missionen", Localization.Localize("Missions.Title"));
		}
	}

	[Fact]
	public void AudioEventPlaysItsClipAndPublishConfigurationAnswersForItsType()
	{
		using (Hosted host = new Hosted())
		{
			Application.persistentDataPath = Play.NewFolder();
			GameObject claw = null;
			PublishConfiguration config = null;
			Host.Build(() =>
			{
				new GameObject("AudioManager").AddComponent<AudioManager>();
				claw = new GameObject("Claw");
				claw.AddComponent<TriggerAudioEvent>();
				config = new GameObject("PublishConfiguration").AddComponent<PublishConfiguration>();
				config.type = PublishConfiguration.Type.UAT;
				config.localConfig = new PublishConfiguration.ConfigVars { _server = "http://local/" };
				config.uatConfig = new PublishConfiguration.ConfigVars { _server = "http://uat/" };
				config.productionConfig = new PublishConfiguration.ConfigVars { _server = "http://production/" };
			});
			// SendMessage reaches TriggerAudioEvent's PlayAudio, and the played clip is printed as
			// a [sound] line with its name and 1.
			claw.SendMessage("PlayAudio", new AudioClip { name = "clawSound" });
			Assert.Contains("[sound] clawSound 1", host.Out.ToString());

			// Server returns the address for the current type, so changing type switches the
			// address at once.
			Assert.Equal("http://uat/", PublishConfiguration.Server);
			config.type = PublishConfiguration.Type.Production;
			Assert.Equal("http://production/", PublishConfiguration.Server);
		}
	}
}
