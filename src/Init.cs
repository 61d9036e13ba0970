/*
 * Drives the boot scene. It prepares localisation, keeps the screen awake, sets the frame rate and
 * starts billing, then shows each opening credit texture with its sound. The title screen loads in
 * the background and is held back from activating until the last sound ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Init : MonoBehaviour {
  public float attack = 0.5f;
  public float sustain = 2.0f;
  public float release = 0.5f;
  public List<Texture> openingCredits;
  public GameObject blackout;
  public UITexture display;


  public bool isGamepad;

private AsyncOperation async;

private UIRoot uiRoot;

  void Awake() {
    // Done in Awake so the strings are ready before any Start reads them.
    LocalisationUtility.Init();
  }

  public void Start() {
    uiRoot = this.Find<UIRoot>();
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

    Application.targetFrameRate = Prefs.TARGET_FPS;

    IAP.init("YOUR_BILLING_PUBLIC_KEY");
    StartCoroutine("IntroAnimation");
  }


  IEnumerator IntroAnimation() {
    foreach(Texture tex in openingCredits) {
      display.enabled = true;
      display.mainTexture = tex;
      this.audio.Play();
      // Each texture stays up until one play of the AudioSource clip ends.
      while (this.audio.isPlaying) {
        yield return null;
      }
    }
    display.enabled = false;
    var async = Application.LoadLevelAsync("titleScreen");
// Holding activation lets loading continue while the final credit sound plays out.
async.allowSceneActivation = false;

    while(this.audio.isPlaying) {
      yield return null;
    }
    yield return null;

async.allowSceneActivation = true;
    yield return async;

    blackout.SetActive(false);
    yield return null;
    
    }
}
