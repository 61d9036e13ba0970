/*
 * In-game results table for race, tour and final results. Awake creates one row per player and
 * fills it according to the in-game menu value current at that moment. Each row gets its text, an
 * avatar head in place of the prefab sprite, and a vertical position taken from the player's
 * place. Continue moves a tournament from race results to tour or final results, and from final to
 * star results. Otherwise it finishes the level and returns to the menu that fits the mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public sealed class ResultsPanel : IngameMenuPanel
{
    public UIButtonKeys continueButton;
    public PlayerResult resultPrefab;
    public GameObject resultsContainer;

    readonly List<PlayerResult> results = new List<PlayerResult>();

    public override IngameMenus MenuType
    {
        get { return IngameMenus.RaceResults | IngameMenus.TourResults | IngameMenus.FinalResults; }
    }

    void Awake()
    {
        // Set as soon as the panel wakes, before any row is built.
        MenuController.didCompleteTrack = true;
        for (int i = 0; i < PersistentData.Sing.players.Count; i++)
        {
            CreateResult(i);
        }
    }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = continueButton.gameObject;
    }

    /// <summary>
    /// Rows are filled only here, once. Order has no default case, so if IngameMenu holds any other
    /// value the row keeps its prefab text and position.
    /// </summary>
    void CreateResult(int playerId)
    {
        var result = resultPrefab.InstantiateToParentLocal(resultsContainer.transform);
        result.playerId = playerId;
        results.Add(result);
        Order(result);
    }

    void Continue()
    {
        var pd = PersistentData.Sing;
        if (pd.Mode == Mode.Tournament)
        {
            if (pd.IngameMenu == IngameMenus.RaceResults)
            {
                // With more than one selected track the tour standings come next; a single-track
                // tournament goes straight to final results.
                pd.IngameMenu = pd.selectedTracks.Count > 1 ? IngameMenus.TourResults : IngameMenus.FinalResults;
            }
            else if (pd.IngameMenu == IngameMenus.FinalResults)
            {
                pd.IngameMenu = IngameMenus.StarResults;
            }
            else
            {
                // Reached from TourResults and any other in-game menu value; ends the level and
                // returns to vehicle selection.
                GameUtility.FinishLevelAndGoBackToMenu(Menus.VehicleSelect);
            }
        }
        else if (pd.Mode == Mode.QuickPlay)
        {
            // Modes other than the three tested leave Continue with no effect.
            GameUtility.FinishLevelAndGoBackToMenu(Menus.TrackSelect);
        }
        else if (pd.Mode == Mode.Adventure)
        {
            GameUtility.FinishLevelAndGoBackToMenu(Menus.MissionSelect);
        }
    }

    void Order(PlayerResult result)
    {
        switch (PersistentData.Sing.IngameMenu)
        {
            case IngameMenus.RaceResults:
                DisplayRaceResults(result);
                break;
            case IngameMenus.TourResults:
            case IngameMenus.FinalResults:
                DisplayTourResults(result);
                break;
        }
    }

    void DisplayTourResults(PlayerResult result)
    {
        var pd = PersistentData.Sing;
        var playerData = pd.players[result.playerId];
        var position = playerData.TourPosition;
        result.position.text = position.Ordinal();

        string playerName = LocalisationUtility.GetLabel(LabelID.Player);
        string player = playerName + " ";
        if (Social.localUser != null && Social.localUser.authenticated)
        {
            // A signed-in local user's name is cut to 17 characters and used for every human row.
            // AI rows show their character name instead.
            player = new string(Social.localUser.userName.Take(17).ToArray()) + " ";
        }

        result.player.text = playerData.type == PlayerType.Human ? player: string.Format(LocalisationUtility.GetCharacterName(playerData.Character));

        // Total points: with 4 selected tracks this is (4 - 4 + 1) * 10 = 10 minus
        // tourPlaceholder, so tourPlaceholder 3 gives 7; with 2 tracks the base is 30.
        var placeholder = (4 - pd.selectedTracks.Count + 1) * 10 - playerData.tourPlaceholder;
        // This round's points are 10 minus the race position plus that position's tour weight;
        // position 2 gives 8 plus its weight.
        var pointsToday = (10 - playerData.position) + GameUtility.GetTourWeight(playerData.position);
        string sign = string.Empty;
        // Only non-negative values get a "+", because negatives already print with a minus sign.
        if (pointsToday >= 0)
        {
            sign = "+";
        }

        string round = LocalisationUtility.GetLabel(LabelID.ThisRound);
        string totalPoints = LocalisationUtility.GetLabel(LabelID.TotalPoints);
        result.info.text = "  " + round + ": " + sign + pointsToday + "  " + totalPoints + ": " + placeholder;

        var avatarHead = pd.GetAvatarHead(playerData.Character);
        // The avatar head replaces the prefab sprite. It is created under the same parent, takes
        // the old sprite's x, and the old sprite is then destroyed.
        avatarHead = avatarHead.InstantiateToParentLocal(result.avatar.transform.parent);

        var destroyedPosition = result.avatar.transform.localPosition;
        Destroy(result.avatar.gameObject);

        avatarHead.transform.SetX(destroyedPosition.x, Space.Self);
        result.avatar = avatarHead;

        // Dividing by scale.y makes the height 1, and multiplying by interval makes it one row
        // tall. With interval 100, a scale of (2, 4, 1) becomes (0.5, 1, 0.25) and then (50, 100,
        // 25).
        avatarHead.transform.localScale /= avatarHead.transform.localScale.y;
        avatarHead.transform.localScale *= result.interval;

        // y = -position * interval + (players + 1) * interval / 2. With 4 players and interval
        // 100, tour position 1 lands at 150 and position 4 at -150. z is -position - 1, so lower
        // places get more negative z.
        result.transform.SetY(-position * result.interval + (pd.players.Count + 1) * 0.5f * result.interval, Space.Self);
        result.transform.SetZ(-position - 1, Space.Self);
    }

    void DisplayRaceResults(PlayerResult result)
    {
        var pd = PersistentData.Sing;
        var playerData = pd.players[result.playerId];
        // Lap data is looked up by the current track's name.
        var lapInfo = playerData.lapInfo[pd.CurrentTrack.name];
        result.position.text = playerData.position.Ordinal();

        string playerName = LocalisationUtility.GetLabel(LabelID.Player);
        string player = playerName + " ";
        if (Social.localUser != null && Social.localUser.authenticated)
        {
            player = new string(Social.localUser.userName.Take(17).ToArray()) + " ";
        }

        result.player.text = playerData.type == PlayerType.Human ? player : string.Format(LocalisationUtility.GetCharacterName(playerData.Character));

        string Best = LocalisationUtility.GetLabel(LabelID.Best);
        string Lap = LocalisationUtility.GetLabel(LabelID.Lap);
        string Total = LocalisationUtility.GetLabel(LabelID.Total);

        // Best-lap and total times are stored in seconds and formatted through TimeSpan and
        // GetLapString.
        result.info.text = " " + Best + " " + Lap + ": " +
            TimeSpan.FromSeconds(lapInfo.bestLapLastRace).GetLapString() +
            " " + Total + ": " + TimeSpan.FromSeconds(lapInfo.totalTimeLastRace).GetLapString();

        var avatarHead = pd.GetAvatarHead(playerData.Character);
        avatarHead = avatarHead.InstantiateToParentLocal(result.avatar.transform.parent);

        var destroyedPosition = result.avatar.transform.localPosition;
        Destroy(result.avatar.gameObject);

        avatarHead.transform.SetX(destroyedPosition.x, Space.Self);
        result.avatar = avatarHead;

        avatarHead.transform.localScale /= avatarHead.transform.localScale.y;
        avatarHead.transform.localScale *= result.interval;

        result.transform.SetY(-playerData.position * result.interval + (pd.players.Count + 1) * 0.5f * result.interval, Space.Self);
        result.transform.SetZ(-playerData.position - 1, Space.Self);
    }
}
