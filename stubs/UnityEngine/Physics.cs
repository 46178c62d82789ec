// Part of the stand-in for the Unity 4.x engine (not available here): Physics queries against collider bounds, colliders, Rigidbody motion (a falling body lands on what is below it, a fixed joint holds its body) and joints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Collider collider { get { return m_Collider; } }
		/// <summary>The transform of the rigidbody the collider belongs to, or else of the collider.</summary>
		public Transform transform { get { return m_Collider == null ? null : m_Collider.attachedRigidbody != null ? m_Collider.attachedRigidbody.transform : m_Collider.transform; } }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	/// <summary>
	/// Casts and overlaps test the world bounds of enabled colliders on active objects whose layer
	/// is in the mask; like the engine, a cast misses colliders it starts inside. Nearest hit first.
	/// </summary>
	public static class Physics
	{
		internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<int> ignored = new HashSet<int>();

		/// <summary>The layer collision matrix (project settings): bodies on these layers pass through each other.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore)
				ignored.Add(key);
			else
				ignored.Remove(key);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return ignored.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(Cast(ray.origin, ray.direction, Vector3.zero, distance, layerMask), out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(Cast(origin, direction, Vector3.zero, distance, layerMask), out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return First(Cast(origin, direction, new Vector3(radius, radius, radius), distance, layerMask), out hitInfo);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
		{
			return Cast(origin, direction, new Vector3(radius, radius, radius), distance, layerMask).ToArray();
		}

		/// <summary>Sweeps the box around the capsule.</summary>
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			Vector3 half = (point2 - point1) * 0.5f;
			Vector3 extents = new Vector3(Math.Abs(half.x) + radius, Math.Abs(half.y) + radius, Math.Abs(half.z) + radius);
			return First(Cast(point1 + half, direction, extents, distance, layerMask), out hitInfo);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in EnginePlayer.colliders)
			{
				if (!Usable(c, layerMask))
					continue;
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				Vector3 nearest = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
				if (Vector3.Distance(nearest, position) <= radius)
					found.Add(c);
			}
			return found.ToArray();
		}

		static bool Usable(Collider c, int layerMask)
		{
			return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0;
		}

		/// <summary>A box of half size extents moved from origin along direction: the ray against each bounds grown by extents.</summary>
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 extents, float distance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in EnginePlayer.colliders)
			{
				if (!Usable(c, layerMask))
					continue;
				Bounds b = c.bounds;
				b.extents += extents;
				RaycastHit hit;
				if (Hit(c, b, ray, distance, out hit))
					hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		internal static bool Hit(Collider c, Bounds b, Ray ray, float distance, out RaycastHit hit)
		{
			float d;
			hit = default(RaycastHit);
			if (!b.IntersectRay(ray, out d) || d < 0f || d > distance)
				return false;
			hit.m_Collider = c;
			hit.point = ray.GetPoint(d);
			hit.distance = d;
			return true;
		}

		static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}
	}

	public class PhysicMaterial : Object
	{
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public PhysicMaterial material { get; set; }

		/// <summary>The rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.FindComponent(typeof(Rigidbody)) is Rigidbody body)
						return body;
				return null;
			}
		}

		/// <summary>World axis-aligned bounds, scaled by the lossy scale.</summary>
		public Bounds bounds { get { return WorldBounds(); } }

		internal abstract Bounds WorldBounds();

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Physics.Hit(this, bounds, ray, distance, out hitInfo); }

		/// <summary>World bounds of a box (local center and size) on t.</summary>
		internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 s = Vector3.Scale(t.lossyScale, size) * 0.5f;
			Quaternion r = t.rotation;
			Vector3 ax = r * new Vector3(s.x, 0f, 0f), ay = r * new Vector3(0f, s.y, 0f), az = r * new Vector3(0f, 0f, s.z);
			Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(t.TransformPoint(center), e * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds() { return Box(transform, center, size); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>0, 1, 2: the X, Y or Z axis.</summary>
		public int direction { get; set; } = 1;

		internal override Bounds WorldBounds()
		{
			float d = radius * 2f, h = Math.Max(height, d);
			return Box(transform, center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126,
	}

	/// <summary>Each fixed step a non-kinematic awake body that no fixed joint holds takes force/mass, gravity and drag, and moves its transform.</summary>
	public class Rigidbody : Component
	{
		Vector3 m_Velocity;
		Vector3 m_Force;
		bool m_Sleeping;

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set
			{
				m_Velocity = value;
				m_Sleeping = false;
			}
		}

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public float sleepVelocity { get; set; } = 0.14f;
		public float sleepAngularVelocity { get; set; } = 0.14f;
		public int solverIterationCount { get; set; } = 6;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force)
		{
			m_Force += force;
			m_Sleeping = false;
		}

		public void Sleep()
		{
			m_Sleeping = true;
			m_Velocity = Vector3.zero;
		}

		public void WakeUp() { m_Sleeping = false; }

		public bool IsSleeping() { return m_Sleeping; }

		internal void FixedStep(float dt)
		{
			Vector3 force = m_Force;
			m_Force = Vector3.zero;
			if (isKinematic || m_Sleeping || gameObject.FindComponent(typeof(FixedJoint)) != null)
				return;
			Vector3 v = m_Velocity + force * (dt / mass);
			if (useGravity)
				v += Physics.gravity * dt;
			v *= Mathf.Clamp(1f - drag * dt, 0f, 1f);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0)
				v.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0)
				v.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0)
				v.z = 0f;
			List<Collider> own = v.y < 0f ? EnginePlayer.colliders.FindAll(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.attachedRigidbody == this) : new List<Collider>();
			Bounds[] before = own.ConvertAll(c => c.bounds).ToArray();
			if (v.x != 0f || v.y != 0f || v.z != 0f)
				transform.position += v * dt;
			for (int i = 0; i < own.Count && v.y < 0f; i++)
				Land(own[i], before[i], ref v);
			m_Velocity = v;
		}

		/// <summary>
		/// A falling body comes to rest on the top of a collider that one of its colliders was above
		/// before the step (or sunk into by less than the 0.01 the engine lets contacts overlap).
		/// </summary>
		void Land(Collider own, Bounds before, ref Vector3 v)
		{
			Bounds after = own.bounds;
			foreach (Collider c in EnginePlayer.colliders)
			{
				if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy)
					continue;
				Bounds b = c.bounds;
				if (before.min.y >= b.max.y - 0.01f && after.min.y < b.max.y && after.max.x > b.min.x && after.min.x < b.max.x
					&& !Physics.GetIgnoreLayerCollision(own.gameObject.layer, c.gameObject.layer) && c.attachedRigidbody != this)
				{
					transform.position += new Vector3(0f, b.max.y - after.min.y, 0f);
					v.y = 0f;
					return;
				}
			}
		}
	}

	public abstract class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public Vector3 anchor { get; set; }
	}

	public class FixedJoint : Joint
	{
	}
}
