/*
 * Loads a CSV of label strings into one table per language and serves look-ups for the language
 * stored on player 0. Init must run before any look-up, because labels is null until it does. Most
 * getters build a LabelID name from an enum value or a number and go through GetLabel, which logs
 * and returns an empty string when text is missing. GetCharacterName instead reads the table
 * directly. Setting Language refreshes every Localiser and UILabel in the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class LocalisationUtility {
	public static Language Language {
		get {
			var d = PersistentData.Sing;

			// With no data or no players, look-ups fall back to English, and the setter below does
			// nothing.
			if (d && d.players != null && d.players.Any())
				return d.players[0].language;

			return Language.English;
        }
		set {
			var d = PersistentData.Sing;

			if (d && d.players != null && d.players.Any()) {
				d.players[0].language = value;
				UpdateLanguage();
			}
        }
	}

	private static bool initialised = false;

	private static Dictionary<Language, Dictionary<LabelID, string>> labels;

	public static void Init() {
		if (initialised == true) return;
		// The flag is set before loading, so if loading throws, later calls do not retry.
		initialised = true;

		var serialised = (TextAsset)Resources.Load("Text/Localisation");
		labels = new Dictionary<Language, Dictionary<LabelID, string>>();

		List<Language> languages = EnumUtil.Values<Language>().ToList();

		foreach (var language in languages) {
			labels.Add(language, new Dictionary<LabelID, string>());
		}

		using (StringReader reader = new StringReader(serialised.text)) {
			// The first line is read and dropped as a header; the loop condition reads the next
			// one before anything is stored.
			string line = reader.ReadLine();
			while ((line = reader.ReadLine()) != null) {
				if (line.Trim().StartsWith("#"))
					continue;

				var columns = line.SplitExcelRow().ToList();
				string name = columns.First();
				columns = columns.Skip(1).ToList();

				if (string.IsNullOrEmpty(name)) continue;

				// The first column must name a LabelID exactly, or Enum.Parse throws; a repeated
				// name throws on Add.
				LabelID type = (LabelID)Enum.Parse(typeof(LabelID), name);

				// The remaining columns map to languages in enum declaration order, so a row with
				// fewer columns than languages throws.
				for (int i = 0; i < languages.Count(); i++) {
					labels[languages[i]].Add(type, columns[i]);
				}
			}
		}
	}

	public static IEnumerable<string> SplitExcelRow(this string value) {
		// Doubled quotes become a placeholder first, so they do not toggle quoted mode; they come
		// back as single quotes at the end.
		value = value.Replace("\"\"", "&quot;");
		bool quoted = false;
		int currStartIndex = 0;
		for (int i = 0; i < value.Length; i++) {
			char currChar = value[i];
			if (currChar == '\"') {
				quoted = !quoted;
			} else if (currChar == ',' && quoted == false) {
				// Splits only on commas outside quotes, then trims and drops the quote marks: the
				// row Hi,"a, ""b""",c yields Hi, then a, "b", then c.
				yield return value.Substring(currStartIndex, i - currStartIndex).Trim().Replace("\"", string.Empty).Replace("&quot;", "\"");
				currStartIndex = i + 1;
			}
		}
		// The text after the last split comma is the final field, so a row with n unquoted commas
		// yields n + 1 fields.
		yield return value.Substring(currStartIndex, value.Length - currStartIndex).Trim().Replace("\"", string.Empty).Replace("&quot;", "\"");
	}

	static void UpdateLanguage() {
		foreach (var localiser in UnityEngine.Object.FindObjectsOfType(typeof(Localiser)).Cast<Localiser>()) {
			localiser.Localise();
		}

		foreach (var label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>()) {
			label.UpdateFont();
		}
	}

	public static string GetMenuPanelName(Menus menu) {
		if (menu == Menus.ConfirmClearData) {
			return GetLabel(LabelID.ConfirmNavigationMenuTitle);
		}

		if (menu == Menus.ControlSetup) {
			return GetLabel(LabelID.ControlsSetupMenuTitle);
		}

		if (menu == Menus.SaveError) {
			return "Error";
		}

		// For example, Menus.TrackSelect looks up TrackSelectMenuTitle; a menu with no matching
		// LabelID makes Enum.Parse throw.
		string name = Enum.GetName(typeof(Menus), menu).Split('.').Last();

		if (string.IsNullOrEmpty(name)) {
			throw new InvalidOperationException("Menu panel name for " + menu + " needs clarification.");
		}

		LabelID label = (LabelID)Enum.Parse(typeof(LabelID), name + "MenuTitle");

		return GetLabel(label);
	}

	public static string GetIngameMenuPanelName(IngameMenus menu) {
		if (menu == IngameMenus.Settings) {
			return GetLabel(LabelID.SettingsMenuTitle);
		}

		if (menu == IngameMenus.Intro) {
			// The intro panel has no title.
			return string.Empty;
		}

		string name = Enum.GetName(typeof(IngameMenus), menu).Split('.').Last();

		if (string.IsNullOrEmpty(name)) {
			throw new InvalidOperationException("Menu panel name for " + menu + " needs clarification.");
		}

		LabelID label = (LabelID)Enum.Parse(typeof(LabelID), name + "IngameMenuTitle");

		return GetLabel(label);
	}

	public static string GetCharacterName(Character character) {
		LabelID type = LabelID.HelloKittyCharName;

		switch (character) {
			case Character.HelloKitty: type = LabelID.HelloKittyCharName; break;
			case Character.Purin: type = LabelID.PompomPurinCharName; break;
			case Character.BadtzMaru: type = LabelID.BadtzMaruCharName; break;
			case Character.Keroppi: type = LabelID.KeroppiCharName; break;
			case Character.Kuromi: type = LabelID.KuromiCharName; break;
			case Character.Hangyodon: type = LabelID.HangyodonCharName; break;
			case Character.Chococat: type = LabelID.ChocoCatCharName; break;
			case Character.MyMelody: type = LabelID.MyMelodyCharName; break;
			case Character.TuxedoSam: type = LabelID.TuxedoSamCharName; break;
			case Character.Cinnamoroll: type = LabelID.CinnamorollCharName; break;
			default: throw new InvalidOperationException("Invalid character specified");
		}

		// Reads the table directly, so a missing entry throws instead of being logged as it would
		// be in GetLabel.
		return labels[Language][type];
	}

	public static string GetTrackName(int track) {
		// Track 3 maps to the label Track3.
		LabelID type = (LabelID)Enum.Parse(typeof(LabelID), "Track" + track);
		return GetLabel(type);
    }

	public static string GetAdventureName(int mission) {
		LabelID type = (LabelID)Enum.Parse(typeof(LabelID), "Adventure" + mission);
		return GetLabel(type);
    }

	public static string GetIngameConfirmationMessage () {
		string message = string.Empty;

		// Modes other than these three leave the message empty.
		switch (PersistentData.Sing.Mode) {
			case Mode.Adventure: message = GetLabel(LabelID.AdventureReturnConfirmMessage); break;
			case Mode.QuickPlay: message = GetLabel(LabelID.RaceReturnConfirmMessage); break;
			case Mode.Tournament: message = GetLabel(LabelID.TournamentReturnConfirmMessage); break;
		}

		return message;
	}

	public static string GetLabel(LabelID id) {
		string label = string.Empty;

		// A missing language, a missing ID and empty text are all logged, and each yields an empty
		// string.
		if (!labels.ContainsKey(Language)) {
			Debug.LogError("Language " + Language + " has no data attributed to it.");
			return label;
		}
		if (!labels[Language].ContainsKey(id)) {
			Debug.LogError("Language " + Language + " has no data attributed to Label ID " + id + ".");
			return label;
		}

		label = labels[Language][id];

		if (string.IsNullOrEmpty(label)) {
			Debug.LogError("Language " + Language + " has no data attributed to Label ID " + id + ".");
		}

		return label;
	}

	public static string GetAdventureDescription (MissionType mission) {
		switch (mission) {
            case MissionType.Discover: return GetLabel(LabelID.DiscoverDescription);
            case MissionType.Gates: return GetLabel(LabelID.GatesDescription);
            case MissionType.TimeAttack: return GetLabel(LabelID.TimeAttackDescription);
            case MissionType.Collect: return GetLabel(LabelID.CollectDescription);
            default: throw new NotImplementedException();
        }
	}

	public static string GetAdventureInstructions (MissionType mission) {
		switch (mission) {
            case MissionType.Discover: return GetLabel(LabelID.DiscoverInstructions);
            case MissionType.Gates: return GetLabel(LabelID.GatesInstructions);
            case MissionType.TimeAttack: return GetLabel(LabelID.TimeAttackInstructions);
            case MissionType.Collect: return GetLabel(LabelID.CollectInstructions);
            default: throw new NotImplementedException();
        }
	}

	public static string GetGamepadStyleName(GamepadStyle style, uint controllerType) {
		// Any style other than Stick is shown with the accelerometer label.
		return GetLabel(LabelID.Steering) + " : " + (style == GamepadStyle.Stick ? GetLabel(LabelID.Pad) : GetLabel(LabelID.Accelerometer));
	}

	public static string GetShortGamepadStyleName(GamepadStyle style) {
		return (style == GamepadStyle.Stick ? GetLabel(LabelID.Pad) : GetLabel(LabelID.Accelerometer));
	}

	public static string GetAdventureTypeName(MissionType mission) {
		// Mission types outside the four listed throw NotImplementedException, here and in the two
		// methods above.
		switch (mission) {
			case MissionType.Collect: return GetLabel(LabelID.Collect);
			case MissionType.Gates: return GetLabel(LabelID.Gates);
			case MissionType.Discover: return GetLabel(LabelID.Discover);
			case MissionType.TimeAttack: return GetLabel(LabelID.TimeAttack);
			default: throw new NotImplementedException();
		}
	}
}
