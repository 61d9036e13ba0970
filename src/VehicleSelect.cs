/*
 * Sets up the vehicle-select screen and steps players back through their selection states. Show
 * takes the vehicle mode from the first selected track, so at least one track must be selected
 * first. It then builds the per-player selectors and the vehicle options, and turns on
 * multi-player input.
 */
using UnityEngine;
using System.Linq;

public sealed class VehicleSelect : MenuPanel
{
    public CharacterVehicleSelection vehicle;
    public VehicleOption vehiclePrefab;
    public GameObject playersContainer;
    public GameObject vehiclesContainer;
    public GameObject vehicleCollectionContainer;

    public override Menus MenuType
    {
        get { return Menus.VehicleSelect; }
    }

    public override void Show(int delta)
    {
        base.Show(delta);
        // First throws if selectedTracks is empty.
        PersistentData.Sing.VehicleMode = PersistentData.Sing.selectedTracks.First().mode;
        MenuUtility.InstantiateVehicles(this.vehicle, playersContainer);
        MenuUtility.InstantiateVehicleOptions(this.vehiclePrefab, vehiclesContainer);
        GetComponent<MultiInputController>().OnShow();
    }

    public override void Hide(int delta)
    {
        base.Hide(delta);
        GetComponent<MultiInputController>().OnHide();
    }

    /// <summary>
    /// Back leaves the menu only once every player's selector is at ModelSelect. Otherwise it steps
    /// a single player back one state.
    /// </summary>
    public override void Back()
    {
        var vehicleSelectors = this.FindMany<CharacterVehicleSelection>().ToList();
        if (vehicleSelectors.All(c => c.state == ModelDisplay.MenuState.ModelSelect))
        {
            base.Back();
        }
        else
        {
            // Player 0 can also use Escape or Backspace. Only the first player found pressing back
            // is handled each call, because of the return below.
            for (int i = 0; i < PersistentData.Sing.HumanPlayers.Count; i++)
            {
                if (InputManager.MenuBackButton((uint)i) || (i == 0 && (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace))))
                {
                    CharacterVehicleSelection vehicleSelector = vehicleSelectors.First(c => c.player == i);
                    // Complete goes back to MaterialSelect, re-selecting the current vehicle so
                    // its material choices show again.
                    if (vehicleSelector.state == ModelDisplay.MenuState.Complete)
                    {
                        vehicleSelector.state = ModelDisplay.MenuState.MaterialSelect;
                        vehicleSelector.Select(vehicleSelector.Vehicle);
                        // Puts that player's menu focus back on their selection.
                        this.Find<MultiInputController>().SetSelection(i);
                    }
                    else if (vehicleSelector.state == ModelDisplay.MenuState.MaterialSelect)
                    {
                        vehicleSelector.HideArrows();
                        vehicleSelector.state = ModelDisplay.MenuState.ModelSelect;
                        VehicleOption selectedOption = this.FindMany<VehicleOption>().First(c => c.vehicle == vehicleSelector.Vehicle);

                        this.Find<MultiInputController>().SetSelection(i);
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Starts the race by switching to the game menu.
    /// </summary>
    private void Confirm()
    {
        PersistentData.Sing.Menu = Menus.Game;
    }
}
