// Stand-in for Unity's Camera: view settings as plain state, and the projections between world, viewport and
// screen worked out from the camera's transform (perspective or orthographic). Nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum TransparencySortMode { Default, Orthographic }

	public partial class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, orthographicSize = 5f;
		public bool orthographic;
		public Color backgroundColor = Color.black;
		public TransparencySortMode transparencySortMode;
		/// <summary>Viewport rectangle in screen fractions.</summary>
		public Rect rect = new Rect(0, 0, 1, 1);

		/// <summary>The first enabled camera tagged MainCamera on an active object, or null.</summary>
		public static Camera main => FindObjectsOfType(typeof(Camera)).Cast<Camera>()
			.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
		/// <summary>The camera rendering right now; null, since nothing renders.</summary>
		public static Camera current => null;

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }
		/// <summary>Nothing renders, so there is nothing to replace.</summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		/// <summary>x and y from 0 to 1 across the camera's view, z the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographic ? HalfHeight : HalfHeight * v.z;
			if (h == 0f) return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3(0.5f + v.x / (h * aspect) * 0.5f, 0.5f + v.y / h * 0.5f, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographic ? HalfHeight : HalfHeight * v.z;
			var local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		/// <summary>From the near plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.rotation * Vector3.forward : near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
	}
}
