/*
 * Holds settings for each deployment environment, filled in through the inspector, and exposes the
 * active set through static properties. Awake stores the component in Instance. Every static
 * getter reads Instance.Config, which returns localConfig, uatConfig or productionConfig depending
 * on the type field. Version and BuildNumber read Instance fields directly. The static properties
 * therefore require an Awake to have run first.
 */
using System;

public class PublishConfiguration : UnityEngine.MonoBehaviour
{
	public const int FRANCHISE_MINIMUM_BUILD_NUMBER = 20;
	
	/// <summary>
	/// This is serializable so Unity edits and saves each set in the inspector. The public
	/// underscore fields hold the stored values, and the properties give read-only access to them.
	/// </summary>
	[Serializable]
	public class ConfigVars
	{
		public string _server;
		public bool _isDebug;
		public bool _useFakeData;
		public bool _forceIntroPanel;
		public bool _testOfflineMode;
		public bool _compressTextures;
		
		public string Server 
		{
			get { return _server; }
		}
		
		public bool IsDebug
		{
			get { return _isDebug; }
		}
		
		public bool UseFakeData
		{
			get { return _useFakeData; }
		}
		
		public bool OverrideShowIntroPanel
		{
			get { return _forceIntroPanel; }
		}
	
		public bool TestOfflineMode
		{
			get { return _testOfflineMode; }
		}
	
		public bool CompressTextures
		{
			get { return _compressTextures; }
		}
	}
	
	public enum Type
	{
		Local,
		UAT,
		Production
	}
	
	public Type type;
	
	
	public string _version;
	public int _buildNumber;
	
	public static string Version
	{
		get {return Instance._version; }
	}
	
	public static int BuildNumber
	{
		get {return Instance._buildNumber; }
	}
	
	public ConfigVars localConfig;
	public ConfigVars uatConfig;
	public ConfigVars productionConfig;
	
	public static string Server
	{
		get { return Instance.Config.Server; }
	}
	
	public static bool IsDebug
	{
		get { return Instance.Config.IsDebug; }
	}
	
	public static bool UseFakeData
	{
		get{ return Instance.Config.UseFakeData; }
	}
	
	public static bool OverrideShowIntroPanel
	{
		get { return Instance.Config.OverrideShowIntroPanel; }	
	}
	
	public static bool TestOfflineMode
	{
		get { return Instance.Config.TestOfflineMode; }	
	}
	
	public static bool CompressTextures
	{
		get { return Instance.Config.CompressTextures; }	
	}
	
	public static PublishConfiguration Instance
	{
		get;
		private set;
	}
	
	void Awake()
	{
		// The most recent PublishConfiguration to wake becomes Instance.
		Instance = this;
	}
	
	public ConfigVars Config
	{
		get {
			switch (type) {
			case Type.Local:
				return localConfig;
			case Type.Production:
				return productionConfig;
			case Type.UAT:
				return uatConfig;
			default:
				return null;
			}
		}
	}
}
