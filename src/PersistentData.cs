/*
 * Holds app-wide game state in one component that survives scene loads. This state covers the
 * racer list, purchase history, the menu, mode and tour selections, and lookup lists of models,
 * sprites and materials indexed by enum values. On Awake the first instance registers itself as
 * the static instance and loads the primary player from cloud or local storage, falling back to a
 * freshly built player. It then reconciles cloud and local purchase histories, initialises
 * localisation and input, and requests store product data. The menu, in-game menu, mode and tour
 * setters raise change events for other code. Save writes player 0 and the purchase history. Each
 * frame, Update polls controller connections and raises UpdateCalled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Xml.Serialization;

public class PersistentData : MonoBehaviour
{	
	/// <summary>
	/// Passed with the iOS list to the store request in Awake; both lists currently hold the same
	/// four identifiers.
	/// </summary>
	private string[] ANDROID_SKUS = new string[] { "150coins", "400coins", "900coins","4800coins" };
	private string[] IOS_PRODUCT_IDENTIFIERS = new string[] { "150coins", "400coins", "900coins","4800coins" };
	
	/// <summary>
	/// Set by the first Awake and cleared only by that same instance in OnDestroy; read through
	/// Sing.
	/// </summary>
	private static PersistentData singleton;
	
	public PurchaseHistory purchases;
	/// <summary>
	/// Indexed by (int)Character in GetAvatarHead, so the list order must follow the Character
	/// enum.
	/// </summary>
	public List<UISprite> headImages = new List<UISprite>();
	/// <summary>
	/// Indexed by (int)Character in GetAvatarImage.
	/// </summary>
	public List<UISprite> avatarImages = new List<UISprite>();
	/// <summary>
	/// Indexed by (int)Character in both GetAvatar overloads.
	/// </summary>
	public List<GameObject> avatarModels = new List<GameObject>();
	public List<GameObject> avatarUIModels = new List<GameObject>();
	
	/// <summary>
	/// Flattened by vehicle mode, then design: index = (int)mode * design count + (int)design. For
	/// example, with 4 designs, mode 1 and design 2 is entry 6.
	/// </summary>
	public List<UISprite> vehicleImages = new List<UISprite>();
	/// <summary>
	/// Uses the same mode-by-design layout as vehicleImages.
	/// </summary>
	public List<GameObject> vehicleModels = new List<GameObject>();
	
	/// <summary>
	/// Grown on demand by EnsureMaterialExists; slot = (int)character * COSTUMES_PER_CHARACTER +
	/// costume index.
	/// </summary>
	public List<Material> avatarMaterials = new List<Material>();
	/// <summary>
	/// Grown on demand; slot = mode * designCount * VEHICLE_MAT_COUNT + design * VEHICLE_MAT_COUNT
	/// + material index.
	/// </summary>
	public List<Material> vehicleMaterials = new List<Material>();
		
	/// <summary>
	/// Starts with one entry so that CurrentTrack and LapCount, which read the first element, have
	/// a track before any selection is made.
	/// </summary>
	public List<Track> selectedTracks = new List<Track>() { new Track(){ name = "Track 01", missionType = MissionType.Collect } };
	public List<PlayerData> players;
	
	[SerializeField]
	private Menus menu = Menus.ModeSelect;

	[SerializeField]
	private IngameMenus ingameMenu;

	[SerializeField]
	private Mode mode;
	
	[SerializeField]
	private VehicleMode vehicleMode;
	
	[SerializeField]
	private Tour tour;
	
	/// <summary>
	/// One colour per racer slot, four in all.
	/// </summary>
	public Color[] playerColours = new Color[] { Color.red, Color.yellow, new Color(1f, 0.6f, 0.3f), Color.green };
	
	/// <summary>
	/// Each flag stops CheckControllerReconnected from starting a second wait loop for the same
	/// player while one is already running.
	/// </summary>
	private bool player0Disconnected = false;
	private bool player1Disconnected = false;
	private bool player2Disconnected = false;
	private bool player3Disconnected = false;
	
	public UIFont defaultStandardFont;
	public UIFont defaultStandardFont1;
	public UIFont defaultStandardFont2;
	public UIFont defaultHeaderFont;
	public UIFont defaultFooterFont;

	public UIFont eastAsianStandardFont;
	public UIFont eastAsianFooterFont;
	public UIFont eastAsianHeaderFont;
    /// <summary>
    /// Raised from the property setters below when a selection changes, and from Save and Update.
    /// </summary>
    public event EventHandler<IngameMenuEvent> IngameMenuChanged;
    public event EventHandler<MenuEvent> MenuChanged;
    public event EventHandler<ModeEvent> ModeChanged;
    public event EventHandler<TourEvent> TourChanged;
    public event EventHandler Saved;
	public event EventHandler UpdateCalled;

    #region Properties

    public static PersistentData Sing { 
		get { return singleton;} 
	}
    /// <summary>
    /// Adventure missions of the time-attack or gates type run one lap, other adventure missions
    /// use 100, and every other mode uses 3.
    /// </summary>
    public int LapCount 
	{ 
		get 
		{ 
			if (Mode == Mode.Adventure)
			{
				if (selectedTracks[0].missionType == MissionType.TimeAttack || selectedTracks[0].missionType == MissionType.Gates)
				{
					return 1;
				}
				return 100;
			}
            return 3;
		} 
	}

    /// <summary>
    /// Each read builds a new filtered list, so adding to or removing from it does not change
    /// players.
    /// </summary>
    public List<PlayerData> HumanPlayers{ get { return players.Where(p => p.type == PlayerType.Human).ToList(); } }

    public List<PlayerData> NonHumanPlayers { get { return players.Where(p => p.type == PlayerType.AI).ToList(); } }
    /// <summary>
    /// First() throws if selectedTracks is empty.
    /// </summary>
    public Track CurrentTrack { get { return selectedTracks.First(); } }

	/// <summary>
	/// Assigning the current value returns early, so MenuChanged fires only on a real change.
	/// </summary>
	public Menus Menu {	get { return menu; } set { if (menu == value) { return; } menu = value; OnMenuChanged(new MenuEvent(value)); } }

	public IngameMenus IngameMenu {	get { return ingameMenu; } set { if (ingameMenu == value) { return; } ingameMenu = value; OnIngameMenuChanged(new IngameMenuEvent(value)); } }
	
	public Mode Mode { get { return mode; } set { if (mode == value) { return; } mode = value; OnModeChanged(new ModeEvent(value)); } }
	
	/// <summary>
	/// Returns early only when the value is unchanged and DetermineTourLock on the current tour is
	/// false; otherwise it assigns and raises TourChanged even when the value is the same.
	/// </summary>
	public Tour Tour {  get { return tour; } set { if (tour == value && !UnlockUtility.DetermineTourLock((int)tour)) { return; } tour = value; OnTourChanged(new TourEvent(value)); } }
	
	/// <summary>
	/// Unlike the other selections, this one raises no change event.
	/// </summary>
	public VehicleMode VehicleMode {	get { return vehicleMode; } set { vehicleMode = value; }}
	
	public HKError Error { get; set;}
	
	#endregion
	
	/// <summary>
	/// A second instance destroys its whole GameObject at once, so only the first survives scene
	/// loads.
	/// </summary>
	void Awake()
	{
		if (singleton != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		
		singleton = this;
		
		DontDestroyOnLoad(this);
		
		// Must run before SynchronisePurchases, because that method calls Save, which reads
		// players[0].
		InitRacers();
		SynchronisePurchases();

        LocalisationUtility.Init();

        InputManager.Init();
		
		IAP.requestProductData(IOS_PRODUCT_IDENTIFIERS, ANDROID_SKUS, completionHandler);
	}
	
	/// <summary>
	/// Callback for the product request; it only logs each product's title.
	/// </summary>
	private void completionHandler(List<IAPProduct> products) 
	{
		Debug.Log( "Loaded product data" );
		foreach( var product in products )
			Debug.Log(product.title);
	}
	
	#region Update
	
	/// <summary>
	/// Polls every human controller slot each frame, then notifies UpdateCalled subscribers.
	/// </summary>
	void Update()
	{
		for(uint i = 0; i < Prefs.MAX_HUMAN_RACERS; i++)
		{
		InputManager.CheckConnection(i);
		}
		
		UpdateCalled.Raise(this, null);
	}
	
	/// <summary>
	/// Data is to be persisting thoughout the app
	/// therefore enable must always be true
	/// </summary>
	void OnDisable()
	{
		this.enabled = true;
	}
	
	#endregion

	#region Coroutines

	/// <summary>
	/// If no wait is active for this player, sets the player's flag and yields at each end of frame
	/// until InputManager reports the controller connected, then clears the flag. Player numbers
	/// outside 0 to 3 end at once.
	/// </summary>
	public IEnumerator CheckControllerReconnected(uint playerNumber)
	{
		switch (playerNumber)
		{
			case 0:
				if(player0Disconnected == false)
				{
					player0Disconnected = true;
					while(!InputManager.CheckConnection(playerNumber))
					{
						yield return new WaitForEndOfFrame();
					}
					
					player0Disconnected = false;
				}
				break;
			case 1:
				if (player1Disconnected == false)
				{
					player1Disconnected = true;
					while (!InputManager.CheckConnection(playerNumber))
					{
						yield return new WaitForEndOfFrame();
					}

					player1Disconnected = false;
				}
				break;
			case 2:
				if (player2Disconnected == false)
				{
					player2Disconnected = true;
					while (!InputManager.CheckConnection(playerNumber))
					{
						yield return new WaitForEndOfFrame();
					}

					player2Disconnected = false;
				}
				break;
			case 3:
				if(player3Disconnected == false)
				{
					player3Disconnected = true;
					while (!InputManager.CheckConnection(playerNumber))
					{
						yield return new WaitForEndOfFrame();
					}

					player3Disconnected = false;
				}
				break;
			default:
				break;
		}		
	}	

	#endregion

	#region PlayerData

	/// <summary>
	/// Only slot 0 is loaded from storage. With cloud disabled it reads the local save; otherwise
	/// it tries cloud, then local. If every read throws, it builds a default player and marks the
	/// file for rewriting.
	/// </summary>
	public void InitRacers()
	{
		bool rewriteFile = false;
		
		players = new List<PlayerData>(Prefs.NUM_RACERS);
		
		//Retrieve the primary player
		for(int i = 0; i < 1; i++)
		{
			
			PlayerData user;
			
			if(Prefs.DISABLE_CLOUD_SERVICES)
			{
				try
				{
					user = SaveSystem.RetrievePlayerDataLocal(i);
				}
				catch(Exception)
				{
					user = ConstructPlayer(i);
					rewriteFile = true;
				}
			}
			else
			{
				try
				{
					user = SaveSystem.RetrievePlayerData(i);
				}
				catch(Exception)
				{
					try
					{
						user = SaveSystem.RetrievePlayerDataLocal(i);
					}
					catch(Exception)
					{
						user = ConstructPlayer(i);
						rewriteFile = true;
					}
				}
			}
			
			// A loaded save may hold fewer missions than MISSION_COUNT, so missing scores and lap
			// entries are filled before use.
			CleanUpPlayerData(user);
			
			players.Add(user);
		}
		
		//Fill the rest of the array
		for(uint i = 1; i < Prefs.NUM_RACERS; i ++)
		{
			// The other slots are rebuilt from defaults on every launch and are never loaded.
			players.Add(ConstructPlayer((int)i));
		}
		
		//Dev platform, used for testing.
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			// In the Windows editor the first racer is forced to human and the next three to AI.
			players.Take(1).ForEach(p => p.type = PlayerType.Human);
			players.Skip(1).Take(3).ForEach(p => p.type = PlayerType.AI);
		}
		
		//rewrite file if file was corrupted, or missing.
		if(rewriteFile == true)
		{
			// Writes only the rebuilt primary player, so the next launch finds a readable file.
			SaveSystem.SavePlayerData(players[0]);
			SaveSystem.SaveToDisc();
		}
	}

	/// <summary>
	/// Pads missionScores with zeros up to MISSION_COUNT and adds any missing adventure lap
	/// entries, keeping existing data. For example, with MISSION_COUNT 20 and 18 saved scores, two
	/// zeros are appended.
	/// </summary>
	private void CleanUpPlayerData(PlayerData user)
	{
		for (int i = user.missionScores.Count; i < Prefs.MISSION_COUNT; i++)
		{
			user.missionScores.Add(0);
		}
		
		for (int i = 1; i <= Prefs.MISSION_COUNT; ++i)
		{
			// Keys are zero-padded to two digits: mission 7 gives "Adventure 07" and mission 12
			// gives "Adventure 12".
			string key = "Adventure " + (i < 10 ? "0" : string.Empty) + i;
			if (!user.lapInfo.ContainsKey(key))
			{
				user.lapInfo.Add(key, new LapInfo());
			}
		}
	}

	/// <summary>
	/// Reads the cloud history (unless cloud services are disabled) and the local history, logging
	/// and swallowing any failure, then keeps one of them in purchases and saves.
	/// </summary>
	public void SynchronisePurchases()
	{
		PurchaseHistory cloudHistory = null;
		PurchaseHistory localHistory = null;
		
		//Cloud Purchase history
		if(!Prefs.DISABLE_CLOUD_SERVICES)
		{
			try
			{
				cloudHistory = SaveSystem.RetrievePurchaseHistory();
			}
			catch(Exception e)
			{
				Debug.LogError("Failed to retrieve purchase history from cloud services.");
				Debug.LogError(e);
			}
		}
		
		//Local Purchase History
		try
		{
			localHistory = SaveSystem.RetrievePurchaseHistoryLocal();
		}
		catch(Exception e)
		{
			Debug.LogError("Failed to retrieve purchase history from local source.");
			Debug.LogError(e);
		}

		
		//Neither exists
		if(cloudHistory == null && localHistory == null)
		{
			// Neither source could be read, so an empty history is created and saved.
			purchases = new PurchaseHistory();
			Save();
		}
		//At least one exists
		else
		{
			//Compare total purchases
			long cloudHistoryVal = 0;
			long localHistoryVal = 0;
			
			if(cloudHistory != null)
			{
				cloudHistoryVal = cloudHistory.TotalPurchasableCost - cloudHistory.Credit;
			}
			
			if(localHistory != null)
			{
				localHistoryVal = localHistory.TotalPurchasableCost - localHistory.Credit;
			}
			
			if(cloudHistory != null)
			{
				// Cloud wins when there is no local history, when its score is lower, or on a tied
				// score when its credit is lower. For example, cloud 500-100=400 against local
				// 600-100=500 picks cloud.
				if(localHistory == null || (cloudHistoryVal < localHistoryVal || (cloudHistoryVal == localHistoryVal && cloudHistory.Credit < localHistory.Credit)))
				{
					Debug.Log("Chose cloud history");
					purchases = cloudHistory;
					Save();
				}
				else
				{
					Debug.Log("Chose local history");
					purchases = localHistory;
					Save();
				}
			}
			else
			{
				// Only the local history was read, so it is kept.
				Debug.Log("Chose local history");
				purchases = localHistory;
				Save();
			}
		}
	}

	/// <summary>
	/// Replaces every racer, including the primary player, with defaults and saves; unlike
	/// InitRacers, nothing is loaded.
	/// </summary>
	public void ClearPlayerData()
	{
		players = new List<PlayerData>(Prefs.NUM_RACERS);
		
		//Fill the array
		for(int i = 0; i < Prefs.NUM_RACERS; i ++)
		{
			players.Add(ConstructPlayer(i));
		}
		
		Save();
	}
	
	/// <summary>
	/// Builds a default racer for slot i: slot 0 is human and the rest are AI. Character and
	/// vehicle choices cycle through all enum values but the last, using i modulo (count - 1); for
	/// example, with 5 Character values, slot 4 gets value 0.
	/// </summary>
	private static PlayerData ConstructPlayer(int i)
	{
		SerializableDictionary<VehicleMode, VehicleDesign> vehiclesDict = new SerializableDictionary<VehicleMode, VehicleDesign>();
		foreach (VehicleMode mode in EnumUtil.Values<VehicleMode>())
		{
			vehiclesDict[mode] = (VehicleDesign)(i % (Enum.GetValues(typeof(VehicleDesign)).Length - 1));
		}
		
		PlayerData user = new PlayerData()
		{
			id = i,
			position = i + 1,
			type = (i < 1 ? PlayerType.Human : PlayerType.AI),
			playerVehicles = vehiclesDict,
			playerCharacter = (Character)(i % (Enum.GetValues(typeof(Character)).Length - 1)),
			aiVehicle = (VehicleDesign)(i % (Enum.GetValues(typeof(VehicleDesign)).Length - 1)),
			aiCharacter = (Character)(i % (Enum.GetValues(typeof(Character)).Length - 1)),
			controllerChannel = (uint)i,
			ControllerType = InputManager.TOUCH,
			avatarMaterials = new SerializableDictionary<Character, int>(),
			vehicleMaterials = new SerializableDictionary<VehicleMode, SerializableDictionary<VehicleDesign, int>>(),
			lapInfo = new SerializableDictionary<string, LapInfo>(),
            mission3GhostPositions = new List<float[]>(),
            mission7GhostPositions = new List<float[]>(),
            mission11GhostPositions = new List<float[]>(),
            mission15GhostPositions = new List<float[]>(),
            mission19GhostPositions = new List<float[]>(),
            mission3GhostRotations = new List<float[]>(),
            mission7GhostRotations = new List<float[]>(),
            mission11GhostRotations = new List<float[]>(),
            mission15GhostRotations = new List<float[]>(),
            mission19GhostRotations = new List<float[]>(),
			missionScores = new List<int>(),
			tourScores = new List<int>(),
			powerupsEnabled = true,
			gamepadStyle = GameUtility.IsTablet() ? GamepadStyle.Tilt : GamepadStyle.Stick,
			fxVolume = Prefs.DEFAULT_FX_VOLUME,
			uiVolume = Prefs.DEFAULT_UI_VOLUME,
			musicVolume = Prefs.DEFAULT_MUSIC_VOLUME
		};
		
		// Adds lap entries "Track 01" to "Track 16", then one "Adventure NN" entry per mission, on
		// the freshly created dictionary.
		for (int track = 1; track <= 16; track++)
		{
			string key = "Track " + (track < 10 ? "0" : string.Empty) + track;
			user.lapInfo.Add(key, new LapInfo());
		}
		
		for (int adventure = 1; adventure <= Prefs.MISSION_COUNT; adventure++)
		{
			string key = "Adventure " + (adventure < 10 ? "0" : string.Empty) + adventure;
			user.lapInfo.Add(key, new LapInfo());
		}
		
		for (int index = 0; index < Prefs.NUM_TOURS; index++)
		{
			user.tourScores.Add(0);
		}
		
		for (int index = 0; index < Prefs.MISSION_COUNT; index++)
		{
			user.missionScores.Add(0);
		}
		
		// Every character starts on costume 0, and every mode and design pair starts on material
		// 0.
		foreach (Character character in Enum.GetValues(typeof(Character)))
		{
			user.avatarMaterials.Add(character, 0);
		}

		foreach (VehicleMode mode in Enum.GetValues(typeof(VehicleMode)))
		{
			user.vehicleMaterials.Add(mode, new SerializableDictionary<VehicleDesign, int>());
			foreach (VehicleDesign design in Enum.GetValues(typeof(VehicleDesign)))
			{
				user.vehicleMaterials[mode].Add(design, 0);
			}
		}
		
		return user;
	}
	
	#endregion
	
	#region Model public access

    public GameObject GetAvatar(int player)
	{
		// A player's Character depends on player type and the current Mode, so the model returned
		// follows Mode.
		return avatarModels[(int)players[player].Character];
	}

    public GameObject GetUIAvatar(int player)
	{
		return avatarUIModels[(int)players[player].Character];
	}
	
	public GameObject GetVehicle(int player)
	{
		// Uses the current vehicleMode with the same flattened layout as vehicleModels.
		return vehicleModels[(int)vehicleMode * Enum.GetValues(typeof(VehicleDesign)).Length + (int)players[player].Vehicle];
	}

    public GameObject GetAvatar(Character character)
	{
		return avatarModels[(int)character];
	}

    public GameObject GetUIAvatar(Character character)
	{
		return avatarUIModels[(int)character];
	}
	
	public GameObject GetVehicle(VehicleMode type, VehicleDesign vehicleDesign)
	{
		return vehicleModels[(int)type * Enum.GetValues(typeof(VehicleDesign)).Length + (int)vehicleDesign];
	}
	
	public Material GetAvatarMaterial(int player)
	{
		// Reads the player's current character and that character's saved costume index.
		return GetAvatarMaterial(players[player].Character, players[player].avatarMaterials[players[player].Character]);
	}

	public Material GetVehicleMaterial(int player)
	{
		VehicleDesign design = players[player].Vehicle;
		// VehicleMaterialIndices reads the table for the current VehicleMode, matching the
		// vehicleMode used here.
		return GetVehicleMaterial(vehicleMode, design, players[player].VehicleMaterialIndices[design]);
	}

	public void SetAvatarMaterial(int player, Material mat)
	{
		Character character = players[player].Character;
		SetAvatarMaterial(character, players[player].avatarMaterials[character], mat);
	}

	public void SetVehicleMaterial(int player, Material mat)
	{
		VehicleDesign design = players[player].Vehicle;
		SetVehicleMaterial(vehicleMode, design, players[player].VehicleMaterialIndices[design], mat);
	}
	
	public Material GetAvatarMaterial(Character character, int index)
	{
		// The index wraps by modulo, so for example with 4 costumes per character, character 2
		// with index 5 gives slot 2*4+1=9.
		int computedIndex = (int)character * Prefs.COSTUMES_PER_CHARACTER + index % Prefs.COSTUMES_PER_CHARACTER;
		EnsureMaterialExists(computedIndex, avatarMaterials);
		
		return avatarMaterials[computedIndex];
	}
	
	public void SetAvatarMaterial(Character character, int index, Material mat)
	{
		int computedIndex = (int)character * Prefs.COSTUMES_PER_CHARACTER + index % Prefs.COSTUMES_PER_CHARACTER;
		EnsureMaterialExists(computedIndex, avatarMaterials);
		
		avatarMaterials[computedIndex] = mat;
	}
	
	public Material GetVehicleMaterial(VehicleMode vehicle, VehicleDesign design, int index)
	{
		// For example, with 3 designs and 4 materials, mode 1, design 2 and index 1 give
		// 1*3*4+2*4+1=21.
		int computedIndex = (int)vehicle * Enum.GetValues(typeof(VehicleDesign)).Length * Prefs.VEHICLE_MAT_COUNT + (int)design * Prefs.VEHICLE_MAT_COUNT + index % Prefs.VEHICLE_MAT_COUNT;
		EnsureMaterialExists(computedIndex, vehicleMaterials);
		
		return vehicleMaterials[computedIndex];
	}
	
	public void SetVehicleMaterial(VehicleMode vehicle, VehicleDesign design, int index, Material mat)
	{
		int computedIndex = (int)vehicle * Enum.GetValues(typeof(VehicleDesign)).Length * Prefs.VEHICLE_MAT_COUNT + (int)design * Prefs.VEHICLE_MAT_COUNT + index % Prefs.VEHICLE_MAT_COUNT;
		EnsureMaterialExists(computedIndex, vehicleMaterials);
		
		vehicleMaterials[computedIndex] = mat;
	}
	
	/// <summary>
	/// Pads the list with new Diffuse materials up to index, so lookups and assignments stay in
	/// range; a later Set replaces the placeholder.
	/// </summary>
	void EnsureMaterialExists(int index, List<Material> collection)
	{
		while(collection.Count <= index)
		{
			collection.Add(new Material(Shader.Find("Diffuse")));	
		}
	}
	
	#endregion
	
	#region overrides
	
	private void OnIngameMenuChanged(IngameMenuEvent e)
	{
        // Copies the delegate before the null check, so a subscriber removed in between cannot
        // cause a call on null.
        EventHandler<IngameMenuEvent> handler = this.IngameMenuChanged;
        if (handler != null)
        {
            handler(this, e);
        }
	}
	
	private void OnMenuChanged(MenuEvent e)
	{
        EventHandler<MenuEvent> handler = this.MenuChanged;
        if (handler != null)
        {
            handler(this, e);
        }
	}
	
	private void OnModeChanged(ModeEvent e)
	{
        EventHandler<ModeEvent> handler = this.ModeChanged;
        if (handler != null)
        {
            handler(this, e);
        }
	}
	
	public void OnTourChanged(TourEvent e)
	{
        EventHandler<TourEvent> handler = this.TourChanged;
        if (handler != null)
        {
            handler(this, e);
        }
	}

	#endregion

	public UISprite GetAvatarImage(Character character)
	{
		return avatarImages[(int)character];
	}

	public UISprite GetAvatarHead(Character character)
	{
		return headImages[(int)character];
	}
	
	public UISprite GetVehicleImage(VehicleMode vMode, VehicleDesign vehicle)
	{
		Array vehicleDesignArray = Enum.GetValues(typeof(VehicleDesign));
		
		return vehicleImages[(int)vMode * vehicleDesignArray.Length + (int)vehicle];
	}
	
	/// <summary>
	/// Stages the primary player and purchase history, then writes to disk; Saved fires only when
	/// the disk write reports success. Requires players to have been initialised.
	/// </summary>
	public bool Save()
	{
		SaveSystem.SavePlayerData(players[0]);
		SaveSystem.SavePurchaseHistory(purchases, true);
		
		bool result = SaveSystem.SaveToDisc();
		if(result)
		{
            this.Saved.Raise(this, null);
		}
		
		return result;
	}
	
	/// <summary>
	/// Called when app is closed
	/// </summary>
	void OnDestroy()
	{
		// Only the registered instance signs out of cloud services and clears the static, so
		// duplicates destroyed in Awake leave the live instance untouched.
		if (singleton == this)
		{
			if(!Prefs.DISABLE_CLOUD_SERVICES)
			{
				NerdGPG.Instance().signOut();
			}

			singleton = null;
		}

        // Clears subscribers so that this object no longer holds references to its listeners.
        this.MenuChanged = null;
        this.ModeChanged = null;
        this.TourChanged = null;
        this.Saved = null;
        this.UpdateCalled = null;
	}
}
