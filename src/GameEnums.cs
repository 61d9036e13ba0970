public enum Mode { QuickPlay, Tournament, Adventure }

/// <summary>
/// Human is 0, the default of PlayerData.type.
/// </summary>
public enum PlayerType { Human, AI }

/// <summary>
/// The ten playable characters in menu order, then Other for a locked slot.
/// </summary>
public enum Character { HelloKitty, Keroppi, BadtzMaru, Cinnamoroll, Purin, Hangyodon, TuxedoSam, Chococat, MyMelody, Kuromi, Other }

/// <summary>
/// The ten vehicle designs of each vehicle mode (the first row ends at Tiny), then Other for a
/// locked slot.
/// </summary>
public enum VehicleDesign { Classic, Sporty, Chunky, Sleek, Tiny, Speedy, Bubbly, Retro, Deluxe, Super, Other }

public enum MissionType { None, Collect, Gates, TimeAttack, Discover }

/// <summary>
/// One column of the localisation table per value, in this order.
/// </summary>
public enum Language { English, CastilianSpanish, Korean }

public enum GamepadStyle { Stick, Tilt }

public enum HKError { NotEnoughSpace }

public enum MobileGameVersion { NextGen }

public enum AdventureState { Finished, TimedOut }

public enum GhostMode { Record, Play, AI, Stopped }

/// <summary>
/// Audio slots of a vehicle's HKAudioController.
/// </summary>
public enum VehicleAudioClips { RainbowRide = 1 }
