/*
 * Moves a land vehicle after the shared Vehicle update. It yaws only while moving faster than 0.1,
 * applies gravity, audio and animation, then makes one Move and clears the one-frame external
 * force.
 */
using UnityEngine;

public class LandVehicleController : Vehicle
{

    public float offRoadSpeedPenalty;

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (Mathf.Abs(forwardVelocity) > 0.1f)
        {
            cachedTransform.Rotate(0, turningAngle * Time.deltaTime, 0);
        }
        Gravity();
        SetEngineAudioPitch();
        SetAnimationVariables();
        characterController.Move((moveDirection.normalized * forwardVelocity + externalForce) * Time.deltaTime + Vector3.down * currentGravityVelocity);
        externalForce = Vector3.zero;
    }

    /// <summary>
    /// Adds no setup, unlike the air controller, which seeds its move direction here.
    /// </summary>
    protected override void InitializeVehicle()
    {
    }
}
