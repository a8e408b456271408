using UnityEngine;

public class LocalizationSetup : MonoBehaviour 
{
   public GameObject _localizedPrefabList;
	public string CurrentLocale = "en_US"; // default language - C#-style format
	public string LocaleCodeOverride = string.Empty;
	public string LanguageCodeOverride = string.Empty;
	public string AttemptedPath = string.Empty;
	
	/// <summary>
	/// Change Locale From Override.
	/// Set this flag to true when you want the Localization system the switch locales using the below
	/// language code and locale code overrides.
	/// </summary>
	public bool UpdateLanguageFromOverride  = false;
	public const string DEFAULT_LOCALE      = "en_US";
	
   // Only one instance of this class allowed
   private static LocalizationSetup _instance = null;
   
   public static LocalizationSetup instance
   {
      get { return _instance; }
   }

   void Start()
   {		
      if ( _instance == null ) 
      {
         _instance = this;

		// Device Locale
		LocalePlugin.LocaleWrapper.initPlugin();
		// This value is overwritten below by the virtual locale before it is used.
		CurrentLocale = LocalePlugin.LocaleWrapper.GetLocaleCode();
		
		// Device Locale and Language Codes
		string localeCode = LocalePlugin.LocaleWrapper.GetLocaleCode();
		string languageCode = LocalePlugin.LocaleWrapper.GetLanguageCode();
		// Non-empty overrides replace the device codes, so one can be forced without the other.
		if ( LanguageCodeOverride.Length > 0 ) {
			languageCode = LanguageCodeOverride;
		}

		if ( LocaleCodeOverride.Length > 0 ) {
			localeCode = LocaleCodeOverride;
		}
		
		// Virtual Device Locale and Language Codes (locale/language asset availability)
		CurrentLocale = LanguageSorter.instance.GetVirtualLocale(languageCode, localeCode);
		
		// Load and Localize
		SetLocale(CurrentLocale);
      }
      else 
      {
         Debug.LogWarning("LocalizationSetup can only have one instance");
      }
   }

   public void SetLocale(string locale)
   {		
   	   // The locale forms both the folder and file name, e.g. "en_US" gives
   	   // "Localization/en_US/en_US_PrefabList".
   	   AttemptedPath = "Localization/" + locale + "/" + locale + "_PrefabList";
	   Debug.Log("attempted localization path: " + AttemptedPath);
		
   	   _localizedPrefabList = Resources.Load( AttemptedPath ) as GameObject;

       // If no prefab exists at that path, Load returns null and the Instantiate call fails.
       GameObject localizedPrefabInstance = Instantiate(_localizedPrefabList) as GameObject;
       // The instance is kept across scene loads; when SetLocale runs again, the new instance's
       // PrefabList destroys the earlier one in its Awake.
       DontDestroyOnLoad(localizedPrefabInstance);
      
      // Change the NGUI localization strings dictionary
      Localization.instance.currentLanguage = "strings_" + locale;
	}

	void LateUpdate()
	{
		// The flag is cleared first so the switch runs once per set, in LateUpdate after other
		// updates.
		if ( UpdateLanguageFromOverride ) {
			UpdateLanguageFromOverride = false;
			// Overrides are joined as language_region, e.g. "es" and "MX" give "es_MX".
			string localeCode = string.Format("{0}_{1}", LanguageCodeOverride, LocaleCodeOverride);
			CurrentLocale = LanguageSorter.instance.GetVirtualLocale( LanguageCodeOverride, localeCode );
			SetLocale( CurrentLocale );
		}
	}
}
