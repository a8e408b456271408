/*
 * Drives the game through Play's scripted taps, keys and waits, then checks the screen's text
 * dump, the run output and the saved files. The galleries are served by a Backend or, when there
 * is none, come from bundled content. Backend tests swap one snippet of a served JSON file for
 * another to add missions, notifications, ads, images or empty albums. Returning and Open set up a
 * saved profile and reach a gallery from the menu, Items and Thumb read the live tiles, and
 * WriteImage draws gradient PNGs whose pixel colours encode their position. Each test owns its
 * folder, server and game through using blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Photo, bio, video, more and toy galleries, the slide viewer, gallery prompts and the ad.</summary>
public class GalleryTests
{
	/// <summary>A returning player's data folder (profile saved, so no intro), with saved prompts if given.</summary>
	static string Returning(string notifications = null)
	{
		// Each call gets a new folder from Play.NewFolder with a data subfolder; the profile holds
		// every count at zero and empty mission maps, so each test starts with no energon and
		// nothing attempted or completed.
		string data = Play.NewFolder();
		Directory.CreateDirectory(Path.Combine(data, "data"));
		File.WriteAllText(Path.Combine(data, "data/userdata.json"), "{\"videos_count\":\"0\",\"username\":\"KR Bright Scout\",\"user_id\":\"1\",\"poll_missions_attempted\":{},\"energon\":\"0\",\"build_number\":\"20\",\"more_count\":\"0\",\"locale\":\"\",\"bios_count\":\"0\",\"missions_count\":\"0\",\"photos_count\":\"0\",\"toys_count\":\"0\",\"poll_missions_complete\":{},\"missions_attempted\":{},\"faction\":\"1\",\"poll_missions_count\":\"0\",\"missions_complete\":{}}");
		// The prompts file is written only when text is given, so a null argument leaves the game
		// to build its own list.
		if (notifications != null)
			File.WriteAllText(Path.Combine(data, "data/notifications.json"), notifications);
		return data;
	}

	/// <summary>Past the start's prompt, then into the menu's gallery.</summary>
	static string Open(Play play, string button)
	{
		// Waits out the start's prompt, dismisses it with no, taps the named menu button and waits
		// for the gallery to slide in; the returned run output is not used by the callers here.
		return play.Run("wait 4", "tap _noButton", "wait 2", "tap " + button, "wait 3");
	}

	static List<GameObject> Items()
	{
		// Tiles are found by clone name among active objects, so the list follows
		// Commands.Active's order and shrinks when a filter deactivates tiles.
		return Commands.Active().Where(g => g.name == "itemPrefab(Clone)").ToList();
	}

	static Texture2D Thumb(int n)
	{
		// The cast assumes the tile's main texture is a Texture2D, which the crop test needs in
		// order to read its pixels.
		return (Texture2D)Commands.Find("imageHolder", n).GetComponent<UITexture>().mainTexture;
	}

	/// <summary>
	/// An album with no items, ending in a comma so it can be spliced in front of another album
	/// entry in the backend's JSON.
	/// </summary>
	const string Empty = "{ \"id\": \"soon\", \"version\": \"2\", \"title\": \"Coming soon\", \"items\": [] },";

	[Fact]
	public void GalleryShowsTitledAlbumsAndGridOfThumbnailsAndHighlightsAPressedItem()
	{
		using (Backend server = new Backend())
		using (Play play = new Play(Returning(), server.Url))
		{
			// With the backend, each album title is followed by two 6x5 thumbnails and their
			// captions; carriage returns are dropped first so the regex can match on newlines
			// alone.
			Open(play, "photos");
			string screen = play.Screen();
			Assert.Matches("label title: On Set\n(texture imageHolder 6x5\nlabel titleLabel: [^\n]+\n){2}label title: Premiere\n(texture imageHolder 6x5\nlabel titleLabel: [^\n]+\n){2}label titleLabel: Photos\nbutton _backButton", screen.Replace("\r", ""));
			GalleryItem item = Items()[0].GetComponent<GalleryItem>();
			// Pressing down shows only the highlight, with the outline and play icon hidden on a
			// photo tile; releasing hides the highlight again.
			Items()[0].SendMessage("OnPress", true);
			Assert.True(item.highLight.gameObject.activeSelf);
			Assert.False(item.outline.gameObject.activeSelf);
			Assert.False(item.playIcon.gameObject.activeSelf);
			Items()[0].SendMessage("OnPress", false);
			Assert.False(item.highLight.gameObject.activeSelf);
		}
		// Bundled content (no backend): its own thumbnails from Resources.
		using (Play play = new Play(Returning()))
		{
			Open(play, "photos");
			// Bundled thumbnails are 4x3, unlike the backend's 6x5, so three of them show the
			// tiles came from local content.
			Assert.Equal(3, Regex.Matches(play.Screen(), "texture imageHolder 4x3").Count);
		}
	}

	[Fact]
	public void BioOpensTheSlideViewerAndBackThenEscapeCloseItAndTheGallery()
	{
		using (Backend server = new Backend())
		using (Play play = new Play(Returning(), server.Url))
		{
			Open(play, "movieBios");
			// Opening the second bio lists the slide viewer's back button, image, title and text
			// in that order.
			play.Run("tap itemPrefab(Clone) 2", "wait 1");
			string screen = play.Screen();
			Assert.Contains("button backButton\ntexture _texture 12x8\nlabel _titleLabel: The Raider\nlabel _textLabel: Decepticon\\nStrikes fast", screen);
			// Back closes only the slide and leaves the Characters gallery; escape does the same,
			// and a second escape leaves the gallery for the menu.
			play.Run("tap backButton", "wait 1");
			Assert.DoesNotContain("_titleLabel", play.Screen());
			Assert.Contains("label titleLabel: Characters", play.Screen());
			play.Run("tap itemPrefab(Clone)", "wait 1", "key escape", "wait 1");
			Assert.DoesNotContain("_titleLabel", play.Screen());
			Assert.Contains("label titleLabel: Characters", play.Screen());
			play.Run("key escape", "wait 2");
			Assert.DoesNotContain("titleLabel", play.Screen());
			Assert.Contains("button movieBios", play.Screen());
		}
	}

	[Fact]
	public void VideoPlaysFullScreenAndIsTracked()
	{
		using (Backend server = new Backend())
		using (Play play = new Play(Returning(), server.Url))
		{
			Open(play, "videos");
			// Unlike a photo tile, a video tile shows its play icon while pressed.
			GalleryItem item = Items()[0].GetComponent<GalleryItem>();
			Items()[0].SendMessage("OnPress", true);
			Assert.True(item.playIcon.gameObject.activeSelf);
			// One tap plays the movie and logs the watched event with the title, the movie
			// address, the stopped event with the item id, and the time spent, whose value is not
			// checked.
			string output = play.Run("tap itemPrefab(Clone)", "wait 1");
			Assert.Contains("[track] interaction linkid=video_watched section=trailers and videos info1=First trailer", output);
			Assert.Contains("[movie] https://media.example/videos/trailer1.mp4", output);
			Assert.Contains("linkid=video_stopped section=trailers and videos info1=video_1", output);
			Assert.Contains("linkid=video_time_spent section=trailers and videos info1=", output);
		}
	}

	[Fact]
	public void MoreItemAsksBeforeOpeningItsLink()
	{
		using (Backend server = new Backend())
		using (Play play = new Play(Returning(), server.Url))
		{
			Open(play, "more");
			play.Run("tap itemPrefab(Clone) 2", "wait 1");
			Assert.Contains("button noButton\nbutton yesButton\n", play.Screen());
			string output = play.Run("tap noButton", "wait 1");
			Assert.DoesNotContain("[url]", output);
			Assert.DoesNotContain("yesButton", play.Screen());
			Assert.Contains("label titleLabel: Comics", play.Screen());
			output = play.Run("tap itemPrefab(Clone) 2", "wait 1", "tap yesButton", "wait 1");
			Assert.Contains("[url] https://brand.example/comics/", output);
			Assert.DoesNotContain("yesButton", play.Screen());
		}
	}

	[Fact]
	public void LeavingAGalleryCompletesItsMissionAndClearsItsBadge()
	{
		// video_1 in videos.json gets mission_id videos_visit and reward 150; the player has no
		// data folder, so the intro plays first.
		using (Backend server = new Backend(0, "videos.json", "\"id\": \"video_1\",", "\"id\": \"video_1\", \"mission_id\": \"videos_visit\", \"reward\": \"150\","))
		using (Play play = new Play(null, server.Url))
		{
			play.PlayIntro();
			play.Run("tap _noButton", "wait 2");
			// Before the gallery is opened, its badge counts two new videos.
			Assert.Contains("button videos\nlabel badgeCount: 2\n", play.Screen());
			// The user id is read back from the saved profile so the backend's energon for this
			// player can be queried.
			int id = int.Parse(Regex.Match(play.File("data/userdata.json"), "\"user_id\":\"(\\d+)\"").Groups[1].Value);
			long before = server.Server.UserEnergon(id);
			// Leaving the gallery is what pays: afterwards the overlay shows 150, no badge label
			// sits between the videos and photos buttons, the backend credited exactly 150, and
			// videos_count records both videos as seen.
			play.Run("tap videos", "wait 3", "tap _backButton", "wait 3");
			string screen = play.Screen();
			Assert.Contains("label _energonAmountLabel: 150", screen);
			Assert.Contains("button videos\nbutton photos", screen);
			Assert.Equal(before + 150, server.Server.UserEnergon(id));
			Assert.Contains("videos_visit", play.File("data/userdata.json"));
			Assert.Contains("\"videos_count\":\"2\"", play.File("data/userdata.json"));
		}
	}

	[Fact]
	public void ToysOnlineFilterBySortPanelOpenASlideAndCompleteTheToysMission()
	{
		using (Backend server = new Backend())
		using (Play play = new Play(Returning(), server.Url))
		{
			Open(play, "toys");
			string screen = play.Screen();
			// There is one filter button per album and no third; a tile with an empty caption
			// still gets a 6x5 thumbnail.
			Assert.Contains("button sortByButton\nbutton filterButtons0\nlabel title: Heroes\nbutton filterButtons1\nlabel title: Villains\ntexture imageHolder 6x5\nlabel titleLabel: \ntexture imageHolder 6x5\n", screen);
			Assert.DoesNotContain("filterButtons2", screen);
			Transform panel = Commands.Find("filterPanel").transform;
			// The panel's resting y is kept so the test can check it slides back once a filter is
			// chosen.
			float off = panel.localPosition.y;
			play.Run("tap sortByButton", "wait 1");
			// Open position: 768 / 2 - 95 - 84 = 205, measured from the centre of a UI that is 768
			// units high.
			Assert.Equal(768 / 2 - 95 - 84, panel.localPosition.y);
			// The second filter leaves a single tile and returns the panel to its resting y.
			play.Run("tap filterButtons1", "wait 1");
			Assert.Single(Items());
			Assert.Equal(off, panel.localPosition.y);
			play.Run("tap itemPrefab(Clone)", "wait 1");
			Assert.Contains("label _titleLabel: Raider figure\nlabel _textLabel: A jet with wings that fold into arms.", play.Screen());
			// Back pressed again while the page slides out does not leave it a second time.
			play.Run("key escape", "wait 1", "key escape", "key escape", "wait 3");
			// Leaving completes the toys mission exactly once: 200 on the overlay, a single Hide
			// entry in the log and toys_visit in the profile.
			Assert.Contains("label _energonAmountLabel: 200", play.Screen());
			Assert.Single(Regex.Matches(play.Log.ToString(), "Toy Gallery Hide"));
			Assert.Contains("toys_visit", play.File("data/userdata.json"));
		}
	}

	[Fact]
	public void ToysOfflinePageLeavesByHomeContinueOrEscape()
	{
		using (Play play = new Play(Returning(), offline: true))
		{
			// The same game goes through all three exits in turn, and each must bring back the
			// menu's toys button.
			foreach (string leave in new[] { "tap _continueButton", "tap _homeButton", "key escape" })
			{
				play.Run("wait 4", "tap _noButton", "wait 2", "tap toys", "wait 2");
				// Offline, the toys page holds only the home and continue buttons.
				Assert.Equal("button _homeButton\nbutton _continueButton\n", play.Screen().Replace("\r", ""));
				play.Run(leave, "wait 3");
				Assert.Contains("button toys\n", play.Screen());
			}
		}
	}

	[Fact]
	public void GalleryPromptShowsOnlineAndOfflineAndYesOpensThatGallery()
	{
		// The saved prompts list holds two entries, both already viewed and completed.
		string data = Returning("[{\"notification\":\"A raider\",\"viewed\":\"true\",\"version\":\"2\",\"id\":\"identity_raider\",\"datasource\":\"server\",\"completed\":\"true\"},{\"notification\":\"A scout was sighted. Can you name it?\",\"viewed\":\"true\",\"version\":\"1\",\"id\":\"identity_scout\",\"datasource\":\"resources\",\"completed\":\"true\"}]");
		// photos.json gets a notification text ahead of its albums, and the first start shows it
		// as the prompt.
		using (Backend server = new Backend(0, "photos.json", "\"albums\":", "\"notification\": \"New photos are in. Take a look!\", \"albums\":"))
		using (Play play = new Play(data, server.Url))
		{
			play.Run("wait 4");
			Assert.Contains("label _txtLabel: New photos are in. Take a look!", play.Screen());
			play.Run("tap _noButton", "wait 2");
		}
		// The prompt is kept for the next start, even offline, where it has no mission.
		using (Play play = new Play(data, offline: true))
		{
			play.Run("wait 4");
			Assert.Contains("label _txtLabel: New photos are in. Take a look!", play.Screen());
			// Yes opens the photos gallery, and the saved list gains a Photo entry marked
			// completed; the regex accepts either key order inside one object.
			play.Run("tap _yesButton", "wait 3");
			Assert.Contains("label titleLabel: Photos", play.Screen());
			Assert.Matches("\\{[^}]*\"completed\":\"true\"[^}]*\"id\":\"Photo\"|\\{[^}]*\"id\":\"Photo\"[^}]*\"completed\":\"true\"", play.File("data/notifications.json"));
		}
	}

	[Fact]
	public void EachReturnShowsTheNextAdWhosePanelOpensItsLinkOrCloses()
	{
		// A third ad, spliced in first, whose thumb and full fields each name the other file.
		string ad3 = "\"ads\": [ { \"id\": \"ad_3\", \"version\": \"2\", \"title\": \"Soon\", \"datasource\": \"server\", \"reward\": \"0\", \"mission_id\": \"\", \"tracking_id\": \"ad_soon\", \"internal_link\": \"\", \"external_link\": \"https://brand.example/soon/\", \"image\": { \"thumb\": \"images/full.png\", \"full\": \"images/thumb.png\" } },";
		using (Backend server = new Backend(0, "ads.json", "\"ads\": [", ad3))
		using (Play play = new Play(Returning(), server.Url))
		{
			// The first menu shows a 12x8 ad thumb, and each return from photos moves to the next
			// ad: 6x6, then back to 12x8.
			play.Run("wait 4", "tap _noButton", "wait 2");
			Assert.Contains("button _advertisement\ntexture thumb 12x8\n", play.Screen());
			play.Run("tap photos", "wait 3", "key escape", "wait 3");
			Assert.Contains("button _advertisement\ntexture thumb 6x6\n", play.Screen());
			play.Run("tap photos", "wait 3", "key escape", "wait 3");
			Assert.Contains("button _advertisement\ntexture thumb 12x8\n", play.Screen());
			// Tapping the ad opens a panel with its image; tapping the image opens the external
			// link and closes the panel, while tapping _bar only closes it.
			play.Run("tap _advertisement", "wait 1");
			Assert.EndsWith("button _settingsButton\ntexture _texture 6x6\n", play.Screen());
			string output = play.Run("tap _texture", "wait 2");
			Assert.Contains("[url] https://brand.example/soon/", output);
			Assert.DoesNotContain("_texture", play.Screen());
			play.Run("tap _advertisement", "wait 1", "tap _bar", "wait 2");
			Assert.DoesNotContain("_texture", play.Screen());
			Assert.Contains("button _advertisement", play.Screen());
		}
	}

	/// <summary>Cells of the whole-unit width that fits, centred on x = 0, rows of 240 under a header.</summary>
	[Fact]
	public void GridFillsRowsOfWholeCellsUnderEachHeader()
	{
		using (Play play = new Play(Returning()))
		{
			// The width is set before the gallery opens so its layout uses 640.
			Screen.width = 640;
			Open(play, "photos");
			// 640 x 720 is 683 wide in UI units: 2 columns of 341.
			Assert.Equal(new[] { new Vector3(-170.5f, 62, 0), new Vector3(170.5f, 62, 0), new Vector3(-170.5f, -178, 0) },
				Items().Select(g => g.transform.localPosition).ToArray());
			// The cell width is 683 / 2 rounded down to 341, the x positions are ±341 / 2 =
			// ±170.5, and the third item wraps to a second row 240 lower, 62 - 240 = -178.
			Assert.Equal(341, Items()[0].GetComponent<UIWidget>().width);
			// The header sits 150 above its first row's centre: 212 - 150 = 62.
			Assert.Equal(212, Commands.Find("headerPrefab(Clone)").transform.localPosition.y);
		}
	}

	/// <summary>A wide or tall image gives the centre of itself in the tile's proportions.</summary>
	[Fact]
	public void ThumbnailIsCroppedToTheCentreInTheTileProportions()
	{
		using (Backend server = new Backend(0, "photos.json", "\"id\": \"photo_1\", \"version\": \"2\", \"type\": \"photo\", \"datasource\": \"server\", \"title\": \"Convoy at dawn\", \"image\": { \"thumb\": \"images/thumb.png\"",
			"\"id\": \"photo_1\", \"version\": \"2\", \"type\": \"photo\", \"datasource\": \"server\", \"title\": \"Convoy at dawn\", \"image\": { \"thumb\": \"images/wide.png\"",
			"photos.json", "\"title\": \"City at night\", \"image\": { \"thumb\": \"images/thumb.png\"", "\"title\": \"City at night\", \"image\": { \"thumb\": \"images/tall.png\""))
		{
			// 12x6 is wider than the 273x240 tile's proportions and 6x12 is taller.
			WriteImage(server, "wide.png", 12, 6);
			WriteImage(server, "tall.png", 6, 12);
			using (Play play = new Play(Returning(), server.Url))
			{
				Open(play, "photos");
				// Tiles are 273 x 240 (5 columns at 1365 wide).
				Texture2D wide = Thumb(1), tall = Thumb(2);
				// Wide: 6 × 273 / 240 = 6.8, kept as 6 columns, so 3 columns go from each side of
				// 12. Tall: 6 × 240 / 273 = 5.3, kept as 5 rows.
				Assert.Equal((6, 6), (wide.width, wide.height));
				Assert.Equal((6, 5), (tall.width, tall.height));
				// Pixel (0, 0) of each crop gives its offset: red 3 means the wide crop starts at
				// column 3, and green 3 means the tall one starts at row (12 - 5) / 2 = 3.5, kept
				// as 3.
				Color w = wide.GetPixels(0, 0, 1, 1)[0], t = tall.GetPixels(0, 0, 1, 1)[0];
				Assert.Equal((3, 0), (Mathf.RoundToInt(w.r * 255 / 20), Mathf.RoundToInt(w.g * 255 / 20)));
				Assert.Equal((0, 3), (Mathf.RoundToInt(t.r * 255 / 20), Mathf.RoundToInt(t.g * 255 / 20)));
			}
		}
	}

	/// <summary>An image whose pixel at (x, y) has red 20x and green 20y, into the backend's images.</summary>
	static void WriteImage(Backend server, string name, int width, int height)
	{
		// ARGB32 without mipmaps, so the PNG holds the single level of the given size.
		Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		Color[] colors = new Color[width * height];
		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
				colors[y * width + x] = new Color(x * 20 / 255f, y * 20 / 255f, 0);
		tex.SetPixels(colors);
		File.WriteAllBytes(Path.Combine(server.ContentDir, "images", name), tex.EncodeToPNG());
	}

	/// <summary>An empty album keeps its header and a row's space; toys skip it in the filters and the mission.</summary>
	[Fact]
	public void EmptyAlbumKeepsItsHeaderAndRowAndGetsNoToyFilter()
	{
		// The empty album goes before photos_2 in photos.json and at the head of toys.json's
		// albums.
		using (Backend server = new Backend(0, "photos.json", "\t\t{\n\t\t\t\"id\": \"photos_2\"", "\t\t" + Empty + "\n\t\t{\n\t\t\t\"id\": \"photos_2\"",
			"toys.json", "\"albums\": [", "\"albums\": [" + Empty))
		using (Play play = new Play(Returning(), server.Url))
		{
			Open(play, "photos");
			Assert.Contains("label title: Coming soon\nlabel title: Premiere\n", play.Screen());
			// Headers are 350 apart whether or not their album has tiles: 212, -138, -488. The
			// empty album's row stays blank, so the tiles sit at 62 and at -488 - 150 = -638.
			Assert.Equal(new float[] { 212, -138, -488 }, Commands.Active().Where(g => g.name == "headerPrefab(Clone)").Select(g => g.transform.localPosition.y).ToArray());
			Assert.Equal(new float[] { 62, 62, -638, -638 }, Items().Select(g => g.transform.localPosition.y).ToArray());
			play.Run("key escape", "wait 3", "tap toys", "wait 3");
			string screen = play.Screen();
			// Toys still get only two filters and only the two tiles of the albums that have
			// items.
			Assert.Contains("button filterButtons0\nlabel title: Heroes\nbutton filterButtons1\nlabel title: Villains\n", screen);
			Assert.DoesNotContain("filterButtons2", screen);
			Assert.Equal(2, Items().Count);
			play.Run("tap sortByButton", "wait 1", "tap filterButtons1", "wait 1", "tap itemPrefab(Clone)", "wait 1");
			Assert.Contains("label _titleLabel: Raider figure", play.Screen());
			// With the empty album present, leaving after a viewed toy brings no energon overlay
			// and saves no toys_visit.
			play.Run("key escape", "wait 1", "key escape", "wait 3");
			Assert.DoesNotContain("_energonAmountLabel", play.Screen());
			Assert.DoesNotContain("toys_visit", play.File("data/userdata.json"));
		}
	}
}
