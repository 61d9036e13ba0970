// Stand-in for Unity's physics, plain: colliders are world-aligned boxes (their bounds); CharacterController.Move
// and rigidbodies slide against solid ones axis by axis; triggers get Enter/Stay/Exit from overlaps each fixed step;
// raycasts meet the boxes. No rotation dynamics, friction or bounce.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { VelocityChange }
	[System.Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		internal bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public bool isTrigger;
		internal override bool IsOn => enabledValue;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					var body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}
		/// <summary>World-aligned box around the collider.</summary>
		public Bounds bounds
		{
			get
			{
				// This box is computed even for a disabled collider or an inactive object, where
				// Unity gives an empty box.
				Bounds world = LocalBox.Through(transform.localToWorldMatrix);
				return Upright(world.center, world.extents);
			}
		}
		internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.zero);
		internal virtual Bounds Upright(Vector3 center, Vector3 extents) => new Bounds(center, extents * 2f);
		internal bool Live => !destroyed && enabledValue && gameObject.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds LocalBox => new Bounds(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBox => new Bounds(center, Vector3.one * (radius * 2f));
		internal override Bounds Upright(Vector3 c, Vector3 e)
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(c, Vector3.one * (radius * 2f * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)))));
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
	}

	/// <summary>An upright capsule (it does not turn with its transform) that moves only by Move.</summary>
	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f;
		public Vector3 center;
		public bool isGrounded { get; private set; }
		internal override Bounds LocalBox => new Bounds(center, Vector3.zero);
		internal override Bounds Upright(Vector3 c, Vector3 e)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)), h = Mathf.Max(height * Mathf.Abs(s.y), r * 2f);
			return new Bounds(c, new Vector3(r * 2f, h, r * 2f));
		}

		/// <summary>Moves by motion, stopping against solid colliders; then OnControllerColliderHit for each hit.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			if (!Live) { Debug.LogWarning("CharacterController.Move: " + name + " is disabled or inactive and does not move"); return CollisionFlags.None; }
			var hits = new List<Physics.Contact>();
			// Each axis stops at the first solid box ahead, with no step offset, slope limit or
			// sliding up edges, where Unity's controller climbs low steps and gentle slopes.
			Vector3 moved = Physics.Sweep(this, motion, hits, out CollisionFlags flags);
			transform.position += moved;
			isGrounded = (flags & CollisionFlags.Below) != 0;
			foreach (var h in hits)
				gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = h.other, normal = h.normal },
					SendMessageOptions.DontRequireReceiver);
			return flags;
		}
	}

	public class ControllerColliderHit
	{
		public Collider collider { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true, isKinematic;
		/// <summary>The velocity changes by force at once (the game passes VelocityChange only).</summary>
		public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		/// <summary>For a mesh collider, where the hit lies across the box in x and z (0 to 1); zero for others.</summary>
		public Vector2 textureCoord { get; internal set; }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "Player", "Vehicle", "Wall", "Menu" };
		public int value { get; set; }
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };
		/// <summary>The engine's layers and the game's (Player 8, Vehicle 9, Wall 10, Menu 11); -1 if unknown.</summary>
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		const float skin = 0.001f;

		internal struct Contact { public Collider other; public Vector3 point, normal; }
		// Pairs by reference (destroyed colliders all equal null, and so each other).
		sealed class Same : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) x, (Collider, Collider) y) => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
			public int GetHashCode((Collider, Collider) p) => p.Item1.GetHashCode() * 31 + p.Item2.GetHashCode();
		}
		static readonly Same same = new Same();
		static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>(same);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(same);

		internal static void Reset() { triggers.Clear(); touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

		static List<Collider> Colliders() => World.live.OfType<Collider>().Where(c => c.Live).ToList();
		static bool Overlap(Bounds a, Bounds b) =>
			a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

		/// <summary>How far the mover's box can go along motion (x, then z, then y), stopping short of solid colliders
		/// that it does not already overlap and that are not part of its own object's hierarchy.</summary>
		internal static Vector3 Sweep(Collider mover, Vector3 motion, List<Contact> hits, out CollisionFlags flags)
		{
			flags = CollisionFlags.None;
			Bounds box = mover.bounds;
			var solids = Colliders().Where(c => !c.isTrigger && c != mover && !IsUnder(c.transform, mover.transform) && !Overlap(c.bounds, box))
				.Select(c => (c, c.bounds)).ToList();
			Vector3 moved = Vector3.zero;
			foreach (int axis in new[] { 0, 2, 1 })
			{
				float d = motion[axis], allowed = d;
				if (d == 0f) continue;
				(Collider c, Bounds b) blocker = (null, default(Bounds));
				foreach (var s in solids)
				{
					if (!OverlapExcept(box, s.Item2, axis)) continue;
					float gap = d > 0f ? s.Item2.min[axis] - box.max[axis] : box.min[axis] - s.Item2.max[axis];
					if (gap < 0f || gap - skin >= Mathf.Abs(allowed)) continue;
					allowed = Mathf.Max(0f, gap - skin) * Mathf.Sign(d);
					blocker = s;
				}
				Vector3 step = Vector3.zero;
				step[axis] = allowed;
				box.center += step;
				moved += step;
				if (blocker.c == null) continue;
				Vector3 normal = Vector3.zero;
				normal[axis] = -Mathf.Sign(d);
				Vector3 point = blocker.b.ClosestPoint(box.center);
				point[axis] = d > 0f ? blocker.b.min[axis] : blocker.b.max[axis];
				hits.Add(new Contact { other = blocker.c, point = point, normal = normal });
				flags |= axis != 1 ? CollisionFlags.Sides : d < 0f ? CollisionFlags.Below : CollisionFlags.Above;
			}
			return moved;
		}
		static bool IsUnder(Transform t, Transform ancestor)
		{
			for (; t != null; t = t.parent) if (t == ancestor) return true;
			return false;
		}
		static bool OverlapExcept(Bounds a, Bounds b, int axis)
		{
			for (int i = 0; i < 3; i++)
				if (i != axis && !(a.min[i] < b.max[i] && b.min[i] < a.max[i])) return false;
			return true;
		}

		/// <summary>One fixed step: rigidbodies fall and slide (OnCollisionEnter on new contacts), then triggers.</summary>
		internal static void Step(float dt)
		{
			var nowTouching = new HashSet<(Collider, Collider)>(same);
			foreach (var body in World.live.OfType<Rigidbody>().Where(r => !r.destroyed && r.gameObject.activeInHierarchy && !r.isKinematic).ToList())
			{
				if (body.useGravity) body.velocity += gravity * dt;
				Vector3 motion = body.velocity * dt;
				var own = body.GetComponents<Collider>().FirstOrDefault(c => c.Live && !c.isTrigger);
				if (own == null) { body.transform.position += motion; continue; }
				var hits = new List<Contact>();
				body.transform.position += Sweep(own, motion, hits, out _);
				foreach (var h in hits)
				{
					if (Vector3.Dot(body.velocity, h.normal) < 0f) body.velocity -= h.normal * Vector3.Dot(body.velocity, h.normal);
					var key = (own, h.other);
					// Only OnCollisionEnter is sent; Unity also sends OnCollisionStay while a
					// contact lasts and OnCollisionExit when it ends.
					if (nowTouching.Add(key) && !touching.Contains(key))
					{
						var collision = new Collision { contacts = new[] { new ContactPoint { point = h.point } } };
						Send(own, "OnCollisionEnter", collision);
						Send(h.other, "OnCollisionEnter", collision);
					}
				}
			}
			touching = nowTouching;

			var all = Colliders().Select(c => (c, box: c.bounds, body: c is CharacterController || c.attachedRigidbody != null)).ToList();
			var now = new HashSet<(Collider, Collider)>(same);
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					var a = all[i]; var b = all[j];
					if (!a.c.isTrigger && !b.c.isTrigger || !a.body && !b.body || a.c.gameObject == b.c.gameObject) continue;
					if (Overlap(a.box, b.box)) now.Add((a.c, b.c));
				}
			foreach (var pair in now)
			{
				string message = triggers.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(pair.Item1, message, pair.Item2);
				Send(pair.Item2, message, pair.Item1);
			}
			foreach (var pair in triggers.Where(p => !now.Contains(p)).ToList())
			{
				Send(pair.Item1, "OnTriggerExit", pair.Item2);
				Send(pair.Item2, "OnTriggerExit", pair.Item1);
			}
			triggers = now;
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider to, string message, object argument)
		{
			if (to.destroyed) return;
			to.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
			var body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(new Ray(origin, direction), out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		/// <summary>The nearest collider box on the layers in layerMask; colliders that contain the origin are not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			Vector3 o = ray.origin, d = ray.direction;
			if (d.sqrMagnitude == 0f) return false;
			float best = distance;
			bool found = false;
			foreach (var c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				float tMin = 0f, tMax = best;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-12f) { miss = o[i] < b.min[i] || o[i] > b.max[i]; continue; }
					float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tMin) { tMin = t1; axis = i; }
					tMax = Mathf.Min(tMax, t2);
					miss = tMin > tMax;
				}
				if (miss || axis < 0) continue;
				Vector3 normal = Vector3.zero, point = o + d * tMin;
				normal[axis] = -Mathf.Sign(d[axis]);
				Vector2 uv = Vector2.zero;
				if (c is MeshCollider && b.size.x > 0f && b.size.z > 0f) uv = new Vector2((point.x - b.min.x) / b.size.x, (point.z - b.min.z) / b.size.z);
				hitInfo = new RaycastHit { point = point, normal = normal, distance = tMin, collider = c, textureCoord = uv };
				best = tMin;
				found = true;
			}
			return found;
		}
	}
}
