/*
 * Drives a boat by turning and moving its character controller each frame, and bobs and tilts a
 * separate mesh transform on the water surface beneath it. Each update turns the boat, applies
 * gravity and wave motion, updates audio and animation, then moves the character controller. The
 * wave pass reads height and angle from the Water component at the raycast hit's texture
 * coordinate. InitializeVehicle must run before the first update because the wave pass tilts the
 * child transform it caches. Spin-outs and powerups act on the same mesh transform that the waves
 * move.
 */
using UnityEngine;

public class WaterVehicleController : Vehicle
{
    const float WAVE_RAY_DIST = 10.0f;
    const float WAVE_INERTIA = 0.9f;
    const float WAVE_ANGLE_CLAMP = 30.0f;
    const float WAVE_ANGLE_INERTIA = 0.5f;
    public Water water;
    public float buoyancy;
    public TrailRenderer trail;

    private RaycastHit hit;
    private Vector2 waterTexCoord;
    private float waveHeight;
    private Vector3 waveAngle = Vector3.zero;
    private Quaternion rot;
    private Ray ray;
    private Transform childTransform;

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Turning needs speed above 0.1 in either direction, so a boat at rest does not spin in
        // place.
        if (Mathf.Abs(forwardVelocity) > 0.1f)
        {
            cachedTransform.Rotate(0f, turningAngle * Time.deltaTime, 0f);
        }
        Gravity();
        AffectBoatByWaves();
        SetEngineAudioPitch();
        SetAnimationVariables();

        // The external force is reset after the move, so each push lasts one frame. The gravity
        // term is added without a deltaTime factor.
        characterController.Move((((moveDirection.normalized * forwardVelocity) + externalForce) * Time.deltaTime) + (Vector3.down * currentGravityVelocity));
        externalForce = Vector3.zero;
    }

    protected override System.Collections.IEnumerator SpinOutCoroutine()
    {
        float time = 0;
        // If no child's name contains "Boat", the whole mesh spins. If several do, the last one
        // wins.
        Transform vehicleMeshChildTransform = vehicleMeshTransform;

        for (int i = 0; i < vehicleMeshTransform.childCount; i++)
        {
            if (vehicleMeshTransform.GetChild(i).name.Contains("Boat"))
            {
                vehicleMeshChildTransform = vehicleMeshTransform.GetChild(i);
            }
        }

        // A second start while a spin is already running does nothing.
        if (!isSpinningOut)
        {
            isSpinningOut = true;
            spinoutMultiplier = 0.5f;

            audioController.PlayOneShot(1, spinOutAudio);

            if (PersistentData.Sing.players[playerID].type == PlayerType.Human
                && !PersistentData.Sing.players[playerID].hasFinishedRace)
            {
                InputManager.Rumble((uint)playerID);
            }

            while (time < spinOutTime)
            {
                // While paused, the spin timer does not advance, but the loop keeps yielding.
                if (!isPaused)
                {
                    vehicleMeshChildTransform.Rotate(0f, spinOutSpinSpeed * Time.deltaTime, 0f, Space.Self);
                    time += Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
            vehicleMeshChildTransform.localRotation = Quaternion.identity;
            isSpinningOut = false;
            spinoutMultiplier = 1f;

            vehicleMeshTransform.rotation = transform.rotation;
        }
    }

    public void AffectBoatByWaves()
    {
        // The ray starts 5 units above the mesh and is 10 units long. It hits water within 5 units
        // above or below the mesh.
        if (Physics.Raycast(vehicleMeshTransform.position + (Vector3.up * WAVE_RAY_DIST * 0.5f),
                            Vector3.down * WAVE_RAY_DIST,
                            out hit,
                            WAVE_RAY_DIST,
                            1 << LayerMask.NameToLayer("Water")))
        {
            // With deltaTime 1/60, t is about 0.015, so the height closes about 1.5% of the gap
            // per frame. On a miss, the last height and angle are kept.
            waveHeight = Mathf.Lerp(waveHeight, water.GetHeight(hit.textureCoord), WAVE_INERTIA * Time.deltaTime);
            waveAngle = Vector3.Slerp(waveAngle, water.GetAngle(hit.textureCoord), WAVE_INERTIA * Time.deltaTime);
        }

        // Only the mesh's y changes, to the controller's y plus the smoothed wave height.
        vehicleMeshTransform.position = new Vector3(vehicleMeshTransform.position.x, cachedTransform.position.y + waveHeight, vehicleMeshTransform.position.z);

        if (waveAngle.magnitude > float.Epsilon)
        {
            // The child's local yaw and roll are saved first. Only the pitch from the look
            // rotation is kept, so the waves tilt the boat nose up or down without fighting other
            // rotations.
            Vector3 previousLocalRotation = childTransform.localEulerAngles.ScaleBy(0, 1, 1);
            childTransform.rotation = Quaternion.LookRotation(waveAngle);
            childTransform.localRotation = Quaternion.Euler(childTransform.localRotation.eulerAngles.ScaleBy(1, 0, 0) + previousLocalRotation);
        }
    }

    protected override void InitializeVehicle()
    {
        if (!water)
        {
            // When no Water is assigned in the inspector, one is looked up at runtime.
            water = this.Find<Water>();
        }
        childTransform = vehicleMeshTransform.GetComponent<WaterVehicleMesh>().child.transform;
    }

    public override void HoldPowerup()
    {
        // The mesh's first child is used as the nose where powerups appear.
        Transform noseTransform = vehicleMeshTransform.GetChild(0);
        if (hasPowerup && !isHoldingPowerup && !isSpinningOut)
        {
            isHoldingPowerup = true;

            if (hasShield)
            {
                // An active shield is removed before a new item is held.
                BroadcastMessage("KillItem");
                hasShield = false;
            }

            heldPowerup = (GameObject)Instantiate(powerUps[powerupIndex], noseTransform.position + (noseTransform.forward * powerUps[powerupIndex].GetComponent<Powerup>().holdOffset), cachedTransform.rotation);
            heldPowerup.GetComponent<Powerup>().holdItem(this, carCollider);
            // Parenting to the mesh makes the held item follow the boat's bobbing and turning.
            heldPowerup.transform.parent = vehicleMeshTransform;
            powerupUsesLeft--;
            if (powerupUsesLeft <= 0)
            {
                hasPowerup = false;
            }
        }
    }

    public override void DeployPowerup()
    {
        Transform noseTransform = vehicleMeshTransform.GetChild(0);
        if (isHoldingPowerup && heldPowerup != null)
        {
            Powerup powerupScript = heldPowerup.GetComponent<Powerup>();
            // The item is placed forward of the nose along the mesh's heading by deployOffset.z,
            // then raised along the boat's up axis by deployOffset.y.
            heldPowerup.transform.position = noseTransform.position + (powerupScript.deployOffset.z * vehicleMeshTransform.forward);
            heldPowerup.transform.position += cachedTransform.up * powerupScript.deployOffset.y;

            powerupScript.Deploy();
        }
        // The holding flag is cleared even when nothing was held.
        isHoldingPowerup = false;
    }
}
