// Part of the stand-in for the Unity 4.x engine (not available here): Transform, the hierarchy and its positions composed through parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Enumerates its children.</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		internal Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		/// <summary>The parent's position + the parent's rotation * (the parent's lossy scale ⊙ local).</summary>
		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>
		/// Setting it keeps the world position, rotation and scale, like the engine. Under an
		/// asset (EnginePlayer.Asset) the object becomes part of that asset.
		/// </summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent))
					return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				Detach();
				if (!ReferenceEquals(value, null))
				{
					Attach(value);
					if (value.gameObject.asset && !gameObject.asset)
						EnginePlayer.MakeAsset(gameObject);
				}
				position = p;
				rotation = r;
				m_LocalScale = m_Parent == null ? s : Divide(s, m_Parent.lossyScale);
			}
		}

		public int childCount { get { return children.Count; } }

		/// <summary>A placeholder makes blank children up to index.</summary>
		public Transform GetChild(int index)
		{
			while (gameObject.placeholder && children.Count <= index)
				MakeChild("Child" + children.Count);
			return children[index];
		}

		/// <summary>A child by name or by a path "A/B"; a placeholder makes what is missing.</summary>
		public Transform Find(string name) { return FindPath(name, true); }

		public Transform FindChild(string name) { return FindPath(name, true); }

		internal Transform FindPath(string path, bool make)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
				{
					if (!make || !t.gameObject.placeholder)
						return null;
					next = t.MakeChild(part);
				}
				t = next;
			}
			return t;
		}

		/// <summary>A blank placeholder child at this transform's place.</summary>
		Transform MakeChild(string name)
		{
			GameObject go = new GameObject(name, gameObject.asset);
			go.placeholder = true;
			go.transform.Attach(this);
			return go.transform;
		}

		/// <summary>Moves along the transform's own axes.</summary>
		public void Translate(Vector3 translation) { position += rotation * translation; }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		internal Vector3 InverseTransformPoint(Vector3 p) { return Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale); }

		/// <summary>Links under parent keeping the local values.</summary>
		internal void Attach(Transform parent)
		{
			m_Parent = parent;
			parent.children.Add(this);
		}

		internal void Detach()
		{
			if (m_Parent != null)
				m_Parent.children.Remove(this);
			m_Parent = null;
		}

		/// <summary>Component-wise a / b, 0 where b is 0.</summary>
		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
