// Part of the stand-in for the Unity 4.x engine (not available here): Object, the base of what the engine owns, with Destroy, DontDestroyOnLoad and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Like the engine: a destroyed object counts as null.</summary>
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		/// <summary>Destroyed at the end of the frame (or scene build); at once outside both.</summary>
		public static void Destroy(Object obj) { EnginePlayer.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component)
				go = ((Component)target).gameObject;
			if (!ReferenceEquals(go, null))
				go.keepOnLoad = true;
		}

		/// <summary>
		/// Copies the GameObject tree of original (a GameObject or a component's GameObject) with
		/// all components; references inside the tree point at the copies. Returns the copy of
		/// original. Awake runs on the copied behaviours once the whole tree is copied.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Component sourceComponent = original as Component;
			GameObject source = ReferenceEquals(sourceComponent, null) ? original as GameObject : sourceComponent.gameObject;
			if (ReferenceEquals(source, null))
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> added = new List<Component>();
			GameObject root = CopyTree(source, null, map, added);
			root.name = source.name + "(Clone)";
			root.transform.position = position;
			root.transform.rotation = rotation;
			foreach (Component c in added)
				Remap(c, map);
			foreach (Component c in added)
				EnginePlayer.Register(c);
			foreach (Component c in added)
				if (c is MonoBehaviour)
					EnginePlayer.Awaken((MonoBehaviour)c);
			return ReferenceEquals(sourceComponent, null) ? root : map[sourceComponent];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> added)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.placeholder = source.placeholder;
			copy.activeSelf = source.activeSelf;
			Transform from = source.transform, to = copy.transform;
			map[source] = copy;
			map[from] = to;
			if (parent != null)
				to.Attach(parent);
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component clone = (Component)c.MemberwiseClone();
				clone.m_GameObject = copy;
				clone.Copied();
				copy.components.Add(clone);
				map[c] = clone;
				added.Add(clone);
			}
			foreach (Transform child in from.children)
				CopyTree(child.gameObject, to, map, added);
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Reference-type instance fields of t and its bases, any access level.</summary>
		static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] fields;
			if (!s_Fields.TryGetValue(t, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsValueType && f.FieldType != typeof(string))
							list.Add(f);
				fields = list.ToArray();
				s_Fields[t] = fields;
			}
			return fields;
		}

		/// <summary>
		/// Points the copy's references into the copied tree at their copies. Arrays and lists
		/// are copied too (their elements remapped), and dictionaries and sets copied, so that
		/// no copy shares a container with its original.
		/// </summary>
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				object v = f.GetValue(c);
				if (v == null)
					continue;
				object nv = CopyValue(v, map);
				if (!ReferenceEquals(nv, v))
					f.SetValue(c, nv);
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : v;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array b = (Array)a.Clone();
				if (b.Rank == 1 && !b.GetType().GetElementType().IsValueType)
					for (int i = 0; i < b.Length; i++)
						b.SetValue(RemapItem(b.GetValue(i), map), i);
				return b;
			}
			Type t = v.GetType();
			if (!t.IsGenericType)
				return v;
			Type def = t.GetGenericTypeDefinition();
			Type[] args = t.GetGenericArguments();
			if (def == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t, v);
				if (!args[0].IsValueType)
					for (int i = 0; i < list.Count; i++)
						list[i] = RemapItem(list[i], map);
				return list;
			}
			if (def == typeof(Dictionary<,>))
				return t.GetConstructor(new Type[] { typeof(IDictionary<,>).MakeGenericType(args) }).Invoke(new object[] { v });
			if (def == typeof(HashSet<>))
				return t.GetConstructor(new Type[] { typeof(IEnumerable<>).MakeGenericType(args) }).Invoke(new object[] { v });
			return v;
		}

		static object RemapItem(object item, Dictionary<Object, Object> map)
		{
			Object o = item as Object;
			Object m;
			return !ReferenceEquals(o, null) && map.TryGetValue(o, out m) ? m : item;
		}
	}
}
