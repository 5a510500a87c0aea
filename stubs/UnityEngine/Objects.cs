// Stand-in for the game engine's objects (UnityEngine): not the engine, only what the scripts, the
// replacements in stubs/Plugins and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName = "";
		internal bool destroyed;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Destroys at once, whereas Unity waits until the end of the frame.
		/// </summary>
		public static void Destroy(Object o) {
			if (IsNull(o)) return;
			if (o is GameObject go) {
				go.transform.SetParent(null, false);
				foreach (GameObject g in go.Hierarchy()) {
					g.destroyed = true;
					g.components.ForEach(c => c.destroyed = true);
					Player.objects.Remove(g);
				}
			} else {
				o.destroyed = true;
				if (o is Component c) c.go.components.Remove(c);
			}
		}

		public static Object Instantiate(Object original) {
			GameObject src = original is Component comp ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<object, object>();
			GameObject copy = Copy(src, null, map);
			foreach (var pair in map.ToList()) {
				if (!(pair.Key is Component from) || from is Transform) continue;
				// Copies every instance field, private ones included, whereas Unity copies only
				// serialized fields.
				for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(pair.Value, Remap(f.GetValue(from), map));
				((Component)pair.Value).Cloned();
			}
			copy.name = src.name + "(Clone)";
			return original is Component ? map[original] as Object : copy;
		}

		static GameObject Copy(GameObject g, Transform parent, Dictionary<object, object> map) {
			var c = new GameObject(g.name) { active = g.active };
			map[g] = c;
			map[g.transform] = c.transform;
			c.transform.localRotation = g.transform.localRotation;
			c.transform.localPosition = g.transform.localPosition;
			if (parent != null) c.transform.SetParent(parent, false);
			foreach (Component from in g.components.Where(x => !(x is Transform))) {
				var to = (Component)Activator.CreateInstance(from.GetType(), true);
				c.Attach(to);
				map[from] = to;
			}
			foreach (Transform child in g.transform.children.ToList()) Copy(child.gameObject, c.transform, map);
			return c;
		}

		static object Remap(object v, Dictionary<object, object> map) {
			if (v is Object && map.TryGetValue(v, out object to)) return to;
			if (v is Array a) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType) {
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return v;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool asset;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Player.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only sets the flag; Unity also calls OnEnable or OnDisable on the behaviours.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		internal void Attach(Component c) {
			c.go = this;
			components.Add(c);
			if (!(c is Transform)) Player.pending.Add(c);
		}
		internal IEnumerable<GameObject> Hierarchy() {
			return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Hierarchy()));
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			if (c is MonoBehaviour) Serialize(c);
			Attach(c);
			return c;
		}

		// Like the engine's serializer: public strings, lists and arrays of a script are never null.
		static void Serialize(Component c) {
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (f.GetValue(c) != null || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				if (f.FieldType == typeof(string)) f.SetValue(c, "");
				else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// Calls the method, public or not, on each behaviour of this object.
		public void SendMessage(string methodName, object value) {
			// When no behaviour has the method, nothing happens, whereas Unity by default logs an
			// error for a message with no receiver.
			foreach (Component c in components.OfType<MonoBehaviour>().ToList()) {
				MethodInfo m = Player.Method(c.GetType(), methodName);
				if (m != null) Player.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class Component : Object {
		internal GameObject go;
		internal bool awoken, started;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Animation animation { get { return go.animation; } }
		public Camera camera { get { return go.camera; } }
		internal virtual void Step(float deltaTime) { }
		internal virtual void Cloned() { }
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain property: setting it calls no OnEnable or OnDisable, unlike Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartRoutine(this, routine); }
		public Coroutine StartCoroutine(string methodName, object value) {
			return StartCoroutine((IEnumerator)Player.Method(GetType(), methodName).Invoke(this, new[] { value }));
		}
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public void SetParent(Transform value, bool keepWorldPose) {
			Vector3 p = position; Quaternion r = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
			if (keepWorldPose) { rotation = r; position = p; }
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformPoint(Vector3 point) { return Quaternion.Inverse(rotation) * (point - position); }
	}
}
