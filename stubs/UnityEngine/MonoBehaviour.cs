// Part of the stand-in for the Unity 4.x engine (not available here): MonoBehaviour with its coroutines and Invoke calls, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Awake, Start, Update, LateUpdate, FixedUpdate, OnLevelWasLoaded and OnApplicationPause are
	/// found by name (any access level) and called by EnginePlayer.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public bool useGUILayout { get; set; } = true;

		internal override void Copied()
		{
			awoken = false;
			started = false;
		}

		/// <summary>Runs at once to the first yield.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return EnginePlayer.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartByName(methodName, false, null); }

		public Coroutine StartCoroutine(string methodName, object value) { return StartByName(methodName, true, value); }

		Coroutine StartByName(string methodName, bool withValue, object value)
		{
			MethodInfo m = EnginePlayer.FindMethod(GetType(), methodName, withValue ? 1 : 0);
			if (m == null)
			{
				Debug.Log("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, withValue ? new object[] { value } : null);
			return EnginePlayer.StartCoroutine(this, routine, methodName);
		}

		/// <summary>Stops the coroutines this behaviour started by that name.</summary>
		public void StopCoroutine(string methodName) { EnginePlayer.StopCoroutines(this, methodName); }

		public void StopAllCoroutines() { EnginePlayer.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { EnginePlayer.Invoke(this, methodName, time, 0f, false); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { EnginePlayer.Invoke(this, methodName, time, repeatRate, true); }

		public void CancelInvoke() { EnginePlayer.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { EnginePlayer.CancelInvoke(this, methodName); }

		public bool IsInvoking(string methodName) { return EnginePlayer.IsInvoking(this, methodName); }
	}

	public class YieldInstruction
	{
	}

	/// <summary>What StartCoroutine returns; yielding it waits until that coroutine ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Child, Www }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal Wait wait;
		internal int yieldFrame;
		internal double until;
		internal WWW www;
		internal Coroutine child;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	/// <summary>Waits in scaled time (Time.time).</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}

	/// <summary>AddComponent adds the required component first when it is missing.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
