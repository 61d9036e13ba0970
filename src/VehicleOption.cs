/*
 * A vehicle choice in the vehicle-select grid. A locked option opens the purchase confirmation for
 * its vehicle. An unlocked one is selected or previewed by the selector of whichever player last
 * gave input.
 */
using System.Linq;
using UnityEngine;

public sealed class VehicleOption : Option
{
    public VehicleDesign vehicle;

    private void Start()
    {
        // The displayed cost is fixed at 200 for every vehicle.
        this.costLabel.text = "(KC) " + 200u;
        this.Display();
    }

    private void OnClick()
    {
        if (!this.enabled)
        {
            return;
        }
        if (this.locked)
        {
            // The purchase menu identifies the item by the vehicle enum's integer value, and its
            // mode by the current vehicle mode (air, water or land).
            PurchaseMenu.itemIndex = (int)vehicle;
            if (PersistentData.Sing.VehicleMode == VehicleMode.Air)
            {
                PurchaseMenu.mode = PurchaseMode.Plane;
            }
            else if (PersistentData.Sing.VehicleMode == VehicleMode.Water)
            {
                PurchaseMenu.mode = PurchaseMode.Boat;
            }
            else if (PersistentData.Sing.VehicleMode == VehicleMode.Land)
            {
                PurchaseMenu.mode = PurchaseMode.Car;
            }

            PersistentData.Sing.Menu = Menus.PurchaseConfirmation;
        }
        else
        {
            var player = MultiInputController.lastPlayerInput;
            var selectors = this.FindMany<CharacterVehicleSelection>();
            // If no selector belongs to the last input player, the click does nothing.
            var selector = selectors.FirstOrDefault(c => c.player == player);
            if (selector)
            {
                selector.Select(vehicle);                
            }
        }
    }

    private void OnHover(bool rollOn)
    {
        if (!rollOn || !this.enabled || this.locked)
        {
            return;
        }

        var player = MultiInputController.lastPlayerInput;
        var selectors = this.FindMany<CharacterVehicleSelection>();
        var persistentData = PersistentData.Sing;
        // First throws if no selector matches the player, unlike the null-tolerant lookup in
        // OnClick.
        var selector = selectors.First(c => c.player == player);
        // While the player is still choosing a model, hovering also stores the vehicle as that
        // player's choice for the current mode.
        if (selector.state == ModelDisplay.MenuState.ModelSelect)
        {
            persistentData.players[player].playerVehicles[persistentData.VehicleMode] = this.vehicle;
        }

        selector.Show(this.vehicle);
    }

    /// <summary>
    /// Display calls this, locked or not: the foreground shows the vehicle's own image for the
    /// current mode.
    /// </summary>
    protected override void OnUnlock()
    {
        this.foreground.spriteName = PersistentData.Sing.GetVehicleImage(PersistentData.Sing.VehicleMode, vehicle).spriteName;
    }
}
