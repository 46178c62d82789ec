// Part of the stand-in for the Unity 4.x engine (not available here): Input, read from a queue that the host or a test fills through EnginePlayer.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Ended = 3,
		Canceled = 4,
	}

	/// <summary>Escape, plus the keys the code asks for by name ("space", "right", "left", "d", "v").</summary>
	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		D = 100,
		V = 118,
		RightArrow = 275,
		LeftArrow = 276,
	}

	public struct Touch
	{
		internal Vector2 m_Position;
		internal TouchPhase m_Phase;

		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	/// <summary>Queued input applies for the next frame only.</summary>
	public static class Input
	{
		static readonly List<Touch> s_QueuedTouches = new List<Touch>(), s_Touches = new List<Touch>();
		static readonly List<KeyCode> s_QueuedKeysUp = new List<KeyCode>(), s_KeysUp = new List<KeyCode>();

		static readonly Dictionary<string, KeyCode> s_Names = new Dictionary<string, KeyCode>
		{
			{ "escape", KeyCode.Escape },
			{ "space", KeyCode.Space },
			{ "d", KeyCode.D },
			{ "v", KeyCode.V },
			{ "right", KeyCode.RightArrow },
			{ "left", KeyCode.LeftArrow },
		};

		public static int touchCount { get { return s_Touches.Count; } }

		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

		public static bool GetKeyUp(string name)
		{
			KeyCode key;
			return s_Names.TryGetValue(name, out key) && GetKeyUp(key);
		}

		/// <summary>There is no mouse here: the host and the tests give touches.</summary>
		public static bool GetMouseButtonDown(int button) { return false; }

		public static bool GetMouseButtonUp(int button) { return false; }

		public static Vector3 mousePosition { get { return Vector3.zero; } }

		internal static void QueueTouch(Vector2 position, TouchPhase phase)
		{
			s_QueuedTouches.Add(new Touch { m_Position = position, m_Phase = phase });
		}

		internal static void QueueKeyUp(KeyCode key) { s_QueuedKeysUp.Add(key); }

		internal static void BeginFrame()
		{
			Move(s_QueuedTouches, s_Touches);
			Move(s_QueuedKeysUp, s_KeysUp);
		}

		internal static void EndFrame()
		{
			s_Touches.Clear();
			s_KeysUp.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			s_QueuedTouches.Clear();
			s_QueuedKeysUp.Clear();
		}

		static void Move<T>(List<T> from, List<T> to)
		{
			to.Clear();
			to.AddRange(from);
			from.Clear();
		}
	}
}
