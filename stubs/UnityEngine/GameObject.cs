// Part of the stand-in for the Unity 4.x engine (not available here): GameObject, its components and the searches over loaded objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		/// <summary>A prefab or loaded resource: not in the scene, never awake or updated.</summary>
		internal bool asset;
		/// <summary>Stands for missing art: makes missing children and engine components on demand.</summary>
		internal bool placeholder;
		internal bool keepOnLoad;
		bool m_Active = true;
		readonly Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			components.Add(m_Transform);
			if (!asset)
				EnginePlayer.objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public bool activeSelf
		{
			get { return m_Active; }
			internal set { m_Active = value; }
		}

		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.gameObject.m_Active)
						return false;
				return true;
			}
		}

		/// <summary>Deactivating stops the coroutines of the behaviours below, like the engine.</summary>
		public void SetActive(bool value)
		{
			m_Active = value;
			if (!value)
				EnginePlayer.StopDeadCoroutines();
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			components.Add(c);
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (ReferenceEquals(FindComponent(r.m_Type0), null))
					AddComponent(r.m_Type0);
			if (placeholder && c is Renderer)
				((Renderer)c).Blank();
			if (!asset)
			{
				EnginePlayer.Register(c);
				if (c is MonoBehaviour)
					EnginePlayer.Awaken((MonoBehaviour)c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Finds a component of that type or a subclass; a placeholder makes a missing engine component.</summary>
		public Component GetComponent(Type type)
		{
			Component c = FindComponent(type);
			if (ReferenceEquals(c, null) && placeholder)
			{
				Type made = PlaceholderType(type);
				if (made != null)
					c = AddComponent(made);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		internal Component FindComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		/// <summary>The engine component type a placeholder makes when asked for type, or null.</summary>
		static Type PlaceholderType(Type type)
		{
			if (type == typeof(Collider))
				return typeof(BoxCollider);
			if (type.Assembly != typeof(Component).Assembly || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)
				|| typeof(MonoBehaviour).IsAssignableFrom(type) || type == typeof(Transform))
				return null;
			return type;
		}

		/// <summary>An active loaded object by name, or by a path "A/B" from an object named A.</summary>
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			if (rootOnly)
				name = name.Substring(1);
			int slash = name.IndexOf('/');
			string first = slash < 0 ? name : name.Substring(0, slash);
			foreach (GameObject go in EnginePlayer.objects.ToArray())
			{
				if (go.destroyed || go.name != first || (rootOnly && go.transform.m_Parent != null))
					continue;
				Transform t = slash < 0 ? go.transform : go.transform.FindPath(name.Substring(slash + 1), false);
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EnginePlayer.objects)
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}
	}
}
