/*
 * Passes each OnKey message on to target, ignoring targets without a handler.
 */
using UnityEngine;

public sealed class InputRouter : MonoBehaviour {
  public GameObject target;

  void OnKey(KeyCode key) {
    target.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
  }
}
