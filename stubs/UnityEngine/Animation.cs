// Part of the stand-in for the Unity 4.x engine (not available here): Animation and its states, which keep and advance their times; only a clip's local position curves move anything.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Testable as bool: false for null.</summary>
	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference o) { return !ReferenceEquals(o, null); }
	}

	/// <summary>A straight line from its first key to its last.</summary>
	public class AnimationCurve
	{
		float m_TimeStart, m_ValueStart, m_TimeEnd, m_ValueEnd;

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { m_TimeStart = timeStart, m_ValueStart = valueStart, m_TimeEnd = timeEnd, m_ValueEnd = valueEnd };
		}

		internal float end { get { return m_TimeEnd; } }

		public float Evaluate(float time)
		{
			float t = m_TimeEnd > m_TimeStart ? (time - m_TimeStart) / (m_TimeEnd - m_TimeStart) : 1f;
			return m_ValueStart + (m_ValueEnd - m_ValueStart) * Math.Max(0f, Math.Min(1f, t));
		}
	}

	public class AnimationClip : Object
	{
		/// <summary>Seconds; a blank clip lasts 1 s, one with curves as long as its last key.</summary>
		public float length { get; set; } = 1f;

		internal readonly Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

		/// <summary>Only the animated object's own "localPosition.x/y/z" are kept.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (relativePath == "" && type == typeof(Transform) && propertyName.StartsWith("localPosition."))
			{
				curves[propertyName] = curve;
				length = curve.end;
			}
		}
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
	}

	public sealed class AnimationState : TrackedReference
	{
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float length { get { return clip.length; } }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; }
		/// <summary>True while playing.</summary>
		public bool enabled { get; set; }
		public int layer { get; set; }

		public float normalizedTime
		{
			get { return time / length; }
			set { time = value * length; }
		}

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	/// <summary>
	/// Its states are the clips added, or on a placeholder any name asked for (a 1 s clip). A
	/// playing state advances by deltaTime * speed each frame and stops at its end (time back
	/// to 0). Fades are instant.
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationCullingType cullingType { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.name == name)
						return s;
				if (!gameObject.placeholder)
					return null;
				AnimationClip clip = new AnimationClip();
				clip.name = name;
				AddClip(clip, name);
				return m_States[m_States.Count - 1];
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.Add(new AnimationState { name = newName, clip = clip });
		}

		/// <summary>Plays the first state.</summary>
		public bool Play()
		{
			return m_States.Count > 0 && Play(m_States[0].name);
		}

		/// <summary>Stops the others; a state already playing goes on from its time.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState s in m_States)
				if (s != state)
					Halt(s);
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in m_States)
				Halt(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				Halt(s);
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States)
				s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.time = 0f;
		}

		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		static void Halt(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		internal void Advance(float dt)
		{
			foreach (AnimationState s in m_States)
			{
				if (!s.enabled)
					continue;
				s.time += dt * s.speed;
				bool end = s.time >= s.length || s.time < 0f;
				Pose(s.clip, end ? (s.time < 0f ? 0f : s.length) : s.time);
				if (end)
					Halt(s);
			}
		}

		/// <summary>Sets the local position that the clip's curves give at time.</summary>
		void Pose(AnimationClip clip, float time)
		{
			if (clip == null || clip.curves.Count == 0)
				return;
			Vector3 p = transform.localPosition;
			foreach (KeyValuePair<string, AnimationCurve> c in clip.curves)
			{
				float v = c.Value.Evaluate(time);
				switch (c.Key)
				{
					case "localPosition.x": p.x = v; break;
					case "localPosition.y": p.y = v; break;
					case "localPosition.z": p.z = v; break;
				}
			}
			transform.localPosition = p;
		}

		internal override void Copied()
		{
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState s in m_States)
				states.Add(s.Copy());
			m_States = states;
		}
	}
}
