// Stand-in for the game engine's physics and camera (UnityEngine): no physics engine. Rays hit box
// colliders, and a spring joint holds its body to the joint like a stiff spring.
using System;
using System.Linq;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody;
	}

	public class Collider : Component {
		public bool enabled = true;
		internal virtual bool Cast(Ray ray, out float distance) { distance = 0; return false; }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override bool Cast(Ray ray, out float distance) {
			Quaternion inverse = Quaternion.Inverse(transform.rotation);
			Vector3 o = inverse * (ray.origin - transform.position) - center, d = inverse * ray.direction;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
			// Starting near at 0 makes a ray that begins inside the box hit it at distance 0,
			// whereas Unity's raycast misses colliders it starts inside.
			double near = 0, far = double.MaxValue;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(ds[i]) < 1e-9) { if (Math.Abs(os[i]) > half[i]) { distance = 0; return false; } continue; }
				double t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = (float)near;
			return near <= far;
		}
	}

	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (Collider c in Player.Live().OfType<Collider>()) {
				if (!c.enabled || !c.Cast(ray, out float d) || d > maxDistance || d >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { distance = d, point = ray.GetPoint(d), collider = c };
			}
			if (hitInfo.collider == null) return false;
			for (Transform t = hitInfo.collider.transform; t != null && hitInfo.rigidbody == null; t = t.parent)
				hitInfo.rigidbody = t.gameObject.GetComponent<Rigidbody>();
			return true;
		}
	}

	[Flags]
	public enum RigidbodyConstraints {
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		public float drag;
		public float angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass;
	}

	public class SpringJoint : Component {
		public Vector3 anchor;
		public float spring, damper, maxDistance;
		Rigidbody body;
		Vector3 offset;

		Vector3 AnchorPoint { get { return transform.position + transform.rotation * anchor; } }
		public Rigidbody connectedBody {
			get { return body; }
			set { body = value; if (value) offset = value.transform.position - AnchorPoint; }
		}

		/// <summary>
		/// Snaps the body to the target each step and ignores spring, damper and maxDistance,
		/// unlike Unity's joint, which pulls with forces.
		/// </summary>
		internal override void Step(float deltaTime) {
			if (!body || body.isKinematic) return;
			Vector3 p = body.transform.position, target = AnchorPoint + offset;
			RigidbodyConstraints c = body.constraints;
			body.transform.position = new Vector3(
				(c & RigidbodyConstraints.FreezePositionX) != 0 ? p.x : target.x,
				(c & RigidbodyConstraints.FreezePositionY) != 0 ? p.y : target.y,
				(c & RigidbodyConstraints.FreezePositionZ) != 0 ? p.z : target.z);
		}
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public RenderTexture targetTexture;
		/// <summary>
		/// Takes the first enabled camera on an active object, whereas Unity looks for the camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main {
			get { return Player.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}
		public Ray ScreenPointToRay(Vector3 position) {
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
			var local = new Vector3((2 * position.x / Screen.width - 1) * tan * aspect, (2 * position.y / Screen.height - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
		public void Render() { }
		public void ResetAspect() { }
	}
}
