/*
 * A serializable record of one racer's identity, settings, progress, lap data, ghost recordings
 * and cosmetic choices, saved and loaded through XML serialization. Properties marked XmlIgnore
 * are not saved. They read the shared PersistentData instance to pick the character, vehicle and
 * material table for the current mode, or to rank this racer among all players for tour standings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class PlayerData
{
	public int id = 0;
	public int position = 0;
	
	/// <summary>
	/// Primary sort key for TourPosition; lower values rank first.
	/// </summary>
	public int tourPlaceholder = 0;
	/// <summary>
	/// Sole sort key for TourPositionLastRace.
	/// </summary>
	public int tourPlaceholderLastRace = 0;
	
	public bool hasFinishedRace = false;
	
	public PlayerType type;
	
	public Character playerCharacter;
	public Character adventureCharacter;
	public Character aiCharacter;
	public VehicleDesign aiVehicle;
	
	public bool powerupsEnabled;
	public GamepadStyle gamepadStyle;
	
	public float musicVolume;
	public float fxVolume;
	public float uiVolume;
    public Language language;

#pragma warning disable 612, 618
    // This should always be 8u from now on for android.
	[System.Obsolete("For limited purposes only, use ControllerType for most cases")]
	public uint controller;
#pragma warning restore 612, 618
	
	public uint controllerChannel = 0;
	public SerializableDictionary<Character, int> avatarMaterials;
	public SerializableDictionary<VehicleMode, VehicleDesign> playerVehicles;
	public SerializableDictionary<VehicleMode, SerializableDictionary<VehicleDesign, int>> vehicleMaterials;
	public SerializableDictionary<string, LapInfo> lapInfo;
	public List<float[]> mission3GhostPositions;
	public List<float[]> mission7GhostPositions;
	public List<float[]> mission11GhostPositions;
	public List<float[]> mission15GhostPositions;
	public List<float[]> mission19GhostPositions;
	public List<float[]> mission3GhostRotations;
	public List<float[]> mission7GhostRotations;
	public List<float[]> mission11GhostRotations;
	public List<float[]> mission15GhostRotations;
	public List<float[]> mission19GhostRotations;
	public List<int> missionScores;
	public List<int> tourScores;
	
	//Non Serialised Data
	[XmlIgnoreAttribute]
	public Character Character
	{
		get	{
			if(type == PlayerType.Human)
			{
				return PersistentData.Sing.Mode == Mode.Adventure ? adventureCharacter : playerCharacter;
			}
			else
			{
				return aiCharacter;
			}
		}
	}
	
	[XmlIgnoreAttribute]
	public VehicleDesign Vehicle
	{
		get {
			
			if(type == PlayerType.Human)
			{
				// Looks up the current vehicle mode; ConstructPlayer fills an entry for every
				// mode.
				return playerVehicles[PersistentData.Sing.VehicleMode];
			}
			else
			{
				return aiVehicle;
			}
		}
	}
	
	[XmlIgnoreAttribute]
	public Dictionary<VehicleDesign, int> VehicleMaterialIndices
	{
		get
		{
			return vehicleMaterials[PersistentData.Sing.VehicleMode];
		}
	}
		
	[XmlIgnoreAttribute]
	public int TourPosition
	{
		get
		{
			return GetTourPosition(this);
		}
	}
	
	[XmlIgnoreAttribute]
	public int TourPositionLastRace
	{
		get
		{
			return GetTourPositionLastRace(this);
		}
	}
	
	#region obsolete accessors

    [XmlIgnoreAttribute]
    public uint ControllerType
	{
		get { 
			return InputManager.TOUCH;
		} 
		set { 
#pragma warning disable 612, 618
			controller = value;
#pragma warning restore 612, 618
		} 
	}
	#endregion
	
	//Sorting
	private int GetTourPosition(PlayerData player) 
	{
		List<PlayerData> copy = PersistentData.Sing.players.ToList();
		
		copy.Sort(delegate(PlayerData p1, PlayerData p2) {
			
			if(p1.tourPlaceholder != p2.tourPlaceholder)	
			{
				return p1.tourPlaceholder < p2.tourPlaceholder ? -1 : 1;
			}
			else
			{
				if(p1.position != p2.position)	
				{
					return p1.position < p2.position ? -1 : 1;
				}
			}
			
			return 0;
		});
		
		return copy.IndexOf(player) + 1;
	}
	
	/// <summary>
	/// Ranks on tourPlaceholderLastRace alone; List.Sort is not stable, so tied players may come
	/// out in any order.
	/// </summary>
	private int GetTourPositionLastRace(PlayerData player) 
	{
		List<PlayerData> copy = PersistentData.Sing.players.ToList();
		
		copy.Sort(delegate(PlayerData p1, PlayerData p2) {
			
			if(p1.tourPlaceholderLastRace != p2.tourPlaceholderLastRace)	
			{
				return p1.tourPlaceholderLastRace < p2.tourPlaceholderLastRace ? -1 : 1;
			}
			
			return 0;
		});
		
		return copy.IndexOf(player) + 1;
	}
}
