/*
 * Drives the in-game menu stack. It listens for changes to PersistentData's IngameMenu, builds the
 * matching panel prefab under the anchor, slides the old panel out and the new one in, and
 * animates the bars and tabs around them. A static stack of visited menus, shared with the static
 * Back method, sets the slide direction: a growing stack means forward and a shrinking one means
 * back. Start caches the resting positions that every later move is offset from, so it must run
 * before any switch. A spinning save indicator fades in whenever the data raises Saved.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (AudioSource))]
public sealed class IngameMenuController : MonoBehaviour {
  private const float DISPERSE_DISTANCE = 100f;
  /// <summary>
  /// Visited menus, with the most recent on top. The stack is static so the static Back can reach
  /// it; it is cleared in Start and on every return to Game.
  /// </summary>
  private static readonly Stack<IngameMenus> MenuHistory = new Stack<IngameMenus>();

  public static IngameMenus LastMenu {
    get {
      // LINQ First enumerates a Stack from the top, so this is the most recently pushed menu; it
      // throws on an empty history.
      return MenuHistory.First();
    }
  }

  /// <summary>
  /// Panel now on screen; null while the game itself is showing.
  /// </summary>
  private IngameMenuPanel currentMenuInstance;
  public AudioClip navigateForward;
  public AudioClip navigateBackward;

  public List<IngameMenuPanel> menus;

  public GameObject saveTitle;
  public GameObject saveSprite;

  public GameObject bottomTab;
  public GameObject topTab;
  public GameObject bottomBar;
  public GameObject topBar;
  public GameObject backNav;
  public UILabel backLabel;

  public GameObject anchor;
  public UILabel title;
  public Camera uiCamera;

  public UISprite background;

  Vector3 bottomTabDefault;
  Vector3 topTabDefault;

  Vector3 bottomBarDefault;
  Vector3 topBarDefault;

  Vector3 titleDefault;

  Vector3 backNavDefault;

  Action go;
  float timeout = 0;
  /// <summary>
  /// History size after the previous switch. Comparing it with the current size tells forward
  /// navigation (grown) from back (shrunk).
  /// </summary>
  int lastMenuCount = 0;
  bool backWasDownLastFrame = false;
  UICamera uiCameraComponent;

  void Start() {
    PersistentData data = PersistentData.Sing;
    MenuHistory.Clear();

    uiCameraComponent = uiCamera.GetComponent<UICamera>();

    // Resting positions are read before the snap below moves the pieces, because every later
    // MoveTo is computed from them.
    bottomTabDefault = bottomTab.transform.localPosition;
    topTabDefault = topTab.transform.localPosition;

    bottomBarDefault = bottomBar.transform.localPosition;
    topBarDefault = topBar.transform.localPosition;

    titleDefault = title.transform.localPosition;
    backNavDefault = backNav.transform.localPosition;

    // In Game or Intro the chrome starts hidden, snapped with zero duration 100 units off-screen
    // (bottom pieces down, top pieces up); the UI camera stays enabled only for Game.
    if (data.IngameMenu == IngameMenus.Game || data.IngameMenu == IngameMenus.Intro) {
      uiCamera.enabled    = data.IngameMenu == IngameMenus.Game;
      background.alpha = 0f;

      bottomBar.MoveTo(bottomBarDefault + Vector3.down * DISPERSE_DISTANCE, 0, 0);
      backNav.MoveTo(backNavDefault + Vector3.down * DISPERSE_DISTANCE, 0, 0);
      bottomTab.MoveTo(bottomTabDefault + Vector3.down * DISPERSE_DISTANCE, 0, 0);

      title.gameObject.MoveTo(titleDefault + Vector3.up * DISPERSE_DISTANCE, 0, 0);
      topBar.MoveTo(topBarDefault + Vector3.up * DISPERSE_DISTANCE, 0, 0);
      topTab.MoveTo(topTabDefault + Vector3.up * DISPERSE_DISTANCE, 0, 0);
    }

    data.IngameMenuChanged += SwitchMenu;
    // Applies the state already current at startup, since the handler only sees later changes.
    SwitchMenu(data.IngameMenu);

    TweenAlpha.Begin(saveSprite, 0f, 0f);
    TweenAlpha.Begin(saveTitle, 0f, 0f);

    PersistentData.Sing.Saved += OnSave;
  }



  void OnSave(object sender, EventArgs e) {
    StartCoroutine(ShowSaveIndicator());
  }

  IEnumerator ShowSaveIndicator() {
    TweenAlpha.Begin(saveSprite, 1f, 1f);
    TweenAlpha.Begin(saveTitle, 1f, 1f);

    // Removing leftover iTween components keeps a second save from stacking another rotation onto
    // one still running.
    iTween.Stop(saveSprite);
    saveSprite.GetComponents<iTween>().ForEach(DestroyImmediate);
    saveSprite.RotateBy(Vector3.forward * -3, 3, 0, EaseType.linear);
    // The indicator stays fully visible for one second, then fades out over one second.
    yield return new WaitForSeconds(1);

    TweenAlpha.Begin(saveSprite, 1f, 0f);
    TweenAlpha.Begin(saveTitle, 1f, 0f);
  }

  void SwitchMenu(object sender, IngameMenuEvent e) {
    SwitchMenu(e.Menu);
  }

  void SwitchMenu(IngameMenus menuType) {
    // The background fades over half a second to 0.5 alpha for menus and to 0 in Game or Intro;
    // the alpha follows the stored menu, not the argument.
    float alpha = (PersistentData.Sing.IngameMenu == IngameMenus.Game || PersistentData.Sing.IngameMenu == IngameMenus.Intro) ? 0f : 0.5f;
    TweenAlpha.Begin(background.gameObject, 0.5f, alpha);
    // Returning to the game clears the history, slides the current panel left (-1) and resets the
    // layout. It cuts UI input at once but switches the camera off only after 0.5 s, so the exit
    // tweens still render.
    if (menuType == IngameMenus.Game) {
      if (currentMenuInstance) {
        lastMenuCount = 0;
        MenuHistory.Clear();

        currentMenuInstance.Hide(-1);
        currentMenuInstance = null;
        UICamera.selectedObject = null;

        UpdatePanelLayout();
      }

      uiCameraComponent.enabled = false;
      StartCoroutine("DisableCameraAfterWait");

      audio.PlayOneShot(navigateForward);

      return;
    }

    // Cancels a camera shutdown still pending from an earlier return to Game; a coroutine started
    // by name can only be stopped by name.
    StopCoroutine("DisableCameraAfterWait");
    uiCameraComponent.enabled = true;

    uiCamera.enabled = true;

    // An existing panel of the requested type is reused only while some panel is current; coming
    // from Game a fresh one is always built.
    IngameMenuPanel newMenuInstance = currentMenuInstance == null ? null : this.FindMany<IngameMenuPanel>().FirstOrDefault(m => m.MenuType == menuType);
    if (currentMenuInstance && currentMenuInstance != newMenuInstance) {
      // History is not yet pushed here. Going forward the difference is 0, which Hide turns into
      // -1 (slide left). After Back popped entries it is positive: lastMenuCount 3 and a count of
      // 2 give 1 (slide right).
      currentMenuInstance.Hide(lastMenuCount - MenuHistory.Count);
      UICamera.selectedObject = null;
    }

    IngameMenuPanel menu;
    try {
      // Picks the prefab whose MenuType flags overlap menuType; zero or several matches make
      // Single throw, rethrown with a clearer message.
      menu = this.menus.Single(m => (m.MenuType & menuType) > (IngameMenus)0);
    } catch {
      throw new InvalidOperationException("Exactly one Menu with the type " + menuType
                                          + " must be referenced in the menus collection.");
    }

    if (newMenuInstance == null) {
      // Side the new panel enters from. After Back, for example, 2 - 3 = -1 places it one offset
      // to the left; forward navigation gives 0, which is forced to 1 so it enters from the right.
      int delta = MenuHistory.Count - lastMenuCount;
      if (delta == 0) {
        delta = 1;
      }

      newMenuInstance = menu.InstantiateToParentLocal(anchor.transform);
      newMenuInstance.transform.localPosition =
        newMenuInstance.transform.localPosition.ScaleBy(0, 1, 1) + (Vector3.right * delta * Prefs.MENU_SWITCH_OFFSET);
    }

    currentMenuInstance = newMenuInstance;

    // Pushes only when the top differs from the stored menu. After Back the top already equals it,
    // so the entry is not duplicated.
    if (MenuHistory.Count < 1 || MenuHistory.First() != PersistentData.Sing.IngameMenu) {
      MenuHistory.Push(menuType);
    }

    // Init must precede Show, because Show sets the title through the controller.
    currentMenuInstance.Init(this);
    currentMenuInstance.Show(MenuHistory.Count - lastMenuCount);

    UpdatePanelLayout();

    // Recorded last, so the next switch compares against this history size.
    lastMenuCount = MenuHistory.Count;

    audio.PlayOneShot(navigateForward);
  }

  IEnumerator DisableCameraAfterWait() {
    yield return new WaitForSeconds(0.5f);

    uiCamera.enabled = false;
  }

  /// <summary>
  /// Instance wrapper that lets the static Back be called on this component.
  /// </summary>
  void NavBack() {
    Back();
  }

  void UpdatePanelLayout() {
    // With at most one history entry there is nothing to go back to, so the back button, bottom
    // bar and bottom tab slide 500 units left. Game and Intro also push the bottom pieces down and
    // the top pieces up by 100.
    int hideBack = MenuHistory.Count > 1 ? 0 : 1;
    int disperse = PersistentData.Sing.IngameMenu == IngameMenus.Game || PersistentData.Sing.IngameMenu == IngameMenus.Intro
              ? 1
              : 0;
    backNav.gameObject.MoveTo(backNavDefault + 500 * hideBack * Vector3.left + DISPERSE_DISTANCE * disperse * Vector3.down, 0.5f, 0);
    bottomBar.gameObject.MoveTo(bottomBarDefault + 500 * hideBack * Vector3.left + DISPERSE_DISTANCE * disperse * Vector3.down, 0.5f,
                                0);
    bottomTab.gameObject.MoveTo(bottomTabDefault + 500 * hideBack * Vector3.left + DISPERSE_DISTANCE * disperse * Vector3.down, 0.5f,
                                0);
    title.gameObject.MoveTo(titleDefault + Vector3.up * disperse * DISPERSE_DISTANCE, 0.5f, 0);
    topBar.MoveTo(topBarDefault + Vector3.up * disperse * DISPERSE_DISTANCE, 0.5f, 0);
    topTab.MoveTo(topTabDefault + Vector3.up * disperse * DISPERSE_DISTANCE, 0.5f, 0);
  }

  public void SetTitle(string titleName) {
    title.text = titleName;
  }

  public static void Back() {
    // Pops top entries equal to the current menu, always keeping one. For example, Settings over
    // Pause with Settings current pops to Pause and stores Pause; a single entry is simply stored
    // again.
    while (MenuHistory.Count > 1 && MenuHistory.First() == PersistentData.Sing.IngameMenu) {
      MenuHistory.Pop();
    }

    PersistentData.Sing.IngameMenu = MenuHistory.First();

    // The back sound plays through whichever controller is in the scene; if none is found, Back is
    // silent.
    IngameMenuController instance = (IngameMenuController)FindObjectOfType(typeof (IngameMenuController));
    if (instance) {
      instance.audio.PlayOneShot(instance.navigateBackward);
    }
  }

  void OnDestroy() {
    // Unsubscribing stops the persistent data from calling into a destroyed controller; the check
    // skips this when PersistentData.Sing is already gone.
    if (PersistentData.Sing) {
      PersistentData.Sing.IngameMenuChanged -= SwitchMenu;
      PersistentData.Sing.Saved -= OnSave;
    }
  }
}
