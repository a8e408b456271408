using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Prefab list.
/// The intent of this class is to look-up and then store Prefabs for quick access.
/// It also acts as a central hub for the Prefab system so that only calls to the PrefabList 
/// object need be made to communicate with the rest of the Prefab system.
/// </summary>
public class PrefabList : MonoBehaviour 
{	
   private static PrefabList _instance = null;
   private static bool       _isReady = false;

   public static bool IsReady { get { return PrefabList._isReady; } }
   public static PrefabList Instance { get { return PrefabList._instance; } }

   /// <summary>
   /// Both accessors throw if no PrefabList has woken yet.
   /// </summary>
   public static Page Pages { get { return Instance.pages; } }
   public static Panel Panels { get { return Instance.panels; } }
	
	/// <summary>
	/// Font list.
	/// 
	/// Two xml files:
	///    - FontMap maps: language-code --> font (array) index
	///    - LocalizedFont: font (array) index --> asset path
	/// 
	/// e.g. "es-419" --> "Localization/Fonts/0/GILLUBCD_font" --> LanguageSorter
	///      "en" --> "Localization/Fonts/1/NotoSans_font" --> LanguageSorter
	///      "ja" --> "Localization/Fonts/2/MotoyaLMaru_20130513_font" --> LanguageSorter
	/// </summary>
	public TextAsset FontMap; // Localization/FontMap.bytes
	public Font[ ] FontsForLanguage; // === LocalizedFont.bytes

	private Dictionary<string, string> _fontDictionary;
	
    [System.Serializable]
    public class Page
    {
        public GameObject Splash;
        public GameObject Intro;
        public GameObject MainMenu;
		public GameObject EnergonTabCollected;
    }

   [System.Serializable]
   public class Panel
   {
        public GameObject UserNav;
        public GameObject Settings;
		public GameObject MissionNav;
        public GameObject Mission;
		public GameObject Gallery;
		public GameObject ToyGallery;
		public GameObject PrivacyPolicy;
		public GameObject Credits;
		public GameObject HelpPanel;
		public GameObject ToysNoConnection;
		public GameObject VoteNoConnection;
		public GameObject VoteClosed;
		public GameObject Advertisement;
   }

   public Page pages;
   public Panel panels;
	
	/// <summary>
	/// Used for localizing 
	/// </summary>
	public string suffixForOneCount = string.Empty;
	public string suffixForNonOneCount = string.Empty;

   void Awake() 
   {
      // Unlike the other singletons, a newer PrefabList wins: the previous one's GameObject is
      // destroyed and this one takes its place.
      if ( _instance == null ) 
      {
         _instance = this;
      }
      else
      {
        Destroy(_instance.gameObject);
        _instance = this;
      }
      
      // IsReady only means an instance was assigned in Awake; the font dictionary is not loaded
      // until Start.
      _isReady = true;
   }

	void Start()
	{
		if ( FontMap != null ) {
			ByteReader reader = new ByteReader(FontMap);
			_fontDictionary = reader.ReadDictionary();
		}
	}

	public Font GetFontForLocalizationKey( string key )
	{
		int index = 0; // default index
		// This throws if FontMap was null, since _fontDictionary is then never built.
		if ( _fontDictionary.ContainsKey( key ) ) {
			// A key missing from the map or a value that does not parse leaves index 0, so
			// FontsForLanguage must hold at least one font; a parsed value past the array's end
			// throws.
			int.TryParse( _fontDictionary[ key ], out index );
		}

		return FontsForLanguage[ index ];
	}

	/// <summary>
	/// Localizes the text in the gameObject.
	/// It will check for the existance of UILocalize to determine the 
	/// </summary>
	/// <returns><c>true</c>, if text in game object was localized, <c>false</c> otherwise.</returns>
	/// <param name="go">Go.</param>
	public bool LocalizeTextInGameObject( GameObject go )
	{
		UILabel[] labels = go.GetComponentsInChildren<UILabel>();
		foreach ( UILabel label in labels ) {

			UILocalize localize = label.gameObject.GetComponent<UILocalize>();
			string localizationKey;
			if ( localize != null ) {
				localizationKey = localize.key;
			}
			else {
				// Labels without UILocalize use the "Default.Font" key, which falls back to index
				// 0 if FontMap does not list it.
				localizationKey = "Default.Font";
			}


			Font fontForLanguage = GetFontForLocalizationKey( localizationKey );
			label.trueTypeFont = fontForLanguage;
			// The material is set from the same font so the label renders with that font's glyphs.
			label.material = fontForLanguage.material;

			//Prevents overlap of labels when comparing two different labels.
			Vector3 pos = label.transform.localPosition;
			// Each call moves the label one unit closer along z, so localizing the same object
			// repeatedly keeps shifting it.
			pos.z--;
			label.transform.localPosition = pos;

			label.MakePixelPerfect();
		}

		UITable[] tables = go.GetComponentsInChildren<UITable>();
		foreach( UITable table in tables )
		{
			// Tables are repositioned after all labels change, since new fonts alter label sizes
			// and spacing.
			table.Reposition();
		}

		// The result is always true.
		return true;
	}

	public string LocalizePlural( bool isOne )
	{
		return isOne ? suffixForOneCount : suffixForNonOneCount;
	}
}
