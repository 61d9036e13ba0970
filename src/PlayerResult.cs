/*
 * One row of the results table: the player index, its labels and avatar, and the spacing used to
 * size and place rows.
 */
using UnityEngine;

public sealed class PlayerResult : MonoBehaviour
{
    public int playerId;
    public UILabel position;
    public UILabel info;
    public UILabel player;
    public UISprite avatar;
    public float interval = 100.0f;
}
