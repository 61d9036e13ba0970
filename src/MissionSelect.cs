/*
 * Builds the adventure mission list as four vertically stacked pages of MissionOption buttons, and
 * scrolls between them by tweening a shared anchor one screen height per page. Four parallel
 * association lists, indexed by mission number, supply each mission's character, type, vehicle
 * mode and track, and MissionOption reads them on click and hover. The last chosen mission is kept
 * in a static field across visits. Start re-clicks it and scrolls to its page, and Select records
 * it again while updating the avatar, stars and texts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class MissionSelect : MenuPanel
{
    /// <summary>
    /// Added to the background height to give the vertical step between buttons. The default
    /// shortens that step by 5 units.
    /// </summary>
    public float interval = -5f;

    public GameObject anchor;
    public MissionOption missionOptionPrefab;
    public CharacterCostumeSelection playerAvatar;

    public List<UISprite> stars = new List<UISprite>(3);

	public UILabel title;
	public UILabel info;

    public List<Character> missionCharacterAssociations = new List<Character>(5);
    public List<MissionType> missionTypeAssociations = new List<MissionType>(5);
    public List<VehicleMode> missionVehicleAssociations = new List<VehicleMode>(5);
    public List<int> missionTrackAssociations = new List<int>(5);

    public GameObject upButton;
    public GameObject downButton;

    private readonly List<MissionOption> missions = new List<MissionOption>();

    private ScrollState scrollState;

    static int lastSelectedMission;
    UIRoot uiRoot;
    Vector3 originalAnchorPos;

    private enum ScrollState
    {
        Page1,
        Page2,
        Page3,
        Page4
    }


    public override Menus MenuType
    {
        get { return Menus.MissionSelect; }
    }

    private void Awake()
    {
        uiRoot = this.Find<UIRoot>();
        originalAnchorPos = anchor.transform.localPosition;

        // A remembered mission other than the first is kept only if the mission before it has a
        // positive score. Otherwise selection falls back to mission 0.
        if (lastSelectedMission != 0 && PersistentData.Sing.players[0].missionScores[lastSelectedMission - 1] <= 0)
            lastSelectedMission = 0;
    }

    public override void Show(int delta)
    {
        base.Show(delta);

        // Resets player 0's material choice to 0 for every character.
        foreach (Character character in EnumUtil.GetValues(typeof(Character)))
            PersistentData.Sing.players[0].avatarMaterials[character] = 0;
    }

    private void UpdateScrollState(ScrollState scrollState)
    {
        float activeHeight = uiRoot.activeHeight;
        // Page N moves the anchor up by N - 1 active heights over 0.5 seconds, matching
        // CreateMissions placing page N that far down. The up button hides on the first page and
        // the down button on the last.
        switch (scrollState)
        {
            case ScrollState.Page1:
                upButton.SetActive(false);
                downButton.SetActive(true);
                anchor.MoveTo(originalAnchorPos, 0.5f);
                break;

            case ScrollState.Page2:
                upButton.SetActive(true);
                downButton.SetActive(true);
                anchor.MoveTo(originalAnchorPos + Vector3.up * activeHeight, 0.5f);
                break;

            case ScrollState.Page3:
                upButton.SetActive(true);
                downButton.SetActive(true);
                anchor.MoveTo(originalAnchorPos + Vector3.up * activeHeight * 2, 0.5f);
                break;

            case ScrollState.Page4:
                upButton.SetActive(true);
                downButton.SetActive(false);
                anchor.MoveTo(originalAnchorPos + Vector3.up * activeHeight * 3, 0.5f);
                break;
        }

        this.scrollState = scrollState;
    }

    private void Start()
    {
        // Pages are created in order, so each page's five buttons sit at list positions page * 5
        // to page * 5 + 4.
        CreateMissions(0);
        CreateMissions(1);
        CreateMissions(2);
        CreateMissions(3);
        // Clicking the remembered mission restores its track setup and, through the hover path,
        // its details. Integer division of its index picks the page to scroll to.
        missions[lastSelectedMission].SendMessage("OnClick");
        UpdateScrollState((ScrollState)(lastSelectedMission / Prefs.MISSIONS_PER_PAGE));
    }

    void CreateMissions(int offsetPage)
    {
        const int itemsPerRow = 5;

        float height = (missionOptionPrefab.background.transform.localScale.y + interval);
        float width = missionOptionPrefab.background.transform.localScale.x;
        // This simplifies to 2 * height minus one active height per page. The five buttons then
        // span 2 * height down to -2 * height around the page's centre; with height 60, page 0
        // puts them at 120, 60, 0, -60, -120.
        float initialPos = height * itemsPerRow / 2 / 1 - height * 0.5f - offsetPage * uiRoot.activeHeight;

        for (int i = 0; i < itemsPerRow; i++)
        {
            int missionIndex = offsetPage * Prefs.MISSIONS_PER_PAGE + i;
            MissionOption mission = missionOptionPrefab.InstantiateToParentLocal(anchor.transform);
            mission.locked = UnlockUtility.DetermineAdventureLock(missionIndex);
            if (mission.locked)
            {
                mission.blocked = UnlockUtility.DetermineAdventureBlock(missionIndex);
            }
            missions.Add(mission);
            mission.transform.SetY(-(i % 5) * height + initialPos);
            // For i below 5, i / 5 is 0 and the width terms cancel, so every button sits at x =
            // -60.
            mission.transform.SetX(width * 0.5f - 1 * width * 0.5f / 1 + i / 5 * (width + interval) - 60);
            mission.label.text = mission.locked ? "(KC) " + 140 : LocalisationUtility.GetAdventureName(missionIndex + 1);
            mission.missionSelect = this;
            mission.mission = missionIndex;

            // Focuses the remembered mission as soon as its button exists.
            if (missionIndex == lastSelectedMission)
                UICamera.selectedObject = mission.buttonKeys.gameObject;
        }

        // Runs over every button created so far, so earlier pages are rewired on each call.
        for (int i = 0; i < missions.Count; i++)
        {
            var selfMission = missions[i];
            int upM = i - 1;
            if (upM < 0) upM += 5;
            int downM = i - 5;
            if (downM < 0) downM += 5;

            // Up and down step to the previous or next button within the same block of five,
            // wrapping: i = 5 goes up to 9, and i = 9 goes down to 5. Left and right both resolve
            // to index i % 5 in the first block, e.g. i = 7 gives 2 for both.
            var upMission = missions[upM % 5 + i / 5 * 5];
            var downMission = missions[(i + 1) % 5 + i / 5 * 5];
            var leftMission = missions[downM % 5];
            var rightMission = missions[(i + 5) % 5];

            // Links to locked neighbours are set to null.
            selfMission.buttonKeys.selectOnUp = upMission.locked ? null : upMission.buttonKeys;
            selfMission.buttonKeys.selectOnDown = downMission.locked ? null : downMission.buttonKeys;
            selfMission.buttonKeys.selectOnLeft = leftMission.locked ? null : leftMission.buttonKeys;
            selfMission.buttonKeys.selectOnRight = rightMission.locked ? null : rightMission.buttonKeys;
        }
    }

    private void OnUpArrow()
    {
        // Each arrow steps one page. The first page ignores up and the last ignores down.
        switch (scrollState)
        {
            case ScrollState.Page2:
                UpdateScrollState(ScrollState.Page1);
                break;
            
            case ScrollState.Page3:
                UpdateScrollState(ScrollState.Page2);
                break;
            
            case ScrollState.Page4:
                UpdateScrollState(ScrollState.Page3);
                break;
        }
    }

    private void OnDownArrow()
    {
        switch (scrollState)
        {
            case ScrollState.Page1:
                UpdateScrollState(ScrollState.Page2);
                break;
            
            case ScrollState.Page2:
                UpdateScrollState(ScrollState.Page3);
                break;
            
            case ScrollState.Page3:
                UpdateScrollState(ScrollState.Page4);
                break;
        }
    }

    public void Select(int mission)
    {
        lastSelectedMission = mission;
        playerAvatar.Show(missionCharacterAssociations[mission], 0);

        var data = PersistentData.Sing;

        int starCount;
        // Missions without a stored score show zero stars.
        if (data.players[0].missionScores.Count > mission)
            starCount = data.players[0].missionScores[mission];
        else starCount = 0;

        // set ratings
        stars.ForEach(i => i.spriteName = "starEmpty");
        // All stars are reset before the first starCount are filled, e.g. a score of 2 gives two
        // full stars and one empty star.
        stars.Take(starCount).ForEach(i => i.spriteName = "star");

		title.text = LocalisationUtility.GetAdventureTypeName(missionTypeAssociations[mission]);		
		info.text = LocalisationUtility.GetAdventureDescription(missionTypeAssociations[mission]);

    }

	private void Confirm()
    {
        PersistentData data = PersistentData.Sing;
        // Moves on to vehicle selection. The mission click has already stored the track and
        // character.
        data.Menu = Menus.VehicleSelect;
    }

}
