// Part of the stand-in for the Unity 4.x engine (not available here): Application, Time, Screen, SystemInfo, Debug and Resources.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>At the end of the current frame, or at once outside a frame (see EnginePlayer).</summary>
		public static void LoadLevel(string name) { EnginePlayer.RequestLoad(name); }

		public static void Quit() { EnginePlayer.quit = true; }

		/// <summary>Only logs and records the URL.</summary>
		public static void OpenURL(string url)
		{
			EnginePlayer.log("OpenURL " + url);
			EnginePlayer.openedUrls.Add(url);
		}

		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return EnginePlayer.dataPath; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool genuineCheckAvailable { get { return true; } }
		/// <summary>This build is not the store-signed one.</summary>
		public static bool genuine { get { return false; } }
	}

	/// <summary>Simulated time, advanced by EnginePlayer.Step.</summary>
	public static class Time
	{
		public static float time { get { return (float)EnginePlayer.time; } }
		public static float deltaTime { get { return EnginePlayer.deltaTime; } }
		public static float timeScale { get { return EnginePlayer.timeScale; } set { EnginePlayer.timeScale = value; } }
		public static float realtimeSinceStartup { get { return (float)EnginePlayer.realtime; } }
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in"; } }
	}

	public static class Debug
	{
		public static void Log(object message) { EnginePlayer.log(message == null ? "Null" : message.ToString()); }
	}

	public static class Resources
	{
		/// <summary>What the host builds for path, else a blank placeholder of that type named after path (a placeholder asset for GameObject and components).</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject go = (EnginePlayer.resourceBuilder == null ? null : EnginePlayer.resourceBuilder(path)) ?? EnginePlayer.Asset(path);
				return systemTypeInstance == typeof(GameObject) ? go : go.GetComponent(systemTypeInstance);
			}
			Object o = (Object)Activator.CreateInstance(systemTypeInstance, true);
			o.name = path;
			return o;
		}

		public static void UnloadUnusedAssets() { }
	}
}
