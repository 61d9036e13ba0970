/*
 * Represents one tour choice in the tour select menu. Its locked flag comes from UnlockUtility in
 * Awake; Display dims a locked option and shows a cost, and every refresh re-marks which
 * TourOption is selected. Clicking a locked option opens the purchase confirmation. Clicking an
 * unlocked one stores its tour as PersistentData's Tour and starts a coroutine that cross-fades
 * TourSelect's shared track preview sprite through that tour's four tracks. Each click first
 * cleans up the preview coroutines and clone of every option, so only the clicked option is left
 * cycling.
 */
using System.Collections;
using UnityEngine;

public sealed class TourOption : MonoBehaviour
{
    public bool locked;
    public UISprite background;
    public UISprite foreground;
    public UISprite selected;
    public UISprite lockSymbol;
    public UILabel costLabel;
    public Tour tour;

    private TourSelect tourSelect;
    /// <summary>
    /// Holds the latest temporary sprite used for a cross-fade; it is alive only while a
    /// FadeOutPreview is mid-fade.
    /// </summary>
    private UISprite previewClone;

    void Awake()
    {
        // The Tour value cast to int is the lock index, the same index OnClick hands to the
        // purchase menu.
        locked = UnlockUtility.DetermineTourLock((int)tour);
    }

    void Start()
    {
        foreach (var other in this.FindMany<TourOption>())
        {
            // The marker shows only on an enabled, unlocked option whose tour equals the saved
            // Tour, so a saved tour that is locked shows no marker.
            other.selected.gameObject.SetActive(other.enabled && !other.locked && other.tour == PersistentData.Sing.Tour);
        }

        Display();
    }
    
    public void Unlock()
    {
        locked = false;
        Display();
    }

    public void Lock()
    {
        locked = true;
        Display();
    }

    void Display()
    {
        var uibc = GetComponent<UIButtonColor>();
        
        if (locked)
        {
            foreground.alpha = 0.5f;
            background.alpha = 0.5f;
            lockSymbol.alpha = 1;
            costLabel.alpha = 1;
            // Locked options always show this fixed cost text.
            costLabel.text = "(KC) " + 650u;
            uibc.defaultColor = new Color(uibc.defaultColor.r, uibc.defaultColor.g, uibc.defaultColor.b, 0.5f);
            uibc.enabled = false;
        }
        else
        {
            foreground.alpha = 1;
            background.alpha = 1;
            lockSymbol.alpha = 0;
            costLabel.alpha = 0;
            uibc.defaultColor = new Color(uibc.defaultColor.r, uibc.defaultColor.g, uibc.defaultColor.b, 1);
            uibc.enabled = true;
        }
        
        // Lock state changes can move the marker, so every option is re-marked, not just this one.
        foreach (var other in this.FindMany<TourOption>())
        {
            other.selected.gameObject.SetActive(other.enabled && !other.locked && other.tour == PersistentData.Sing.Tour);
        }
    }

    void OnHover(bool rollOn)
    {
        if (locked || !enabled)
        {
            return;
        }
    }

    void CleanUpPreview()
    {
        // Stop all tours cycling track preview and destroy the preview
        StopAllCoroutines();
        
        // A live clone means a fade was interrupted; copying its sprite and alpha onto the shared
        // preview leaves the preview on the incoming track instead of mid-fade.
        if (previewClone)
        {
            tourSelect.controller.trackPreview.alpha = previewClone.alpha;
            tourSelect.controller.trackPreview.spriteName = previewClone.spriteName;
            Destroy(previewClone.gameObject);
        }
    }
    
    IEnumerator CycleTrackPreviews()
    {
        // TourSelect is looked up once here; FadeOutPreview and CleanUpPreview use it, and a clone
        // only exists after this line has run.
        tourSelect = tourSelect ?? this.Find<TourSelect>();

        // Each pass starts a fade to tracks 1 to 4 of this tour, 3 seconds apart, and loops until
        // StopAllCoroutines in CleanUpPreview ends it.
        while (true)
        {
            var name = "TP" + GetTrackNumber(0);
            StartCoroutine(FadeOutPreview(name));
            yield return new WaitForSeconds(3f);

            name = "TP" + GetTrackNumber(1);
            StartCoroutine(FadeOutPreview(name));
            yield return new WaitForSeconds(3f);

            name = "TP" + GetTrackNumber(2);
            StartCoroutine(FadeOutPreview(name));
            yield return new WaitForSeconds(3f);

            name = "TP" + GetTrackNumber(3);
            StartCoroutine(FadeOutPreview(name));
            yield return new WaitForSeconds(3f);
        }
    }

    IEnumerator FadeOutPreview(string name)
    {
        // If the preview already shows this track, it is only faded back to full alpha.
        if (name == tourSelect.controller.trackPreview.spriteName)
        {
            TweenAlpha.Begin(tourSelect.controller.trackPreview.gameObject, 1f, 1);
            yield break;
        }
        
        previewClone = tourSelect.controller.trackPreview.InstantiateToParentLocal(tourSelect.controller.trackPreview.transform.parent);
        previewClone.spriteName = name;
        // Depth -10 and alpha 0 put the clone behind the preview and invisible before the two 1
        // second tweens cross-fade them.
        previewClone.depth = -10;
        previewClone.alpha = 0;

        TweenAlpha.Begin(tourSelect.controller.trackPreview.gameObject, 1f, 0);
        TweenAlpha.Begin(previewClone.gameObject, 1f, 1);

        // After 2 seconds the clone's track moves onto the shared preview and the clone is
        // destroyed, leaving 1 second before the next fade starts.
        yield return new WaitForSeconds(2);

        tourSelect.controller.trackPreview.spriteName = name;
        tourSelect.controller.trackPreview.alpha = 1;

        Destroy(previewClone.gameObject);

        yield return null;
    }

    int GetTrackNumber(int trackNum)
    {
        var realTrackNumber = 0;
        // Each tour has four tracks: Tour.Two with trackNum 2 gives 2 + 1 + 4 = 7, so the sprite
        // name is TP7; a tour value outside these cases gives 0.
        switch (tour)
        {
            case Tour.One:
                realTrackNumber = trackNum + 1;
                break;
            case Tour.Two:
                realTrackNumber = trackNum + 1 + 4;
                break;
            case Tour.Three:
                realTrackNumber = trackNum + 1 + 8;
                break;
            case Tour.Four:
                realTrackNumber = trackNum + 1 + 12;
                break;
        }

        return realTrackNumber;
    }

    void OnClick()
    {
        if (locked)
        {
            // The tour's int value tells the purchase menu which tour to offer.
            PurchaseMenu.itemIndex = (int)tour;
            PurchaseMenu.mode = PurchaseMode.Tour;
            PersistentData.Sing.Menu = Menus.PurchaseConfirmation;
            return;
        }
        
        PersistentData.Sing.Tour = tour;

        foreach (var other in this.FindMany<TourOption>())
        {
            other.selected.gameObject.SetActive(other.enabled && !other.locked && other.tour == PersistentData.Sing.Tour);
        }

        // Stops the preview cycle of every option, this one included, before a fresh cycle starts
        // here.
        foreach (var other in this.FindMany<TourOption>())
        {
            other.CleanUpPreview();
        }
        
        StartCoroutine("CycleTrackPreviews");
    }

    void OnDestroy()
    {
        // Keeps an interrupted fade from leaving a clone behind or the shared preview half faded.
        CleanUpPreview();
    }
}
