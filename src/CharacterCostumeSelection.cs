/*
 * Shows one player's 3D character preview on the select screen and lets that player cycle costume
 * materials. Its state moves to MaterialSelect on Select and to Complete on Confirm. The character
 * and costume choices live in PersistentData's entry for this player and are read through the
 * Character property. Show rebuilds the model only when the displayed character changes, while
 * UpdateCharacterCostume swaps materials on the current model in place. When every display has
 * confirmed, Confirm advances to NextMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class CharacterCostumeSelection : ModelDisplay {
	public UILabel playerLabel;
	public bool isAdventure;

	public System.Collections.Generic.List<RuntimeAnimatorController> costumeSelectAnims = new System.Collections.Generic.List<RuntimeAnimatorController>();
	public float playerGroupOffset = 35;

	private Character lastDisplayedCharacter;
	private float rightStick = 0;

	protected override Menus NextMenu {
		get {
			return PersistentData.Sing.Mode == Mode.Tournament ? Menus.TourSelect : Menus.TrackSelect;
		}
	}

	/// <summary>
	/// Adventure mode stores its pick in a separate slot from the other modes, so a pick in one
	/// does not overwrite the other.
	/// </summary>
	public Character Character {
		get {
			return PersistentData.Sing.Mode == Mode.Adventure ? PersistentData.Sing.players[player].adventureCharacter : PersistentData.Sing.players[player].playerCharacter;
		}
		set {
			if (PersistentData.Sing.Mode == Mode.Adventure) PersistentData.Sing.players[player].adventureCharacter = value;
			else PersistentData.Sing.players[player].playerCharacter = value;
		}
	}

	void Start () {
		Init();

		// A value no character uses, so the first Show below never matches it and always builds a
		// model.
		lastDisplayedCharacter = (Character)(-1);
		Show(Character);
		ShowArrows();

		var d = PersistentData.Sing;

		// Show draws the avatar 1.5x larger in this case, so the arrows move out 20 units and the
		// drop shadow widens to match.
		if (d.HumanPlayers.Count == 1 && d.Mode != Mode.Adventure) {
			leftArrow.transform.localPosition += Vector3.left * 20;
			rightArrow.transform.localPosition += Vector3.right * 20;
			dropShadow.transform.localScale = dropShadow.transform.localScale.ScaleBy(1.5f, 1.0f, 1.0f);
		}

		// Only player 0 keeps key navigation and colliders on the arrows; other players drive them
		// through OnKey.
		if (player != 0) {
			Destroy(leftArrow.GetComponent<UIButtonKeys>());
			Destroy(rightArrow.GetComponent<UIButtonKeys>());
			Destroy(leftArrow.collider);
			Destroy(rightArrow.collider);
		}
	}

	public void NextCostume() {
		var costumes = PersistentData.Sing.players [player].avatarMaterials;
		costumes [Character]++;
		UpdateCharacterCostume (Character, currentModel, -1);
	}

	public void PreviousCostume() {
		var costumes = PersistentData.Sing.players [player].avatarMaterials;
		costumes [Character]--;
		// Wraps below zero to 2: index 0 steps to -1 and becomes 2.
		if (costumes [Character] < 0)
			costumes [Character] = 2;
		UpdateCharacterCostume (Character, currentModel, -1);
	}

	public void Select(Character selected) {
		Character = selected;
		// Set before Show, which then ignores its argument and displays the stored Character.
		state = MenuState.MaterialSelect;

		Show(Character);
		ShowArrows();

		var animator = currentModel.GetComponentInChildren<Animator>();
		// Selected is cleared again after 0.1 seconds, giving the animator a short pulse rather
		// than a held flag.
		animator.SetBool("Selected", true);

		this.Invoke(() => animator.SetBool("Selected", false), .1f);

		this.Find<MultiInputController>().SetSelection(player);
    }

	public void Confirm() {
		this.Find<MultiInputController>().SetSelection(player);
		state = MenuState.Complete;

		HideArrows();

		var d = PersistentData.Sing;

		var displays = this.FindMany<CharacterCostumeSelection>().ToList();
		d.GetComponent<Flurry>().LogEvent("Character selected: " + displays[0].Character.ToString());

		// State was set to Complete first so this display counts; the menu advances only once
		// every display has confirmed.
		if (displays.All(c => c.state == MenuState.Complete))	{
			displays.ForEach(c => c.DisposePlayerIndicator());
			PersistentData.Sing.Menu = NextMenu;
		}
	}

	internal override void InstantiatePlayerIndicator(IEnumerable<ModelDisplay> displays) {
		var displayList = displays.Cast<CharacterCostumeSelection>();

		DisposePlayerIndicator();

		var charButton = this.FindMany<CharacterOption>().FirstOrDefault(c => c.character == Character);

		if (!charButton) {
			return;
		}

		var selections = displayList.ToList();
		selections.Sort((p1, p2) => {
			if (p1.player != p2.player) return p1.player < p2.player ? -1 : 1;
			return 0;
		});

		// Counts the displays from this player onward that share its character, itself included.
		// With players 0, 1 and 2 on one character they get 3, 2 and 1, so lower-numbered players
		// sit farther out.
		int pos = selections.SkipWhile(p => p.player != player).Count(p => p.Character == Character);

		// Characters whose enum value is above 4 get the indicator below the button, the rest
		// above.
		float side = (int)Character > 4 ? -1 : 1;

		var barPosition = indicatorBar.transform.localPosition;
		indicatorBar.transform.localPosition = Vector3.zero;

		playerIndicatorInstance = indicator.InstantiateToParentLocal(transform);
		playerIndicatorInstance.transform.position = charButton.transform.position;
		playerIndicatorInstance.transform.parent = charButton.transform;
		// Half the background's height plus 16 units per stacked indicator: a height of 60 with
		// pos 2 gives 30 + 32 = 62 units.
		playerIndicatorInstance.transform.localPosition =
			(charButton.background.transform.localScale.y * .5f + 16.0f * pos) * Vector3.up * side;
		indicatorBar.transform.localPosition = barPosition;
	}

	public void Show(Character character, int costume = -1) {
		UpdateIconArrangement();

		// After a pick, hovering other choices leaves the preview on the stored Character.
		if (state == MenuState.MaterialSelect || state == MenuState.Complete) {
			character = Character;
		}

		if (character == lastDisplayedCharacter)
			return;

		var rotation = Quaternion.identity;

		//dispose of any previous model
		if (currentModel) {
			rotation = currentModel.transform.localRotation;
			Destroy(currentModel);
		}

		var d = PersistentData.Sing;

		var avatar = d.GetUIAvatar(character).InstantiateToParentLocal(modelContainer.transform);
		avatar.GetComponentsInChildren<Transform>().ForEach(t => t.gameObject.layer = LayerMask.NameToLayer("Menu"));
		avatar.transform.localRotation = rotation;

		if (d.HumanPlayers.Count == 1 && d.Mode != Mode.Adventure) {
			avatar.transform.localScale *= 1.5f;
		}

		var animator = avatar.GetComponentInChildren<Animator>();
		animator.applyRootMotion = false;
		// Indexed by enum value, so the list needs one controller per character in enum order.
		animator.runtimeAnimatorController = costumeSelectAnims[(int)character];

		UpdateCharacterCostume (character, avatar, costume);

		if (playerLabel)
			playerLabel.text = LocalisationUtility.GetCharacterName(character);

		currentModel = avatar;

		lastDisplayedCharacter = character;
	}

	private void UpdateCharacterCostume(Character character, GameObject charModel, int costume) {
		var d = PersistentData.Sing;

		// Instantiate copies the material, so the shader and tint changes below leave the shared
		// asset alone. A costume of -1 means the stored index.
		var material = (Material)Instantiate(d.GetAvatarMaterial(character, costume == -1 ? d.players[player].avatarMaterials[character] : costume));
		material.shader = Shader.Find("Diffuse");
		material.SetColor("_Color", new Color(.3921568f, .3921568f, .3921568f));

		charModel.GetComponentsInChildren<Renderer>().ForEach(r => r.useLightProbes = true);

		charModel.GetComponentsInChildren<Renderer>().ForEach(r => r.material = material);
	}

	// Update is called once per frame
	void Update () {
		if (!currentModel)
			return;

		// Each frame this becomes half of (previous minus stick). A held value of 1 gives 0, -0.5,
		// -0.75 and settles at -1, which is a spin of 360 degrees a second.
		rightStick += -InputManager.GetAlternateHorizontalAxis((uint)player);
		rightStick *= 0.5f;
		currentModel.transform.Rotate(Vector3.up, Time.deltaTime * rightStick * 360);

		// Near rest, the model eases back toward facing forward.
		if (Mathf.Abs(rightStick) < 0.1f) {
			currentModel.transform.localRotation = Quaternion.Slerp(currentModel.transform.localRotation, Quaternion.identity, Time.deltaTime);
		}
	}

	void OnKey(KeyCode key) {
		if (key == KeyCode.RightArrow) {
			NextCostume();
			// Mirrors the key press on the arrow widget with a click and a 0.1 second hover.
			rightArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			rightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
			this.Invoke(() => rightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), .1f);
		}
		else if (key == KeyCode.LeftArrow) {
			PreviousCostume();
			leftArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			leftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
			this.Invoke(() => leftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), .1f);
		}
	}
}
