// Part of the stand-in for the Unity 4.x engine (not available here): the engine player's loop (scene loads, frames, behaviours, coroutines, Invoke calls), driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Host API of the engine stand-in, used by the host program and tests only (never by the
	/// game's scripts): it does what the engine's player does around the scripts. Loaded objects
	/// and behaviours live in registries here; Step runs one frame.
	/// </summary>
	public static class EnginePlayer
	{
		/// <summary>Builds the named scene (called by a scene load, between BeginScene and EndScene).</summary>
		public static Action<string> sceneBuilder;
		/// <summary>Builds the named resource that Resources.Load asks for, or gives null for a blank placeholder.</summary>
		public static Func<string, GameObject> resourceBuilder;
		/// <summary>Where Debug.Log, OpenURL and exceptions are written.</summary>
		public static Action<string> log = Console.WriteLine;
		/// <summary>Set by Application.Quit.</summary>
		public static bool quit;
		/// <summary>
		/// The project's script execution order by behaviour type (default 0): lower first for
		/// Start, FixedUpdate, Update and LateUpdate, else the order added. Awake calls keep the
		/// order added.
		/// </summary>
		public static Dictionary<Type, int> startOrder = new Dictionary<Type, int>();
		/// <summary>Exceptions thrown by the scripts' callbacks, coroutines and Invoke calls.</summary>
		public static List<Exception> errors = new List<Exception>();
		/// <summary>The URLs Application.OpenURL was given.</summary>
		public static List<string> openedUrls = new List<string>();

		static string s_DataPath;

		/// <summary>Application.persistentDataPath: GAME_DATA_PATH, else "data" under the current directory; created if missing.</summary>
		public static string dataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					s_DataPath = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : env;
				}
				Directory.CreateDirectory(s_DataPath);
				return s_DataPath;
			}
			set { s_DataPath = value; }
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<Animation> animations = new List<Animation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<Action> nextFrame = new List<Action>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
		static int sceneDepth;
		static int busy;
		static bool inFrame;
		static string pendingLevel;
		static bool firstLoadDone;

		internal static int frame;
		internal static double time;
		internal static double realtime;
		internal static float deltaTime;
		internal static float timeScale = 1f;

		sealed class InvokeCall
		{
			internal MonoBehaviour owner;
			internal string name;
			internal double due;
			internal float rate;
			internal bool repeat;
			internal bool cancelled;
		}

		sealed class Callbacks
		{
			internal MethodInfo awake, start, update, lateUpdate, fixedUpdate, levelLoaded;
		}

		static readonly Dictionary<Type, Callbacks> s_Callbacks = new Dictionary<Type, Callbacks>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Drops every object and all engine state; dataPath null means the default.</summary>
		public static void Reset(string dataPath)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			bodies.Clear();
			animations.Clear();
			coroutines.Clear();
			invokes.Clear();
			nextFrame.Clear();
			pendingDestroy.Clear();
			awakeQueue.Clear();
			sceneDepth = 0;
			busy = 0;
			inFrame = false;
			pendingLevel = null;
			firstLoadDone = false;
			frame = 0;
			time = 0;
			realtime = 0;
			deltaTime = 0f;
			timeScale = 1f;
			quit = false;
			errors.Clear();
			openedUrls.Clear();
			EnginePlayer.dataPath = dataPath;
			PlayerPrefs.Unload();
			Input.Clear();
			Application.loadedLevelName = "";
			AndroidJavaClass.answer = "1";
		}

		/// <summary>From here to EndScene, Awake calls wait and then run in the order added.</summary>
		public static void BeginScene() { sceneDepth++; }

		public static void EndScene()
		{
			if (--sceneDepth > 0)
				return;
			busy++;
			for (int i = 0; i < awakeQueue.Count; i++)
				if (!awakeQueue[i].destroyed)
					DoAwake(awakeQueue[i]);
			awakeQueue.Clear();
			busy--;
			if (!Deferring)
				FlushDestroy();
		}

		/// <summary>
		/// One frame: queued input; time; Start of new behaviours; FixedUpdate and rigidbodies;
		/// answers due this frame; Update; coroutines due; Invoke calls due; animations;
		/// LateUpdate; WaitForEndOfFrame coroutines; destroys; a pending scene load.
		/// </summary>
		public static void Step(float dt)
		{
			inFrame = true;
			frame++;
			Action[] answers = nextFrame.ToArray();
			nextFrame.Clear();
			Input.BeginFrame();
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtime += dt;
			Callbacks cb;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					Call(b, Info(b).start, null);
				}
			if (deltaTime > 0f)
			{
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (Runs(b) && (cb = Info(b)).fixedUpdate != null)
						Call(b, cb.fixedUpdate, null);
				foreach (Rigidbody r in bodies.ToArray())
					if (!r.destroyed && r.gameObject.activeInHierarchy)
						r.FixedStep(deltaTime);
			}
			foreach (Action a in answers)
				Run(a);
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && (cb = Info(b)).update != null)
					Call(b, cb.update, null);
			RunCoroutines();
			RunInvokes();
			foreach (Animation a in animations.ToArray())
				if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy)
					a.Advance(deltaTime);
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && (cb = Info(b)).lateUpdate != null)
					Call(b, cb.lateUpdate, null);
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.wait == Coroutine.Wait.EndOfFrame)
				{
					if (Dead(c))
						c.done = true;
					else
						Advance(c);
				}
			FlushDestroy();
			Purge();
			inFrame = false;
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadNow(level);
			}
			Input.EndFrame();
		}

		public static void Touch(Vector2 position, TouchPhase phase) { Input.QueueTouch(position, phase); }

		public static void KeyUp(KeyCode key) { Input.QueueKeyUp(key); }


		/// <summary>A loaded GameObject standing for missing art (see GameObject.placeholder).</summary>
		public static GameObject Placeholder(string name)
		{
			GameObject go = new GameObject(name);
			go.placeholder = true;
			return go;
		}

		/// <summary>
		/// A placeholder prefab: not in the scene (no Awake or Update for its behaviours, not
		/// found by GameObject.Find, not hit by Physics, not dropped by a scene load); objects
		/// parented under it become part of it. Instantiate makes loaded copies of it.
		/// </summary>
		public static GameObject Asset(string name)
		{
			GameObject go = new GameObject(name, true);
			go.placeholder = true;
			return go;
		}

		static bool Deferring { get { return inFrame || sceneDepth > 0 || busy > 0; } }

		static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void RequestLoad(string level)
		{
			if (Deferring)
				pendingLevel = level;
			else
				LoadNow(level);
		}

		/// <summary>
		/// Drops the roots not kept by DontDestroyOnLoad, has sceneBuilder build the scene, then
		/// calls OnLevelWasLoaded, except for the first load after Reset: like the engine, the
		/// scene the player starts with gets none.
		/// </summary>
		static void LoadNow(string level)
		{
			busy++;
			FlushDestroy();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.m_Parent == null && !go.keepOnLoad)
					DestroyNow(go);
			Purge();
			Application.loadedLevelName = level;
			BeginScene();
			if (sceneBuilder != null)
				sceneBuilder(level);
			EndScene();
			FlushDestroy();
			if (firstLoadDone)
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (!b.destroyed && Info(b).levelLoaded != null)
						Call(b, Info(b).levelLoaded, null);
			firstLoadDone = true;
			busy--;
			if (!Deferring)
				FlushDestroy();
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour)
			{
				int order = Order(c), i = behaviours.Count;
				while (i > 0 && Order(behaviours[i - 1]) > order)
					i--;
				behaviours.Insert(i, (MonoBehaviour)c);
			}
			else if (c is Collider)
				colliders.Add((Collider)c);
			else if (c is Rigidbody)
				bodies.Add((Rigidbody)c);
			else if (c is Animation)
				animations.Add((Animation)c);
		}

		static int Order(Component c)
		{
			int order;
			return startOrder != null && startOrder.TryGetValue(c.GetType(), out order) ? order : 0;
		}

		/// <summary>Takes the object and all below it out of the scene, into the asset it was parented under.</summary>
		internal static void MakeAsset(GameObject go)
		{
			go.asset = true;
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (!ReferenceEquals(b, null))
				{
					behaviours.Remove(b);
					awakeQueue.Remove(b);
				}
				colliders.Remove(c as Collider);
				bodies.Remove(c as Rigidbody);
				animations.Remove(c as Animation);
			}
			foreach (Transform child in go.transform.children)
				if (!child.gameObject.asset)
					MakeAsset(child.gameObject);
		}

		/// <summary>Awake now, or when the scene being built is done.</summary>
		internal static void Awaken(MonoBehaviour b)
		{
			if (sceneDepth > 0)
				awakeQueue.Add(b);
			else
				DoAwake(b);
		}

		static void DoAwake(MonoBehaviour b)
		{
			if (b.awoken)
				return;
			b.awoken = true;
			Call(b, Info(b).awake, null);
		}

		internal static void NextFrame(Action a) { nextFrame.Add(a); }

		static void Run(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
		}

		internal static void Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			if (m == null)
				return;
			try
			{
				m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		/// <summary>Logs the exception with its stack trace, like the engine's console, and keeps it in errors.</summary>
		internal static void Report(Exception e)
		{
			errors.Add(e);
			log(e.ToString());
		}

		static Callbacks Info(MonoBehaviour b)
		{
			Type t = b.GetType();
			Callbacks cb;
			if (!s_Callbacks.TryGetValue(t, out cb))
			{
				cb = new Callbacks
				{
					awake = FindMethod(t, "Awake", 0),
					start = FindMethod(t, "Start", 0),
					update = FindMethod(t, "Update", 0),
					lateUpdate = FindMethod(t, "LateUpdate", 0),
					fixedUpdate = FindMethod(t, "FixedUpdate", 0),
					levelLoaded = FindMethod(t, "OnLevelWasLoaded", 0),
				};
				s_Callbacks[t] = cb;
			}
			return cb;
		}

		/// <summary>An instance method of type or its bases (below MonoBehaviour) by name and parameter count, any access level.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			MethodInfo found;
			if (s_Methods.TryGetValue((type, name, parameters), out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
			s_Methods[(type, name, parameters)] = found;
			return found;
		}

		// Destroy

		internal static void Destroy(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed)
				return;
			if (o is Transform)
			{
				log("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			if (!Deferring)
				DestroyNow(o);
			else if (!pendingDestroy.Contains(o))
				pendingDestroy.Add(o);
		}

		static void FlushDestroy()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list)
					DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed)
				return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (!ReferenceEquals(go, null))
			{
				go.transform.Detach();
				DestroyTree(go);
			}
			else if (!ReferenceEquals(c, null))
			{
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
				o.destroyed = true;
			StopDeadCoroutines();
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children)
				DestroyTree(child.gameObject);
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
		}

		/// <summary>Drops destroyed entries from the registries.</summary>
		static void Purge()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			bodies.RemoveAll(o => o.destroyed);
			animations.RemoveAll(o => o.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.cancelled);
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				log("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		/// <summary>A coroutine of a destroyed or inactive object stops.</summary>
		static bool Dead(Coroutine c)
		{
			return c.owner.destroyed || !c.owner.gameObject.activeInHierarchy;
		}

		internal static void StopDeadCoroutines()
		{
			foreach (Coroutine c in coroutines)
				if (!c.done && Dead(c))
					c.done = true;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, owner) && (methodName == null || c.methodName == methodName))
					c.done = true;
		}

		/// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try
				{
					more = c.routine.MoveNext();
				}
				catch (Exception e)
				{
					c.done = true;
					Report(e);
					return;
				}
				if (c.done)
					return;
				if (!more)
				{
					c.done = true;
					foreach (Coroutine w in c.waiters.ToArray())
						if (!w.done && w.wait == Coroutine.Wait.Child && ReferenceEquals(w.child, c))
							Advance(w);
					return;
				}
				object y = c.routine.Current;
				c.yieldFrame = frame;
				if (y is Coroutine)
				{
					Coroutine child = (Coroutine)y;
					if (child.done)
						continue;
					c.wait = Coroutine.Wait.Child;
					c.child = child;
					child.waiters.Add(c);
				}
				else if (y is WaitForSeconds)
				{
					c.wait = Coroutine.Wait.Seconds;
					c.until = time + ((WaitForSeconds)y).seconds;
				}
				else if (y is WaitForEndOfFrame)
					c.wait = Coroutine.Wait.EndOfFrame;
				else if (y is WWW)
				{
					c.wait = Coroutine.Wait.Www;
					c.www = (WWW)y;
				}
				else
					c.wait = Coroutine.Wait.NextFrame;
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
					continue;
				if (Dead(c))
				{
					c.done = true;
					continue;
				}
				bool due;
				switch (c.wait)
				{
					case Coroutine.Wait.NextFrame: due = frame > c.yieldFrame; break;
					case Coroutine.Wait.Seconds: due = frame > c.yieldFrame && time >= c.until; break;
					case Coroutine.Wait.Www: due = c.www.isDone; break;
					default: due = false; break;
				}
				if (due)
					Advance(c);
			}
		}

		// Invoke

		internal static void Invoke(MonoBehaviour owner, string name, float delay, float rate, bool repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, name = name, due = time + delay, rate = rate, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			foreach (InvokeCall i in invokes)
				if (ReferenceEquals(i.owner, owner) && (name == null || i.name == name))
					i.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			foreach (InvokeCall i in invokes)
				if (!i.cancelled && ReferenceEquals(i.owner, owner) && i.name == name)
					return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeCall i in invokes.ToArray())
			{
				while (!i.cancelled && time >= i.due)
				{
					if (i.owner.destroyed)
					{
						i.cancelled = true;
						break;
					}
					if (i.repeat && i.rate > 0f)
						i.due += i.rate;
					else
						i.cancelled = true;
					MethodInfo m = FindMethod(i.owner.GetType(), i.name, 0);
					if (m == null)
						log("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
					else
						Call(i.owner, m, null);
				}
			}
		}
	}
}
