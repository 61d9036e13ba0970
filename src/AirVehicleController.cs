/*
 * Flies an air vehicle on top of the shared Vehicle logic. Input calls Turn, Pitch, StraightenOut
 * and FlattenOut, which ease the turning and pitching angles and blend moveDirection toward the
 * mesh's heading. OnUpdate yaws the body, applies gravity and makes a single
 * CharacterController.Move. Collision callbacks raised during that Move set the grounded and roof
 * flags that Pitch reads, and OnUpdate clears them just before moving. RainbowRideCoroutine steers
 * the vehicle along path nodes for a timed boost.
 */
using System.Collections;
using UnityEngine;

public class AirVehicleController : Vehicle
{

    /// <summary>
    /// Bound in degrees on pitchingAngle in both directions; AirVehicleMesh applies the angle as
    /// the mesh's x euler angle.
    /// </summary>
    public float maxPitch = 90f;
    public float turnRate = 1f;
    public float pitchSpeed;
    /// <summary>
    /// Pitch input only takes effect at or above this forward speed, and an airborne vehicle only
    /// gathers gravity at or below it.
    /// </summary>
    public float liftOffSpeed;
    public float straightenOutSpeed;
    public float flattenOutSpeed;
    /// <summary>
    /// Current pitch in degrees, eased toward the input and read through GetPitchingAngle.
    /// </summary>
    private float pitchingAngle;

    /// <summary>
    /// These two flags are set by Track and Roof hits and cleared in each OnUpdate before moving,
    /// so they reflect only the contacts from the latest Move.
    /// </summary>
    private bool isGrounded = true;
    private Vector3 exitPosition;
    private bool roofHit;

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Yaws only while moving faster than 0.1 in either direction, so a stopped vehicle does
        // not spin in place.
        if (Mathf.Abs(forwardVelocity) > 0.1f)
        {
            cachedTransform.Rotate(0, turningAngle*Time.deltaTime, 0);
        }
        Gravity();
        // Cleared before Move, because OnControllerColliderHit runs during Move and sets the flags
        // again on contact.
        isGrounded = false;
        roofHit = false;
        SetEngineAudioPitch();
        SetAnimationVariables();
        // The horizontal part is scaled by deltaTime here. currentGravityVelocity is already a
        // per-frame distance, built by Gravity from gravity*deltaTime. Example: a moveDirection of
        // (0,0,2) normalizes to (0,0,1); at forwardVelocity 20 and deltaTime 0.02 the step is 0.4
        // forward.
        characterController.Move((moveDirection.normalized*forwardVelocity + externalForce)*Time.deltaTime + Vector3.down*currentGravityVelocity);
        // External force applies to one Move only, so it has to be added again each frame to keep
        // acting.
        externalForce = Vector3.zero;
    }

    public override void Turn(float horizontalAxis)
    {
        if (!isSpinningOut)
        {
            if (isDrifting)
            {
                // Eases toward the drift limit scaled by the stick. Example: at turnRate 5 and
                // deltaTime 0.02, easing from 0 toward 40 moves a tenth of the way, to 4 degrees.
                turningAngle = Mathf.Lerp(turningAngle, driftMaxTurnAngle*horizontalAxis, turnRate*Time.deltaTime);
                turningAngle = Mathf.Clamp(turningAngle, -driftMaxTurnAngle, driftMaxTurnAngle);
            }
            else
            {
                turningAngle = Mathf.Lerp(turningAngle, maxTurningAngle*horizontalAxis, turnRate*Time.deltaTime);
                turningAngle = Mathf.Clamp(turningAngle, -maxTurningAngle, maxTurningAngle);
            }
            isTurning = true;
            // Lower grip makes the travel direction lag behind the mesh heading, which lets the
            // vehicle slide sideways.
            moveDirection = Vector3.Lerp(moveDirection, vehicleMeshTransform.forward, Time.deltaTime*currentGrip);
        }
    }

    public override void Pitch(float verticalAxis)
    {
        if (!isSpinningOut)
        {
            verticalAxis = Mathf.Clamp(verticalAxis, -1, 1);
            // && binds before ||. Pitch eases back to level when grounded with zero or positive
            // (nose-down) input, or at the roof with zero or negative input, so input that would
            // drive into that surface only levels the vehicle.
            if (isGrounded && verticalAxis >= 0.0f || roofHit && verticalAxis <= 0f)
            {
                pitchingAngle = Mathf.Lerp(pitchingAngle, 0, Time.deltaTime*4);
            }
            else if(forwardVelocity >= liftOffSpeed)
            {
                // Input steers pitch only at or above lift-off speed. Below that speed, and when
                // away from the ground and roof cases, the angle is left as it is.
                pitchingAngle = Mathf.Lerp(pitchingAngle, maxPitch*verticalAxis, Time.deltaTime*pitchSpeed);
                pitchingAngle = Mathf.Clamp(pitchingAngle, -maxPitch, maxPitch);
            }
            moveDirection = Vector3.Lerp(moveDirection, vehicleMeshTransform.forward, Time.deltaTime*currentGrip);
        }
    }

    public override void StraightenOut()
    {
        turningAngle = Mathf.Lerp(turningAngle, 0, Time.deltaTime*straightenOutSpeed);
        isTurning = false;
    }

    public override void FlattenOut()
    {
        pitchingAngle = Mathf.Lerp(pitchingAngle, 0, Time.deltaTime*flattenOutSpeed);
        // Snaps the travel direction to the mesh heading, with no grip blend.
        moveDirection = vehicleMeshTransform.forward;
    }

    public override void Gravity()
    {
        // Falling speed builds only while airborne at or below lift-off speed. On the ground, or
        // when flying faster, it resets to zero, so a fast vehicle does not sink.
        if (!characterController.isGrounded && forwardVelocity <= liftOffSpeed)
        {
            currentGravityVelocity += gravity*Time.deltaTime;
        }
        else
        {
            currentGravityVelocity = 0f;
        }
    }

    protected override void InitializeVehicle()
    {
        // Seeds the travel direction from the body's facing before any input blends it.
        moveDirection = cachedTransform.forward;
    }

    public float GetPitchingAngle()
    {
        return pitchingAngle;
    }

    public void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Dispatches on the collider's tag; any other tag is ignored.
        switch (hit.collider.tag)
        {
            case "Wall":
                TurnAwayFromWall(hit.normal);

                break;
            case "Roof":
                    roofHit = true;
                break;
            case "Track":
                isGrounded = true;
                break;
        }
    }

    public override IEnumerator RainbowRideCoroutine(float duration)
    {
        float timer = 0f;
        PathNode currentNode = null;
        // Ignored while a ride is already running, so overlapping calls don't start a second boost
        // or audio loop.
        if (!usingRainbowRide)
        {
            // currentNode is used every frame without checks, so FindClosestNode must return a
            // node and each nextNode[0] must continue the path for the whole ride.
            currentNode = FindClosestNode();
            usingRainbowRide = true;
            isBoosting = false;
            yield return new WaitForEndOfFrame();
            StartCoroutine("BoostCoroutine",duration);
            audioController.Loop((int)VehicleAudioClips.RainbowRide, true);
            audioController.SetAudioClip((int)VehicleAudioClips.RainbowRide,rainbowRideAudio,VolumeType.FX,1f);
            audioController.Play((int)VehicleAudioClips.RainbowRide);
            while (timer < duration)
            {
                if (!isPaused)
                {
                    //If player has passed node
                    if (WiiUMath.infrontOf(cachedTransform.position - currentNode.transform.position,
                        currentNode.GetForwardPathDirection(0)))
                    {
                        // Advances at most one node per frame, once the vehicle's offset from the
                        // node points along that node's forward path direction.
                        currentNode = currentNode.nextNode[0];
                    }
                    // Turns toward the current node by a 3*deltaTime fraction each frame.
                    cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation,
                        Quaternion.LookRotation((currentNode.transform.position - cachedTransform.position), Vector3.up),
                        3*Time.deltaTime);
                    // Below the node's height plus its air offset it pitches nose up with -0.5,
                    // and above it nose down with 0.5. Pitch still applies its lift-off and
                    // grounded rules.
                    if (cachedTransform.position.y < currentNode.transform.position.y + currentNode.airVehicleHeightOffset)
                    {
                        Pitch(-0.5f);
                    }
                    else if (cachedTransform.position.y > currentNode.transform.position.y + currentNode.airVehicleHeightOffset)
                    {
                        Pitch(0.5f);
                    }
                    Accelerate();
                    // The timer only advances on unpaused frames, so a pause doesn't use up ride
                    // time.
                    timer += Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();                
            }
            // Stops the loop sound and clears the flag so another ride can start.
            audioController.Stop((int)VehicleAudioClips.RainbowRide);
            usingRainbowRide = false;
        }
    }
}
