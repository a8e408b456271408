/*
 * Drives the game through Play scripts against the BackendServer that Backend runs, then checks
 * saved data files, screen text and the server's in-memory totals. Several tests take a data
 * folder from Play.PlayedFolder and open new Play sessions on it, sometimes after the backend is
 * disposed or replaced, so each session sees what the previous one saved. Server-side effects are
 * read through BackendServer's UserEnergon and side totals, and request traffic through the one
 * line per request it writes to Log.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// Registration, content sync, mission completion and its queue, side totals, the image
/// cache, the update prompt and failures, played against the backend stand-in.
/// </summary>
public class BackendTests
{
	/// <summary>From a start (or the intro's end) to the open menu, past a prompt if one shows.</summary>
	static void ToMenu(Play play)
	{
		// Five seconds takes a session from its start to the menu; if a prompt is on screen, its
		// _noButton is tapped so callers get the menu either way.
		play.Run("wait 5");
		if (play.Screen().Contains("button _noButton"))
			play.Run("tap _noButton", "wait 2");
	}

	/// <summary>From the menu: plays the Nth mission, taps answer button K and goes home.</summary>
	static void PlayMission(Play play, int n, int answer)
	{
		// Callers read the server's totals right after this returns, so the final six-second wait
		// has to cover the completion request reaching the server.
		play.Run("tap missions", "wait 2", "tap _missionSelectButtonPrefab(Clone) " + n, "wait 2", "tap nextButton", "wait 2",
			"tap nextButton", "wait 2", "tap button" + answer, "wait 2", "tap nextButton", "wait 6");
	}

	static int Count(string text, string part)
	{
		// Regex.Escape makes the part match as plain text, so a slash or a dot in it counts
		// literally; matches do not overlap.
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	/// <summary>A server that answers every request with text that is not an encrypted reply.</summary>
	sealed class JunkServer : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		public readonly string Url;

		public JunkServer()
		{
			// A TcpListener on port 0 finds a free loopback port, as BackendServer.Start does, and
			// is stopped before HttpListener binds that port.
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			_listener.Prefixes.Add(Url);
			_listener.Start();
			// Every request gets the same HTML body, which is neither Base64 nor an encrypted
			// reply. Dispose closes the listener, GetContext then throws, and the empty catch ends
			// the thread.
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext context = _listener.GetContext();
						byte[] body = System.Text.Encoding.UTF8.GetBytes("<b>Fatal error</b>");
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				}
				catch (Exception)
				{
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}

	[Fact]
	public void FinishingTheIntroRegistersThePlayerAndLaterRequestsCarryTheId()
	{
		using (Backend backend = new Backend())
		using (Play play = new Play(null, backend.Url))
		{
			play.PlayIntro();
			// BackendServer hands out ids from 1, so the first player on a fresh backend is user
			// 1, and a new user starts with 0 energon.
			Assert.Contains("\"user_id\":\"1\"", play.File("data/userdata.json"));
			Assert.Equal(0, backend.Server.UserEnergon(1));
			ToMenu(play);
			PlayMission(play, 1, 1);
			// Mission 1 with answer 1 is worth 500 energon, credited to the id saved at
			// registration.
			Assert.Equal(500, backend.Server.UserEnergon(1));
		}
	}

	[Fact]
	public void NewerContentReplacesTheBundledContentAndIsShownOffline()
	{
		using (Backend backend = new Backend())
		{
			StringWriter requests = new StringWriter();
			backend.Server.Log = requests;
			// Each content method must have answered success while the folder was prepared, and
			// the photos and notifications files then hold the server's content.
			string data = Play.PlayedFolder(backend.Url);
			foreach (string method in new[] { "missions", "videos", "photos", "bios", "franchise_toys", "more", "ads" })
				Assert.Contains("POST /get_" + method + ".php -> success", requests.ToString());
			Assert.Contains("Convoy at dawn", File.ReadAllText(Path.Combine(data, "data/photos.json")));
			Assert.Contains("identity_raider", File.ReadAllText(Path.Combine(data, "data/notifications.json")));
			// With the backend closed, the badge counts and the photo title in the session below
			// can only come from the files saved above.
			backend.Dispose();

			using (Play play = new Play(data, backend.Url, true))
			{
				ToMenu(play);
				string menu = play.Screen();
				Assert.Contains("button toys\nlabel badgeCount: 3\n", menu);
				Assert.Contains("button photos\nlabel badgeCount: 4\n", menu);
				play.Run("tap photos", "wait 3");
				Assert.Contains("label titleLabel: Convoy at dawn", play.Screen());
			}
		}
	}

	[Fact]
	public void OfflineCompletionsAreQueuedAndSentWithTheNextOnlineOne()
	{
		using (Backend backend = new Backend())
		{
			string data = Play.PlayedFolder(backend.Url);
			using (Play play = new Play(data, backend.Url, true))
			{
				ToMenu(play);
				// No completion reaches the server in this session, so the mission waits in
				// missionqueue.json while the player's saved energon already counts it.
				PlayMission(play, 1, 1);
				Assert.Contains("\"mission_id\":\"identity_scout\"", play.File("data/missionqueue.json"));
				Assert.Contains("\"energon\":\"500\"", play.File("data/userdata.json"));
				Assert.Equal(0, backend.Server.UserEnergon(1));
			}
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				// CompleteMission adds up every mission in the request: the queued 500 plus 750
				// for mission 2 with answer 2 gives 1250, all on the Autobot side, and the queue
				// is empty afterwards.
				PlayMission(play, 2, 2);
				Assert.Equal(1250, backend.Server.UserEnergon(1));
				Assert.Equal(1250, backend.Server.AutobotEnergon);
				Assert.Equal("[]", play.File("data/missionqueue.json"));
				Assert.Contains("\"energon_autobot\":\"1250\"", play.File("data/energon.json"));
				Assert.Contains("label _autobotEnergonLabel: 1250", play.Screen());
				play.Run("tap _userNavButton", "wait 2");
				string panel = play.Screen();
				Assert.Contains("label autobotEnergonLabel: 1250", panel);
				Assert.Contains("label myEnergonLabel: 1250", panel);
			}
		}
	}

	[Fact]
	public void ClosingThePlayerPanelFetchesAndSavesTheSideTotals()
	{
		using (Backend backend = new Backend())
		{
			// This player is on the Decepticon side, so the other player's 500 below go to the
			// Autobot total only.
			string data = Play.PlayedFolder(backend.Url, "decepticonToggle");
			// Another player earns energon for the other side.
			using (Play other = new Play(null, backend.Url))
			{
				other.PlayIntro();
				ToMenu(other);
				PlayMission(other, 1, 1);
			}
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				play.Run("tap _userNavButton", "wait 2");
				// The panel still shows the saved total of 0 when it opens; closing it fetches the
				// totals and saves 500.
				Assert.Contains("label autobotEnergonLabel: 0", play.Screen());
				play.Run("tap closeButton", "wait 2");
				Assert.Contains("\"energon_autobot\":\"500\"", play.File("data/energon.json"));
				Assert.Equal(500, DataManager.Energon.AutobotEnergon);
			}
		}
	}

	[Fact]
	public void ImagesAreDownloadedOnceKeptByVersionAndFallBackToTheFile()
	{
		using (Backend backend = new Backend())
		{
			StringWriter requests = new StringWriter();
			backend.Server.Log = requests;
			string data = Play.PlayedFolder(backend.Url);
			// images.json keeps a version per downloaded image, and a file is fetched again only
			// when that version differs from the content's.
			string images = Path.Combine(data, "data/images.json");
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				play.Run("tap photos", "wait 3");
				Assert.True(File.Exists(Path.Combine(data, "images/thumb_photo_1.png")));
				Assert.Contains("\"thumb_photo_1\":{", File.ReadAllText(images));
				Assert.Matches("\"thumb_photo_1\":\\{[^}]*\"version\":\"2\"", File.ReadAllText(images));
			}
			// The count after the first visit is the baseline: a second visit with unchanged
			// versions must add no GET /images/ lines.
			int downloads = Count(requests.ToString(), "GET /images/");
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				play.Run("tap photos", "wait 3");
				Assert.Equal(4, Count(play.Screen(), "texture imageHolder 6x5"));
			}
			Assert.Equal(downloads, Count(requests.ToString(), "GET /images/"));

			// A new version is downloaded again; with the server gone the saved file is used.
			File.WriteAllText(images, File.ReadAllText(images).Replace("\"version\":\"2\"", "\"version\":\"1\""));
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				play.Run("tap photos", "wait 3");
			}
			// Lowering the saved versions makes the next visit download again, five more requests
			// here, and the saved version returns to 2.
			Assert.Equal(downloads + 5, Count(requests.ToString(), "GET /images/"));
			Assert.Matches("\"thumb_photo_1\":\\{[^}]*\"version\":\"2\"", File.ReadAllText(images));
			File.WriteAllText(images, File.ReadAllText(images).Replace("\"version\":\"2\"", "\"version\":\"1\""));
			// Versions are lowered again and the server closed, so the download fails, is logged,
			// and the saved files still fill all four thumbnails.
			backend.Dispose();
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				play.Run("tap photos", "wait 3");
				Assert.Equal(4, Count(play.Screen(), "texture imageHolder 6x5"));
				Assert.Contains("error loading image", play.Log.ToString());
			}
			// A saved file that is gone leaves its thumbnail empty, and the ones after it still load.
			File.Delete(Path.Combine(data, "images/thumb_photo_1.png"));
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				play.Run("tap photos", "wait 3");
				Assert.Equal(3, Count(play.Screen(), "texture imageHolder 6x5"));
			}
		}
	}

	[Fact]
	public void ANewerBuildShowsTheUpdatePromptOnce()
	{
		// In BackendServer.Answer a success reply gets app_update "true" when the request's
		// build_number is below the server's latest build; the prompt below is expected from that.
		using (Backend backend = new Backend(21))
		{
			string data = Play.NewFolder();
			using (Play play = new Play(data, backend.Url))
			{
				play.PlayIntro();
				ToMenu(play);
				Assert.Contains("button yesButton", play.Screen());
				play.Run("tap yesButton", "wait 1");
				// Yes opens the store link once, and the prompt stays away for the rest of the
				// session, also after leaving the menu and coming back.
				Assert.Contains("[url] http://play.google.com/store/apps/details?id=com.example.fanapp", play.Output);
				Assert.DoesNotContain("yesButton", play.Screen());
				play.Run("tap missions", "wait 2", "tap _homeButton", "wait 3");
				Assert.Contains("button missions", play.Screen());
				Assert.DoesNotContain("yesButton", play.Screen());
			}
			using (Play play = new Play(data, backend.Url))
			{
				ToMenu(play);
				play.Run("tap noButton", "wait 1");
				Assert.DoesNotContain("yesButton", play.Screen());
				Assert.DoesNotContain("[url]", play.Output);
			}
		}
	}

	[Fact]
	public void WithNoBackendTheGameGoesOnAndQueuesCompletedMissions()
	{
		using (Play play = new Play())
		{
			play.PlayIntro();
			// With no backend, registration leaves the id at -1 and the bundled content, 3 photos,
			// is shown.
			Assert.Contains("\"user_id\":\"-1\"", play.File("data/userdata.json"));
			ToMenu(play);
			Assert.Contains("button photos\nlabel badgeCount: 3\n", play.Screen());
			PlayMission(play, 1, 1);
			Assert.Contains("\"mission_id\":\"identity_scout\"", play.File("data/missionqueue.json"));
			Assert.Contains("\"energon\":\"500\"", play.File("data/userdata.json"));
			play.Run("tap _userNavButton", "wait 2");
			Assert.Contains("label myEnergonLabel: 500", play.Screen());
		}
	}

	[Fact]
	public void UnreadableOrErrorRepliesKeepTheSavedContentAndTheQueue()
	{
		string data;
		using (Backend backend = new Backend())
		{
			data = Play.PlayedFolder(backend.Url);
			string photos = File.ReadAllText(Path.Combine(data, "data/photos.json"));

			// An error reply (a method the backend does not know) keeps what was there.
			using (Play play = new Play(data, backend.Url + "none/"))
			{
				// Requests now go to paths such as none/get_photos.php; BackendServer reads the
				// method as none/get_photos, matches no case and answers with an error, which must
				// leave the saved files alone.
				ToMenu(play);
				Assert.Contains("button toys\nlabel badgeCount: 3\n", play.Screen());
			}
			Assert.Equal(photos, File.ReadAllText(Path.Combine(data, "data/photos.json")));
		}
		using (JunkServer junk = new JunkServer())
		using (Play play = new Play(data, junk.Url))
		{
			// JunkServer's reply cannot be decoded; the game logs Bad Server Call and keeps the
			// completion queued.
			ToMenu(play);
			Assert.Contains("button toys\nlabel badgeCount: 3\n", play.Screen());
			PlayMission(play, 1, 1);
			Assert.Contains("Bad Server Call", play.Log.ToString());
			Assert.Contains("\"mission_id\":\"identity_scout\"", play.File("data/missionqueue.json"));
			Assert.Contains("\"energon\":\"500\"", play.File("data/userdata.json"));
		}
	}

	[Fact]
	public void AnErrorReplyToACompletionKeepsTheQueue()
	{
		string data;
		using (Backend backend = new Backend())
			data = Play.PlayedFolder(backend.Url);
		// A restarted backend no longer knows user 1 and answers with an error.
		using (Backend backend = new Backend())
		using (Play play = new Play(data, backend.Url))
		{
			// The new server's user table is empty, so CompleteMission answers unknown user 1 and
			// the mission must stay in the queue.
			ToMenu(play);
			PlayMission(play, 1, 1);
			Assert.Contains("\"mission_id\":\"identity_scout\"", play.File("data/missionqueue.json"));
		}
	}
}
