/*
 * Instructions panel with help for the current track's mission type. It pauses standard behaviours
 * while shown and resumes them when hidden; Continue returns to play by setting the menu to Game.
 */
using UnityEngine;

public sealed class InstructionsMenu: IngameMenuPanel {
  public override IngameMenus MenuType { get { return IngameMenus.Instructions; } }
	  
  PauseController pauseController;
  public UIButtonKeys button;

  public UILabel info;

  void Start() {
    pauseController = this.Find<PauseController>();
    // Shows again now that the PauseController is known; a Show run before Start had nothing to
    // pause.
    Show(0);
  }

  public override void Show(int delta) {
    base.Show(delta);
    
    if(pauseController) {
      pauseController.PauseStandardBehaviours();
    }

    UICamera.selectedObject = button.gameObject;

    info.text = LocalisationUtility.GetAdventureInstructions(PersistentData.Sing.CurrentTrack.missionType);
  }

  public override void Hide(int delta) {
    base.Hide(delta);
    if(pauseController) {
      pauseController.PlayStandardBehaviours();
    }
  }

  void Continue() {
    PersistentData.Sing.IngameMenu = IngameMenus.Game;
  }
}
