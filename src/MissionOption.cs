/*
 * Drives one mission button on the adventure mission list. MissionSelect sets locked, blocked,
 * mission and missionSelect right after creating it, and Start renders that state once. Hovering
 * an unlocked button forwards the selection to missionSelect and swaps the track preview. Clicking
 * opens the purchase confirmation for a locked but unblocked mission, or writes an unlocked
 * mission into PersistentData as the only selected track for player 0.
 */
using UnityEngine;

public sealed class MissionOption : MonoBehaviour
{
    public UILabel label;
    public UISprite background;
    public UISprite lockSprite;
    public UIButtonKeys buttonKeys;

    public int mission;
    public MissionSelect missionSelect;

    public bool locked, blocked;

    Vector3 originalLockPos;
	
	private void Start()
    {
        // Saved before Display because a blocked mission moves the lock sprite onto the label, and
        // the unblocked branch puts it back here.
        originalLockPos = lockSprite.transform.localPosition;
        Display();
	}

	private void OnHover(bool rollon)
    {
		// Locked or disabled buttons ignore hover, and roll-off does nothing.
		if (locked || !enabled)
            return;

		if (rollon)
        {
            missionSelect.Select(mission);

            int trackIndex = missionSelect.missionTrackAssociations[mission];
            // The preview sprite name is "TP" followed by the mission's track index, e.g. track 3
            // gives "TP3".
            this.Find<MenuController>().trackPreview.spriteName = "TP" + trackIndex;
		}
	}
	
    private void Display()
    {
        UIButtonColor button = GetComponent<UIButtonColor>();

		// Locked missions are dimmed to half alpha and lose click colouring and key navigation.
		// Blocked ones also hide the label and put the lock sprite in its place.
		if (locked)
        {
			background.alpha = 0.5f;
			lockSprite.alpha = 1f;
            button.defaultColor = new Color(button.defaultColor.r, button.defaultColor.g, button.defaultColor.b, 0.5f);
            button.enabled = false;
			buttonKeys.enabled = false;
			if (blocked)
            {
				label.alpha = 0f;
				lockSprite.transform.localPosition = label.transform.localPosition;
			} 
            else
            {
				label.alpha = 1f;
				lockSprite.transform.localPosition = originalLockPos;
			}
            
		} 
        else
        {
			label.alpha = 1;
			background.alpha = 1;
			lockSprite.alpha = 0;
            button.defaultColor = new Color(button.defaultColor.r, button.defaultColor.g, button.defaultColor.b, 1f);
			button.enabled = true;
			buttonKeys.enabled = true;
		}
	}
	
	private void OnClick()
    {
		// Blocked missions do nothing on click. Missions that are only locked open the purchase
		// confirmation for this mission index.
		if (locked) 
        {
            if (blocked)
            {
				return;
            }
            PurchaseMenu.itemIndex = mission;
            PurchaseMenu.mode = PurchaseMode.Adventure;
            PersistentData.Sing.Menu = Menus.PurchaseConfirmation;
            return;
		}

        PersistentData data = PersistentData.Sing;

        Character character = missionSelect.missionCharacterAssociations[mission];
        VehicleMode vehicle = missionSelect.missionVehicleAssociations[mission];
        MissionType type = missionSelect.missionTypeAssociations[mission];

        // Track numbers and names are 1-based, with a leading zero below 10: mission 4 becomes
        // track 5, "Adventure 05".
        Track selectedTrack = new Track
        {
            missionType = type,
            mode = vehicle,
            trackNumber = mission + 1,
            name = "Adventure " + (mission + 1 < 10 ? "0" : string.Empty) + (mission + 1)
        };

        // An adventure runs a single track, so the list is replaced rather than appended to.
        data.selectedTracks.Clear();
        data.selectedTracks.Add(selectedTrack);

        data.players[0].adventureCharacter = character;
        data.players[0].avatarMaterials[character] = 0;
        data.players.ForEach(p => p.position = 0);
        data.players.ForEach(p => p.tourPlaceholder = 0);
        data.players.ForEach(p => p.tourPlaceholderLastRace = 0);
        // Reuses the hover path, so a click also records the selection and updates the details and
        // preview.
        OnHover(true);
    }

}
