/*
 * A menu button that stores its four neighbour buttons for directional navigation. When the
 * pointer rolls onto it, it becomes the selection of the player who last gave input, unless that
 * player already has it selected.
 */
using UnityEngine;

public sealed class MultiInputButton : MonoBehaviour
{
    public MultiInputButton selectOnLeft;
    public MultiInputButton selectOnRight;
    public MultiInputButton selectOnUp;
    public MultiInputButton selectOnDown;

    void OnHover(bool rollover)
    {
        if (rollover && MultiInputController.selected[MultiInputController.lastPlayerInput] != this)
        {
            this.Find<MultiInputController>().SetSelection(MultiInputController.lastPlayerInput, this);
        }
    }
}
