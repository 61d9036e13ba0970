/*
 * Drives the front-end menus. It listens for menu changes and saves on PersistentData and swaps
 * MenuPanel instances under the anchor with slide animations. It also manages the back tab, the
 * background fades, the track preview and the save indicator. The static MenuHistory stack
 * outlives the controller, so navigation history carries across scene reloads. Comparing the stack
 * size with lastMenuCount tells whether a switch went forward or back, which sets the slide
 * direction. Choosing the Game menu instead starts loading the first selected track and destroys
 * the controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public sealed class MenuController : MonoBehaviour
{
	/// <summary>
	/// The top of the stack is the current menu; Back pops it.
	/// </summary>
	public static readonly Stack<Menus> MenuHistory = new Stack<Menus>();
	private static readonly Vector2 WallpaperAngleAffector = new Vector2(-1, 1);
	private MenuPanel currentMenuInstance;
	public AudioClip navigateForward;
	public AudioClip navigateBackward;
	public List<MenuPanel> menus;
	public GameObject saveTitle;
	public GameObject saveSprite;
	public GameObject backTab;
	public GameObject backBar;
	public GameObject backNav;
	public UILabel backLabel;
	public GameObject anchor;
	public UISprite trackPreview;
	public UILabel title;
	public UITexture mainMenuBackground;
	public UITexture wallpaper;
	public GameObject shopButton;
	public float wallpaperScrollSpeed;

	public GameObject endOfRacePlacement;

	private Action go;
	private float timeout;
	private Material wallpaperMat;
	/// <summary>
	/// History size after the previous switch; its difference from the current size gives the slide
	/// direction.
	/// </summary>
	private int lastMenuCount;
	private bool backWasDownLastFrame;
	private bool backHidden;

	public static bool didCompleteTrack = false;

	public static Menus LastMenu {
		// A Stack enumerates from the top, so this is the most recently pushed menu; it throws
		// when the stack is empty.
		get { return MenuHistory.First(); }
	}

	private void Start()
	{
		PersistentData persist = PersistentData.Sing;
		persist.MenuChanged += this.SwitchMenu;
		// Any() is checked first because LastMenu throws on an empty history; the backgrounds are
		// set instantly here and then faded by SwitchMenu.
		bool isMainMenu = !MenuHistory.Any() || (MenuController.LastMenu & Menus.MainMenu) > 0;
		this.wallpaper.alpha = isMainMenu ? 0 : 1;
		this.mainMenuBackground.alpha = isMainMenu ? 1 : 0;
		this.SwitchMenu(persist.Menu);
		// A duration of 0 hides the save indicator at once.
		TweenAlpha.Begin(this.saveSprite, 0, 0);
		TweenAlpha.Begin(this.saveTitle, 0, 0);
		// Subscribed before Save is called, so a Saved event raised by that call shows the
		// indicator.
		PersistentData.Sing.Saved += this.OnSave;
		PersistentData.Sing.Save();

		ShowPlayHavenIfCompletedTrack();
	}

	private void ShowPlayHavenIfCompletedTrack()
	{
		// Only clears the flag.
		if(MenuController.didCompleteTrack)
		{
			MenuController.didCompleteTrack = false;
		}
	}

	private void OnSave(object sender, EventArgs e)
	{
		this.StartCoroutine(this.ShowSaveIndicator());
	}

	private IEnumerator ShowSaveIndicator()
	{
		TweenAlpha.Begin(this.saveSprite, 1, 1);
		TweenAlpha.Begin(this.saveTitle, 1, 1);

		// Removing leftover iTween components restarts the spin instead of stacking it on one that
		// is still running.
		iTween.Stop(this.saveSprite);
		this.saveSprite.GetComponents<iTween>().ForEach(DestroyImmediate);
		this.saveSprite.RotateBy(Vector3.forward*-3, 3, 0, EaseType.linear);

		yield return new WaitForSeconds(1);

		TweenAlpha.Begin(this.saveSprite, 1, 0);
		TweenAlpha.Begin(this.saveTitle, 1, 0);
	}

	private void SwitchMenu(object sender, MenuEvent e)
	{
		this.SwitchMenu(e.Menu);
	}

	private void SwitchMenu(Menus menuType)
	{
		PersistentData persistentData = PersistentData.Sing;
		this.backHidden = false;
		// The shop button appears only while credit is below the total cost of purchasable items
		// and the menu is none of EncryptedPacks, Generated or Loaded.
		this.shopButton.SetActive(persistentData.purchases.Credit < persistentData.purchases.TotalPurchasableCost &&
									(menuType & (Menus.EncryptedPacks | Menus.Generated | Menus.Loaded)) == 0);

		if (menuType == Menus.Game)
		{
			// Adventure mode opens with the instructions panel and every other mode with the intro
			// panel; the first selected track, where First throws if there is none, sets the
			// vehicle mode and the scene to load.
			if (persistentData.Mode == Mode.Adventure) persistentData.IngameMenu = IngameMenus.Instructions;
			else persistentData.IngameMenu = IngameMenus.Intro;
			Track track = persistentData.selectedTracks.First();
			persistentData.VehicleMode = track.mode;
			LoadScreen.Load(track.name);
			this.audio.PlayOneShot(this.navigateForward);
			Destroy(this.gameObject);
			return;
		}

		var menuShowing = 0f;
		if ((menuType & Menus.MainMenu) > 0) menuShowing = 1f;
		TweenAlpha.Begin (this.mainMenuBackground.gameObject, 0.5f, menuShowing);
		TweenAlpha.Begin (this.wallpaper.gameObject, 0.5f, 1 - menuShowing);

		var trackPreviewAlpha = (menuType & (Menus.Tracks | Menus.Quickrace | Menus.TrackInfo | Menus.Storybook)) > 0 ? 1 : 0;
		TweenAlpha.Begin(this.trackPreview.gameObject, 0.5f, trackPreviewAlpha);
		if (trackPreviewAlpha == 1 && persistentData.selectedTracks.Count > 0)
		{
			// Track 3, for example, shows the sprite TP3.
			this.trackPreview.spriteName = "TP" + persistentData.CurrentTrack.trackNumber;
		}

		// get the current instance...
		MenuPanel current = this.FindMany<MenuPanel>().FirstOrDefault(m => m.MenuType == menuType);

		// ... and hide it
		if (currentMenuInstance && currentMenuInstance != current)
		{
			// History has not been pushed yet at this point. Going forward gives 0, which
			// MenuPanel.Hide turns into -1, a slide to the left. After Back has popped one entry,
			// lastMenuCount 3 and count 2 give 1, a slide to the right.
			currentMenuInstance.Hide(this.lastMenuCount - MenuHistory.Count);

			UICamera.selectedObject = null;
		}

		// get the desired base menu
		MenuPanel newMenu;
		try
		{
			// Prefabs match by flag overlap; zero matches or more than one make Single throw, and
			// the exception is replaced by one with a clearer message.
			newMenu = this.menus.Single(m => (m.MenuType & menuType) > 0);
		}
		catch
		{
			throw new InvalidOperationException("Exactly one Menu with the type " + menuType +
												" must be referenced in the menus collection.");
		}

		// if the current menu doesn't exist, ...
		if (current == null)
		{
			// offset the menu as it slides off screen
			int delta = MenuHistory.Count - this.lastMenuCount;
			// Going forward, the push has not happened yet, so delta is 0 and becomes 1 and the
			// new panel starts one offset to the right; after Back it is -1 and the panel starts
			// to the left.
			if (delta == 0)
				delta = 1;

			// ... instantiate the menu ...
			current = newMenu.InstantiateToParentLocal(this.anchor.transform);

			// ... and adjust it so that it slides in nicely
			if (currentMenuInstance != null)
			{
				// Keeps y and z and sets x to the signed offset, from which MenuPanel.Show slides
				// the panel to x = 0; the very first panel gets no offset.
				current.transform.localPosition = current.transform.localPosition.ScaleBy(0, 1, 1) + Prefs.MENU_SWITCH_OFFSET * delta * Vector3.right;
			}
		}

		// ... while making the current one the new current one.
		currentMenuInstance = current;

		// save menu history
		if (MenuHistory.Count < 1 || MenuHistory.First() != persistentData.Menu)
			MenuHistory.Push(menuType);

		// initialise the menu and play the animation
		currentMenuInstance.Init(this);
		// The push above only happens when the top differs from PersistentData.Menu, so after
		// Back, where the top already equals the menu, history does not grow again; delta here is
		// 1 after a forward push and -1 after Back.
		currentMenuInstance.Show(MenuHistory.Count - this.lastMenuCount);

		// update the back sprite
		this.UpdateBackInfo();

		// store the last menu count so the animation is off sync when the back actions are activated
		this.lastMenuCount = MenuHistory.Count;

		this.audio.PlayOneShot(this.navigateForward);
		// Cached for the scrolling in Update.
		this.wallpaperMat = this.wallpaper.material;
	}

	public void HideBack()
	{
		this.backHidden = true;
		this.UpdateBackInfo();
	}

	public void ShowBack()
	{
		this.backHidden = false;
		this.UpdateBackInfo();
	}

	private void UpdateBackInfo()
	{
		// The back controls stay at x = 0 while there is somewhere to go back to and they are not
		// hidden; otherwise they slide to x = -500 over 0.5 s.
		var dismissedByDefault = MenuHistory.Count > 1 && !this.backHidden ? 0 : -1;
		this.backNav.gameObject.MoveTo(this.backNav.transform.localPosition.ScaleBy(0, 1, 1) + (500 * dismissedByDefault) * Vector3.right, 0.5f, 0f);
		this.backBar.gameObject.MoveTo(this.backBar.transform.localPosition.ScaleBy(0, 1, 1) + (500 * dismissedByDefault) * Vector3.right, 0.5f, 0f);
		this.backTab.gameObject.MoveTo(this.backTab.transform.localPosition.ScaleBy(0, 1, 1) + (500 * dismissedByDefault) * Vector3.right, 0.5f, 0f);
	}

	public void SetTitle(string titleName)
	{
		this.title.text = titleName;
	}

	private void OpenShop()
	{
		PersistentData.Sing.Menu = Menus.PurchaseItem;
	}

	private void NavBack()
	{
		MenuController.Back();
	}

	public static void Back()
	{
		while (MenuHistory.Count > 1 && MenuHistory.First() == PersistentData.Sing.Menu) MenuHistory.Pop();
		// The loop above drops every top entry equal to the current menu but keeps at least one.
		// With Tracks on top, ModeSelect below and Menu = Tracks, it pops Tracks and moves to
		// ModeSelect. A history of one entry returns to that same menu.
		PersistentData.Sing.Menu = MenuHistory.First();

		// play back animation
		var controller = (MenuController) FindObjectOfType(typeof (MenuController));
		// Back is static, so the sound plays through whichever controller is in the scene, if
		// there is one.
		if (controller) { controller.audio.PlayOneShot(controller.navigateBackward); }

	}

	void Update()
	{
		// The offset grows with time along (-1, 1), scrolling the wallpaper diagonally.
		this.wallpaperMat.mainTextureOffset = MenuController.WallpaperAngleAffector*Time.time*
		                                      this.wallpaperScrollSpeed;
	}

	void OnDestroy()
	{
		// Checked because the PersistentData instance may already be destroyed when this runs.
		if (PersistentData.Sing)
		{
			PersistentData.Sing.MenuChanged -= this.SwitchMenu;
			PersistentData.Sing.Saved -= this.OnSave;
		}
	}
}
