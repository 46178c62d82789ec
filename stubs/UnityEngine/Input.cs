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
		static readonly List<int> s_QueuedDown = new List<int>(), s_Down = new List<int>();
		static readonly List<int> s_QueuedUp = new List<int>(), s_Up = new List<int>();
		static Vector3 s_QueuedMouse;
		static bool s_MouseQueued;
		static Vector3 s_MousePosition;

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

		public static bool GetMouseButtonDown(int button) { return s_Down.Contains(button); }

		public static bool GetMouseButtonUp(int button) { return s_Up.Contains(button); }

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		internal static void QueueTouch(Vector2 position, TouchPhase phase)
		{
			s_QueuedTouches.Add(new Touch { m_Position = position, m_Phase = phase });
		}

		internal static void QueueKeyUp(KeyCode key) { s_QueuedKeysUp.Add(key); }

		internal static void QueueMouse(int button, bool down, Vector2 position)
		{
			(down ? s_QueuedDown : s_QueuedUp).Add(button);
			s_QueuedMouse = position;
			s_MouseQueued = true;
		}

		internal static void BeginFrame()
		{
			Move(s_QueuedTouches, s_Touches);
			Move(s_QueuedKeysUp, s_KeysUp);
			Move(s_QueuedDown, s_Down);
			Move(s_QueuedUp, s_Up);
			if (s_MouseQueued)
				s_MousePosition = s_QueuedMouse;
			s_MouseQueued = false;
		}

		internal static void EndFrame()
		{
			s_Touches.Clear();
			s_KeysUp.Clear();
			s_Down.Clear();
			s_Up.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			s_QueuedTouches.Clear();
			s_QueuedKeysUp.Clear();
			s_QueuedDown.Clear();
			s_QueuedUp.Clear();
			s_MouseQueued = false;
			s_MousePosition = Vector3.zero;
		}

		static void Move<T>(List<T> from, List<T> to)
		{
			to.Clear();
			to.AddRange(from);
			from.Clear();
		}
	}
}
