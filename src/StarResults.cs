/*
 * Fills the end-of-track star results panel. On Start it marks the track complete and asks
 * UnlockUtility for the star rating. It then lays out one star sprite per earned star, centred on
 * the panel, and writes a localised summary. Show focuses the continue button, and Continue leaves
 * the level for the menu that matches the current Mode.
 */
using System.Text;
using UnityEngine;

public sealed class StarResults : IngameMenuPanel
{
    public UISprite starPrefab;
    public UILabel info;
    public UILabel header;
    public GameObject continueButton;

    /// <summary>
    /// The panel answers for the bitwise union of both in-game menu values.
    /// </summary>
    public override IngameMenus MenuType { get { return IngameMenus.MissionResults | IngameMenus.StarResults; } }

    public float starSpacing = 150;

    void Start()
    {
        MenuController.didCompleteTrack = true;
        var stars = UnlockUtility.DetermineStarRating();

        // Show star(s) and output star strings in info

        header.text = LocalisationUtility.GetLabel(LabelID.WellDone);
        for (int i = 0; i < stars; i++)
        {
            // Centres the row on x = 0: with 3 stars and spacing 150, i = 0, 1, 2 gives -150, 0,
            // 150, and 2 stars give -75, 75.
            var starX = (i - 0.5f * (stars - 1)) * starSpacing;
            var s = starPrefab.InstantiateToParentLocal(this.transform);
            s.transform.SetX(starX, Space.Self);
        }

        var sb = new StringBuilder();

        if (stars > 0)
        {
            // StarsEarned is a format string taking the count and the singular or plural word,
            // chosen by stars > 1.
            sb.AppendLine(string.Format(LocalisationUtility.GetLabel(LabelID.StarsEarned), stars, (stars > 1) ? LocalisationUtility.GetLabel(LabelID.Stars) : LocalisationUtility.GetLabel(LabelID.Star)));
        }
        else
        {
            sb.AppendLine(LocalisationUtility.GetLabel(LabelID.NoStars));
            // With no stars drawn, the header is raised 60 units and its text is replaced.
            header.transform.localPosition += Vector3.up*60;
            header.text = LocalisationUtility.GetLabel(LabelID.BetterLuck);
        }

        info.text = sb.ToString();
    }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = continueButton;
    }

    void Continue()
    {
        var pd = PersistentData.Sing;
        // Modes other than Tournament and Adventure do nothing here.
        if (pd.Mode == Mode.Tournament)
        {
            GameUtility.FinishLevelAndGoBackToMenu(Menus.ModeSelect);
        }
        else if (pd.Mode == Mode.Adventure)
        {
            GameUtility.FinishLevelAndGoBackToMenu(Menus.MissionSelect);
        }
    }
}
