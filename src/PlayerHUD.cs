/*
 * Drives one local player's race HUD. Start lays the widgets out for the number of local human
 * players, subscribes to the PositionTracker's lap, finish and wrong-way events, and starts the
 * countdown coroutine. Each frame, OnUpdate refreshes the position, lap and timer labels and the
 * powerup sprite from the tracker and the vehicle. The event handlers reuse the countdown label
 * for the final-lap, finish and wrong-way messages. The final-lap handler fades the static music
 * volume override down and back up, and OnDestroy unsubscribes and puts that override back to 1.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Drives the player HUD.
/// </summary>
public sealed class PlayerHUD : HKBehaviour {
    public UILabel lap;
    public UILabel timer;
    public UILabel bestlap;
    public UILabel position;
    public UILabel countdown;

    public UISprite powerup;
    public UIAnchor powerupAnchor;
    public UIAnchor positionAnchor;
    public UIAnchor lapInfoAnchor;
    public UIAnchor finishPanelAnchor;

    public UIPanel finishPanel;
    public UISprite finishPanelBackground;
    public UILabel winState;
    public AudioClip finalLapTune;
    public UIFont smallFont;
    public UIFont smallHeaderFont;

    /// <summary>
    /// Used as an index into StartingLine.controllers and PersistentData players, and compared with
    /// the id of the PlayerData in each tracker event.
    /// </summary>
    public int playerId = 0;
    /// <summary>
    /// When true, the layout treats the screen as a single full-screen player and the final-lap
    /// notice is skipped.
    /// </summary>
    public bool isGamepad = false;
    /// <summary>
    /// Set by OnFinishedRace. Afterwards the timer shows the total time, wrong-way messages stop,
    /// and the wrong-way fade no longer hides the countdown label.
    /// </summary>
    private bool playerFinishedRace;
    /// <summary>
    /// Keeps one wrong-way message on screen at a time. It is cleared by DisableWrongWayMessage
    /// once its fade has finished.
    /// </summary>
    private bool wrongWayDisplayed;
    /// <summary>
    /// The position last written to the label. Start sets it to -1 so the first real position
    /// always counts as a change.
    /// </summary>
    private int lastPositionHeld;
    /// <summary>
    /// Seconds since the position label last changed. It stops position changes being shown more
    /// than once every 0.85 s and drives the pulse while in first place.
    /// </summary>
    private float time;
    private int lastLap;
    /// <summary>
    /// Captured in Start before any punch. It is restored before every new punch so that punches do
    /// not build on one another.
    /// </summary>
    private Vector3 originalPosScale;

    private PositionTracker tracker;
    private Vehicle vehicle;

    /* ---PUBLIC- EXPOSED UNITY FUNCTIONS --- */

    private void Start() {
        // Read before layout and tracker setup, while the label still has its scene scale.
        originalPosScale = position.transform.localScale;
        vehicle = this.Find<StartingLine>().controllers[playerId];
        LayoutHUDToPlayerScreen();

        // Layout runs before this lookup, so a missing tracker only fails after the widgets have
        // been rearranged. The component is then destroyed before the exception is thrown.
        tracker = this.Find<PositionTracker>();
        if(!tracker) {
            DestroyImmediate(this);
            throw new MissingReferenceException("Must have a position tracker in the scene.");
        }
        tracker.FinishedRace += OnFinishedRace;
        tracker.WrongWay += OnWrongWay;
        tracker.FinishedLap += OnFinishLap;

        StartCoroutine(CountDown());

        // A large value together with lastPositionHeld = -1 makes the UpdatePlayerPosition call
        // below pass its 0.85 s gate and write the label at once.
        time = 1000;
        lastPositionHeld = -1;
        UpdatePlayerPosition();
        // The gold colour is set right away for a first-place start, because the FadePosToGold
        // coroutine only blends toward gold over a few frames.
        if(tracker.GetPosition(playerId) == 1) {
            position.color = Prefs.GOLD; //Init to gold if first.
        }
    }

    /// <summary>
    /// Counts down from 3.
    /// </summary>
    private IEnumerator CountDown() {
        // Time advances only while not paused, so pausing freezes the count.
        float countdownTime = 0;
        int lastInteger = 0;
        do {
            while(IsPaused) {
                yield return null;
            }

            countdownTime += Time.deltaTime;
            // The whole seconds remaining. For example, if COUNTDOWN_IN_SECONDS were 3, t = 0.2
            // gives 3, t = 1.5 gives 2 and t = 3.1 gives 0, which shows the go message.
            int integer = Prefs.COUNTDOWN_IN_SECONDS - Mathf.FloorToInt(countdownTime);

            //Update only if the number has changed
            if(integer != lastInteger) {
                //Show a number or go signal if the countdown <= 0
                if(integer > 0) {
                    countdown.text = integer.ToString();
                }
                else {
                    countdown.text = LocalisationUtility.GetLabel(LabelID.GoMessage);
                    // Fades the go message to zero alpha over one second.
                    TweenAlpha.Begin(countdown.gameObject, 1, 0);
                }
                // lastInteger starts at 0, so the first frame with a positive number counts as a
                // change and is shown and punched.
                countdown.gameObject.PunchScale(Vector3.one * 150, 0.75f);
                lastInteger = integer;
            }
            // The loop ends after 4 s of unpaused time, whatever the countdown constant is, and
            // then the label is hidden.
            yield return null;
        } while(countdownTime <= 4);

        //Countdown is done.
        countdown.gameObject.SetActive(false);
    }

    /// <summary>
    /// The tracker can be missing when Start destroyed this component before subscribing. The music
    /// override is reset in case this HUD is destroyed in the middle of a fade.
    /// </summary>
    private void OnDestroy() {
        if(tracker) {
            tracker.FinishedLap -= OnFinishLap;
            tracker.FinishedRace -= OnFinishedRace;
            tracker.WrongWay -= OnWrongWay;
        }
        VolumeController.musicVolumeOverride = 1f;
    }

    /// <summary>
    /// Lay out the HUD into its quadrant using the number of active local players.
    /// </summary>
    private void LayoutHUDToPlayerScreen() {
        // Only Human entries among the first NUM_RACERS players are counted. Their order in this
        // list decides which screen region each HUD takes.
        var data = PersistentData.Sing;

        //Only counting local players, since we're not going to support online split-screen.
        var localPlayerDataItems = new List<PlayerData>();
        for(int i = 0; i < Prefs.NUM_RACERS; i++)
            if(data.players[i].type == PlayerType.Human)
                localPlayerDataItems.Add(data.players[i]);

        //Calculate layout arguments
        var playerCount = isGamepad ? 1 : localPlayerDataItems.Count;
        var playerData = data.players[playerId];

        //Layout bounds
        var uiRoot = transform.root.GetComponent<UIRoot>();
        // A quarter of the UI root's virtual width and height, which is the distance from the
        // screen centre to the centre of a half or quarter. For example, a manualHeight of 720 on
        // a 16:9 screen gives (320, 180, 0).
        Vector3 halfBounds = new Vector3(uiRoot.manualHeight * ((float)Screen.width / (float)Screen.height), uiRoot.manualHeight, 0) * 0.25f;

        //Layout
        switch(playerCount) {
            case 1: { //Full screen
                // With one player, the countdown and finish panel sit at the screen centre, and
                // the widgets move to the top-left, right and top-right pivots.
                countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.zero;
                OffsetToPivots(UIWidget.Pivot.TopLeft, UIWidget.Pivot.Right, UIWidget.Pivot.TopRight);
            }
            break;

            // The first local player takes the top half and the other the bottom half. Fonts
            // shrink and the three anchors are scaled down by the multiplier.
            case 2: { //Either portrait or lansdcape quadrant
                position.font = smallHeaderFont;
                lap.font = smallFont;
                bestlap.font = smallFont;
                timer.font = smallFont;
                powerupAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                positionAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                lapInfoAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                if(playerData == localPlayerDataItems[0]) {
                    // Centres the countdown and finish panel in the top half. The powerup is
                    // pushed up by a full half-screen height, divided by the multiplier the
                    // anchors were just scaled by.
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.up.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopLeft,
                        UIWidget.Pivot.BottomLeft,
                        UIWidget.Pivot.TopRight,
                        powerOffset: Vector3.up * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                } else {
                    // Centres the countdown and finish panel in the bottom half, and the position
                    // label is pushed down by the same scaled amount.
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.down.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopLeft,
                        UIWidget.Pivot.BottomLeft,
                        UIWidget.Pivot.BottomRight,
                        posOffset: Vector3.down * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                }
                break;
            }

            case 3: {
                position.font = smallHeaderFont;
                lap.font = smallFont;
                bestlap.font = smallFont;
                timer.font = smallFont;
                powerupAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                positionAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                lapInfoAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                // The third local player gets the whole bottom half. The first two share the top
                // half as top-left and top-right quarters.
                if(playerData == localPlayerDataItems[2]) { //Bottom half
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.down.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopLeft,
                        UIWidget.Pivot.BottomLeft,
                        UIWidget.Pivot.BottomRight,
                        posOffset: Vector3.down * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                } else if(playerData == localPlayerDataItems[0]) {
                    // Only the two top-quarter players also shrink the countdown, because their
                    // region is a quarter rather than a half.
                    countdown.font = smallHeaderFont;
                    countdown.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.up.ScaleBy(halfBounds)
                        + Vector3.left.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopLeft,
                        UIWidget.Pivot.BottomLeft,
                        UIWidget.Pivot.TopRight,
                        powerOffset: Vector3.up * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER,
                        lapInfoOffset: Vector3.left * halfBounds.x * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                } else {
                    countdown.font = smallHeaderFont;
                    countdown.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.up.ScaleBy(halfBounds)
                        + Vector3.right.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopRight,
                        UIWidget.Pivot.BottomRight,
                        UIWidget.Pivot.TopLeft,
                        powerOffset: Vector3.up * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER,
                        lapInfoOffset: Vector3.right * halfBounds.x * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                }
                break;
            }

            // With four players, everything shrinks, and the quarters go to the local list order:
            // top-left, top-right, bottom-left, bottom-right. Arguments are passed by position as
            // posOffset, powerOffset, lapInfoOffset.
            case 4: {
                position.font = smallHeaderFont;
                lap.font = smallFont;
                bestlap.font = smallFont;
                timer.font = smallFont;
                countdown.font = smallHeaderFont;
                powerupAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                positionAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                lapInfoAnchor.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                countdown.transform.localScale *= Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER;
                if(playerData == localPlayerDataItems[0]) { //Top left
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.up.ScaleBy(halfBounds)
                        + Vector3.left.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopLeft,
                        UIWidget.Pivot.BottomLeft,
                        UIWidget.Pivot.TopRight,
                        Vector3.zero,
                        Vector3.up * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER,
                        Vector3.left * halfBounds.x * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                } else if(playerData == localPlayerDataItems[1]) {
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.up.ScaleBy(halfBounds)
                        + Vector3.right.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopRight,
                        UIWidget.Pivot.BottomRight,
                        UIWidget.Pivot.TopLeft,
                        Vector3.zero,
                        Vector3.up * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER,
                        Vector3.right * halfBounds.x * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                } else if(playerData == localPlayerDataItems[2]) {
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.down.ScaleBy(halfBounds)
                        + Vector3.left.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopLeft,
                        UIWidget.Pivot.BottomLeft,
                        UIWidget.Pivot.BottomRight,
                        Vector3.down * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER,
                        Vector3.zero,
                        Vector3.left * halfBounds.x * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                } else {
                    countdown.transform.localPosition = finishPanel.transform.localPosition = Vector3.down.ScaleBy(halfBounds)
                        + Vector3.right.ScaleBy(halfBounds);
                    OffsetToPivots(
                        UIWidget.Pivot.TopRight,
                        UIWidget.Pivot.BottomRight,
                        UIWidget.Pivot.BottomLeft,
                        Vector3.down * halfBounds.y * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER,
                        Vector3.zero,
                        Vector3.right * halfBounds.x * 2 / Prefs.MULTIPLAYER_HUD_SCALE_DOWN_MULTIPLIER);
                }
                break;
            }

            // Reached with no local human players when isGamepad is false, or with more than four.
            default: //Unsupported number of players
                throw new InvalidOperationException(string.Format("Unsupported number of players: {0}", playerCount));
        }
    }

    /// <summary>
    /// Layout the HUD draw pivots to corner based on the provides draw pivots.
    /// </summary>
    /// <param name="positionPivot">The pivot point for the player position draw pivot.</param>
    /// <param name="lapInfoPivot">The anchor for the lap info draw pivots.</param>
    /// <param name="powerupPivot">The anchor for the powerup draw pivot.</param>
    private void OffsetToPivots(
        UIWidget.Pivot positionPivot,
        UIWidget.Pivot powerupPivot,
        UIWidget.Pivot lapInfoPivot,
        Vector3 posOffset = default(Vector3),
        Vector3 powerOffset = default(Vector3),
        Vector3 lapInfoOffset = default(Vector3)) {

        //Store original positions to keep draw pivots in the same place centered from the anchors
        Vector3 originalPosition = position.transform.localPosition.Abs();
        Vector3 originalPower = powerup.transform.localPosition.Abs();
        Vector3 originalBestLap = bestlap.transform.localPosition.Abs();
        Vector3 originalLap = lap.transform.localPosition.Abs();
        Vector3 originalTimer = timer.transform.localPosition.Abs();

        //Move anchors into the right corners
        positionAnchor.side = positionPivot.ToSide();
        // Call sites pass pivots in the order position, powerup, lap info, which matches these
        // parameters rather than the order of the doc comment.
        powerupAnchor.side = powerupPivot.ToSide();

        //Update UIWidget pivots
        position.pivot = positionPivot;
        powerup.pivot = powerupPivot;
        lapInfoAnchor.side = lapInfoPivot.ToSide();
        // The best lap, timer and lap labels share one pivot and one anchor side, so they move
        // together as a block.
        bestlap.pivot = timer.pivot = lap.pivot = lapInfoPivot;

        //Move pos, power, bestlap, lap, timer to their coordinates again.
        position.transform.localPosition = originalPosition.ScaleBy(-position.pivot.Offset()) + posOffset;
        // Each stored distance is scaled componentwise by the negated offset of the new pivot, and
        // the extra offset for its region is added to it.
        powerup.transform.localPosition = originalPower.ScaleBy(-powerup.pivot.Offset()) + powerOffset;
        // The three lap-info labels receive the same lapInfoOffset, so their spacing within the
        // block is kept.
        bestlap.transform.localPosition = originalBestLap.ScaleBy(-bestlap.pivot.Offset()) + lapInfoOffset;
        lap.transform.localPosition = originalLap.ScaleBy(-lap.pivot.Offset()) + lapInfoOffset;
        timer.transform.localPosition = originalTimer.ScaleBy(-timer.pivot.Offset()) + lapInfoOffset;
    }

    /// <summary>
    /// Called when the player finishes a lap.
    /// </summary>
    /// <param name="e">The player data containing the laps count.</param>
    private void OnFinishLap(object sender, EventArgs<PlayerData> e) {
        //Not the current player, or showing for split screen
        if(e.Value.id != playerId || isGamepad)
            return;

        // The notice fires when the tracker's current lap equals the configured lap count, which
        // means the final lap has just begun.
        var data = PersistentData.Sing;
        if(tracker.GetCurrentLap(e.Value.id) == data.LapCount) {
            //Final lap notification
            countdown.text = LocalisationUtility.GetLabel(LabelID.FinalLap);
            countdown.gameObject.SetActive(true);
            TweenAlpha.Begin(countdown.gameObject, 0, 1);
            countdown.gameObject.PunchScale(Vector3.one * 30, 0.5f);

            // Music fades out over 0.5 s while the tune plays. After one delay the label starts
            // fading out, is hidden after a second delay, and the music fades back in.
            StartCoroutine(FadeOutMusic());
            // Uses the component's legacy audio shortcut, so this object needs an AudioSource.
            audio.PlayOneShot(finalLapTune);
            //Turn off and fade music back in
            this.Invoke(() => {
                TweenAlpha.Begin(countdown.gameObject, 1, 0);
                this.Invoke(() => countdown.gameObject.SetActive(false), 1);
                StartCoroutine(FadeInMusic());
            }, 1);
        }
    }

    /// <summary>
    /// Music controllers are looked up again on each run. Only those with the Music volume type are
    /// changed.
    /// </summary>
    private IEnumerator FadeOutMusic() {
        var music = this.FindMany<VolumeController>()
            .Where(vc => vc.volumeType == VolumeType.Music)
            .ToList();

        float time = 0;
        while(time < 0.5f) {
            time += Time.deltaTime;
            // Falls linearly from 1 to 0 over 0.5 s. For example, t = 0.25 gives 0.5. The override
            // is static, so every music controller reads it on UpdateVolume.
            VolumeController.musicVolumeOverride = 1 - time * 2;
            music.ForEach(m => m.UpdateVolume());
            yield return null;
        }

        // Set to exactly 0 after the loop, because the last frame can overshoot 0.5 s and leave a
        // negative value.
        VolumeController.musicVolumeOverride = 0f;
        music.ForEach(m => m.UpdateVolume());
    }

    private IEnumerator FadeInMusic() {
        var music = this.FindMany<VolumeController>()
            .Where(vc => vc.volumeType == VolumeType.Music)
            .ToList();

        float time = 0;
        while(time < 0.5f) {
            time += Time.deltaTime;
            // Rises linearly from 0 to 1 over 0.5 s, the mirror of FadeOutMusic. It is then set to
            // exactly 1.
            VolumeController.musicVolumeOverride = time * 2;
            music.ForEach(m => m.UpdateVolume());
            yield return null;
        }

        VolumeController.musicVolumeOverride = 1f;
        music.ForEach(m => m.UpdateVolume());
    }

    /// <summary>
    /// Called when the player finished the race.
    /// Show the final position and notification of finish.
    /// </summary>
    /// <param name="e">Supplies the player information</param>
    private void OnFinishedRace(object s, EventArgs<PlayerData> e) {
        // The finish message is shown whether or not isGamepad is set. It stays on screen, because
        // no code here hides it afterwards.
        if(e.Value.id != playerId)
            return;
        playerFinishedRace = true;
        if(e.Value.position == 1) {
            //Win message
            countdown.text = LocalisationUtility.GetLabel(LabelID.WinMessage);
        }
        else {
            //Formatted lose message
            countdown.text = string.Format(LocalisationUtility.GetLabel(LabelID.LoseMessagePrefix), e.Value.position.Ordinal());
        }
        countdown.gameObject.SetActive(true);
        TweenAlpha.Begin(countdown.gameObject, 0, 1);
    }

    /// <summary>
    /// Displays the wrong way message if the given player is this HUD's owner.
    /// </summary>
    /// <param name="e">The player data.</param>
    private void OnWrongWay(object sender, EventArgs<PlayerData> e) {
        // Ignored after finishing, for other players, or while a wrong-way message is already
        // showing.
        if(playerFinishedRace || e.Value.id != playerId || wrongWayDisplayed)
            return;
        wrongWayDisplayed = true;
        countdown.text = LocalisationUtility.GetLabel(LabelID.WrongWayMessage);
        countdown.gameObject.SetActive(true);
        // Fades in instantly, then DisableWrongWayMessage fades it back out.
        TweenAlpha.Begin(countdown.gameObject, 0, 1);
        countdown.gameObject.PunchScale(Vector3.one * 30, 0.75f);
        StartCoroutine(DisableWrongWayMessage());
    }

    private IEnumerator DisableWrongWayMessage() {
        // Waits one frame after the instant fade-in before starting the 0.75 s fade-out. It then
        // waits the same 0.75 s before clearing the guard.
        yield return null;
        TweenAlpha.Begin(countdown.gameObject, 0.75f, 0);
        yield return new WaitForSeconds(0.75f);
        wrongWayDisplayed = false;
        // The label is left visible if the race finished during the fade, so the finish message
        // stays on screen.
        if(!playerFinishedRace) {
            countdown.gameObject.SetActive(false);
        }
    }

    protected override void OnUpdate() {
        // The position is read every frame, even though the label itself only changes after the
        // 0.85 s hold.
        UpdatePlayerPosition(); //Positions have to be updated each frame
        UpdateLapInfo();
        UpdatePowerup();
    }

    private void UpdatePowerup() {
        // The powerup widget is hidden when the vehicle holds no powerup.
        powerup.gameObject.SetActive(vehicle.GetHasPowerup());
        string currentPowerupName = vehicle.GetCurrentItemName();
        int powerupLeft = vehicle.GetPowerupUsesLeft();
        // Items with several uses get a numbered sprite, for example two Cream Pie uses gives "Pie
        // 02". Any item name not listed keeps the previous sprite.
        switch(currentPowerupName) {
            case "Rainbow Ride": {
                powerup.spriteName = "Rainbow";
                break;
            }
            case "Cream Pie": {
                powerup.spriteName = "Pie 0" + powerupLeft;
                break;
            }
            case "Balloon Shield": {
                powerup.spriteName = "Balloon Shield";
                break;
            }
            case "Traffic Cone":
            case "Traffic Cone Air":
            case "Traffic Cone Water": {
                powerup.spriteName = "Cone 0" + powerupLeft;
                break;
            }
            case "Treacle Time": {
                powerup.spriteName = "Clock";
                break;
            }
            case "Speed Boost": {
                powerup.spriteName = "Boost 0" + powerupLeft;
                break;
            }
        }

        // Resets the sprite to its pixel size first, so the rescale below always starts from the
        // sprite's own width and not last frame's scale.
        powerup.MakePixelPerfect();
        //Scale to 150 wide.
        powerup.transform.localScale *= Prefs.POWERUP_SIZE / powerup.transform.localScale.x;
        // The result is then multiplied componentwise by the parent's local scale.
        powerup.transform.localScale = powerup.transform.localScale.ScaleBy(powerup.transform.parent.localScale);
    }

    private void UpdateLapInfo() {
        bestlap.text = LocalisationUtility.GetLabel(LabelID.Best) + ": " + tracker.GetBestLapTime(playerId).GetLapString();
        // The lap shown is capped at LapCount, so a tracker count of 4 with 3 laps reads "3/3"
        // after the finish.
        lap.text = LocalisationUtility.GetLabel(LabelID.Lap) + ": " + Mathf.Min(tracker.laps[playerId], PersistentData.Sing.LapCount) + "/" + PersistentData.Sing.LapCount;

        //Punch the lap label if the player moved into a new lap
        if(lastLap != tracker.laps[playerId]) {
            Vector3 punch = Vector3.one * 30;
            lap.gameObject.PunchScale(punch, 0.75f);
            lastLap = tracker.laps[playerId];
        }
        // Shows the total race time after finishing, and the current lap time before.
        timer.text = playerFinishedRace
            ? LocalisationUtility.GetLabel(LabelID.Total) + ": " + tracker.GetTotalLapTime(playerId).GetLapString()
            : LocalisationUtility.GetLabel(LabelID.Time) + ": " + tracker.GetCurrentLapTime(playerId).GetLapString();
    }

    private void UpdatePlayerPosition() {
        int pos = tracker.GetPosition(playerId);
        time += Time.deltaTime;

        //If we just moved from holding whatever we were already holding into a new position
        if(time > 0.85f && pos != lastPositionHeld) {
            time = 0; //Just presented a new position label to the user, stop oscillating
            //Punch the position label if the player moved into a new position
            Vector3 punch = Vector3.one * Prefs.PLAYER_POS_BOUNCE;
            // First place gets a zero-sized, zero-length punch, so only lower places bounce. First
            // place pulses through the else branch instead.
            int sign = (pos == 1) ? 0 : 1;
            position.gameObject.transform.localScale = originalPosScale;
            position.gameObject.PunchScale(punch * sign, Prefs.PLAYER_POS_BOUNCE_TIME * sign);

            position.text = pos.Ordinal();
            lastPositionHeld = pos;
            // The fades are stopped by name before a new one starts, so gold and white never blend
            // against each other. Stopping by string only affects coroutines started by string.
            StopCoroutine("FadePosToWhite");
            StopCoroutine("FadePosToGold");
            if(pos == 1)
                StartCoroutine("FadePosToGold");
            else
                StartCoroutine("FadePosToWhite");
        } else if(pos == 1) { //Still holding first, should oscillate
            // The scale follows the original scale plus PLAYER_POS_BOUNCE times |sin(time /
            // PLAYER_POS_BOUNCE_TIME)|. Because time restarts at each position change, the pulse
            // starts from the original scale.
            position.gameObject.ScaleUpdate(originalPosScale + Prefs.PLAYER_POS_BOUNCE * Mathf.Abs(Mathf.Sin(time / Prefs.PLAYER_POS_BOUNCE_TIME)) * Vector3.one, 1.5f);
        }
    }

    private IEnumerator FadePosToGold() {
        // Each frame blends from the current colour toward gold with a weight of time*4, so the
        // weight grows over 0.25 s of unpaused time. Time advances only after each frame's blend.
        float time = 0;
        while(time < 0.25f) {
            while(IsPaused) {
                yield return null;
            }
            position.color = Color.Lerp(position.color, Prefs.GOLD, time * 4);
            yield return null;
            time += Time.deltaTime;
        }
    }

    /// <summary>
    /// Works the same way as FadePosToGold but blends toward white. Pausing holds the blend without
    /// consuming time.
    /// </summary>
    private IEnumerator FadePosToWhite() {
        float time = 0;
        while(time < 0.25f) {
            while(IsPaused) {
                yield return null;
            }
            position.color = Color.Lerp(position.color, Color.white, time * 4);
            yield return null;
            time += Time.deltaTime;
        }
    }
}
