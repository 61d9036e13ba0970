/*
 * Drives one player's vehicle preview panel. It spawns the chosen vehicle model under
 * modelContainer, paints it with the player's stored paint index, spins it from the right stick,
 * and tracks the panel through the model, material and complete states. The selected vehicle is
 * stored in PersistentData per player and per vehicle mode, so Show, the paint methods and the
 * indicator all read the same slot. Once every panel on screen reports Complete, the menu advances
 * to the game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class CharacterVehicleSelection : ModelDisplay
{
    public float playerGroupOffset = 35f;

    private float rightStick;
    private VehicleDesign lastDisplayedVehicle;

    protected override Menus NextMenu { get { return Menus.Game; } }

    public VehicleDesign Vehicle
    {
        get
        {
            // The getter and setter both index by the current VehicleMode, so each mode keeps a
            // separate stored vehicle for each player.
            return PersistentData.Sing.players[player].playerVehicles[PersistentData.Sing.VehicleMode];
        }
        set
        {
            PersistentData.Sing.players[player].playerVehicles[PersistentData.Sing.VehicleMode] = value;
        }
    }

    private void Start()
    {
        Init();

        // Force update of display.
        lastDisplayedVehicle = (VehicleDesign)(-1);
        Show(Vehicle);
        ShowArrows();
        PersistentData persist = PersistentData.Sing;
        // With a single human player the panel has more room, so the arrows move 20 units outward
        // and the drop shadow widens by half; Show scales the model by the same 1.5.
        if (persist.HumanPlayers.Count == 1)
        {
            leftArrow.transform.localPosition += 20f * Vector3.left;
            rightArrow.transform.localPosition += 20f * Vector3.right;
            dropShadow.transform.localScale = dropShadow.transform.localScale.ScaleBy(1.5f, 1f, 1f);
        }
    }

    public void NextPaint()
    {
        Dictionary<VehicleDesign, int> indices = PersistentData.Sing.players[player].VehicleMaterialIndices;
        indices[Vehicle]++;
        UpdateVehiclePaint(Vehicle, currentModel);
    }

    public void PreviousPaint()
    {
        Dictionary<VehicleDesign, int> indices = PersistentData.Sing.players[player].VehicleMaterialIndices;
        indices[Vehicle]--;
        // Stepping back from index 0 wraps to 2.
        if (indices[Vehicle] < 0)
            indices[Vehicle] = 2;

        UpdateVehiclePaint(Vehicle, currentModel);
    }

    public void Select(VehicleDesign selected)
    {
        Vehicle = selected;
        // In MaterialSelect, Show ignores hovered vehicles and keeps this one on display while the
        // arrows change its paint.
        state = MenuState.MaterialSelect;
        Show(Vehicle);
        ShowArrows();
        this.Find<MultiInputController>().SetSelection(player);
    }

    public void Confirm()
    {
        this.Find<MultiInputController>().SetSelection(player);
        state = MenuState.Complete;
        HideArrows();
        List<CharacterVehicleSelection> selections = this.FindMany<CharacterVehicleSelection>().ToList();
        // The menu advances only when every selection panel is Complete; panels that confirmed
        // earlier wait with their arrows hidden.
        if (selections.All(c => c.state == MenuState.Complete))
        {
            selections.ForEach(c => c.DisposePlayerIndicator());
            PersistentData.Sing.Menu = NextMenu;
        }
    }

    internal override void InstantiatePlayerIndicator(IEnumerable<ModelDisplay> displays)
    {
        IEnumerable<CharacterVehicleSelection> cvs = displays.Cast<CharacterVehicleSelection>();
        DisposePlayerIndicator();
        VehicleOption option = this.FindMany<VehicleOption>().FirstOrDefault(c => c.vehicle == Vehicle);
        if (!option)
            return;
        // The panels are copied and sorted by player number, so position counts this panel and
        // later panels that chose the same vehicle. For example, if players 0, 1 and 2 share a
        // vehicle, their positions are 3, 2 and 1.
        List<CharacterVehicleSelection> selections = new List<CharacterVehicleSelection>(cvs);
        selections.Sort((p1, p2) =>
        {
            if (p1.player != p2.player)
                return p1.player < p2.player ? -1 : 1;
            return 0;
        });
        int position = selections.SkipWhile(p => p.player != player).Count(p=>p.Vehicle == Vehicle);
        // Vehicles after Tiny in the enum get a multiplier of -1, which flips the indicator offset
        // to point downward.
        int multiplier = Vehicle > VehicleDesign.Tiny ? -1 : 1;
        Vector3 currentLocalPos = indicatorBar.transform.localPosition;
        indicatorBar.transform.localPosition = Vector3.zero;
        playerIndicatorInstance = indicator.InstantiateToParentLocal(transform);
        playerIndicatorInstance.transform.position = option.transform.position;
        playerIndicatorInstance.transform.parent = option.transform;
        // The offset is half the option background's height plus 16 units per stacked indicator. A
        // 60-unit background at position 2 gives 30 + 32 = 62 units.
        playerIndicatorInstance.transform.localPosition
            = (0.5f * option.background.transform.localScale.y + 16f * position) * Vector3.up * multiplier;
        indicatorBar.transform.localPosition = currentLocalPos;
    }

    public void Show(VehicleDesign vehicle)
    {
        UpdateIconArrangement();

        // Once a vehicle is chosen, the requested vehicle is replaced by the stored one, so
        // hovering other options no longer changes the model.
        if (state == MenuState.MaterialSelect || state == MenuState.Complete)
            vehicle = Vehicle;

        // Rebuilding is skipped when this vehicle is already displayed, so repeated hovers do not
        // respawn the model.
        if (vehicle == lastDisplayedVehicle)
            return;

        // The old model's rotation carries over, so the turntable spin does not snap back when the
        // vehicle changes.
        Quaternion lastRot = Quaternion.identity;
        if (currentModel)
        {
            lastRot = currentModel.transform.localRotation;
            Destroy(currentModel);
        }

        PersistentData persist = PersistentData.Sing;
        GameObject newModel = persist.GetVehicle(PersistentData.Sing.VehicleMode, vehicle)
            .InstantiateToParentLocal(modelContainer.transform);
        newModel
            .GetComponentsInChildren<Transform>().ForEach(t => t.gameObject.layer = LayerMask.NameToLayer("Menu"));
        newModel.transform.localScale = Vector3.one;
        newModel.transform.localRotation = lastRot;
        if (persist.HumanPlayers.Count == 1)
        {
            newModel.transform.localScale *= 1.5f;
            newModel.transform.localPosition *= 1.5f;
        }
        
        if (persist.VehicleMode == VehicleMode.Land)
            newModel.transform.localPosition += 0.5f * Vector3.down;
        UpdateVehiclePaint(vehicle, newModel);

        currentModel = newModel;
        lastDisplayedVehicle = vehicle;
    }

    private void UpdateVehiclePaint(VehicleDesign vehicle, GameObject vehicleModel)
    {
        PersistentData persist = PersistentData.Sing;
        // Instantiating the material makes a copy, so the shader and colour changes below affect
        // only this preview, not the shared material.
        Material material = (Material)Instantiate(persist.GetVehicleMaterial(persist.VehicleMode, vehicle,
            persist.players[player].VehicleMaterialIndices[vehicle]));
        material.shader = Shader.Find("Custom/Specular Transparent");
        material.SetColor("_Color", new Color(0.6509804f, 0.6509804f, 0.6509804f));
        material.SetColor("_Specular", new Color(0.6509804f, 0.6509804f, 0.6509804f));
        vehicleModel.GetComponentsInChildren<Renderer>().ForEach(r => r.material = material);
    }

    private void Update()
    {
        if (!currentModel)
            return;
        // Each frame adds the new stick reading and halves the total, which smooths the input. A
        // held full deflection settles at 1, or 360 degrees per second.
        rightStick += -InputManager.GetAlternateHorizontalAxis((uint)player);
        rightStick *= 0.5f;
        currentModel.transform.Rotate(Vector3.up, Time.deltaTime * rightStick * 360f);
        // Below 0.1 the stick counts as idle, and the model turns slowly at 30 degrees per second
        // instead.
        if (Mathf.Abs(rightStick) < 0.1f)
            currentModel.transform.Rotate(Vector3.up, Time.deltaTime * 30f);
    }

    private void OnKey(KeyCode key)
    {
        // Arrow keys change the paint, then send the arrow button a click and a 0.1 second hover
        // flash so it reacts as if pressed.
        if (key == KeyCode.RightArrow)
        {
            NextPaint();
            rightArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            rightArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            this.Invoke(() => rightArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        }
        else if(key == KeyCode.LeftArrow) {
            PreviousPaint();
            leftArrow.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            leftArrow.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            this.Invoke(() => leftArrow.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver), 0.1f);
        }
    }
}
