/*
 * Button handler that sends a PlayHaven content request when clicked.
 */
using PlayHaven;
using UnityEngine;

public class MoreGames : MonoBehaviour
{
    public PlayHavenContentRequester moreGames;

    public void OnClick()
    {
        moreGames.Request();
    }
}
