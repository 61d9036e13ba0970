/*
 * Central tuning values read across the game: build and editor switches, gameplay timings, volume
 * defaults and multipliers, gate animation, layout sizes, mission thresholds, racer and tour
 * counts, and starting choices. Most are const and can't change at run time.
 * DISABLE_CLOUD_SERVICES and MISSION_COUNT are plain static fields that code can reassign. The
 * colours and lists are static readonly, so their references are fixed but the list contents are
 * not.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Prefs
{
  /** Preference Constants **/

  public const MobileGameVersion VERSION_TYPE = MobileGameVersion.NextGen;

  // Editor Settings
  public static bool DISABLE_CLOUD_SERVICES = Application.isEditor;
  public const int TARGET_FPS = 60;
  public const bool CLEAR_PURCHASES = false;
  public const bool TEST_MODE = false;
  public const bool OVERRIDE_FIRST_TRACK = false;
  public const int OVERRIDE_FIRST_TRACK_ID = 2;
  public const VehicleMode OVERRIDE_FIRST_TRACK_MODE = VehicleMode.Air;

  // Gameplay Options
  public const float SCROLL_SPEED = 0.5f;
  public const float SKID_FADE_TIME = 8.0f;
  public const float MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER = 0.75f;
  public const float BUTTON_FLASH_DELAY = 0.5f;
  public const float BUTTON_FLASH_SPEED = 0.5f;
  public const int INITIAL_HUMAN_COUNT = 1;
  public const bool WIN_INSTANTLY = false;
  public const bool IMMEDIATE_LAP = false;

  // Sound Options
  public const float DEFAULT_MUSIC_VOLUME = 1.0f;
  public const float DEFAULT_FX_VOLUME = 1.0f;
  public const float DEFAULT_UI_VOLUME = 1.0f;
  /// <summary>
  /// VolumeController multiplies the player's FX setting and the controller's level by this, so an
  /// FX setting of 1 at level 1 plays at 0.5.
  /// </summary>
  public const float FX_VOLUME_MULTIPLIER = 0.5f;
  public const float UI_VOLUME_MULTIPLIER = 1.0f;
  /// <summary>
  /// VolumeController also applies this to Overlay sounds, after halving the music setting.
  /// </summary>
  public const float MUSIC_VOLUME_MULTIPLIER = 1.0f;

  // Gliding Options
  public const float PROPELLER_RPM = 500.0f;
  public const float GATE_PULSE_RATE = 1.0f;
  /// <summary>
  /// Gate.Show starts a gate at this many times unit scale and tweens it back to 1 over
  /// GATE_SCALE_TIME seconds.
  /// </summary>
  public const float GATE_SCALE_VALUE = 20.0f;
  public const float GATE_SCALE_TIME = 1.0f;
  public const int NUM_GATES = 10;

  // Multiplayer Options
  public const float MENU_SWITCH_OFFSET = 2000.0f;
  public const float MENU_SWITCH_SPEED = 0.5f;

  // Road Racing Options
  public const int COUNTDOWN_IN_SECONDS = 3;

  // Game Options
  public static readonly Color GOLD = new Color32(255, 240, 0, 255);
  /// <summary>
  /// Color32 channels are bytes, and converting to Color divides each by 255, so 224 becomes about
  /// 0.878.
  /// </summary>
  public static readonly Color DRADAVAN_YELLOW = new Color32(255, 224, 27, 255);
  public static readonly Color DRADAVAN_ORANGE = new Color32(248, 152, 29, 255);
  public const float WATER_RENDER_DIST = 400.0f;
  public const int WATER_REFLECT_RES = 512;
  public const int WATER_REFRACT_RES = 512;
  public const float TOUCH_ACCELERATION = 1.0f;
  public const float TOUCH_STICK_DEADZONE = 0.1f;
  public const float GAMEPAD_HEIGHT = 480.0f;
  public const float GAMEPAD_WIDTH = 854.0f;
  public const float GAMEPAD_MAP_ORIENTATION_SMOOTHING = 2.5f;
  public const float GAMEPAD_MAP_FULL_ORIENTATION_SMOOTHING = 0.1f;
  public const float GAMEPAD_MAP_POSITION_SMOOTHING = 0.1f;
  public const float GAMEPAD_CAM_DIST = 110.0f;
  public const float GAMEPAD_CAM_SAFETY = 1000.0f;
  public const float WRONG_WAY_THRESHOLD = 200.0f;
  public const int PLAYER_POS_BOUNCE = 30;
  public const float PLAYER_POS_BOUNCE_TIME = 0.75f;
  public const int POWERUP_SIZE = 150;
  public const int MAP_SIZE = 256;
  public const int MAP_PADDING = -20;
  public const int MISSION_ROWS = 1;
  public const int MISSIONS_PER_PAGE = 5;
  public static int MISSION_COUNT = 20;
  public static readonly List<int> COLLECT_STAR_THRESHOLD_PERCENTAGES = new List<int>() { 50, 75, 100 };
  public static readonly List<int> DISCOVER_STAR_THRESHOLD_PERCENTAGES = new List<int>() { 50, 75, 100 };
  /// <summary>
  /// Holds three ascending TimeSpans: zero, five seconds and fifteen seconds.
  /// </summary>
  public static readonly List<TimeSpan> TIME_ATTACK_THRESHOLD_LEFTOVER = new List<TimeSpan>() { TimeSpan.FromMilliseconds(0), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(15) };
  public const int NUM_RACERS = 10;
  public const int MAX_HUMAN_RACERS = 4;
  public const int VEHICLE_MAT_COUNT = 3;
  public const int COSTUMES_PER_CHARACTER = 3;
  public const int TRACKS_PER_TOUR = 4;
  public const int NUM_TOURS = 4;
  public const float GHOST_RECORDING_INTERVAL = 0.2f;
  public const int MAX_GHOST_RECORDING_LENGTH = 6000;

  // Defaults
  public const Language DEFAULT_LANGUAGE = Language.English;
  public const Menus DEFAULT_MENU = Menus.MainMenu;
  public const Mode DEFAULT_MODE = Mode.QuickPlay;
  public const VehicleMode DEFAULT_VEHICLE_MODE = VehicleMode.Land;
  public const Tour DEFAULT_TOUR = Tour.One;
}
