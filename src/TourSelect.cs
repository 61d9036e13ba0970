/*
 * Runs the tour and track selection menu for both of its menu types. Awake fills the four track
 * names, builds the track and tour button arrays, sets wrap-around navigation and subscribes to
 * PersistentData's TourChanged. Show spawns the player costumes, refreshes the tour's stars,
 * resets per-player race state and focuses the button of the current tour. Behaviour splits on
 * whether Menu is TourSelect: there the track buttons are disabled and shown highlighted,
 * otherwise clicking a tour moves focus onto the track list. OnDestroy removes both TourChanged
 * handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class TourSelect : MenuPanel
{
    public CharacterCostumeSelection playerPrefab;
    public GameObject playersContainer;

    public List<UISprite> stars = new List<UISprite>(3);

    public UIButtonKeys confirm;

    public UIButtonKeys tour1;
    public UIButtonKeys tour2;
    public UIButtonKeys tour3;
    public UIButtonKeys tour4;

    public UILabel track1;
    public UILabel track2;
    public UILabel track3;
    public UILabel track4;

    private UIButtonKeys[] trackButtons;
    private UIButtonKeys[] tourButtons;

    public List<VehicleMode> tourOneModes = new List<VehicleMode>(4);
    public List<VehicleMode> tourTwoModes = new List<VehicleMode>(4);
    public List<VehicleMode> tourThreeModes = new List<VehicleMode>(4);
    public List<VehicleMode> tourFourModes = new List<VehicleMode>(4);

    /// <summary>
    /// The panel serves the bitwise union of both menu values.
    /// </summary>
    public override Menus MenuType { get { return Menus.TourSelect | Menus.TrackSelect; } }

    public override void Show(int delta)
    {
        base.Show(delta);

        MenuUtility.InstantiatePlayers(playerPrefab, playersContainer);

        UpdateTourAssociation();

        SelectCurrentTour();
    }

    void Awake()
    {
        UpdateTrackNames();

        // Keeps the track labels in step with later tour changes.
        PersistentData.Sing.TourChanged += this.UpdateTrackNames;

        // Each track button is the grandparent of its label.
        trackButtons = new[]
            {
                track1.transform.parent.parent.GetComponent<UIButtonKeys>(),
                track2.transform.parent.parent.GetComponent<UIButtonKeys>(),
                track3.transform.parent.parent.GetComponent<UIButtonKeys>(),
                track4.transform.parent.parent.GetComponent<UIButtonKeys>()
            };

        tourButtons = new[]
            {
                tour1.GetComponent<UIButtonKeys>(),
                tour2.GetComponent<UIButtonKeys>(),
                tour3.GetComponent<UIButtonKeys>(),
                tour4.GetComponent<UIButtonKeys>()
            };

        // Tournament navigation
        var tourButtonsList = tourButtons.ToList();
        for (int i = 0; i < tourButtonsList.Count; i++)
        {
            tourButtonsList[i].selectOnRight = tourButtonsList[(i + 1) % tourButtonsList.Count];

            // C# remainder keeps the sign, so for i = 0 this is -1 and is wrapped to the last
            // index; with 4 buttons, button 0's left is 3 and button 3's right is 0.
            var previous = (i - 1) % tourButtonsList.Count;
            if (previous < 0)
            {
                previous = tourButtonsList.Count-1;
            }

            tourButtonsList[i].selectOnLeft = tourButtonsList[previous];
        }

        if (PersistentData.Sing.Menu == Menus.TourSelect)
        {
            // In the tour-only menu the track buttons are disabled and serve only as a display.
            trackButtons.ToList().ForEach(t => t.enabled = false);

            PersistentData.Sing.TourChanged += this.UpdateTourAssociation;
        }
        else
        {
            PersistentData.Sing.TourChanged += this.UpdateTourAssociation;

            // Clicking any tour moves focus to the first track, and the track list wraps from top
            // to bottom.
            tourButtons.ForEach(t => t.selectOnClick = trackButtons.First());
            trackButtons.First().selectOnUp = trackButtons.Last();
            trackButtons.Last().selectOnDown = trackButtons.First();
        }
    }

    void Start()
    {
        // Runs again after Awake; Show also calls it each time the panel opens.
        SelectCurrentTour();
    }

    void SelectCurrentTour()
    {
        // Select current tour
        var selectedTour = tourButtons.First(t =>
            {
                var tourOption = t.GetComponentInChildren<TourOption>();
                return tourOption && tourOption.tour == PersistentData.Sing.Tour;
            });

        UICamera.selectedObject = selectedTour.gameObject;

        // Confirm is hidden only when all four tours are locked.
        if (UnlockUtility.DetermineTourLock(0) &&
            UnlockUtility.DetermineTourLock(1) &&
            UnlockUtility.DetermineTourLock(2) &&
            UnlockUtility.DetermineTourLock(3))
        {
            confirm.gameObject.SetActive(false);
        }
    }

    public override void Back()
    {
        // Back leaves the panel only when a TourOption has focus; from any other button, focus
        // first returns to the current tour.
        if (UICamera.selectedObject && UICamera.selectedObject.GetComponent<TourOption>())
        {
            base.Back();
        }
        else
        {
            SelectCurrentTour();
        }
    }

    void UpdateTrackNames(object sender, TourEvent e)
    {
        UpdateTrackNames();
    }

    void UpdateTourAssociation(object sender, TourEvent e)
    {
        UpdateTourAssociation();
    }

    public void UpdateTourAssociation()
    {
        var persistentData = PersistentData.Sing;

        // The saved score of the current tour, indexed by its Tour value, is the number of filled
        // stars.
        var starCount = persistentData.players[0].tourScores[(int)PersistentData.Sing.Tour];
        stars.ForEach(s => s.spriteName = "starEmpty");
        // Take caps at the list length, so a score above the star count fills every star, and 0
        // leaves all empty.
        stars.Take(starCount).ForEach(s => s.spriteName = "star");
        
        // Any tour change discards the chosen tracks and each player's position and placeholder
        // values.
        persistentData.selectedTracks.Clear();
        persistentData.players.ForEach(p => p.position = 0); // Clear current grid position
        persistentData.players.ForEach(p => p.tourPlaceholder = 0);
        persistentData.players.ForEach(p => p.tourPlaceholderLastRace = 0);

        // Reset navigation
        trackButtons.First().selectOnUp = trackButtons.Last();
        // Navigation is reset to wrap between the first and last tracks.
        trackButtons.Last().selectOnDown = trackButtons.First();

        if (persistentData.Menu == Menus.TourSelect)
        {
            // In the tour-only menu all track buttons are shown hovered, with their colour locked
            // so they stay that way.
            trackButtons.ForEach(t => t.SendMessage("Select"));
            trackButtons.ForEach(t => t.GetComponent<UIButtonColor>().OnHover(true));
            trackButtons.ForEach(t => t.GetComponent<UIButtonColor>().lockColour = true);
        }
        else
        {
            trackButtons.ForEach(t => t.GetComponent<UIButtonColor>().lockColour = false);
        }
    }

    public void UpdateTrackNames()
    {
        var trackOffset = 0;

        // Each tour has four tracks: Tour.Three gives offset 8 and names for tracks 9 to 12; an
        // unmatched tour keeps offset 0.
        switch (PersistentData.Sing.Tour)
        {
            case Tour.One:
                trackOffset = 0;
                break;
            case Tour.Two:
                trackOffset = 4;
                break;
            case Tour.Three:
                trackOffset = 8;
                break;
            case Tour.Four:
                trackOffset = 12;
                break;
        }

        track1.text = LocalisationUtility.GetTrackName(trackOffset + 1);
        track2.text = LocalisationUtility.GetTrackName(trackOffset + 2);
        track3.text = LocalisationUtility.GetTrackName(trackOffset + 3);
        track4.text = LocalisationUtility.GetTrackName(trackOffset + 4);
    }

    void OnDestroy()
    {
        // Skips unsubscribing when PersistentData.Sing is null or destroyed.
        if (!PersistentData.Sing) return;
        PersistentData.Sing.TourChanged -= this.UpdateTrackNames;
        PersistentData.Sing.TourChanged -= this.UpdateTourAssociation;
    }
    
    void Confirm()
    {
        // Only the tour-only menu confirms from here; Menu is set twice in sequence and ends on
        // VehicleSelect.
        if (PersistentData.Sing.Menu == Menus.TourSelect)
        {
            PersistentData.Sing.Menu = Menus.ConfirmNavigation;
            PersistentData.Sing.Menu = Menus.VehicleSelect;
        }
    }
}
