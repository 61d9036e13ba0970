/// <summary>
/// Results panel shown after a mission: showing it focuses the continue button, and Continue
/// returns to mission selection.
/// </summary>
public sealed class MissionResults : IngameMenuPanel
{
    public UIButtonKeys continueButton;

    public override IngameMenus MenuType { get { return IngameMenus.MissionResults; } }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = continueButton.gameObject;
    }

    private void Continue()
    {
        PersistentData.Sing.Menu = Menus.MissionSelect;
    }
}
