// The menu scene: PersistentData with a blank image, model and material for every slot it indexes, the LoadScreen,
// and the UI root holding MenuController with every panel as a prefab, wired as each panel's code reads it.
// Widget and object fields are filled by Fill (a child named after the field); buttons are "child=Function" rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// Field types that Fill treats as widgets: a public field of one of these types that is still
	/// empty gets a child object named after the field.
	/// </summary>
	static readonly Type[] Widgets = { typeof(GameObject), typeof(UILabel), typeof(UISprite), typeof(UITexture), typeof(UISlider), typeof(UIButtonKeys), typeof(UIAnchor), typeof(UIButtonMessage) };

	/// <summary>PersistentData as the boot leaves it; with credit > 0 a saved history holding that credit is read in.</summary>
	public static PersistentData MenuData(uint credit = 0)
	{
		var data = Data();
		// Only a positive credit writes a saved history and synchronises it, so credit 0 leaves
		// the default PurchaseHistory that Data gives.
		if (credit > 0)
		{
			PlayerPrefs.SetString("Purchases", SavedHistory(credit));
			data.SynchronisePurchases();
		}
		// Vehicle slots are three per VehicleDesign value, and each slot list below is sized from
		// these two counts.
		int characters = Enum.GetValues(typeof(Character)).Length, vehicles = 3 * Enum.GetValues(typeof(VehicleDesign)).Length;
		data.avatarImages = Sprites(data, "Avatar", characters);
		data.headImages = Sprites(data, "Head", characters);
		data.vehicleImages = Sprites(data, "Vehicle", vehicles);
		data.avatarUIModels = Models("Avatar UI", characters);
		data.avatarModels = Models("Avatar", characters);
		data.vehicleModels = Models("Vehicle", vehicles);
		// There are COSTUMES_PER_CHARACTER materials per character, named "Costume 0" onwards in
		// one flat list.
		data.avatarMaterials = Enumerable.Range(0, characters * Prefs.COSTUMES_PER_CHARACTER).Select(i => new Material(Shader.Find("Diffuse")) { name = "Costume " + i }).ToList();
		data.vehicleMaterials = Enumerable.Range(0, vehicles * Prefs.VEHICLE_MAT_COUNT).Select(i => new Material(Shader.Find("Diffuse")) { name = "Paint " + i }).ToList();
		return data;
	}

	/// <summary>The menu scene, its MenuController showing `menu` from its Start (the next frame).</summary>
	public static MenuController MenuScene(Menus menu = Menus.MainMenu, uint credit = 0, Mode mode = Mode.QuickPlay)
	{
		// A new run of the program: the menus' history and static choices start over.
		MenuController.MenuHistory.Clear();
		// Every static, writable, non-constant value-type field declared on a MenuPanel subclass
		// is set back to its type's default, so choices a previous test left in them do not leak
		// into this scene.
		foreach (var f in typeof(MenuPanel).Assembly.GetTypes().Where(typeof(MenuPanel).IsAssignableFrom)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => f.FieldType.IsValueType && !f.IsInitOnly && !f.IsLiteral))
			f.SetValue(null, Activator.CreateInstance(f.FieldType));
		var data = MenuData(credit);
		data.Mode = mode;
		data.Menu = menu;
		// The LoadScreen and UI root stay inactive while they are wired, so their components wake
		// only on activation, with all fields set.
		var load = new GameObject("LoadScreen");
		load.SetActive(false);
		var screen = Fill(load.AddComponent<LoadScreen>());
		screen.cam = Add<Camera>("cam", load.transform);
		screen.cam.gameObject.SetActive(false);
		var ui = new GameObject("UI Root");
		ui.SetActive(false);
		ui.AddComponent<UIRoot>();
		var menus = Fill(Add<MenuController>("Menu", ui.transform));
		Button(menus, "backNav", "NavBack");
		Button(menus, "shopButton", "OpenShop");
		menus.gameObject.AddComponent<VolumeController>().volumeType = VolumeType.UI;
		// This is a blank mono clip of 4410 samples at 44100 Hz, lasting 0.1 s.
		menus.navigateForward = menus.navigateBackward = AudioClip.Create("Navigate", 4410, 1, 44100, false);
		menus.wallpaper.material = new Material(Shader.Find("Unlit/Texture"));
		foreach (var type in new[] { VolumeType.Music, VolumeType.FX })
		{
			var source = Add<AudioSource>(type.ToString(), ui.transform);
			source.gameObject.AddComponent<VolumeController>().volumeType = type;
		}
		// A single character prefab is shared as playerPrefab by both PlayerSelect and TourSelect.
		var character = Make<CharacterCostumeSelection>(null, "Player", d => d.costumeSelectAnims = Anims(), "leftArrow=PreviousCostume", "rightArrow=NextCostume");
		menus.menus = new List<MenuPanel>
		{
			Make<MainMenu>(null, "Main", null, "singlePlayer=SelectSinglePlayer", "multiPlayer=SelectMultiplayer",
				"leftArrow=PreviousMultiplayerOption", "rightArrow=NextMultiplayerOption", "Settings=SelectSettings"),
			Make<ModeSelect>(null, "Modes", p => { p.quickPlay = Keys(p, "Quick Play"); p.tournament = Keys(p, "Tournament"); p.adventure = Keys(p, "Adventure"); },
				"Quick Play=Select", "Tournament=Select", "Adventure=Select", "Settings=Select"),
			Make<PlayerSelect>(null, "Players", p =>
			{
				p.gameObject.AddComponent<MultiInputController>();
				p.playerPrefab = character;
				p.characterPrefab = Make<CharacterOption>(null, "Character", o => OptionParts(o));
				p.continueMessage = Button(p, "Continue", "Confirm").GetComponent<UIButtonMessage>();
			}),
			Make<TourSelect>(null, "Tours", p =>
			{
				p.playerPrefab = character;
				p.stars = Sprites(p, "Star", 3);
				var modes = new List<VehicleMode> { VehicleMode.Land, VehicleMode.Water, VehicleMode.Air, VehicleMode.Land };
				// All four tour fields hold the same list instance, so changing one changes every
				// tour's modes.
				p.tourOneModes = p.tourTwoModes = p.tourThreeModes = p.tourFourModes = modes;
				for (int i = 0; i < Prefs.NUM_TOURS; i++)
				{
					// The lambdas capture the loop's single i, but Make runs setup before the loop
					// advances, so each option and track gets its own index.
					var tour = Make<TourOption>(p.transform, "Tour " + (i + 1), o => { o.tour = (Tour)i; o.gameObject.AddComponent<UIButtonColor>(); });
					// The fields tour1, tour2 and so on, and track1 and so on, are looked up by
					// name, so TourSelect needs a public field for every number up to NUM_TOURS,
					// or GetField returns null and SetValue throws.
					typeof(TourSelect).GetField("tour" + (i + 1)).SetValue(p, tour.gameObject.AddComponent<UIButtonKeys>());
					var track = Make<TrackButton>(p.transform, "Track " + (i + 1), b => { b.trackNum = i; b.gameObject.AddComponent<UIButtonKeys>(); b.gameObject.AddComponent<UIButtonColor>(); });
					typeof(TourSelect).GetField("track" + (i + 1)).SetValue(p, Add<UILabel>("Label", Add<UIPanel>("Panel", track.transform).transform));
				}
			}, "confirm=Confirm"),
			Make<VehicleSelect>(null, "Vehicles", p =>
			{
				p.gameObject.AddComponent<MultiInputController>();
				p.vehicle = Make<CharacterVehicleSelection>(null, "Vehicle", null, "leftArrow=PreviousPaint", "rightArrow=NextPaint", "Continue=Confirm");
				p.vehiclePrefab = Make<VehicleOption>(null, "Design", o => OptionParts(o));
			}),
			Make<MissionSelect>(null, "Missions", p =>
			{
				p.missionOptionPrefab = Make<MissionOption>(null, "Mission", o => o.gameObject.AddComponent<UIButtonColor>());
				p.playerAvatar = Make<CharacterCostumeSelection>(p.transform, "Avatar", d => { d.costumeSelectAnims = Anims(); d.isAdventure = true; });
				p.stars = Sprites(p, "Star", 3);
				// The associations cycle per mission index i: character i % 10, type 1 + i % 4,
				// mode i % 3 and track i + 1. For example, mission 5 gets character 5, type 2,
				// mode 2 and track 6.
				p.missionCharacterAssociations = Enumerable.Range(0, Prefs.MISSION_COUNT).Select(i => (Character)(i % 10)).ToList();
				p.missionTypeAssociations = Enumerable.Range(0, Prefs.MISSION_COUNT).Select(i => (MissionType)(1 + i % 4)).ToList();
				p.missionVehicleAssociations = Enumerable.Range(0, Prefs.MISSION_COUNT).Select(i => (VehicleMode)(i % 3)).ToList();
				p.missionTrackAssociations = Enumerable.Range(1, Prefs.MISSION_COUNT).ToList();
			}, "upButton=OnUpArrow", "downButton=OnDownArrow", "Confirm=Confirm"),
			Make<SettingsPanel>(null, "Settings", null, "gamePadButton=OnGamePadToggle", "Powerups=OnPowerupsToggle", "Clear Save=ClearSave", "Sign In=SignIn",
				"fxLeftArrow=LessFX", "fxRightArrow=MoreFX", "musicLeftArrow=LessMusic", "musicRightArrow=MoreMusic", "uiLeftArrow=LessUI", "uiRightArrow=MoreUI"),
			Make<ConfirmMenu>(null, "Confirm", null, "confirm=Confirm", "cancel=Cancel"),
			Make<PurchaseItemMenu>(null, "Shop", p => p.itemPrefab = Make<PurchaseableItem>(null, "Item", i => i.gameObject.AddComponent<UIButtonColor>()), "Deny=Deny"),
			Make<PurchaseMenu>(null, "Purchase", null, "Confirm=Confirm", "Deny=Deny"),
			Make<ControlsPanel>(null, "Controls", p => p.controlPrefab = Make<ControlIdentifier>(null, "Control", c =>
			{
				c.controllerNames = Enumerable.Range(0, 9).Select(i => "Controller " + i).ToList();
				c.sprite = Add<UISprite>("sprite", c.transform);
				c.sprite.atlas = c.gameObject.AddComponent<UIAtlas>();
				// The atlas gets one 64 × 48 sprite per controller name plus "PressPlus", so every
				// name ControlIdentifier may show exists in it.
				c.sprite.atlas.spriteList = c.controllerNames.Concat(new[] { "PressPlus" }).Select(n => new UIAtlas.Sprite { name = n, inner = new Rect(0, 0, 64, 48) }).ToList();
			}, "leftArrow=Previous", "rightArrow=Next"), "continueButton=Continue"),
			Make<SaveError>(null, "Save Error", null, "ok=OK"),
		};
		// The LoadScreen is activated before the UI root, so it has woken before the
		// MenuController wakes.
		load.SetActive(true);
		ui.SetActive(true);
		return menus;
	}

	/// <summary>A T on a new object (a prefab when parent is null): setup, then buttons, then Fill.</summary>
	static T Make<T>(Transform parent, string name, Action<T> setup, params string[] buttons) where T : Component
	{
		// A null parent makes the object through EngineLoop.Prefab; otherwise the named child is
		// reused or created.
		var go = parent == null ? EngineLoop.Prefab(new GameObject(name)) : Child(parent, name);
		var c = go.AddComponent<T>();
		setup?.Invoke(c);
		// Each row splits at '=' into child and function, so a row without '=' throws
		// IndexOutOfRangeException. Buttons come after setup and before Fill, so fields already
		// set by setup or Button are kept and Fill fills only the rest.
		foreach (var row in buttons) Button(c, row.Split('=')[0], row.Split('=')[1]);
		return Fill(c);
	}

	/// <summary>Every empty widget or object field of c gets the child named after it, made if missing.</summary>
	static T Fill<T>(T c) where T : Component
	{
		// The walk goes up the base types to MonoBehaviour, with DeclaredOnly taking each level's
		// own public fields once. c must therefore derive from MonoBehaviour, or t becomes null
		// and GetFields throws.
		for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				if (Widgets.Contains(f.FieldType) && f.GetValue(c) as UnityEngine.Object == null)
				{
					var child = Child(c.transform, f.Name);
					// A GameObject field gets the child itself; a component field gets the child's
					// existing component of that type, or a newly added one.
					f.SetValue(c, f.FieldType == typeof(GameObject) ? child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
				}
		return c;
	}

	/// <summary>The named child of owner made a button: a click sends function to owner's object.</summary>
	static GameObject Button(Component owner, string name, string function)
	{
		// Because Child reuses an existing child, a button and a Fill field of the same name end
		// up on one object.
		var button = Child(owner.transform, name);
		button.AddComponent<BoxCollider>();
		var message = button.AddComponent<UIButtonMessage>();
		message.target = owner.gameObject;
		message.functionName = function;
		return button;
	}

	static GameObject Child(Transform parent, string name)
	{
		// Only direct children are searched, and the first with the name wins.
		var found = Enumerable.Range(0, parent.childCount).Select(parent.GetChild).FirstOrDefault(t => t.name == name);
		if (found != null) return found.gameObject;
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Calling this twice for one name adds a second UIButtonKeys to the same child.
	/// </summary>
	static UIButtonKeys Keys(Component owner, string name) { return Child(owner.transform, name).AddComponent<UIButtonKeys>(); }

	static List<UISprite> Sprites(Component owner, string name, int count)
	{
		// Each sprite's spriteName is its object name, for example "Star 0".
		return Enumerable.Range(0, count).Select(i => { var s = Add<UISprite>(name + " " + i, owner.transform); s.spriteName = s.name; return s; }).ToList();
	}

	static List<GameObject> Models(string name, int count)
	{
		return Enumerable.Range(0, count).Select(i =>
		{
			// Each model is a prefab with an Animator and a child "Mesh" renderer.
			var model = EngineLoop.Prefab(new GameObject(name + " " + i));
			model.AddComponent<Animator>();
			Add<MeshRenderer>("Mesh", model.transform);
			return model;
		}).ToList();
	}

	static List<RuntimeAnimatorController> Anims()
	{
		// The list holds eleven controllers, named "Costume select 0" to "Costume select 10".
		return Enumerable.Range(0, 11).Select(i => new RuntimeAnimatorController { name = "Costume select " + i }).ToList();
	}

	static void OptionParts(Option o)
	{
		o.gameObject.AddComponent<UIButtonColor>();
		o.gameObject.AddComponent<MultiInputButton>();
	}
}
