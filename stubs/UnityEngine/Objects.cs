// Stand-in for the Unity engine's scene objects: Object, GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour and coroutines. Only what the scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>Only textures are destroyed, and here they hold no native memory, so nothing is left to free.</summary>
		public static void Destroy(Object obj) { }

		/// <summary>Copies a whole hierarchy; references that pointed inside it point to the copies.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			// The original is cast to GameObject, so only whole objects can be copied here.
			// Unity's Instantiate also takes a component, copies the object it sits on and returns
			// the copied component.
			GameObject copy = ((GameObject)(Object)original).Copy(null, copies);
			copy.name += "(Clone)";
			foreach (Object o in copies.Values) {
				for (Type type = o.GetType(); type != typeof(Object); type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (field.GetValue(o) is Object value && copies.TryGetValue(value, out Object mapped)) {
							field.SetValue(o, mapped);
						}
					}
				}
			}
			return (T)(Object)copy;
		}

		internal Object Clone() => (Object)MemberwiseClone();

		public override string ToString() => $"{name} ({GetType().Name})";
	}

	public enum PrimitiveType { Sphere }

	public sealed class GameObject : Object
	{
		/// <summary>Every object of the scene, in the order it was made; the host's frame loop walks it.</summary>
		public static readonly List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		private bool active = true;
		public Transform transform;
		public int layer;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			all.Add(this);
			AddComponent<Transform>();
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			active = value;
			Engine.Wake(this);
		}

		/// <summary>A RectTransform replaces the Transform, keeping its place in the hierarchy.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			if (component is Transform t) {
				if (transform != null) {
					t.TakeOver(transform);
					components.Remove(transform);
				}
				transform = t;
			}
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) {
				if (c is T found) {
					return found;
				}
			}
			return default;
		}

		public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		public T GetComponentInChildren<T>()
		{
			// The object and its children are searched whether active or not. Unity's
			// parameterless GetComponentInChildren returns only components on active objects.
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.children.Count; i++) {
				found = transform.children[i].gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		/// <summary>An active object by name, or by the names of its last parents and its own: "parent/child".</summary>
		public static GameObject Find(string path) => all.Find(g => g.activeInHierarchy && g.transform.EndsWith(path));

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// Unity also gives a primitive a mesh filter and a collider shaped to fit it. Here it
			// gets only a base Renderer and a base Collider.
			go.AddComponent<Renderer>();
			go.AddComponent<Collider>();
			return go;
		}

		internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(name) { active = active, layer = layer };
			copies[this] = copy;
			copy.components.Clear();
			foreach (Component c in components) {
				Component clone = (Component)c.Clone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				copies[c] = clone;
				if (clone is MonoBehaviour b) {
					b.started = b.awake = false;
				} else if (clone is Transform t) {
					copy.transform = t;
					t.children = new List<Transform>();
					t.parentTransform = parent;
					parent?.children.Add(t);
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Copy(copy.transform, copies);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent {
			get => parentTransform;
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				// Only position and rotation are restored. Unity's parent setter also changes
				// localScale to keep the world scale, which this stub leaves as it was.
				rotation = r;
			}
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 point)
		{
			point = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parent == null ? point : parent.TransformPoint(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			point = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
			return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
		}

		/// <summary>Turns in local space.</summary>
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

		/// <summary>A child by name or a path of names, active or not.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t?.children.Find(c => c.name == part);
			}
			return t;
		}

		public Transform FindChild(string path) => Find(path);

		/// <summary>Whether the path's names are this object's and its last parents' names.</summary>
		public bool EndsWith(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			Transform t = this;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent) {
				if (t == null || t.name != parts[i]) {
					return false;
				}
			}
			return true;
		}

		internal void TakeOver(Transform old)
		{
			localPosition = old.localPosition;
			localRotation = old.localRotation;
			localScale = old.localScale;
			parentTransform = old.parentTransform;
			children = old.children;
			if (parentTransform != null) {
				parentTransform.children[parentTransform.children.IndexOf(old)] = this;
			}
			children.ForEach(child => child.parentTransform = this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;

		/// <summary>The rectangle around the pivot at its centre.</summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled {
			get => isEnabled;
			set {
				isEnabled = value;
				Engine.Wake(gameObject);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started, awake;
		internal bool live => enabled && gameObject.activeInHierarchy;

		/// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		private int frame;
		private float until;

		internal bool ready => routine.Current switch {
			WaitForSeconds _ => Time.time >= until,
			Coroutine c => c.done,
			WWW www => www.isDone,
			_ => Time.frameCount > frame
		};

		internal void Step()
		{
			try {
				done = !routine.MoveNext();
			} catch (Exception e) {
				done = true;
				Debug.LogException(e);
			}
			frame = Time.frameCount;
			until = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
		}
	}
}
