// The designer's prefabs (what Unity keeps as prefab assets), built from the controllers' public
// fields: each field gets a child object named after it holding a component of the field's type;
// nested serializable classes are filled the same way; "...Prefab" fields and the MissionPrefabs
// and Slides holders get prefabs. The few particulars are in the tables below.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the game's prefabs in code, filling each component's public fields by reflection so the
/// controllers find the objects they expect. RegisterPrefabLists clears the shared prefab cache and
/// builds the PrefabList, whose page and panel fields get prefabs through Prefab. Prefab calls Add
/// for each component type. Add calls Fill, Fill asks Make for a value for every field, and Make
/// turns component and GameObject fields into named children through MakeChild, which calls Add
/// again. The static tables change particular fields by their "Owner.field" key, where Owner is the
/// declaring type's full name.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Only components from this assembly get their fields filled, and only fields declared in it
	/// are set, so fields inherited from engine base classes are left alone.
	/// </summary>
	static readonly Assembly Game = typeof(PrefabList).Assembly;

	/// <summary>Page and panel prefabs of the PrefabList, by field name: their controller.</summary>
	static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>
	{
		{ "Intro", typeof(IntroPageController) }, { "MainMenu", typeof(MainPageController) },
		{ "UserNav", typeof(UserNavPageController) }, { "Settings", typeof(SettingsPageController) },
		{ "Mission", typeof(MissionsPageController) }, { "Gallery", typeof(GalleryPageController) },
		{ "ToyGallery", typeof(ToyGalleryPageController) }, { "Credits", typeof(SettingsSubPageController) },
		{ "HelpPanel", typeof(SettingsSubPageController) }, { "ToysNoConnection", typeof(ToyOfflinePage) },
		{ "VoteNoConnection", typeof(VoteOfflinePage) }, { "VoteClosed", typeof(VoteClosed) },
		{ "Advertisement", typeof(AdController) },
	};

	/// <summary>Components of the prefabs the code instantiates, by field name.</summary>
	static readonly Dictionary<string, Type[]> PrefabTypes = new Dictionary<string, Type[]>
	{
		{ "letterPrefab", new[] { typeof(UILabel) } },
		{ "_missionSelectButtonPrefab", new[] { typeof(UIWidget), typeof(UIButton), typeof(MissionSelectButtonController) } },
		{ "MissionButtonPrefab", new[] { typeof(UIWidget), typeof(UIButton), typeof(MissionButtonController) } },
		{ "answerButtonPrefab", new[] { typeof(UIWidget), typeof(PollAnswerButton) } },
		{ "headerPrefab", new Type[0] },
		{ "itemPrefab", new[] { typeof(UIWidget), typeof(BoxCollider), typeof(GalleryItem) } },
		{ "photoPrefab", new[] { typeof(SlideablePhoto) } }, { "bioPrefab", new[] { typeof(SlideablePhoto) } },
		{ "toyPrefab", new[] { typeof(SlideablePhoto) } }, { "toySlidePrefab", new[] { typeof(SlideablePhoto) } },
		{ "Menu", new[] { typeof(MissionSelectController) } }, { "Identity", new[] { typeof(IdentityMission) } },
		{ "Poll", new[] { typeof(PollMission) } },
	};

	/// <summary>Sections held as Transforms: the component each one carries (inactive at first).</summary>
	static readonly Dictionary<string, Type> Sections = new Dictionary<string, Type>
	{
		{ "IdentityMission+Sections.Intro", typeof(Mission2Section1) },
		{ "IdentityMission+Sections.Image", typeof(Mission2Section2) },
		{ "IdentityMission+Sections.Question", typeof(Mission2Section3) },
		{ "IdentityMission+Sections.ResultCorrect", typeof(Mission2ResultCorrect) },
		{ "IdentityMission+Sections.ResultWrong", typeof(Mission2ResultWrong) },
		{ "PollMission+Sections.Intro", typeof(PollIntro) },
		{ "PollMission+Sections.Question", typeof(PollQuestion) },
		{ "PollMission+Sections.Result", typeof(PollResult) },
	};

	/// <summary>The intro's states, in flow order, and their sections.</summary>
	static readonly (IntroPageController.State, Type)[] IntroStates =
	{
		(IntroPageController.State.IdentifyHuman, typeof(GenericIntroSectionController)),
		(IntroPageController.State.IntroduceLifeForm, typeof(IntroduceIntroController)),
		(IntroPageController.State.ChooseSide, typeof(ChooseSideIntroController)),
		(IntroPageController.State.Mission1, typeof(MissionIntroController)),
		(IntroPageController.State.EnterInitials, typeof(EnterInitialsIntroController)),
		(IntroPageController.State.UserName, typeof(UserNameIntroController)),
	};

	/// <summary>Touches a child gets after it is made, by "Owner.field".</summary>
	static readonly Dictionary<string, Action<GameObject>> Tweaks = new Dictionary<string, Action<GameObject>>
	{
		{ "ChooseSideIntroController.autobotToggle", g => g.GetComponent<UIToggle>().group = 1 },
		{ "ChooseSideIntroController.decepticonToggle", g => g.GetComponent<UIToggle>().group = 1 },
		{ "EnterInitialsIntroController.leftScroller", Scroller },
		{ "EnterInitialsIntroController.rightScroller", Scroller },
		{ "MainPageController._advertisement", g => { g.AddComponent<UIButton>(); Child(g, "thumb").AddComponent<UITexture>(); } },
		{ "MainPageController._energonTab", g => g.SetActive(false) },
		{ "MainPageController._energonMap", g => g.SetActive(false) },
		{ "GalleryItem.imageHolder", g => g.AddComponent<UITexture>() },
		{ "GalleryPageController.galleryContainer", g => g.AddComponent<UIScrollView>() },
		{ "ToyGalleryPageController.galleryContainer", g => g.AddComponent<UIScrollView>() },
		{ "ToyGalleryPageController.slideViewer", g => g.SetActive(false) },
		{ "ToyGalleryPageController.filterButtons", g => Child(g, "title").AddComponent<UILabel>() },
		{ "MainPageController+MenuButtons.missions", Badge }, { "MainPageController+MenuButtons.videos", Badge },
		{ "MainPageController+MenuButtons.photos", Badge }, { "MainPageController+MenuButtons.movieBios", Badge },
		{ "MainPageController+MenuButtons.toys", Badge }, { "MainPageController+MenuButtons.vote", Badge },
		{ "MainPageController+MenuButtons.more", Badge },
	};

	/// <summary>Fields left empty, by "Owner.field" (the scene's UIRoot is the only one).</summary>
	static readonly HashSet<string> Skip = new HashSet<string>
	{
		"UserNavPageController.uiRoot", "EnergonMap.autobotEnergonLabel", "EnergonMap.decepticonEnergonLabel",
	};

	/// <summary>References between a component's parts, set once it is filled.</summary>
	static readonly Dictionary<Type, Action<Component>> Links = new Dictionary<Type, Action<Component>>
	{
		{ typeof(MainPageController), c => { MainPageController m = (MainPageController)c; Map(m._energonMap, m._autobotEnergonLabel, m._decepticonEnergonLabel); } },
		{ typeof(UserNavPageController), c => { UserNavPageController u = (UserNavPageController)c; Map(u.energonMap, u.autobotEnergonLabel, u.decepticonEnergonLabel); } },
		{ typeof(GalleryItem), c => { UIWidget w = c.GetComponent<UIWidget>(); w.width = 240; w.height = 240; } },
	};

	/// <summary>Children that sit inside a sibling, by owner type: child field, then the sibling's.</summary>
	static readonly Dictionary<Type, string[]> Moves = new Dictionary<Type, string[]>
	{
		{ typeof(MainPageController), new[] { "_energonAmountLabel", "_energonTab", "_autobotEnergonLabel", "_energonMap", "_decepticonEnergonLabel", "_energonMap" } },
		{ typeof(Mission2ResultCorrect), new[] { "rewardLabel", "blackBar", "correctLabel", "blackBar" } },
		{ typeof(PollResult), new[] { "rewardLabel", "blackBar", "correctLabel", "blackBar" } },
	};

	/// <summary>
	/// Keyed by prefab name alone, so a second request for a name returns the first prefab,
	/// whatever types it asks for.
	/// </summary>
	static Dictionary<string, GameObject> _cache = new Dictionary<string, GameObject>();

	/// <summary>
	/// Registers the localized prefab list for en_US and every locale in LanguagesToLocales (the
	/// same content for each).
	/// </summary>
	public static void RegisterPrefabLists()
	{
		// Reset before building, so every registration makes fresh prefabs rather than reusing
		// those of an earlier one.
		_cache = new Dictionary<string, GameObject>();
		GameObject list = GameObject.CreatePrefab("PrefabList", BuildPrefabList);
		// en_US is registered even when the locale table is missing.
		HashSet<string> locales = new HashSet<string> { "en_US" };
		// Each value of the table is a comma-separated list of locales, so "fr_FR, fr_CA," adds
		// fr_FR and fr_CA and drops the blank last entry; the set drops duplicates.
		TextAsset table = Resources.Load("Localization/LanguagesToLocales") as TextAsset;
		if (table != null)
			foreach (string value in new ByteReader(table).ReadDictionary().Values)
				foreach (string locale in value.Split(','))
					if (locale.Trim().Length > 0)
						locales.Add(locale.Trim());
		// The same list object is registered under every locale, for example
		// "Localization/fr_FR/fr_FR_PrefabList".
		foreach (string locale in locales)
			Resources.Register("Localization/" + locale + "/" + locale + "_PrefabList", list);
	}

	static void BuildPrefabList(GameObject go)
	{
		PrefabList list = go.AddComponent<PrefabList>();
		list.FontMap = Resources.Load("Localization/FontMap") as TextAsset;
		// A placeholder font with a material, since none is loaded.
		list.FontsForLanguage = new[] { new Font { name = "PlaceholderFont", material = new Material() } };
		list.pages = new PrefabList.Page();
		list.panels = new PrefabList.Panel();
		// Fields of pages or panels without an entry in Pages stay unset; Credits and HelpPanel
		// share a controller type but are separate prefabs, because the cache is keyed by name.
		foreach (object holder in new object[] { list.pages, list.panels })
			foreach (FieldInfo f in holder.GetType().GetFields())
				if (Pages.TryGetValue(f.Name, out Type type))
					f.SetValue(holder, Prefab(f.Name, new[] { type }));
	}

	/// <summary>A prefab (made once per registration) holding these components, filled by reflection.</summary>
	public static GameObject Prefab(string name, Type[] types)
	{
		if (!_cache.TryGetValue(name, out GameObject prefab))
		{
			_cache[name] = prefab = GameObject.CreatePrefab(name, g =>
			{
				// Top-level components start at depth 0; each nested fill adds one.
				foreach (Type t in types)
					Add(g, t, 0);
				// headerPrefab has no component types and gets only its title label.
				if (name == "headerPrefab")
					Child(g, "title").AddComponent<UILabel>();
			});
		}
		return prefab;
	}

	/// <summary>Adds the component and, for the game's own ones, fills their public fields.</summary>
	public static Component Add(GameObject go, Type type, int depth)
	{
		// Reuses a component already on the object, such as one an earlier type in the list
		// brought along, instead of adding a second.
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		// Fill passes depth + 1, and MakeChild calls back into Add at that depth, so each level of
		// nested objects adds one; past six levels components are added with their fields
		// unfilled.
		if (type.Assembly == Game && depth < 6)
			Fill(go, c, depth + 1);
		// Links run after the fill, so the fields they read are already set.
		if (Links.TryGetValue(type, out Action<Component> link))
			link(c);
		return c;
	}

	static void Fill(GameObject go, object target, int depth)
	{
		Type type = target.GetType();
		// Public instance fields, inherited ones included.
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.IsInitOnly || f.DeclaringType.Assembly != Game)
				continue;
			object value = Make(go, f, depth);
			// A null from Make leaves the field's existing value.
			if (value != null)
				f.SetValue(target, value);
		}
		// Moves come in pairs: the child made for the first field is put under the child made for
		// the second. Find looks only at go's direct children by field name, so the moves can run
		// only after every field is made.
		if (Moves.TryGetValue(type, out string[] moves))
			for (int i = 0; i < moves.Length; i += 2)
				Find(go, moves[i]).transform.SetParent(Find(go, moves[i + 1]).transform, false);
	}

	static object Make(GameObject parent, FieldInfo f, int depth)
	{
		// FullName writes nested types with '+', as in "MainPageController+MenuButtons.missions".
		string key = f.DeclaringType.FullName + "." + f.Name;
		Type t = f.FieldType;
		// A skipped field gets null, so Fill leaves it empty.
		if (Skip.Contains(key))
			return null;
		if (t == typeof(IntroPageController.States[]))
			return MakeIntroStates(parent, depth);
		if (t == typeof(AudioClip))
			return new AudioClip { name = f.Name };
		// Four clips, suffixed 0 to 3.
		if (t == typeof(AudioClip[]))
			return new[] { new AudioClip { name = f.Name + "0" }, new AudioClip { name = f.Name + "1" }, new AudioClip { name = f.Name + "2" }, new AudioClip { name = f.Name + "3" } };
		// Fields of MissionPrefabs and GalleryPageController.Slides, such as Menu or Poll, take
		// prefabs without the "Prefab" suffix.
		bool holder = f.DeclaringType == typeof(MissionPrefabs) || f.DeclaringType == typeof(GalleryPageController.Slides);
		// A "...Prefab" field missing from PrefabTypes falls through and is made as an ordinary
		// child.
		if ((f.Name.EndsWith("Prefab") || holder) && PrefabTypes.TryGetValue(f.Name, out Type[] types))
		{
			GameObject prefab = Prefab(f.Name, types);
			// If the prefab has no component of the field's type, GetComponent gives null and the
			// field stays unset.
			return t == typeof(Transform) ? prefab.transform : t == typeof(GameObject) ? prefab : (object)prefab.GetComponent(t);
		}
		if (t.IsArray && typeof(Component).IsAssignableFrom(t.GetElementType()))
		{
			// Component arrays always get six children, named by the field and index: a field
			// "icons" gives icons0 to icons5.
			Array array = Array.CreateInstance(t.GetElementType(), 6);
			for (int i = 0; i < array.Length; i++)
				array.SetValue(MakeChild(parent, f.Name + i, t.GetElementType(), key, depth), i);
			return array;
		}
		if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			return MakeChild(parent, f.Name, t, key, depth);
		// Plain classes of the game are created with their parameterless constructor and filled on
		// a child of their own, so their fields become grandchildren; structs, abstract classes
		// and other types get null.
		if (t.IsClass && !t.IsAbstract && t.Assembly == Game)
		{
			object value = Activator.CreateInstance(t);
			// The depth is not raised for this holder, only by the Add calls beneath it.
			GameObject child = Child(parent, f.Name);
			Fill(child, value, depth);
			// A nested panel (a yes/no question) holds its buttons and is hidden at first.
			GameObject panel = Find(child, "panel");
			if (panel != null)
			{
				// Every sibling of the panel, such as the question's buttons, moves inside it, so
				// hiding the panel hides them too.
				foreach (Transform other in child.transform)
					if (other.gameObject != panel)
						other.SetParent(panel.transform, false);
				panel.SetActive(false);
			}
			return value;
		}
		return null;
	}

	static object MakeChild(GameObject parent, string name, Type t, string key, int depth)
	{
		GameObject child = Child(parent, name);
		// A section field, typed Transform, gets its section component instead and starts
		// inactive.
		if (Sections.TryGetValue(key, out Type section))
		{
			Add(child, section, depth);
			child.SetActive(false);
		}
		else if (t != typeof(GameObject) && t != typeof(Transform))
			Add(child, t, depth);
		// Tweaks run after the components are added, so a tweak can read one, such as the UIToggle
		// whose group it sets.
		if (Tweaks.TryGetValue(key, out Action<GameObject> tweak))
			tweak(child);
		// Returns the child in the form the field's type asks for.
		return t == typeof(GameObject) ? child : t == typeof(Transform) ? child.transform : (object)child.GetComponent(t);
	}

	static IntroPageController.States[] MakeIntroStates(GameObject parent, int depth)
	{
		List<IntroPageController.States> states = new List<IntroPageController.States>();
		foreach ((IntroPageController.State state, Type type) in IntroStates)
		{
			// Each state gets a child named after its enum member, in IntroStates order.
			GameObject child = Child(parent, state.ToString());
			// The cast requires every section type in IntroStates to derive from IntroSection.
			states.Add(new IntroPageController.States
			{
				state = state,
				section = (IntroSection)Add(child, type, depth),
				transitionState = TransitionController.State.Null,
			});
			// Sections start hidden.
			child.SetActive(false);
		}
		return states.ToArray();
	}

	/// <summary>A scroll view of letters: a grid that centers on a child.</summary>
	static void Scroller(GameObject g)
	{
		g.AddComponent<UIScrollView>();
		GameObject grid = Child(g, "grid");
		// The letters are laid out in one vertical column of 68-unit cells.
		UIGrid layout = grid.AddComponent<UIGrid>();
		layout.arrangement = UIGrid.Arrangement.Vertical;
		layout.cellHeight = 68f;
		// UICenterOnChild sits on the grid, so the letters it centers on are the grid's children;
		// Commands.Center finds it through GetComponentInChildren on the scroller.
		grid.AddComponent<UICenterOnChild>();
	}

	static void Map(EnergonMap map, UILabel autobot, UILabel decepticon)
	{
		// EnergonMap's own label fields are in Skip, so here they point at the owner's labels once
		// the owner is filled.
		map.autobotEnergonLabel = autobot;
		map.decepticonEnergonLabel = decepticon;
	}

	/// <summary>A menu button's new-item badge: an icon and a count.</summary>
	static void Badge(GameObject g)
	{
		GameObject badge = Child(g, "badge");
		Child(badge, "badgeIcon").AddComponent<UISprite>();
		Child(badge, "badgeCount").AddComponent<UILabel>();
		// The controller sits on the badge object, above badgeIcon and badgeCount.
		badge.AddComponent<NotificationIconController>();
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale, rather than its
		// world ones.
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	static GameObject Find(GameObject parent, string name)
	{
		// Searches only the direct children and returns the first with the name.
		foreach (Transform child in parent.transform)
			if (child.name == name)
				return child.gameObject;
		return null;
	}
}
