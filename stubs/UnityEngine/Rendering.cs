// Part of the stand-in for the Unity 4.x engine (not available here): renderers, materials, text meshes and the camera's orthographic projection; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Font : Object
	{
	}

	public class Shader : Object
	{
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		/// <summary>The renderer this material is the instance of (made by Renderer.material/materials).</summary>
		internal Renderer owner;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		/// <summary>A blank material.</summary>
		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public Texture mainTexture { get; set; }

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

		/// <summary>0 for a property never set.</summary>
		public float GetFloat(string propertyName)
		{
			float v;
			return m_Floats.TryGetValue(propertyName, out v) ? v : 0f;
		}
	}

	/// <summary>
	/// Like the engine, material/materials first make this renderer its own copies of the shared
	/// materials; sharedMaterials gives and takes copies of the array.
	/// </summary>
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return true; } }

		/// <summary>From the transform's position, rotation and lossy scale (a unit box).</summary>
		public Bounds bounds { get { return Collider.Box(transform, Vector3.zero, Vector3.one); } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				Own(0);
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					Own(i);
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); }
		}

		void Own(int i)
		{
			Material m = i < m_Materials.Length ? m_Materials[i] : null;
			if (m == null || ReferenceEquals(m.owner, this))
				return;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.owner = this;
			m_Materials[i] = copy;
		}

		/// <summary>A placeholder's renderer: two blank material slots (the art's meshes use up to two).</summary>
		internal void Blank()
		{
			if (m_Materials.Length == 0)
				m_Materials = new Material[] { new Material { name = "Blank" }, new Material { name = "Blank" } };
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, count); }

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	public class MeshFilter : Component
	{
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleLeft = 3,
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2,
	}

	/// <summary>
	/// Orthographic projection from its transform (looking along its forward, +Z), with
	/// orthographicSize half the view's height, aspect and the viewport rect. fieldOfView,
	/// cullingMask, projectionMatrix and transparencySortMode are kept only.
	/// </summary>
	public class Camera : Behaviour
	{
		float m_Aspect;
		bool m_AspectSet;

		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
		public TransparencySortMode transparencySortMode { get; set; }

		/// <summary>Width over height of the camera's part of the screen unless set.</summary>
		public float aspect
		{
			get { return m_AspectSet ? m_Aspect : rect.width * Screen.width / (rect.height * Screen.height); }
			set
			{
				m_Aspect = value;
				m_AspectSet = true;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 l = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
			return transform.position + transform.rotation * l;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = rect;
			return new Vector3((r.x + v.x * r.width) * Screen.width, (r.y + v.y * r.height) * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = rect;
			return ViewportToWorldPoint(new Vector3((position.x / Screen.width - r.x) / r.width, (position.y / Screen.height - r.y) / r.height, position.z));
		}

		/// <summary>From the near plane along the camera's forward.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}
}
