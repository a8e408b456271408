/*
 * Serializable inspector settings for localization text assets and the default and starting locale
 * codes.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LanguageSorterVars
{
	public TextAsset languagesToLocales;
	public string defaultLocaleCodeWhenLanguageCodeNotSupported = "en_US";
}

[System.Serializable]
public class LocalizationVars
{
	public TextAsset[] languages;
	public string startingLanguage = "en_US";
}
