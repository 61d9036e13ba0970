/// <summary>
/// Front-end menus. Each value is its own bit, so a panel can stand for several menus and
/// callers test membership with (menu &amp; X) &gt; 0.
/// </summary>
[System.Flags]
public enum Menus
{
	MainMenu = 1 << 0,
	ModeSelect = 1 << 1,
	PlayerSelect = 1 << 2,
	TourSelect = 1 << 3,
	TrackSelect = 1 << 4,
	VehicleSelect = 1 << 5,
	MissionSelect = 1 << 6,
	Settings = 1 << 7,
	ControlSetup = 1 << 8,
	SignIn = 1 << 9,
	ConfirmNavigation = 1 << 10,
	ConfirmClearData = 1 << 11,
	ConfirmUnsavedPurchase = 1 << 12,
	SaveError = 1 << 13,
	PurchaseConfirmation = 1 << 14,
	PurchaseCoins = 1 << 15,
	NotEnoughCoins = 1 << 16,
	PurchaseItem = 1 << 17,
	Game = 1 << 18,
	Tracks = 1 << 19,
	Quickrace = 1 << 20,
	TrackInfo = 1 << 21,
	Storybook = 1 << 22,
	EncryptedPacks = 1 << 23,
	Generated = 1 << 24,
	Loaded = 1 << 25
}

/// <summary>
/// In-game menus. Game (0) means no menu is showing; the others are bits like Menus.
/// </summary>
[System.Flags]
public enum IngameMenus
{
	Game = 0,
	Intro = 1 << 0,
	Instructions = 1 << 1,
	Pause = 1 << 2,
	Settings = 1 << 3,
	ConfirmNavigation = 1 << 4,
	RaceResults = 1 << 5,
	TourResults = 1 << 6,
	FinalResults = 1 << 7,
	MissionResults = 1 << 8,
	StarResults = 1 << 9
}
