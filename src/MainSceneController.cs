using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the main scene: shows the intro or the main page once the localized PrefabList exists,
/// and opens and closes the panels the pages ask for, one at a time. Pages and panels are made
/// from the PrefabList under one holder object.
/// </summary>
public class MainSceneController : MonoBehaviour
{
	public enum Panel
	{
		Null,
		Settings,
		HelpPanel,
		Credits,
		UserInfo,
		Mission,
		PhotoGallery,
		BioGallery,
		VideoGallery,
		MoreGallery,
		ToyGallery,
		ToysOffline,
		VoteClosed,
		VoteOffline,
		AdvertisingPanel
	}

	public enum Direction
	{
		Up
	}

	public static MainSceneController Instance { get; private set; }

	public GameObject _3dEye;
	/// <summary>
	/// Parent of every page and panel.
	/// </summary>
	public GameObject _pageHolder;
	/// <summary>
	/// Its manual height is the UI's fixed height.
	/// </summary>
	public UIRoot _uiRoot;

	private PageController _introPage;
	private MainPageController _mainPage;
	private PageController _panel;
	/// <summary>
	/// The panel to open once the open one has hidden, and whether that hide was asked for here.
	/// </summary>
	private Panel _nextPanel = Panel.Null;
	private bool _panelHiding;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// LocalizationSetup makes the localized PrefabList; one more frame lets it start, as it reads
	/// its font map in Start.
	/// </summary>
	IEnumerator Start()
	{
		while (PrefabList.Instance == null)
		{
			yield return null;
		}
		yield return null;

		if (string.IsNullOrEmpty(DataManager.User.UserName) || DataManager.ForceFranchiseIntro)
		{
			ShowIntro();
		}
		else
		{
			ShowMainPage();
		}
	}

	/// <summary>
	/// Makes a page (or the ad) from the prefab under the holder, with its labels localized.
	/// </summary>
	private GameObject AddPage(GameObject prefab)
	{
		GameObject go = NGUITools.AddChild(_pageHolder, prefab);
		PrefabList.Instance.LocalizeTextInGameObject(go);
		return go;
	}

	/// <summary>
	/// Removes the main page and any panel, and shows the intro page; when it hides, the main page
	/// comes.
	/// </summary>
	public void ShowIntro()
	{
		if (_panel != null)
		{
			_panel.OnHide -= HandleOnPanelHide;
			Destroy(_panel.gameObject);
			_panel = null;
		}
		_nextPanel = Panel.Null;
		_panelHiding = false;

		if (_mainPage != null)
		{
			Destroy(_mainPage.gameObject);
			_mainPage = null;
		}

		_introPage = AddPage(PrefabList.Pages.Intro).GetComponent<PageController>();
		_introPage.OnHide += HandleOnIntroHide;
		_introPage.Init(null);
		_introPage.Show();
	}

	private void HandleOnIntroHide(GameObject go)
	{
		_introPage.OnHide -= HandleOnIntroHide;
		_introPage = null;
		Destroy(go);

		ShowMainPage();
	}

	private void ShowMainPage()
	{
		_mainPage = AddPage(PrefabList.Pages.MainMenu).GetComponent<MainPageController>();
		_mainPage.OnPanelRequest += HandleOnPanelRequest;
		_mainPage.Init(null);
		_mainPage.Show();
	}

	private void HandleOnPanelRequest(Panel panel)
	{
		ShowPanel(panel, Direction.Up);
	}

	/// <summary>
	/// Null closes the open panel; any other panel replaces it, once the old one has hidden. The
	/// main page is off while a panel is open. The ad is shown over the main page and removes
	/// itself.
	/// </summary>
	public void ShowPanel(Panel panel, Direction direction)
	{
		if (panel == Panel.AdvertisingPanel)
		{
			ShowAd();
			return;
		}

		if (_panel == null)
		{
			if (panel != Panel.Null)
			{
				OpenPanel(panel);
			}
			return;
		}

		_nextPanel = panel;
		if (!_panelHiding)
		{
			_panelHiding = true;
			_panel.Hide();
		}
	}

	private void OpenPanel(Panel panel)
	{
		PageController page = AddPage(GetPanelPrefab(panel)).GetComponent<PageController>();
		page.OnHide += HandleOnPanelHide;

		switch (panel)
		{
			case Panel.PhotoGallery:
			case Panel.BioGallery:
			case Panel.VideoGallery:
			case Panel.MoreGallery:
				GalleryPageController gallery = (GalleryPageController)page;
				gallery._type = panel;
				gallery.SetTitle();
				break;

			case Panel.ToyGallery:
				((ToyGalleryPageController)page)._type = panel;
				break;

			case Panel.UserInfo:
				page.OnData += HandleOnUserNavData;
				break;

			case Panel.Settings:
				((SettingsPageController)page).OnPanelRequest += HandleOnPanelRequest;
				break;

			case Panel.HelpPanel:
			case Panel.Credits:
				((SettingsSubPageController)page).OnPanelRequest += HandleOnPanelRequest;
				break;
		}

		_panel = page;
		if (_mainPage != null)
		{
			_mainPage.gameObject.SetActive(false);
		}

		page.Init(null);
		page.Show();
	}

	private GameObject GetPanelPrefab(Panel panel)
	{
		switch (panel)
		{
			case Panel.Mission: return PrefabList.Panels.Mission;
			case Panel.VoteClosed: return PrefabList.Panels.VoteClosed;
			case Panel.VoteOffline: return PrefabList.Panels.VoteNoConnection;
			case Panel.ToysOffline: return PrefabList.Panels.ToysNoConnection;
			case Panel.ToyGallery: return PrefabList.Panels.ToyGallery;
			case Panel.UserInfo: return PrefabList.Panels.UserNav;
			case Panel.Settings: return PrefabList.Panels.Settings;
			case Panel.HelpPanel: return PrefabList.Panels.HelpPanel;
			case Panel.Credits: return PrefabList.Panels.Credits;
			default: return PrefabList.Panels.Gallery;
		}
	}

	/// <summary>
	/// The panel has hidden (and removes itself): the waiting panel opens, or the main page comes
	/// back on.
	/// </summary>
	private void HandleOnPanelHide(GameObject go)
	{
		_panel.OnHide -= HandleOnPanelHide;
		_panel = null;
		_panelHiding = false;

		Panel next = _nextPanel;
		_nextPanel = Panel.Null;
		if (next != Panel.Null)
		{
			OpenPanel(next);
		}
		else if (_mainPage != null)
		{
			_mainPage.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A mission button on the user panel opens that mission.
	/// </summary>
	private void HandleOnUserNavData(PageController page, object o)
	{
		Data.MissionData mission = (Data.MissionData)o;
		DataManager.CurrentMission = mission;
		DataManager.MissionType = mission.Type;
		ShowPanel(Panel.Mission, Direction.Up);
	}

	private void ShowAd()
	{
		AddPage(PrefabList.Panels.Advertisement).GetComponent<AdController>().LoadAd(DataManager.CurrentAd.ImageFull, DataManager.CurrentAd.ExternalLink);
	}

	public PageController GetCurrentPanelController()
	{
		return _panel;
	}

	public int GetScaledUIHeight()
	{
		return _uiRoot.manualHeight;
	}

	/// <summary>
	/// The screen width in UI units: 1280x720 with a UI height of 768 gives 1365.
	/// </summary>
	public int GetScaledUIWidth()
	{
		return Mathf.RoundToInt(Screen.width * (float)GetScaledUIHeight() / Screen.height);
	}
}
