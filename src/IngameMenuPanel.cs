/*
 * Base for the panels the controller builds. Show slides a panel in, sets the title and button
 * volumes; Hide slides it off by a signed multiple of the switch offset and destroys it half a
 * second later.
 */
using System.Collections;
using UnityEngine;

public abstract class IngameMenuPanel : MonoBehaviour {
  public abstract IngameMenus MenuType { get; }

  protected IngameMenuController controller;

  public void Init(IngameMenuController mController) {
    controller = mController;
  }

  public virtual void Show(int delta) {
    iTween.Stop(gameObject);
    gameObject.GetComponents<iTween>().ForEach(DestroyImmediate);

    gameObject.MoveTo(transform.localPosition.ScaleBy(0, 1, 1), 0.5f, 0);
    // Cancels pending destruction, so a panel hidden and shown again within half a second
    // survives.
    StopCoroutine("DestroyAfterWait");

    gameObject.GetComponentsInChildren<UIButtonSound>().ForEach(s => s.volume = PersistentData.Sing.players[0].uiVolume);

    controller.SetTitle(LocalisationUtility.GetIngameMenuPanelName(PersistentData.Sing.IngameMenu));
  }

  public virtual void Hide(int delta) {
    // A delta of 0 becomes -1, so a plain forward switch sends the old panel left.
    if (delta == 0) {
      delta = -1;
    }
    iTween.Stop(gameObject);
    gameObject.GetComponents<iTween>().ForEach(DestroyImmediate);

    gameObject.MoveTo(Vector3.right * delta * Prefs.MENU_SWITCH_OFFSET, 0.5f, 0);
    StartCoroutine("DestroyAfterWait");
  }

  IEnumerator DestroyAfterWait() {
    yield return new WaitForSeconds(0.5f);

    DestroyImmediate(gameObject);
  }

  public virtual void Back() {
    IngameMenuController.Back();
  }
}
