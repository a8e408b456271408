/*
 * Shows the toy albums as a grid of gallery items, with a sliding filter panel that switches
 * album. Show slides the page up into place. When that tween ends, the back, home and sort buttons
 * get handlers and LoadData builds the filter buttons and the first non-empty album's grid.
 * LoadImages then loads images one item at a time. Hide may complete a mission named in the first
 * item's data, then slides the page down and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ToyGalleryPageController : PageController
{
    #region Vars

    public UIButton sortByButton;
    public UIButton[] filterButtons;
    public GameObject filterPanel;
    public GameObject toySlidePrefab;
    public SlideViewer slideViewer;
    public GameObject headerPrefab;
    public GameObject itemPrefab;
    public Transform galleryContainer;
    public UILabel titleLabel;
    public UIButton _backButton;
    public UIButton _homeButton;
    public GameObject _loader;

    public MainSceneController.Panel _type;

    /// <summary>
    /// Gallery items of the album on screen, in grid order. BuildGrid destroys and refills them,
    /// and LoadImages walks them.
    /// </summary>
    private List<GalleryItem> _queue;
    private float _itemWidth;
    private float _itemHeight;
    private int _columnCount;
    private ServerHandler _serverHandler;
    private Data.Album[] _albums;
    private int _currentAlbum = -1;
    /// <summary>
    /// Maps each active filter button to its album's Index. LoadData fills it and filter clicks
    /// read it.
    /// </summary>
    private Hashtable _filterButtonTable = new Hashtable();
    private Vector3 _filterOnLocation;
    private Vector3 _filterOffLocation;
    private bool _isFilterPanelOn = false;
    /// <summary>
    /// Set while the filter panel tweens, so toggles during the slide are ignored.
    /// </summary>
    private bool _isFilterPanelAnimating = false;
    private bool _isHiding = false;

    #endregion Vars

    #region Base Methods

    // Use this for initialization
    void Start()
    {
        // The panel's shown Y sits 179 units below the top edge. For a scaled height of 1024 that
        // is 512 - 95 - 84 = 333, and the hidden Y is one full height lower, 333 - 1024 = -691.
        int filterPanelY = (MainSceneController.Instance.GetScaledUIHeight() / 2) - 95 - 84;

        _filterOnLocation = new Vector3(0f, filterPanelY, 0f);
        int offset = MainSceneController.Instance.GetScaledUIHeight() * -1;
        _filterOffLocation = _filterOnLocation + new Vector3(0, offset, 0f);
        filterPanel.transform.localPosition = _filterOffLocation;

        _queue = new List<GalleryItem>();
    }

    public override void Show()
    {
        // Slide in    
        Vector3 showPos = transform.localPosition;
        // Hide moves the page down by this same offset, so the page enters and leaves through the
        // bottom.
        int offset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
        transform.localPosition = new Vector3(showPos.x, showPos.y - offset, showPos.z);
        UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, showPos);
        EventDelegate.Add(tween.onFinished, OnShowComplete);
        HideLoader();
        titleLabel.text = Localization.Localize("ToyGallery.Title");
    }

    /// <summary>
    /// The buttons get handlers only after the slide ends, so clicks during the slide do nothing.
    /// The callback then unhooks itself so a later tween on this object does not call it again.
    /// </summary>
    void OnShowComplete()
    {
        Debug.Log("OnShowComplete");
        EventDelegate.Add(_backButton.onClick, OnButtonClick);
        EventDelegate.Add(_homeButton.onClick, OnButtonClick);
        EventDelegate.Add(sortByButton.onClick, OnButtonClick);

        // Get rid of the tween callback
        EventDelegate.Remove(UITweener.current.onFinished, OnShowComplete);
        LoadGallery(_type);
    }

    public void LoadGallery(MainSceneController.Panel type)
    {
        StartCoroutine(LoadData(type));
    }

    private IEnumerator LoadData(MainSceneController.Panel type)
    {
        // Building waits for the end of the frame, so the work starts after this frame has
        // rendered.
        yield return new WaitForEndOfFrame();
        TrackingUtilWrapper.trackPage(TrackingUtilWrapper.SECTION_TOYS, TrackingUtilWrapper.PAGE_PRODUCT_GRID, string.Empty);

        int scaledWidth = MainSceneController.Instance.GetScaledUIWidth();
        var size = new Vector2(240f, 240f);
        // With a scaled width of 768, 768 / 240 gives 3 columns, each 768 / 3 = 256 wide. The
        // division is on ints, so a width of 800 gives 3 columns of 266.
        _columnCount = (int)Mathf.Floor(scaledWidth / size.x);
        _itemWidth = scaledWidth / _columnCount;
        _itemHeight = size.y;

        _albums = DataManager.ToyData.Albums;
        int index = 0;
        int startIndex = -1;
        int aIndex = 0;
        // Only non-empty albums get a filter button, in album order. startIndex stays -1 if all
        // albums are empty, which equals the initial _currentAlbum, so BuildGrid builds nothing.
        foreach (Data.Album album in _albums)
        {
            if (album.Items.Length > 0)
            {
                if(startIndex < 0)
                {
                    startIndex = aIndex;
                }

                UIButton filterBtn = filterButtons[index];
                // The table stores album.Index, which BuildGrid then uses as a position in
                // _albums.
                _filterButtonTable.Add(filterBtn, album.Index);
                UILabel filterLabel = filterBtn.gameObject.GetComponentsInChildren<UILabel>(true)[0];
                filterLabel.text = TextUtils.ProcessCharacters(album.Title);
                ++index;
            }
            ++aIndex;
        }

        // Disable remaining filters
        while (index < filterButtons.Length)
        {
            filterButtons[index].gameObject.SetActive(false);
            ++index;
        }

        try
        {
            // Copies the data's item count to the user record and saves only when the count is
            // non-zero and differs. Any exception is logged and the grid is still built.
            if (DataManager.ToyData != null && DataManager.ToyData.ItemCount != 0 && (DataManager.ToyData.ItemCount != DataManager.User.ToysCount))
            {
                DataManager.User.ToysCount = DataManager.ToyData.ItemCount;
                DataManager.User.Save();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error updating Toy Count: " + e);
        }
        BuildGrid(startIndex);
        StartCoroutine(LoadImages());
	}

    /// <summary>
    /// Rebuilds the grid for one album. It returns early if that album is already shown, and
    /// otherwise unwires the filter buttons, destroys the old items and lays out the new ones from
    /// Y 0.
    /// </summary>
    private void BuildGrid(int albumIndex)
    {
        if(albumIndex == _currentAlbum )
        {
            return;
        }

        _currentAlbum = albumIndex;
        EnableFilterButtons(false);

        int lastY = 0;
        foreach (var item in _queue)
        {
            if(item != null)
            {
                Destroy(item.gameObject);
            }
        }

        _queue.Clear();
        galleryContainer.GetComponent<UIScrollView>().ResetPosition();

        Data.Album album = _albums[albumIndex];
        AddPhotos(album.Items, lastY);

        galleryContainer.GetComponent<UIScrollView>().ResetPosition();
    }


    /// <summary>
    /// Lays items left to right and top to bottom from row Y y, and returns the Y one row below the
    /// last row. Empty input returns y minus one item height.
    /// </summary>
    private int AddPhotos(Data.Item[] photos, int y)
    {
        int i = 0;
        float x;
        float newY = y;
        int scaledWidth = MainSceneController.Instance.GetScaledUIWidth();
        // Centres the first column. For width 768 and item width 256, minX = -384 + 128 = -256, so
        // item 4 (column 1, row 1) lands at x = 0, y = y - 240.
        float minX = 0 - (scaledWidth / 2) + (_itemWidth / 2);

        foreach (Data.Item photo in photos)
        {
            int c = i % _columnCount;
            int r = i / _columnCount;

            ++i;

            x = (c * _itemWidth) + minX;
            newY = y - (r * _itemHeight);
            GameObject go = NGUITools.AddChild(galleryContainer.gameObject, itemPrefab);
            go.transform.localPosition = new Vector3(x, newY, 0);

            var item = go.GetComponent<GalleryItem>();
            UIEventListener.Get(item.gameObject).onClick += HandleOnClick;
            item.Init(photo, (int)_itemWidth, true);
            _queue.Add(item);
        }

        return (int)newY - (int)_itemHeight;
    }

    /// <summary>
    /// Starts one item's load and waits frame by frame until it reports ImageLoaded before starting
    /// the next, so images load one at a time in grid order.
    /// </summary>
    private IEnumerator LoadImages()
    {
        foreach (var item in _queue)
        {
            item.LoadImage();
            while (!item.ImageLoaded)
            {
                yield return null;
            }
        }
    }

    private void HideLoader()
    {
        if (_loader.activeSelf)
        {
            _loader.SetActive(false);
        }
    }

    private void ShowLoader()
    {
        if (!_loader.activeSelf)
        {
            _loader.SetActive(true);
        }
    }

    /// <summary>
    /// Back and home both unwire the three buttons and hide the page. The only other wired button,
    /// sortByButton, toggles the filter panel.
    /// </summary>
    private void OnButtonClick()
    {
        var currentButton = UIButton.current;
        if(currentButton == _backButton || currentButton == _homeButton)
        {
            EventDelegate.Remove(sortByButton.onClick, OnButtonClick);
            EventDelegate.Remove(_backButton.onClick, OnButtonClick);
            EventDelegate.Remove(_homeButton.onClick, OnButtonClick);
            Hide();
        }
        else
        {
            ToggleFilters();
        }
    }

    /// <summary>
    /// Filter buttons have click handlers only while the panel is on, so a hidden panel ignores
    /// clicks. Both directions tween for 0.5 seconds.
    /// </summary>
    private void ToggleFilters()
    {
        if(_isFilterPanelAnimating)
        {
            return;
        }

        _isFilterPanelAnimating = true;
        UITweener tween = null;
        if (_isFilterPanelOn)
        {
            EnableFilterButtons(false);
            _isFilterPanelOn = false;
            tween = TweenPosition.Begin(filterPanel, 0.5f, _filterOffLocation);
        }
        else
        {
            EnableFilterButtons(true);
            _isFilterPanelOn = true;
            tween = TweenPosition.Begin(filterPanel, 0.5f, _filterOnLocation);
        }

        EventDelegate.Add(tween.onFinished, OnFilterPanelTweenComplete);
    }

    void OnFilterPanelTweenComplete()
    {
        UITweener tween = UITweener.current;
        EventDelegate.Remove(tween.onFinished, OnFilterPanelTweenComplete);
        _isFilterPanelAnimating = false;
    }

    private void EnableFilterButtons(bool enabled)
    {
        foreach(var btn in filterButtons)
        {
            if (enabled)
            {
                EventDelegate.Add(btn.onClick, HandleOnFilterButtonClick);
            }
            else
            {
                EventDelegate.Remove(btn.onClick, HandleOnFilterButtonClick);
            }
        }
    }

    private void HandleOnFilterButtonClick()
    {
        var btn = UIButton.current;
        // The album index comes from the table, not from the button's position in filterButtons.
        int index = (int)_filterButtonTable[btn];
        // The pass over the old album's items stops before BuildGrid replaces them.
        StopAllCoroutines();
        BuildGrid(index);
        StartCoroutine(LoadImages());
        // The panel is marked on here, so this toggle closes it, unless its opening tween is still
        // running.
        ToggleFilters();
        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_TOY_FILTER_TOUCH, TrackingUtilWrapper.PAGE_PRODUCT_GRID, _albums[index].Id, string.Empty);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !_isHiding)
        {
            // Back closes the slide viewer first and leaves the page only when the viewer is not
            // open; once the page is sliding out, back does nothing more.
            if (slideViewer.IsActive())
            {
                Debug.Log("Escape/Back Slide");
                slideViewer.OnBackClicked();
            }
            else
            {
                Debug.Log("Escape/Back Grid");
                EventDelegate.Remove(_backButton.onClick, OnButtonClick);
                EventDelegate.Remove(_homeButton.onClick, OnButtonClick);
                Hide();
            }
        }
    }

    public override void Init(object o)
    {

    }

    /// <summary>
    /// Opens the slide viewer with every album, jumps to the clicked item, then logs the touch.
    /// </summary>
    private void HandleOnClick(GameObject go)
    {
        var item = go.GetComponent<GalleryItem>();
        var sItem = item.Item;

        slideViewer.gameObject.SetActive(true);
        slideViewer.Init(toySlidePrefab, _albums, false);
        slideViewer.ShowSlide(item.Item);
        TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_TOY_TOUCH, TrackingUtilWrapper.PAGE_PRODUCT_GRID, sItem.Id, string.Empty);
        TrackingUtilWrapper.trackProductInteraction(TrackingUtilWrapper.LINKID_PRODUCT_INTERACTION, TrackingUtilWrapper.PAGE_PRODUCT_GRID);
    }

    /// <summary>
    /// _isHiding is set first so the back key in Update cannot start a second slide-out.
    /// </summary>
    public override void Hide()
    {
        Debug.Log("Toy Gallery Hide");
        _isHiding = true;

        // Mission Check
        string missionId = string.Empty;
        try
        {
            // The mission ID and reward come from the first item of the first album. If either
            // read throws, missionId ends empty, so CompleteMission runs only when neither read
            // throws.
            missionId = _albums[0].Items[0].Hash["mission_id"] as string;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Mission Id Exception: " + e.ToString());
            missionId = string.Empty;
        }

        int missionReward = 0;
        try
        {
            missionReward = System.Int32.Parse(_albums[0].Items[0].Hash["reward"] as string);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Mission Reward Exception: " + e.ToString());
            missionId = string.Empty;
        }

        if (missionId != string.Empty)
        {
            Debug.Log("Complete Mission: " + DataManager.User.UserId + ", " + missionId + ", " + missionReward.ToString());
            DataManager.Instance.CompleteMission(DataManager.User.UserId, missionId, missionReward);
            DataManager.LastEnergonAmount = missionReward;
        }
        

        EventDelegate.Remove(sortByButton.onClick, OnButtonClick);
        EventDelegate.Remove(_backButton.onClick, OnButtonClick);
        EventDelegate.Remove(_homeButton.onClick, OnButtonClick);

		// Slide off
        Vector3 cur = transform.localPosition;
        int offset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight() * SLIDE_OFFSET_MULTIPLIER);
        cur.y -= offset;
        UITweener tween = TweenPosition.Begin(gameObject, SLIDE_TIME, cur);
		EventDelegate.Add(tween.onFinished, OnHideComplete);
    }

	void OnHideComplete()
	{
		// Get rid of the tween callback
        EventDelegate.Remove(UITweener.current.onFinished, OnHideComplete);
        
		DispatchHiddenEvent();
		Destroy(gameObject);
	}

	void OnDestroy()
    {
        if (_serverHandler != null)
        {
            Destroy(_serverHandler);
            _serverHandler = null;
        }
    }
	#endregion Methods
}
