/*
 * Keeps one selected button per player, in up to ten shared static slots, and moves each player's
 * selection with menu directions every frame. Update walks the human players from last to first,
 * follows the selected button's neighbour links, and forwards each direction to that button as an
 * OnKey message. It then calls SetSelection, which un-hovers the old button unless another player
 * still holds it and hovers the new one. The static selected list and lastPlayerInput are also
 * read by MultiInputButton when the pointer rolls over a button.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public sealed class MultiInputController : MonoBehaviour
{
    List<float> horizontalInputs;
    List<float> verticalInputs;
    public static List<MultiInputButton> selected;
    public static int lastPlayerInput;

    PersistentData pd;
    MultiInputButton selectedButton;
    MultiInputButton newSelection;

    /// <summary>
    /// Sizes the shared list to ten null entries, so indexing by player 0 to 9 does not throw
    /// before any Awake has run.
    /// </summary>
    static MultiInputController()
    {
        selected = new List<MultiInputButton>();

        for (int i = 0; i < 10; i++)
        {
            selected.Add(null);
        }
    }

    void Awake()
    {
        lastPlayerInput = 0;
        horizontalInputs = new List<float>();
        verticalInputs = new List<float>();

        for (int i = 0; i < 10; i++)
        {
            horizontalInputs.Add(0.0f);
            verticalInputs.Add(0.0f);
            // The list is static, so every slot is cleared here to keep selections from an earlier
            // controller from carrying over.
            selected[i] = null;
        }
    }

    public void OnShow()
    {
       enabled = true;
    }

    public void OnHide()
    {
        enabled = false;
    }

    /// <summary>
    /// With no button argument, the newSelection candidate computed in Update is used; Update calls
    /// it that way. A count below 2 means only this player holds the old button, so it loses its
    /// hover look. If players 0 and 1 both sit on button A and player 0 moves, the count is 2 and A
    /// stays highlighted for player 1.
    /// </summary>
    public void SetSelection(int player, MultiInputButton button = null)
    {
        lastPlayerInput = player;
        MultiInputButton selectedButton = selected[player];
        if (selectedButton && selected.Count(s => s == selectedButton) < 2)
        {
            selectedButton.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
        }
        selected[player] = button ?? newSelection;
        if (selected[player]) selected[player].SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        // Cleared every frame, so selection is driven only by the per-player list.
        UICamera.selectedObject = null;

        pd = PersistentData.Sing;

        for (int i = pd.HumanPlayers.Count - 1; i >= 0; i--)
        {
            // Set to each player in turn, so OnHover and OnClick handlers run during this step see
            // the right index; it is reset to 0 on every exit.
            lastPlayerInput = i;
            selectedButton = selected[i];
            newSelection = selected[i];
            if (selectedButton != null)
            {                
                // Horizontal and vertical are tested separately, so a diagonal moves both ways in
                // one frame and the vertical neighbour wins because it is assigned last. Right
                // takes precedence over left, and up over down.
                if (InputManager.MenuRight((uint)i))
                {
                    if (selectedButton.selectOnRight != null)
                    {
                        newSelection = selectedButton.selectOnRight;
                    }
                    selectedButton.SendMessage("OnKey", KeyCode.RightArrow, SendMessageOptions.DontRequireReceiver);
                }
                else if (InputManager.MenuLeft((uint)i))
                {
                    if (selectedButton.selectOnLeft != null)
                    {
                        newSelection = selectedButton.selectOnLeft;
                    }
                    selectedButton.SendMessage("OnKey", KeyCode.LeftArrow, SendMessageOptions.DontRequireReceiver);
                }

                if (InputManager.MenuUp((uint)i))
                {
                    if (selectedButton.selectOnUp != null)
                    {
                        newSelection = selectedButton.selectOnUp;
                    }
                    selectedButton.SendMessage("OnKey", KeyCode.UpArrow, SendMessageOptions.DontRequireReceiver);
                }
                else if (InputManager.MenuDown((uint)i))
                {
                    if (selectedButton.selectOnDown != null)
                    {
                        newSelection = selectedButton.selectOnDown;
                    }
                    selectedButton.SendMessage("OnKey", KeyCode.DownArrow, SendMessageOptions.DontRequireReceiver);
                }

                // Called without a button so SetSelection picks up newSelection.
                if (!selectedButton.Equals(newSelection))
                {
                    SetSelection(i);
                }

                // Return and keypad Enter count as select only for player 0. The click goes to the
                // button held at the start of this frame, and the return skips the lower-indexed
                // players for the rest of the frame.
                if (InputManager.MenuSelectButtonDown((uint)i) ||
                    i == 0 && (Input.GetKeyDown(KeyCode.Return) ||
                    Input.GetKeyDown(KeyCode.KeypadEnter)))
                {
                    selectedButton.SendMessage("OnClick");
                    lastPlayerInput = 0;
                    return;
                }
            }
        }
        lastPlayerInput = 0;
    }
}
