/*
 * Hooks the camera's post-render callback with an empty body.
 */
using UnityEngine;
public class IntroCamera : MonoBehaviour {
  private void OnPostRender() {
  }
}
