using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Use LanguageSorter to match a mobile device's locale to a concrete language / locale the game should display.
/// </summary>
public class LanguageSorter : MonoBehaviour 
{
	/// <summary>
	/// This is the language dictionary.
	/// </summary>
	public TextAsset LanguagesToLocales;
	public string DefaultLocaleCodeWhenLanguageCodeNotSupported = "en_US"; // default locale
	
	private Dictionary<string, string> _languageDictionary;

	private static LanguageSorter _instance = null;
	public static LanguageSorter instance
	{
		get { return _instance; }
	}
	
	void Start()
	{
		// The first instance to start becomes the singleton; later ones only log, keep no
		// dictionary and are not used through instance.
		if ( _instance == null ) 
		{
			_instance = this;
			Initialize();
		}
		else 
		{
			Debug.LogWarning("Only one instance of LanguageSorter is needed.");
		}
	}

	private void Initialize()
	{
		if ( LanguagesToLocales != null ) {
			ByteReader reader = new ByteReader(LanguagesToLocales);
			_languageDictionary = reader.ReadDictionary();
		}
	}

	/// <summary>
	/// Returns the a virtual locale code that the game supports.  The aim of this method is to take mobile device's 
	/// locale (language + local combined) and return a game-supported locale code if asset directories exists for it;
	/// otherwise, one of the language's default locale code will be returned.
	/// </summary>
	public string GetVirtualLocale( string languageCode, string localeCode )
	{
		// An unlisted language gets the default locale, not the requested one.
		string virtualLocaleCode = DefaultLocaleCodeWhenLanguageCodeNotSupported;
		
		string localesString = string.Empty;
		// If Initialize never ran or LanguagesToLocales was null, _languageDictionary is null and
		// this lookup throws.
		if ( _languageDictionary.TryGetValue( languageCode, out localesString ) ) 
		{
			// Each dictionary value is a comma-separated list of locales, the first being the
			// language's fallback; e.g. "en_US,en_GB" with localeCode "en_AU" returns "en_US".
			List<string> availableLocales = new List<string>( localesString.Split(',') );
			
			// check for exact match
			string exactMatchLocale = availableLocales.Find( delegate( string s ) {
				return s == localeCode;
			});
			
			if ( exactMatchLocale != null ) {
				virtualLocaleCode = localeCode;
			}
			else if ( availableLocales.Count > 0 ) {
				// localeCode wasn't found; return the first available locale for the language
				virtualLocaleCode = availableLocales[ 0 ];
			}
			else {
				print ( "no default language exists for " + languageCode + "; using " + virtualLocaleCode );
			}
		}
		
		return virtualLocaleCode;
	}
}
