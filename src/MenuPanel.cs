/*
 * Base class for menu screens. MenuController calls Init and then Show, which slides a panel to x
 * = 0. Hide slides the panel away by a multiple of MENU_SWITCH_OFFSET and destroys it once the 0.5
 * s tween has finished.
 */
using System.Collections;
using UnityEngine;

public abstract class MenuPanel : MonoBehaviour
{
	// Set by MenuController, give reciprocal link between panel and controller.
	public MenuController controller;

	public abstract Menus MenuType { get; }

	public void Init(MenuController mController)
	{
		this.controller = mController;
	}

	public virtual void Show(int delta)
	{
		// Running tweens are stopped and their components removed so the new move does not fight
		// an earlier one.
		iTween.Stop(this.gameObject);
		this.GetComponents<iTween>().ForEach(DestroyImmediate);
		this.gameObject.MoveTo(gameObject.transform.localPosition.ScaleBy(0, 1, 1), 0.5f, 0f);

		// Cancels a pending destroy, so a panel hidden and shown again within 0.5 s survives;
		// delta is not used here.
		this.StopCoroutine("DestroyAfterWait");

		// update audio volumes
		gameObject.GetComponentsInChildren<UIButtonSound>().ForEach(s => s.volume = PersistentData.Sing.players[0].uiVolume);

		// Needs the controller set by Init beforehand.
		this.controller.SetTitle(LocalisationUtility.GetMenuPanelName(PersistentData.Sing.Menu));

	}

	public virtual void Hide(int delta)
	{
		// A delta of zero slides the panel left by one offset.
		if (delta == 0) delta = -1;
		iTween.Stop(this.gameObject);
		this.GetComponents<iTween>().ForEach(DestroyImmediate);
		this.gameObject.MoveTo(Prefs.MENU_SWITCH_OFFSET*delta*Vector3.right, 0.5f, 0f);

		this.StartCoroutine("DestroyAfterWait");
	}

	private IEnumerator DestroyAfterWait()
	{
		yield return new WaitForSeconds(0.5f);
		DestroyImmediate(this.gameObject);
	}

	public virtual void Back()
	{
		MenuController.Back();
	}
}
