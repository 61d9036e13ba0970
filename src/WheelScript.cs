/*
 * Animates a land vehicle's wheel and lays skidmarks while the vehicle drifts. Start finds the
 * controller among the parents and caches the wheel's size, the skid texture and the overlay
 * shader. Each frame, a trail is spawned under the wheel when drifting begins and detached to fade
 * when it ends. The wheel's rotation comes from the accumulated rolling distance and, for front
 * wheels, the steering angle.
 */
using System.Collections;
using UnityEngine;

public class WheelScript : HKBehaviour
{
    public WheelType wheelType;
    public LandVehicleController landVehicle;
    private Transform cachedTransform;
    public float maxAngle;
    private float rollingAngle;
    private float wheelExtents;
    private Texture skidmarks;
    private Shader transparentCutoutOverlay;
    private GameObject skidmarkHolder;
    private Bounds meshBounds;
    /// <summary>
    /// Steering multiplier: 1 when going forward, -1 when reversing, 0 for back wheels.
    /// </summary>
    private float angleAffector = 1;
    /// <summary>
    /// Drift state from last frame, so a trail is spawned or released only when the state changes.
    /// </summary>
    private bool wasDrifting;
    private TrailRenderer skidmark;
    private GameObject skidmarkPrefab;

    public enum WheelType
    {
        Front,
        Back
    }

    public void Start()
    {
        skidmarkPrefab = (GameObject) Resources.Load("Skidmarks/SkidmarkTrail");
        for (var parent = transform.parent; parent != null; parent = parent.parent)
        {
            LandVehicleController landVeh = parent.GetComponent<LandVehicleController>();
            if (landVeh)
            {
                landVehicle = landVeh;
                break;
            }
        }
        // Largest half-size of the rendered bounds, used as the radius in the rolling formula.
        wheelExtents = renderer.bounds.extents.Largest();
        cachedTransform = transform;
        meshBounds = gameObject.GetMeshBounds();
        skidmarks = (Texture) Resources.Load("Skidmarks/Skidmarks");
        transparentCutoutOverlay = Shader.Find("Custom/Unlit Diffuse Transparent Cutout Overlay");
    }

    private IEnumerator DestroySkid(GameObject skidmarkHolder)
    {
        skidmarkHolder.gameObject.FadeTo(0f, 4f, 4f);
        // The detached trail is destroyed 8 seconds after drifting ends.
        yield return new WaitForSeconds(Prefs.SKID_FADE_TIME);
        Destroy(skidmarkHolder.GetComponent<TrailRenderer>().material);
        Destroy(skidmarkHolder);
    }

    protected override void OnUpdate()
    {
        if (landVehicle)
        {
            if (landVehicle.IsDrifting())
            {
                if (!wasDrifting)
                {
                    skidmarkHolder = skidmarkPrefab.InstantiateToParent(transform);
                    skidmarkHolder.transform.localRotation = Quaternion.identity;
                    skidmarkHolder.transform.localScale = Vector3.one;
                    // Placed below the wheel centre by the mesh's half-height less 0.2, in the
                    // wheel's local frame.
                    skidmarkHolder.transform.localPosition = transform.InverseTransformDirection(Vector3.down)*
                                                             (meshBounds.extents.y - 0.2f);
                    // Reparented to the wheel's parent so the trail no longer turns with the
                    // wheel's spin and steering.
                    skidmarkHolder.transform.parent = transform.parent;
                    wasDrifting = true;
                    skidmark = skidmarkHolder.GetComponent<TrailRenderer>() ??
                               skidmarkHolder.AddComponent<TrailRenderer>();
                    // Trail segments last 8 seconds, and the trail's width matches the wheel
                    // mesh's x size.
                    skidmark.time = Prefs.SKID_FADE_TIME;
                    skidmark.endWidth = skidmark.startWidth = meshBounds.size.x;
                    skidmark.material.mainTexture = skidmarks;
                    skidmark.material.shader = transparentCutoutOverlay;
                }
            }
            else
            {
                if (wasDrifting)
                {
                    // Detached to world space, so the trail stops following the wheel and stays
                    // where it was laid.
                    skidmarkHolder.transform.parent = null;
                    StartCoroutine(DestroySkid(skidmarkHolder));
                    wasDrifting = false;
                }
            }
            // The rolling angle grows by distance/extents radians, in degrees, each frame. Example:
            // 0.1 travelled with extents 0.5 adds about 11.46 degrees.
            rollingAngle += landVehicle.DistanceTraveledLastFrame()/wheelExtents*Mathf.Rad2Deg;
            angleAffector = 1;
            if (landVehicle.GetForwardVelocity() < 0)
            {
                angleAffector = -1;
            }
            if (wheelType == WheelType.Back)
            {
                angleAffector = 0;
            }
            // Steering about the up axis, clamped to ±maxAngle, is applied on top of the roll
            // about the right axis.
            cachedTransform.localRotation = Quaternion.AngleAxis(angleAffector * Mathf.Clamp(landVehicle.GetTurningAngle(), -maxAngle, maxAngle), Vector3.up) *
                                            Quaternion.AngleAxis(rollingAngle, Vector3.right);
        }
    }
}
