/*
 * Routes one player's input, read from InputManager by playerNumber, to a vehicle every frame:
 * throttle, reverse, powerup hold and release, steering or straightening, pitching or flattening,
 * and drift start and stop. On enable it registers the vehicle as human with the scene's
 * Rubberbanding.
 */
using UnityEngine;

public class PlayerController : HKBehaviour
{

    public Vehicle vehicle;
    public uint playerNumber;
    public float joystickDeadZone;

    /// <summary>
    /// Needs a Rubberbanding in the scene and the vehicle assigned before enabling; every re-enable
    /// calls AddHumanPlayer again.
    /// </summary>
    public void OnEnable()
    {
        ((Rubberbanding) FindObjectOfType(typeof (Rubberbanding))).AddHumanPlayer(vehicle);
    }

    protected override void OnUpdate()
    {
            // Accelerate and reverse are checked independently, so both can run in one frame.
            if (InputManager.AccelerateGetButton(playerNumber))
            {
                vehicle.Accelerate();
            }
            if (InputManager.GetButtonReverse(playerNumber))
            {
                vehicle.Reverse();
            }
        // A press holds a powerup and a release deploys it; if both report in one frame, only the
        // hold runs.
        if (InputManager.PowerupGetButtonDown(playerNumber))
        {
            vehicle.HoldPowerup();
        }
        else if (InputManager.PowerupGetButtonUp(playerNumber))
        {
            vehicle.DeployPowerup();
        }
        // While drifting, Turn keeps running even with the stick inside the dead zone, so
        // StraightenOut does not replace the drift steering.
        if (Mathf.Abs(InputManager.GetHorizontalAxis(playerNumber)) > joystickDeadZone || vehicle.IsDrifting())
        {
            // Steering is mirrored while moving backward.
            if (vehicle.GetForwardVelocity() < 0)
            {
                vehicle.Turn(-InputManager.GetHorizontalAxis(playerNumber));
            }
            else
            {
                vehicle.Turn(InputManager.GetHorizontalAxis(playerNumber));
            }
        }
        else
        {
            vehicle.StraightenOut();
        }
        // A vertical stick outside the dead zone pitches; otherwise FlattenOut runs every frame.
        if (Mathf.Abs(InputManager.GetVerticalAxis(playerNumber)) > joystickDeadZone)
        {
            vehicle.Pitch(InputManager.GetVerticalAxis(playerNumber));
        }
        else
        {
            vehicle.FlattenOut();
        }
        if (InputManager.DriftGetButtonDown(playerNumber))
        {
            vehicle.Drift(true);
        }
        else if (InputManager.DriftGetButtonUp(playerNumber))
        {
            vehicle.Drift(false);
        }
    }
}
