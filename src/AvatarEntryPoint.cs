/*
 * Marker component with no members; it means something only by being attached to a GameObject.
 */
using UnityEngine;

public sealed class AvatarEntryPoint : MonoBehaviour
{
}
