/*
 * Holds a static handle to the instance, with scene references for pages and panels grouped into
 * two serializable classes that show as nested fields in the Inspector.
 */
using UnityEngine;

public class PageList : MonoBehaviour
{
    #region Variables

    public static PageList Instance { get; private set; }

    [System.Serializable]
    public class Page
    {
        public GameObject Intro;
        public GameObject MainMenu;
    }

    [System.Serializable]
    public class Panel
    {
        public GameObject UserNav;
        public GameObject Settings;
        public GameObject MissionNav;
        public GameObject Mission;
        public GameObject Gallery;
        public GameObject PrivacyPolicy;
        public GameObject Credits;
        public GameObject HelpPanel;
    }

    public Page pages;
    public Panel panels;

    #endregion Variables

    #region Methods

    void Awake()
    {
        // Each Awake overwrites Instance, so with several instances the last one to wake wins.
        Instance = this;
    }
    #endregion Methods
}
