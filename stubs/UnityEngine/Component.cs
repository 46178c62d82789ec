// Part of the stand-in for the Unity 4.x engine (not available here): Component with its shortcut properties, and Behaviour.
using System;

namespace UnityEngine
{
	public abstract class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }

		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }

		/// <summary>Called on a fresh copy made by Instantiate, before its references are remapped.</summary>
		internal virtual void Copied() { }
	}

	public abstract class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}
}
