// Stand-in for the Unity engine API (Resources.Load over the copied Resources folder, and the copying
// done by Object.Instantiate). The actual engine is not on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// path.prefab: a prefab description (GameObject); path.json/.txt/.xml: a TextAsset;
		// no file: a blank placeholder of the asked type (missing art).
		static Object Load(string path, Type type)
		{
			bool wantsObject = type == typeof(Object) || type == typeof(GameObject);
			string key = (wantsObject ? "" : type.FullName) + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o) return o;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			if (wantsObject && File.Exists(file + ".prefab"))
				o = Prefab(name, JsonDocument.Parse(File.ReadAllText(file + ".prefab")).RootElement);
			else if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (string ext in new[] { ".json", ".txt", ".xml" })
					if (File.Exists(file + ext)) { o = new TextAsset { name = name, text = File.ReadAllText(file + ext) }; break; }
			// Where no file matches, Unity's Resources.Load returns null. This stub instead
			// returns a new blank instance of the asked type, or, for GameObject and Object, a
			// placeholder asset with a MeshRenderer, an Animation and one child, so a missing
			// resource never gives null here.
			if (o == null && !wantsObject) o = (Object)Activator.CreateInstance(type, true);
			if (o == null)
			{
				GameObject g = Asset(name);
				g.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
				g.AddComponent<Animation>();
				new GameObject("child").transform.SetParent(g.transform, false);
				o = g;
			}
			o.name = name;
			cache[key] = o;
			return o;
		}

		static GameObject Asset(string name)
		{
			GameObject g = new GameObject(name);
			g.isAsset = true;
			return g;
		}

		static Vector3 Vec(JsonElement e)
		{
			return new Vector3(e[0].GetSingle(), e[1].GetSingle(), e.GetArrayLength() > 2 ? e[2].GetSingle() : 0);
		}

		static GameObject Prefab(string name, JsonElement e)
		{
			GameObject g = Asset(name);
			Fill(g, e);
			return g;
		}

		static void Fill(GameObject g, JsonElement e)
		{
			JsonElement v;
			if (e.TryGetProperty("tag", out v)) g.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) g.layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
			if (e.TryGetProperty("active", out v)) g.self = v.GetBoolean();
			if (e.TryGetProperty("position", out v)) g.transform.localPosition = Vec(v);
			if (e.TryGetProperty("rotation", out v)) g.transform.localEulerAngles = Vec(v);
			if (e.TryGetProperty("scale", out v)) g.transform.localScale = Vec(v);
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					Type t = FindType(c.GetProperty("type").GetString());
					Component comp = t == typeof(Transform) ? g.transform : g.GetComponent(t) ?? g.AddComponent(t);
					foreach (JsonProperty p in c.EnumerateObject())
						if (p.Name != "type") Set(comp, p.Name, p.Value);
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					GameObject child = new GameObject(c.GetProperty("name").GetString());
					child.transform.SetParent(g.transform, false);
					Fill(child, c);
				}
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) break;
			}
			if (t == null) throw new Exception("Resources: no component class " + name);
			types[name] = t;
			return t;
		}

		static void Set(object target, string member, JsonElement value)
		{
			Type type = target.GetType();
			FieldInfo f = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo p = f == null ? type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
			if (f == null && p == null) throw new Exception("Resources: " + type.Name + " has no member " + member);
			object v = Convert(value, f != null ? f.FieldType : p.PropertyType);
			if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
		}

		static object Convert(JsonElement v, Type t)
		{
			if (t == typeof(Vector3)) return Vec(v);
			if (t == typeof(Vector2)) return (Vector2)Vec(v);
			if (t.IsEnum) return Enum.Parse(t, v.GetString());
			if (t == typeof(string)) return v.GetString();
			if (t == typeof(bool)) return v.GetBoolean();
			return System.Convert.ChangeType(v.GetDouble(), t);
		}
	}

	// The copy made by Object.Instantiate: the whole tree with all components; component fields are
	// copied (shallow), references into the copied tree point to the copies.
	internal static class Cloner
	{
		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Copy(original, map);
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = original.transform.position;
			copy.transform.localRotation = original.transform.rotation;
			foreach (KeyValuePair<object, object> p in map)
				if (p.Key is Component && !(p.Key is Transform)) Fields((Component)p.Key, (Component)p.Value, map);
			copy.self = original.self;
			if (copy.activeInHierarchy) Engine.ActiveChanged(copy, false);
			return copy;
		}

		static GameObject Copy(GameObject o, Dictionary<object, object> map)
		{
			GameObject c = new GameObject(o.name);
			c.self = false; // no messages until the whole tree is there
			c.tag = o.tag;
			c.layer = o.layer;
			map[o] = c;
			map[o.transform] = c.transform;
			c.transform.localPosition = o.transform.localPosition;
			c.transform.localRotation = o.transform.localRotation;
			c.transform.localScale = o.transform.localScale;
			foreach (Component oc in o.components)
			{
				if (oc is Transform || oc.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(oc.GetType(), true);
				if (oc is Behaviour) ((Behaviour)cc)._enabled = ((Behaviour)oc)._enabled;
				c.Attach(cc);
				map[oc] = cc;
			}
			foreach (Transform t in o.transform.children)
			{
				if (t.destroyed) continue;
				GameObject child = Copy(t.gameObject, map);
				child.transform.SetParent(c.transform, false);
				child.self = t.gameObject.self;
			}
			return c;
		}

		static void Fields(Component from, Component to, Dictionary<object, object> map)
		{
			// Unity's Instantiate copies only serialized fields and copies serializable classes
			// and lists deeply. This stub copies every declared instance field, public or private,
			// shallowly; only engine objects inside the copied tree, and arrays or lists of them,
			// are remapped to the copies.
			for (Type t = from.GetType(); !engineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			object r;
			if (v == null) return null;
			if (v is Object) return map.TryGetValue(v, out r) ? r : v;
			if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(t.GetGenericArguments()[0]))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Remap(e, map));
				return l;
			}
			return v;
		}
	}
}
