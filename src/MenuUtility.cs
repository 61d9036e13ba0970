/*
 * Builds and lays out the shared pieces of the selection menus: per-player model displays for
 * character and vehicle choice, and a grid of option buttons for characters or vehicles. Each
 * Instantiate method first looks for instances already in the scene and reuses them, so returning
 * to a menu rearranges existing objects instead of duplicating them. For option grids, existing
 * buttons only get their per-player selection restored. Fresh grids are filled row by row, locked
 * where UnlockUtility says so, placed by ArrangeOption and then wired for directional navigation.
 * Layout values read PersistentData.Sing.Menu, so they depend on which menu is current when these
 * methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Menu functionality that isn't strictly a menu panel. Basically anything that is referenced by more than one menu.
/// </summary>
public static class MenuUtility
{
    private const float OPTION_HORIZONTAL_SPACING = 35;
    private const float OPTION_VERTICAL_SPACING = 38.5f;

    private const float PLAYER_HORIZONTAL_SPACING = 58;
    private const float PLAYER_VERTICAL_SPACING = 65;

    private static int CHARACTER_OPTION_COUNT { get { return 10; } }
    private static int VEHICLE_OPTION_COUNT { get { return 10; } }

    /// <summary>
    /// Both branches give 5 and 2 for every menu, so the grid is always 5 columns by 2 rows. Slots
    /// past these 10 are never created, whatever the option counts.
    /// </summary>
    private static int OPTION_ROW_LENGTH { get { return PersistentData.Sing.Menu == Menus.VehicleSelect ? 5 : 5; } }
    private static int OPTION_ROW_COUNT { get { return PersistentData.Sing.Menu == Menus.VehicleSelect ? 2 : 2; } }

    private static float OPTION_SCALE { get { return PersistentData.Sing.Menu == Menus.VehicleSelect ? 1.15f : 1.15f; } }
    /// <summary>
    /// In VehicleSelect the grid shifts left by half a scaled column spacing: 35 * 1.15 * 0.5 =
    /// 20.125 units. Other menus get no shift.
    /// </summary>
    private static float OPTION_HORIZONTAL_OFFSET { get { return PersistentData.Sing.Menu == Menus.VehicleSelect ? -OPTION_HORIZONTAL_SPACING * OPTION_SCALE * 0.5f : 0f; } }

    /// <summary>
    /// Returns the character corresponding to the i'th option.
    /// </summary>
    public static Character GetOrderedCharacter(int i)
    {
        // Fixed display order for the ten option slots. An index outside 0 to 9 throws
        // IndexOutOfRangeException.
        return new[] { Character.HelloKitty, Character.Keroppi, Character.BadtzMaru, Character.Cinnamoroll, Character.Purin,
            Character.Hangyodon, Character.TuxedoSam, Character.Chococat, Character.MyMelody, Character.Kuromi }[i];
    }

    /// <summary>
    /// Create and arrange clone model players.
    /// </summary>
    public static void InstantiatePlayers(CharacterCostumeSelection playerPrefab, GameObject parent)
    {
        // Destroy existing clone models which don't correspond to an active player; keep and re-arrange the rest.
        var existingPlayers = Object.FindObjectsOfType(typeof(CharacterCostumeSelection)).Cast<CharacterCostumeSelection>().Where(c => !c.isAdventure).ToList();
        var humanPlayerCount = PersistentData.Sing.players.Count(p => p.type == PlayerType.Human);

        // A display is kept only when its zero-based player index is below the human player count.
        // With 2 humans, displays for players 0 and 1 stay, and those for 2 and 3 are destroyed.
        foreach (var player in existingPlayers)
        {
            if (player.player + 1 > humanPlayerCount)
            {
                Object.Destroy(player.gameObject);
                continue;
            }
            // Running iTween components are removed first so they don't fight the new position.
            // The position read after reparenting is the old spot in the new parent's space,
            // because Unity keeps world position on reparent. It becomes the start of a 0.5 second
            // tween into the arranged slot.
            player.GetComponents<iTween>().ForEach(Object.DestroyImmediate);
            player.transform.parent = parent.transform;
            var initialPosition = player.transform.localPosition;
            ArrangePlayer(humanPlayerCount, player.player, player.gameObject, true);

            player.gameObject.MoveFrom(initialPosition, 0.5f);
            player.state = ModelDisplay.MenuState.ModelSelect;
        }

        for (var i = 0; i < humanPlayerCount; i++)
        {
            // Only player indices with no surviving display get a new one. Destroyed displays
            // can't match here, because their indices are at or above the count.
            if (existingPlayers.Any(p => p.player == i)) continue;
            var avatar = playerPrefab.InstantiateToParentLocal(parent.transform);
            avatar.player = i;
            ArrangePlayer(humanPlayerCount, i, avatar.gameObject, true);
        }
    }

    public static void InstantiateVehicles(CharacterVehicleSelection vehiclePrefab, GameObject parent)
    {
        // Unlike characters, vehicle displays are never destroyed or filtered. Every existing one
        // is rearranged, and new ones are created only when the scene had none at all.
        var existingPlayers = Object.FindObjectsOfType(typeof(CharacterVehicleSelection));
        var humanPlayerCount = PersistentData.Sing.players.Count(p => p.type == PlayerType.Human);

        foreach (CharacterVehicleSelection player in existingPlayers)
        {
            player.GetComponents<iTween>().ForEach(Object.DestroyImmediate);
            player.transform.parent = parent.transform;
            var initialPosition = player.transform.localPosition;
            ArrangePlayer(humanPlayerCount, player.player, player.gameObject, false);

            player.gameObject.MoveFrom(initialPosition, 0.5f);
            player.state = ModelDisplay.MenuState.ModelSelect;
        }

        if (existingPlayers.Any()) return;

        for (var i = 0; i < humanPlayerCount; i++)
        {
            var avatar = vehiclePrefab.InstantiateToParentLocal(parent.transform);
            avatar.player = i;
            ArrangePlayer(humanPlayerCount, i, avatar.gameObject, false);
        }
    }

    /// <summary>
    /// Places a display by its 1-based position: odd positions go 58 left and even positions 58
    /// right, and the third of exactly three players is centred. With three or four players,
    /// positions 1-2 sit 65 up and 3-4 sit 65 down, and a lone character display drops 32.5. For
    /// example, 4 players at index 3 give (58, -65), 3 players at index 2 give (0, -65), and 2
    /// players give (-58, 0) and (58, 0).
    /// </summary>
    private static void ArrangePlayer(int playerCount, int index, GameObject obj, bool isCharacter)
    {
        int pos = index + 1;

        // Reset to the parent's origin so the offsets below are absolute and don't add onto an
        // earlier arrangement.
        obj.transform.localPosition = Vector3.zero;

        if (playerCount > 1)
        {
            if (playerCount != 3 || pos != 3)
                obj.transform.localPosition += Vector3.right * PLAYER_HORIZONTAL_SPACING * (pos % 2 == 0 ? 1 : -1);
        }

        if (playerCount > 2)
            obj.transform.localPosition += Vector3.up * PLAYER_VERTICAL_SPACING * (pos > 2 ? -1 : 1);
        else if (playerCount == 1 && isCharacter)
            obj.transform.localPosition += Vector3.up * PLAYER_VERTICAL_SPACING * -0.5f;
    }


    /// <summary>
    /// Create and arrange vehicle option displays.
    /// </summary>
    public static void InstantiateVehicleOptions(VehicleOption vehiclePrefab, GameObject parent)
    {
        var existingOptions = Object.FindObjectsOfType(typeof(VehicleOption));
        var pData = PersistentData.Sing;
        // Restores each human player's highlighted button when the grid is reused. The player at
        // slot i is matched to the unlocked option whose vehicle equals that player's choice for
        // the current VehicleMode. This expects a MultiInputController in the scene.
        for (var i = 0; i < pData.HumanPlayers.Count; i++)
            foreach (var option in existingOptions)
                if (pData.players[i].playerVehicles[pData.VehicleMode] == ((VehicleOption)option).vehicle && !((VehicleOption)option).locked)
                    ((MultiInputController)Object.FindObjectOfType(typeof(MultiInputController))).SetSelection(i, ((VehicleOption)option).GetComponent<MultiInputButton>());
        
        // A reused grid keeps its layout and navigation, so nothing below runs for it.
        if (existingOptions.Any()) return;

        var bKeysCollection = new List<List<MultiInputButton>>();
        for (var r = 0; r < OPTION_ROW_COUNT; r++)
        {
            bKeysCollection.Add(new List<MultiInputButton>());
            for (var c = 0; c < OPTION_ROW_LENGTH; c++)
            {
                // Slot number in row-major order, e.g. row 1 column 2 is slot 7.
                int i = c + r * OPTION_ROW_LENGTH;
                if (i >= VEHICLE_OPTION_COUNT) break;
                var option = vehiclePrefab.InstantiateToParentLocal(parent.transform);
                var optionBKeys = option.GetComponent<MultiInputButton>();
                bKeysCollection[r].Add(optionBKeys);
                // Slots from the enum's length minus one upward get a locked Other placeholder.
                // The rest cast the slot number to VehicleDesign, which relies on design values
                // numbered from 0. For example, an enum of 8 values fills slots 7 to 9 with
                // placeholders.
                if (i > Enum.GetValues(typeof(VehicleDesign)).Length - 2)
                { option.locked = true; option.vehicle = VehicleDesign.Other; }
                else { option.vehicle = (VehicleDesign)i; option.locked = UnlockUtility.DetermineVehicleLock(i, option); }

                // Same selection rule as the reuse path, applied as each button is created.
                for (var j = 0; j < pData.HumanPlayers.Count; j++)
                    if (pData.players[j].playerVehicles[pData.VehicleMode] == option.vehicle && !option.locked)
                        ((MultiInputController)Object.FindObjectOfType(typeof(MultiInputController))).SetSelection(j, optionBKeys);
                
                ArrangeOption(r, c, option.gameObject);
            }
        }

        // Navigation is wired only after the whole grid exists, because each button links to
        // others in its row and column.
        AssignNavigationParams(bKeysCollection, false);
    }


    /// <summary>
    /// Create and arrange character option displays.
    /// </summary>
    public static void InstantiateCharacterOptions(CharacterOption characterPrefab, GameObject parent)
    {
        var existingOptions = Object.FindObjectsOfType(typeof(CharacterOption));
        var pData = PersistentData.Sing;

        for (var i = 0; i < pData.HumanPlayers.Count; i++)
            foreach (var option in existingOptions)
                if (pData.players[i].Character == ((CharacterOption)option).character && !((CharacterOption)option).locked)
                    ((MultiInputController)Object.FindObjectOfType(typeof(MultiInputController))).SetSelection(i, ((CharacterOption)option).GetComponent<MultiInputButton>());


        if (existingOptions.Any()) return;

        List<List<MultiInputButton>> bKeysCollection = new List<List<MultiInputButton>>();
        for (var r = 0; r < OPTION_ROW_COUNT; r++)
        {
            bKeysCollection.Add(new List<MultiInputButton>());
            for (var c = 0; c < OPTION_ROW_LENGTH; c++)
            {
                int i = c + r * OPTION_ROW_LENGTH;
                if (i >= CHARACTER_OPTION_COUNT) break;
                var option = characterPrefab.InstantiateToParentLocal(parent.transform);
                MultiInputButton optionBKeys = option.GetComponent<MultiInputButton>();
                bKeysCollection[r].Add(optionBKeys);
                // Slot order follows GetOrderedCharacter, not enum order. The lock check receives
                // the character's enum value rather than the slot number.
                if (i > Enum.GetValues(typeof(Character)).Length - 2)
                { option.locked = true; option.character = Character.Other; }
                else { option.character = GetOrderedCharacter(i); option.locked = UnlockUtility.DetermineCharacterLock((int)GetOrderedCharacter(i), option); }

                for (int j = 0; j < pData.HumanPlayers.Count; j++)
                    if (pData.players[j].Character == option.character && !option.locked)
                        ((MultiInputController)Object.FindObjectOfType(typeof(MultiInputController))).SetSelection(j, optionBKeys);
                ArrangeOption(r, c, option.gameObject);
            }
        }

        AssignNavigationParams(bKeysCollection, true);
    }

    /// <summary>
    /// Gives every created button wrapping up, down, left and right links that skip locked buttons.
    /// Each direction scans outward along the same column or row, wrapping with modulo, and takes
    /// the first unlocked button. The scan's last step lands on the button itself, so if all its
    /// peers are locked, an unlocked button links to itself and a locked one gets no link. Every
    /// button needs an Option component for the locked check.
    /// </summary>
    private static void AssignNavigationParams(List<List<MultiInputButton>> bKeysCollection, bool isCharacterNav)
    {
        int limit = isCharacterNav ? CHARACTER_OPTION_COUNT : VEHICLE_OPTION_COUNT;

        for (int r = 0; r < OPTION_ROW_COUNT; r++)
        {
            for (int c = 0; c < OPTION_ROW_LENGTH; c++)
            {
                if (r * OPTION_ROW_LENGTH + c >= limit) break;
                var opt = bKeysCollection[r][c];

                for (int i = 0; i < OPTION_ROW_COUNT; i++) {
		            // With 2 rows, up from row 0 checks row 1 and then row 0. ArrangeOption puts
		            // row 1 below row 0, so up wraps to the bottom row.
		            var up = bKeysCollection[(r + 1 + i) % OPTION_ROW_COUNT][c];

		            if (up.GetComponent<Option>().locked) continue;
                    opt.selectOnUp = up;
		            break;
		        }


                for (int i = 0; i < OPTION_ROW_COUNT; i++) {
                    // C# % keeps the sign of the dividend, so (0 - 1) % 2 is -1, and adding the
                    // row count turns it into row 1.
                    int newVal = (r - 1 - i) % OPTION_ROW_COUNT;
		            if (newVal < 0) newVal += OPTION_ROW_COUNT;

		            var down = bKeysCollection[newVal][c];

		            if (down.GetComponent<Option>().locked) continue;
                    opt.selectOnDown = down;
		            break;
		        }

                for (int i = 0; i < OPTION_ROW_LENGTH; i++) {
		            var right = bKeysCollection[r][(c + 1 + i) % OPTION_ROW_LENGTH];

		            if (right.GetComponent<Option>().locked) continue;
                    opt.selectOnRight = right;
		            break;
		        }

                for (int i = 0; i < OPTION_ROW_LENGTH; i++) {
                    // Column 0 gives -1 here, corrected to 4, so left from the first column wraps
                    // to the last.
                    int newVal = (c - 1 - i) % OPTION_ROW_LENGTH;
		            if (newVal < 0)newVal += OPTION_ROW_LENGTH;

		            var left = bKeysCollection[r][newVal];

		            if (left.GetComponent<Option>().locked) continue;
                    opt.selectOnLeft = left;
		            break;
		        }
            }
        }
    }

    /// <summary>
    /// Scales the option by OPTION_SCALE and places it on a grid whose cell spacing is twice the
    /// spacing constants, times the scale. Rows centre vertically on the parent: with 2 rows, row 0
    /// sits at y = 44.275 and row 1 at -44.275. Columns start at x = 0 and step 80.5, so row 1,
    /// column 3 in VehicleSelect lands at (241.5 - 20.125, -44.275) = (221.375, -44.275).
    /// </summary>
    private static void ArrangeOption(int row, int column, GameObject obj)
    {
        obj.transform.localScale = OPTION_SCALE * Vector3.one;
        obj.transform.localPosition = -(row * 2 - OPTION_ROW_COUNT * 0.5f) * Vector3.up * OPTION_VERTICAL_SPACING * OPTION_SCALE + column * 2 * Vector3.right * OPTION_HORIZONTAL_SPACING * OPTION_SCALE;
        obj.transform.localPosition += new Vector3(OPTION_HORIZONTAL_OFFSET, 0, 0);
    }
}
