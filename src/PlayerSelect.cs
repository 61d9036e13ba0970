/*
 * Player and character selection panel. Show builds the player and character options and turns on
 * the MultiInputController, and Hide turns it off. Back leaves the panel only when every costume
 * selection is at model selection. Otherwise it returns the first player found pressing back to
 * model selection and re-applies that player's selection in the controller.
 */
using System.Linq;

using UnityEngine;

public sealed class PlayerSelect : MenuPanel
{
    public CharacterCostumeSelection playerPrefab;
    public CharacterOption characterPrefab;
    public GameObject playersContainer;
    public GameObject charactersContainer;
    public GameObject characterCollectionContainer;
    public UIButtonMessage continueMessage;

    public override Menus MenuType
    {
        get { return Menus.PlayerSelect; }
    }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = null;
        MenuUtility.InstantiatePlayers(playerPrefab, playersContainer);
        MenuUtility.InstantiateCharacterOptions(characterPrefab, charactersContainer);
        // The continue button sends its message to the first CharacterCostumeSelection found.
        continueMessage.target = this.Find<CharacterCostumeSelection>().gameObject;
        GetComponent<MultiInputController>().OnShow();
    }

    public override void Hide(int delta)
    {
        base.Hide(delta);
        GetComponent<MultiInputController>().OnHide();
    }

    public override void Back()
    {
        var costumeSelections = this.FindMany<CharacterCostumeSelection>().ToList();
        if (costumeSelections.All(c => c.state == ModelDisplay.MenuState.ModelSelect))
        {
            base.Back();
            return;
        }

        // Escape and Backspace count only for player 0, and the return means only one player is
        // handled per call.
        for (int i = 0; i < PersistentData.Sing.HumanPlayers.Count; i++)
        {
            if (InputManager.MenuBackButton((uint)i) ||
                i == 0 && (Input.GetKeyDown(KeyCode.Escape) ||
                Input.GetKeyDown(KeyCode.Backspace)))
            {
                // First throws if no costume selection has this player index.
                var costumeSelection = costumeSelections.First(c => c.player == i);
                costumeSelection.HideArrows();
                costumeSelection.state = ModelDisplay.MenuState.ModelSelect;
                this.Find<MultiInputController>().SetSelection(i);

                return;
            }
        }
    }
}
