// Stand-in for the Unity engine API (UnityEngine.Object, GameObject, Component, Behaviour and the
// script attributes). The actual engine is not on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Engine objects follow Unity's liveness rules: a null or destroyed Object tests false and
	/// equals null. GameObjects register their components with Engine, and coroutines run nested
	/// enumerators on a stack.
	/// </summary>
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = Dead(a), bn = Dead(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original)
		{
			// Only GameObjects can be cloned here, because a Component argument fails the cast and
			// throws. Unity instead clones that component's whole GameObject and returns the
			// matching component.
			return Cloner.Clone((GameObject)original);
		}

		// Takes effect at the end of the running frame (at once outside Engine.Frame).
		public static void Destroy(Object obj)
		{
			if (Dead(obj)) return;
			if (Engine.inFrame) Engine.destroyQueue.Add(obj); else DestroyImmediate(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (Dead(obj)) return;
			if (obj is GameObject) Engine.DestroyTree((GameObject)obj);
			else if (obj is Component) Engine.DestroyComponent((Component)obj);
			else obj.destroyed = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool isAsset, self = true;
		Transform _transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && (_transform.parentT == null ? !isAsset : _transform.parentT.gameObject.activeInHierarchy); } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (value == self) return;
			bool before = activeInHierarchy;
			self = value;
			Engine.ActiveChanged(this, before);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			Engine.version++;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				b.update = Engine.FindMethod(b.GetType(), "Update", 0);
				b.lateUpdate = Engine.FindMethod(b.GetType(), "LateUpdate", 0);
				Engine.behaviours.Add(b);
			}
			if (c is BoxCollider) Engine.colliders.Add((BoxCollider)c);
			if (c is Camera) Engine.cameras.Add((Camera)c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		// Depth first; this object is always searched, and without includeInactive only the children
		// that are active by their own flags below it, as Unity documents.
		void Collect<T>(bool includeInactive, List<T> l)
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T) l.Add((T)(object)c);
			foreach (Transform t in _transform.children.ToArray())
				if (includeInactive || t.gameObject.self) t.gameObject.Collect(includeInactive, l);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); Collect(includeInactive, l); return l.ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		internal Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t.parentT)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// "a/b/c" matches an active object c whose parent is b whose parent is a; a leading '/' asks a to be a root.
		public static GameObject Find(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.parentT;
					if (t == null || t.name != parts[i]) break;
				}
				if (i < 0 && (!rooted || t.parentT == null)) return g;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }
		public Renderer renderer { get { return go.renderer; } }
		public Animation animation { get { return go.animation; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour && go.activeInHierarchy) Engine.EnableChanged((MonoBehaviour)this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		internal MethodInfo update, lateUpdate;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this) c.done = true;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int frame;
		internal double resumeAt;
		internal Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready { get { return (waitFor == null || waitFor.done) && Time.now >= resumeAt - 1e-6; } }

		// Runs until the next yield that waits; nested enumerators run inside, as Unity does.
		internal void Step()
		{
			waitFor = null;
			while (!done && stack.Count > 0)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				// Between frames counts as the next frame's Update, where Unity would run that code.
				frame = Time.frameCount + (Engine.inFrame ? 0 : 1);
				if (y is WaitForSeconds) resumeAt = Time.now + (Engine.inFrame ? 0 : Time.deltaTime) + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine) waitFor = (Coroutine)y;
				return;
			}
			done = true;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Holds at most two required types. Unity's attribute also has m_Type2 and a three-type
		/// constructor, so code that uses them does not compile against this stub.
		/// </summary>
		public Type m_Type0, m_Type1;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
	}
	public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// The menu path is discarded, while Unity's attribute keeps it as componentMenu. ContextMenu
	/// below likewise drops the item name that Unity exposes as menuItem.
	/// </summary>
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
