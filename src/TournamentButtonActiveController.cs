/*
 * Shows the active tournament button when UnlockUtility reports adventure lock 3 as open, and
 * otherwise shows the grey button in its place.
 */
using UnityEngine;

public class TournamentButtonActiveController : MonoBehaviour {

    public GameObject tournamentButton;
    public GameObject greyTournamentButton;

    public void Start()
    {
        if (UnlockUtility.DetermineAdventureLock(3) == false)
        {
            tournamentButton.SetActive(true);
            greyTournamentButton.SetActive(false);
        }
        else
        {
            tournamentButton.SetActive(false);
            greyTournamentButton.SetActive(true);
        }
    }
}
