// A plain stand-in of the Unity engine (not Unity's code): its objects, components, transforms and assets, as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum Space { World, Self }
	public enum HideFlags { None, HideAndDontSave }

	public class Object
	{
		string _name;
		internal bool destroyed;
		public string name
		{
			get => this is Component c ? c.gameObject.name : _name;
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;

		public static void Destroy(Object obj, float t = 0f) { Engine.destroys.Add((obj, Time.time + t)); }

		// A copy of the object and its children, with references inside it pointing at the copies, put under the parent.
		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>();
			GameObject clone = Copy(original, map);
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform))
					foreach (FieldInfo f in Fields(from.GetType()))
					{
						// In this stub every instance field of each copied component is copied,
						// private unserialized ones included, and references into the copied tree
						// point at the copies. Unity's Instantiate carries over serialized fields
						// only.
						object v = f.GetValue(from);
						f.SetValue(pair.Value, v != null && map.TryGetValue(v, out object to) ? to : v);
					}
			clone.name = original.name + "(Clone)";
			clone.transform.parent = parent;
			if (Engine.playing)
				Engine.Awake(clone);
			return clone;
		}

		static GameObject Copy(GameObject original, Dictionary<object, object> map)
		{
			var go = new GameObject(original.name) { activeSelf = original.activeSelf, layer = original.layer };
			Transform from = original.transform, to = go.transform;
			map[original] = go;
			map[from] = to;
			to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
			foreach (Component c in original.components.Skip(1))
				map[c] = go.Add((Component)Activator.CreateInstance(c.GetType()));
			foreach (Transform child in from.children)
				Copy(child.gameObject, map).transform.parent = to;
			return go;
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t != typeof(Behaviour) || f.Name == "enabled")
						yield return f;
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component>();
		public bool activeSelf = true;
		public int layer;
		public HideFlags hideFlags;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = Add(new Transform());
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value && Engine.playing)
				Engine.Awake(this);
		}

		internal T Add<T>(T c) where T : Component
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = Add(new T());
			if (Engine.playing)
				Engine.Awake(this);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		/// <summary>
		/// This stub includes components on inactive children, whereas Unity's
		/// GetComponentsInChildren without arguments skips inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() => transform.Hierarchy().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform _parent;
		internal List<Transform> children = new List<Transform>();

		// Setting the parent keeps the local values; SetParent keeps the world ones.
		public Transform parent
		{
			get => _parent;
			// Unity's parent setter keeps world position, rotation and scale, as SetParent does in
			// this stub.
			set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
		}

		internal IEnumerable<Transform> Hierarchy() => children.SelectMany(c => c.Hierarchy()).Prepend(this);
		internal bool IsChildOf(Transform t) => this == t || parent != null && parent.IsChildOf(t);

		public Matrix4x4 localToWorldMatrix => (parent == null ? Matrix4x4.identity : parent.localToWorldMatrix) * Matrix4x4.TRS(localPosition, localRotation, localScale);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.localToWorldMatrix.MultiplyPoint(localPosition);
			set => localPosition = parent == null ? value : parent.worldToLocalMatrix.MultiplyPoint(value);
		}
		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;

		public void SetParent(Transform p)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parent = p;
			position = pos;
			rotation = rot;
			localScale = p == null ? scale : new Vector3(scale.x / p.lossyScale.x, scale.y / p.lossyScale.y, scale.z / p.lossyScale.z);
		}
		public void SetPositionAndRotation(Vector3 pos, Quaternion rot) { position = pos; rotation = rot; }
		public void Translate(Vector3 v, Space relativeTo = Space.Self) { position += relativeTo == Space.World ? v : rotation * v; }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.World) rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			else localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool awoken, started;
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float wake;
	}

	public class WaitForEndOfFrame { }
	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine at once up to its first wait; the frame resumes it after.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, routine = routine };
			if (Engine.Resume(c))
				Engine.coroutines.Add(c);
			return c;
		}
	}

	public class ScriptableObject : Object { }

	public static class Resources
	{
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object o) ? o as T : null;
	}

	public class Mesh : Object { }
	public class Sprite : Object { }
	public class AudioClip : Object { public float length; }

	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
	[AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
