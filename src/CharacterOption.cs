/*
 * A menu option for one character. Hovering previews the character on the hovering player's
 * selection panel. Clicking opens a purchase confirmation if the character is locked, or otherwise
 * selects it for the player whose input arrived last. Both paths take the player from
 * MultiInputController.lastPlayerInput and match it against each CharacterCostumeSelection's
 * player field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public sealed class CharacterOption : Option
{
    public Character character;

    private void Start()
    {
        costLabel.text = "(KC) " + 300u;
        Display();
    }

    private void OnClick()
    {
        if (!enabled)
            return;

        if (locked)
        {
            // The purchase context is handed over through static fields on PurchaseMenu, so both
            // must be set before the menu switch shows the confirmation.
            PurchaseMenu.itemIndex = (int)character;
            PurchaseMenu.mode = PurchaseMode.Character;
            PersistentData.Sing.Menu = Menus.PurchaseConfirmation;
        }
        else
        {
            int player = MultiInputController.lastPlayerInput;
            IEnumerable<CharacterCostumeSelection> selections = this.FindMany<CharacterCostumeSelection>();
            CharacterCostumeSelection selection = selections.FirstOrDefault(c=>c.player == player);
            if (selection)
                selection.Select(character);
        }
    }

    private void OnHover(bool rollon)
    {
        if (!rollon || !enabled || locked)
            return;

        int player = MultiInputController.lastPlayerInput;
        IEnumerable<CharacterCostumeSelection> selections = this.FindMany<CharacterCostumeSelection>();
        CharacterCostumeSelection selection = selections.First(c => c.player == player);

        if (selection.state == ModelDisplay.MenuState.ModelSelect)
        selection.Character = character;
        selection.Show(character);
    }

    protected override void OnUnlock()
    {
        foreground.spriteName = PersistentData.Sing.avatarImages[(int)character].spriteName;
    }
}
