/*
 * Shared base for the per-player model pickers on selection menus, holding the arrow, confirm and
 * indicator objects and a three-step MenuState. Subclasses call Init to position the player's
 * indicator icon and hide the arrows. Init also has every display of the same concrete type
 * rebuild its player indicator from the full list of such displays. Back returns to model
 * selection and repeats that rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class ModelDisplay : MonoBehaviour
{
    public enum MenuState { ModelSelect, MaterialSelect, Complete }

    public GameObject dropShadow;
    public GameObject indicatorIcon;
    public UISprite indicatorBar;
    public GameObject indicator;
    public GameObject leftArrow;
    public GameObject modelContainer;
    public GameObject rightArrow;
    public GameObject confirm;

    public int player;

    public MenuState state;

    protected UISprite playerIconInstance;
    protected GameObject playerIndicatorInstance;

    protected GameObject currentModel;

    protected abstract Menus NextMenu { get; }

	#region View Setup
	internal abstract void InstantiatePlayerIndicator(IEnumerable<ModelDisplay> displays);

	protected void Init()
    {
        IndicatePlayer();
        HideArrows();

        UpdateIconArrangement();
    }

    private void SetSpriteColor(GameObject go)
    {
        var tints = go.GetComponentsInChildren<UISprite>(true);
        foreach (var tint in tints)
        {
            // Each child sprite, inactive ones included, takes the player's colour but keeps its
            // own alpha.
            Color color = PersistentData.Sing.playerColours[player];
            color.a = tint.color.a;
            tint.color = color;
        }
    }

    private void IndicatePlayer()
    {
        uint playerNumber = (uint)(player);

        // Icons step 11 units per player, starting at -16.5: players 0 to 3 give x = -16.5, -5.5,
        // 5.5 and 16.5.
        indicatorIcon.transform.localPosition = (5.5f + (11 * playerNumber) - 22) * Vector3.right + Vector3.up * 0.5f;
    }

	public void HideArrows()
    {
		leftArrow.SetActive(false);
		rightArrow.SetActive(false);
		confirm.SetActive(false);
		indicator.SetActive(false);
	}

	public void ShowArrows()
    {
		leftArrow.SetActive(true);
		rightArrow.SetActive(true);
		confirm.SetActive(false);
		indicator.SetActive(false);
	}

	protected void UpdateIconArrangement()
    {
		// Only displays of exactly this runtime type count, so character and vehicle displays
		// never share an indicator layout.
		var models = gameObject.FindMany<ModelDisplay>().Where(m => m.GetType() == GetType()).ToList();
		if (models.Any())
        {
			models.ForEach(p => p.InstantiatePlayerIndicator(models));
		}
	}

	protected void DisposePlayerIndicator()
    {
		// Unity's object bool check skips references that are unassigned or already destroyed.
		if (playerIndicatorInstance)
			Destroy(playerIndicatorInstance);
		if (playerIconInstance)
			Destroy(playerIconInstance.gameObject);
	}
	#endregion

    /// <summary>
    /// Resume previous modelselect state.
    /// </summary>
    public void Back()
    {
        state = MenuState.ModelSelect;
        HideArrows();
        UpdateIconArrangement();
    }
	
}
