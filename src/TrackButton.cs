/*
 * Each track button turns its slot and the current tour into a global track number and crossfades
 * the shared track preview to that track's image on hover. In quick play mode, a click adds the
 * track to the selection and moves to vehicle select. Hover, unhover and destroy all go through
 * CleanUpPreview, which stops any running fade and copies the clone's sprite and alpha onto the
 * shared preview. That way only one crossfade runs at a time and no clone is left behind.
 */
using UnityEngine;

public sealed class TrackButton : MonoBehaviour
{
    /// <summary>
    /// Zero-based slot within the current tour. Each tour adds 4 more, so Tour.Three slot 2 gives 2
    /// + 1 + 8 = 11.
    /// </summary>
    public int trackNum;
    private TourSelect tourSelect;
    private UISprite previewClone;

    private void OnClick()
    {
        if (PersistentData.Sing.Mode == Mode.QuickPlay)
        {
            Select();
        }
    }

    private void OnHover(bool rollon)
    {
        if (rollon)
        {
            // Cached on the first hover; FadeOutPreview and CleanUpPreview read the controller
            // through it, so it must be set before either runs.
            tourSelect = tourSelect ?? this.Find<TourSelect>();
            var trackNumber = 0;
            // A tour with no matching case leaves trackNumber at 0, giving sprite "TP0".
            switch (PersistentData.Sing.Tour)
            {
                case Tour.One:
                    trackNumber = trackNum + 1;
                    break;
                case Tour.Two:
                    trackNumber = trackNum + 1 + 4;
                    break;
                case Tour.Three:
                    trackNumber = trackNum + 1 + 8;
                    break;
                case Tour.Four:
                    trackNumber = trackNum + 1 + 12;
                    break;
            }
            string spriteName = "TP" + trackNumber;
            // Stops any fade already running, so a quick sweep across buttons starts from the
            // image the previous fade was heading to.
            CleanUpPreview();
            StartCoroutine(this.FadeOutPreview(spriteName));
        }
        else
        {
            CleanUpPreview();
        }
    }

    private void CleanUpPreview()
    {
        StopAllCoroutines();
        if (previewClone)
        {
            TweenAlpha.Begin(tourSelect.controller.trackPreview.gameObject, 0f, previewClone.alpha);
            tourSelect.controller.trackPreview.spriteName = previewClone.spriteName;
            Destroy(previewClone.gameObject);
        }
    }

    /// <summary>
    /// The real preview fades out while a clone under it, showing the new sprite, fades in over one
    /// second. After two seconds the real preview takes the new sprite at full alpha and the clone
    /// is removed.
    /// </summary>
    private System.Collections.IEnumerator FadeOutPreview(string name)
    {
        // Hovering the track already on show just restores full alpha instead of crossfading.
        if (name == tourSelect.controller.trackPreview.spriteName)
        {
            TweenAlpha.Begin(tourSelect.controller.trackPreview.gameObject, 1f, 1f);
            yield break;
        }
        previewClone = tourSelect.controller.trackPreview.InstantiateToParentLocal(tourSelect.controller.trackPreview.transform.parent);
        previewClone.spriteName = name;
        // Depth -10 keeps the clone drawn behind the fading real preview.
        previewClone.depth = -10;
        previewClone.alpha = 0;
        TweenAlpha.Begin(tourSelect.controller.trackPreview.gameObject, 1f, 0f);
        TweenAlpha.Begin(previewClone.gameObject, 1f, 1f);
        yield return new WaitForSeconds(2);
        tourSelect.controller.trackPreview.spriteName = name;
        tourSelect.controller.trackPreview.alpha = 1f;
        Destroy(previewClone.gameObject);
        yield return null;
    }

    private void Select()
    {
        int trackNumber = 0;
        string name = string.Empty;
        VehicleMode mode = VehicleMode.Land;
        // Looked up fresh here rather than taken from the cached field, so a click works even
        // without a prior hover.
        var tourSelect = this.Find<TourSelect>();

        switch (PersistentData.Sing.Tour)
        {
            case Tour.One:
                mode = tourSelect.tourOneModes[trackNum];
                trackNumber = trackNum + 1;
                // Pads to two digits: track 3 gives "Track 03", track 11 gives "Track 11".
                name = "Track " + (trackNumber < 10 ? "0" : string.Empty) + trackNumber;
                break;
            case Tour.Two:
                mode = tourSelect.tourTwoModes[trackNum];
                trackNumber = trackNum + 1 + 4;
                name = "Track " + (trackNumber < 10 ? "0" : string.Empty) + trackNumber;
                break;
            case Tour.Three:
                mode = tourSelect.tourThreeModes[trackNum];
                trackNumber = trackNum + 1 + 8;
                name = "Track " + (trackNumber < 10 ? "0" : string.Empty) + trackNumber;
                break;
            case Tour.Four:
                mode = tourSelect.tourFourModes[trackNum];
                trackNumber = trackNum + 1 + 12;
                name = "Track " + (trackNumber < 10 ? "0" : string.Empty) + trackNumber;
                break;
        }

        // Appends rather than replaces. VehicleSelect.Show takes its vehicle mode from the first
        // entry in this list.
        PersistentData.Sing.selectedTracks.Add(new Track() { mode = mode, name = name, trackNumber = trackNumber, tour = (int)PersistentData.Sing.Tour });

        if (PersistentData.Sing.Mode == Mode.QuickPlay)
        {
            PersistentData.Sing.Menu = Menus.VehicleSelect;
        }
    }

    /// <summary>
    /// Makes sure a clone caught mid-fade is destroyed and its state copied to the preview when the
    /// button goes away.
    /// </summary>
    private void OnDestroy()
    {
        CleanUpPreview();
    }
}
