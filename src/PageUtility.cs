using UnityEngine;

/// <summary>
/// Static page switcher: only one page is current, and a new page is shown only after the current
/// one has finished hiding.
/// </summary>
public class PageUtility : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
       
	}
	
	// Update is called once per frame
	void Update()
	{
	}

    static PageController _currentPage;
    static PageController _nextPage;
    static object _nextPageInitObject;

    public static void SetCurrentPage(PageController page)
    { _currentPage = page; }

    public static void Show(PageController page, object initObject)
    { 
        // Hide current before showing new page.
        if(_currentPage != null)
        {
            // The next page is kept until the current page raises OnHide; a hide already under
            // way (a next page is waiting) is not started again.
            bool hiding = _nextPage != null;
            _nextPage = page;
            _nextPageInitObject = initObject;
            if(!hiding) Hide();
        } 
        else 
        {
            _nextPage = null;
            _nextPageInitObject = null;
            _currentPage = page;
            _currentPage.gameObject.SetActive(true);
            _currentPage.Init(initObject);
            _currentPage.Show(); 
        }
    }

    static void HandleOnHide(GameObject go)
    {
        // Unsubscribed first, since Show below sets a new current page.
        _currentPage.OnHide -= HandleOnHide;
        _currentPage.gameObject.SetActive(false);
        _currentPage = null;

        if(_nextPage != null)
        {
            Show(_nextPage, _nextPageInitObject);
        }
    }

    /// <summary>
    /// Needs a current page; with none set this throws.
    /// </summary>
    public static void Hide()
    { 
        _currentPage.OnHide += HandleOnHide;
        _currentPage.Hide();
    }
}
