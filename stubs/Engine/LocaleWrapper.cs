// Stand-in for the device locale plug-in (LocalePlugin.LocaleWrapper): the locale of this machine,
// from the current culture, or else from the LC_ALL / LANG environment variables.
using System;
using System.Globalization;

namespace LocalePlugin
{
	public static class LocaleWrapper
	{
		/// <summary>Nothing to set up off the device.</summary>
		public static void initPlugin()
		{
		}

		/// <summary>"en_US" style; "en" when there is no country; empty when there is no locale.</summary>
		public static string GetLocaleCode()
		{
			string name = CultureInfo.CurrentCulture.Name;
			if (name.Length == 0)
			{
				name = Environment.GetEnvironmentVariable("LC_ALL");
				if (string.IsNullOrEmpty(name)) name = Environment.GetEnvironmentVariable("LANG") ?? "";
				name = name.Split('.', '@')[0];
				if (name == "C" || name == "POSIX") name = "";
			}
			return name.Replace('-', '_');
		}

		/// <summary>"en" from "en_US".</summary>
		public static string GetLanguageCode()
		{
			return GetLocaleCode().Split('_')[0];
		}

		/// <summary>"US" from "en_US"; empty when there is none.</summary>
		public static string GetCountryCode()
		{
			string[] parts = GetLocaleCode().Split('_');
			return parts.Length > 1 ? parts[parts.Length - 1] : "";
		}
	}
}
