/*
 * Main menu panel offering single player, multiplayer with 2, 3 or 4 players, and settings. While
 * the multiplayer option has focus, player 0's left/right menu input sends clicks to the on-screen
 * arrows. The chosen player-count index and the last focused option are static, so they survive
 * the panel being destroyed and recreated. The select methods set each player's type and move
 * PersistentData to the next menu.
 */
using System.Linq;
using UnityEngine;

public sealed class MainMenu : MenuPanel
{
	/// <summary>
	/// Static, so focus returns to the same option when the main menu is shown again.
	/// </summary>
	private static MainMenuOption lastSelected;
	private bool newPress;
	private static int multiPlayerOptionIndex;
	private float horizontalDpad;
	private float verticalDpad;
	private readonly int[] multiplayerOptions = {2, 3, 4};

	public UIAnchor center;
	public GameObject leftArrow;
	public GameObject multiPlayer;
	public UILabel multiplayerLabel;
	public GameObject rightArrow;
	public GameObject singlePlayer;

	public override Menus MenuType
	{
		get { return Menus.MainMenu; }
	}
	
	public override void Show(int delta)
	{
		base.Show(delta);
		this.UpdateMultiplayerLabelText();
		UICamera.selectedObject = lastSelected == MainMenuOption.MultiPlayer ? this.multiPlayer : this.singlePlayer;
		// Resets to one human: the player with id 0 becomes Human and every other player becomes
		// AI.
		PersistentData.Sing.players.ForEach(p => p.type = p.id == 0 ? PlayerType.Human : PlayerType.AI);
	}

	public override void Hide(int delta)
	{
		base.Hide(delta);
		lastSelected = UICamera.selectedObject == multiPlayer
			? MainMenuOption.MultiPlayer
			: MainMenuOption.SinglePlayer;
	}

	void Update()
	{
		if (this.multiPlayer != UICamera.selectedObject) return;
		this.CyclePlayerOnHorizontalInput();
	}

	private void CyclePlayerOnHorizontalInput()
	{
		// Pressing left and right together cancels to 0, which counts as released.
		var horizontalDpad = 0;
		if (InputManager.MenuRight(0)) horizontalDpad++;
		if (InputManager.MenuLeft(0)) horizontalDpad--;

		// newPress gives one click per press: it is cleared when a click fires and set again only
		// on a frame with no horizontal input. It starts false, so a press is ignored until one
		// neutral frame has passed while the multiplayer option has focus.
		if (Mathf.Abs(horizontalDpad) > 0.5f)
		{
			if (this.newPress)
			{
				this.newPress = false;
				if (horizontalDpad < -0.5f)
				{
					this.leftArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					// Hover on, then hover off after 0.1 s, flashes the arrow as if the pointer
					// had passed over it.
					this.leftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
					this.Invoke(() => this.leftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
				}
				else
				{
					this.rightArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					this.rightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
					this.Invoke(() => this.rightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
				}
			}
		}
		else{
			this.newPress = true;
		}
	}

	private void UpdateMultiplayerLabelText()
	{
		// The switch covers every value in multiplayerOptions, and the index only changes through
		// modulo arithmetic, so a label is always set.
		switch (this.multiplayerOptions[MainMenu.multiPlayerOptionIndex])
		{
			case 2:
				this.multiplayerLabel.text = LocalisationUtility.GetLabel(LabelID.TwoPlayers);
				break;
			case 3:
				this.multiplayerLabel.text = LocalisationUtility.GetLabel(LabelID.ThreePlayers);
				break;
			case 4:
				this.multiplayerLabel.text = LocalisationUtility.GetLabel(LabelID.FourPlayers);
				break;
		}
	}

	private void PreviousMultiplayerOption()
	{
		multiPlayerOptionIndex--;
		// From index 0, the decrement gives -1, which becomes 2, the last option; the modulo then
		// leaves values 0 to 2 unchanged.
		if(multiPlayerOptionIndex < 0)
		{
			multiPlayerOptionIndex += multiplayerOptions.Length;

		}
		multiPlayerOptionIndex %= multiplayerOptions.Length;
		this.UpdateMultiplayerLabelText();
	}

	private void NextMultiplayerOption()
	{
		// Index 2 wraps back to 0.
		multiPlayerOptionIndex = (multiPlayerOptionIndex + 1) % this.multiplayerOptions.Length;
		this.UpdateMultiplayerLabelText();
	}

	private void SelectSinglePlayer()
	{
		PersistentData persist = PersistentData.Sing;
		persist.players.ForEach(p => p.type = PlayerType.AI);
		// First() throws on an empty player list.
		persist.players.First().type = PlayerType.Human;
		persist.Menu = Menus.ModeSelect;
	}

	private void SelectMultiplayer()
	{
		PersistentData persist = PersistentData.Sing;
		persist.players.ForEach(p => p.type = PlayerType.AI);
		// Take(n) makes the first n players Human; with fewer than n players, all of them become
		// Human.
		persist.players.Take(this.multiplayerOptions[MainMenu.multiPlayerOptionIndex]).ForEach(p => p.type = PlayerType.Human);
		persist.Menu = Menus.ModeSelect;
	}

	private void SelectSettings()
	{
		PersistentData p = PersistentData.Sing;
		p.Menu = Menus.Settings;
	}

	private enum MainMenuOption
	{
		SinglePlayer,
		MultiPlayer
	}
}
