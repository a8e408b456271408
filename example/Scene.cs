// The main scene, as Unity's scene file holds it: the game's objects in load order with their
// inspector fields set, the animation clips' timed events, and the localized prefab lists.
using System;
using System.IO;
using UnityEngine;

/// <summary>How the game is started: backend URL, player data folder, offline test mode.</summary>
public class SceneOptions
{
	public string Server = "http://127.0.0.1:8765/";
	public string DataFolder = "player-data";
	public bool Offline;

	/// <summary>Reads --server URL, --data DIR and --offline.</summary>
	public static SceneOptions Parse(string[] args)
	{
		SceneOptions options = new SceneOptions();
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--server": options.Server = args[++i]; break;
				case "--data": options.DataFolder = args[++i]; break;
				case "--offline": options.Offline = true; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
		return options;
	}
}

public static class Scene
{
	/// <summary>Animation clip lengths (seconds): the eye's scans and the energon burst.</summary>
	public const float ScanMid = 0.5f, ScanEnd = 1f, EnergonEnd = 1f;

	/// <summary>
	/// Registers the prefab lists and builds the main scene (lifecycle starts when it is built);
	/// player data goes to options.DataFolder.
	/// </summary>
	public static void Build(SceneOptions options = null)
	{
		options = options ?? new SceneOptions();
		Application.persistentDataPath = Path.GetFullPath(options.DataFolder);
		Directory.CreateDirectory(Application.persistentDataPath);
		Prefabs.RegisterPrefabLists();
		Host.Build(() => Make(options));
	}

	static void Make(SceneOptions options)
	{
		UIRoot root = new GameObject("UIRoot").AddComponent<UIRoot>();
		root.manualHeight = 768;
		GameObject pages = Prefabs.Child(root.gameObject, "Pages");

		PublishConfiguration config = new GameObject("PublishConfiguration").AddComponent<PublishConfiguration>();
		config.type = PublishConfiguration.Type.Local;
		config._version = "1.0";
		config._buildNumber = 20;
		config.localConfig = new PublishConfiguration.ConfigVars { _server = options.Server, _testOfflineMode = options.Offline };

		new GameObject("DataManager").AddComponent<DataManager>();
		new GameObject("NotificationManager").AddComponent<NotificationManager>();
		new GameObject("AudioManager").AddComponent<AudioManager>();

		TransitionController transition = new GameObject("TransitionController").AddComponent<TransitionController>();
		GameObject eye = Prefabs.Child(transition.gameObject, "Eye");
		transition._eyeAnimator = eye.AddComponent<Animator>();
		eye.AddComponent<AnimationEvents>();
		Clip(transition._eyeAnimator, (int)TransitionController.State.Eye_FullScan, ScanMid, "EyeScan_Full_Mid");
		Clip(transition._eyeAnimator, (int)TransitionController.State.Eye_FullScan, ScanEnd, "EyeScan_Full_Complete");
		Clip(transition._eyeAnimator, (int)TransitionController.State.Eye_HalfScan, ScanMid, "EyeScan_Half_Mid");
		transition._bladeAnimator = Prefabs.Child(transition.gameObject, "Blades").AddComponent<Animator>();
		transition._gridAnimator = Prefabs.Child(transition.gameObject, "Grid").AddComponent<Animator>();
		GameObject energon = Prefabs.Child(transition.gameObject, "EnergonParticles");
		Animator burst = energon.AddComponent<Animator>();
		energon.AddComponent<AnimationEvents>();
		burst.defaultState = 0;
		Clip(burst, 0, EnergonEnd, "EnergonAnimationComplete");
		burst.AddDeactivate(0, EnergonEnd);
		energon.SetActive(false);
		transition._energonParticleAnimation = energon;

		GameObject eye3d = new GameObject("3dEye");
		new GameObject("BlackTransition").AddComponent<BlackTransition>();

		new GameObject("Localization").AddComponent<Localization>();
		LanguageSorter sorter = new GameObject("LanguageSorter").AddComponent<LanguageSorter>();
		sorter.LanguagesToLocales = Resources.Load("Localization/LanguagesToLocales") as TextAsset;
		new GameObject("LocalizationSetup").AddComponent<LocalizationSetup>();

		MainSceneController main = new GameObject("MainSceneController").AddComponent<MainSceneController>();
		main._3dEye = eye3d;
		main._pageHolder = pages;
		main._uiRoot = root;
	}

	/// <summary>A clip's timed event: FireAnimationEvent(type) on the animator's object.</summary>
	static void Clip(Animator animator, int state, float time, string type)
	{
		animator.AddEvent(state, time, "FireAnimationEvent", type);
	}
}
