using UnityEngine;
using System.Collections;

/// <summary>
/// Home page whose buttons each open a page through PageUtility.
/// </summary>
public class GameNavPageController : PageController
{
    [System.Serializable]
    public class PageButton
    {
        public Buttons type;
        public UIButton button;
        public PageController page;
    }

    public PageButton[] pageButtons;

    private Hashtable _buttonTable;

	// Use this for initialization
	void Start()
	{
        Debug.Log("GameNavPageController.Start()");
        _buttonTable = new Hashtable();

        foreach(PageButton pb in pageButtons)
        {
            _buttonTable.Add(pb.button, pb);
            EventDelegate.Add(pb.button.onClick, OnButtonClick);
        }

        // Make sure our PageUtility knows who we are.
        PageUtility.SetCurrentPage(this);
	}
	 
	// Update is called once per frame
	void Update()
	{
	}

    public override void Show()
    {
        // Nothing to do
    }

    public override void Hide()
    {
        Debug.Log("hide me!");
        DispatchHiddenEvent();
    }

    public override void Init(object o)
    {
        // Nothing to do
    }

    public void OnButtonClick()
    {
        // Remove all other button listeners
        foreach(PageButton pb in pageButtons)
        {
            // All handlers are removed first so a second tap cannot start another page change.
            EventDelegate.Remove(pb.button.onClick, OnButtonClick);
        }

        // Handle Click
        UIButton button = UIButton.current;
        PageButton clickedPageButton = (PageButton)_buttonTable[button];
        PageUtility.Show(clickedPageButton.page, null);
    }

    public enum Buttons
    {
        Mission,
        Videos,
        Photos,
        MovieBios,
        Toys,
        Scan,
        MovieTimes,
        More
    }
}
