// Part of the stand-in for the Unity 4.x engine (not available here): Social (leaderboards, achievements, sign-in), a service not rebuilt: the user is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		bool completed { get; }
	}
}

namespace UnityEngine
{
	/// <summary>Every call fails at once: callbacks get false or no achievements; the UI calls only log.</summary>
	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback) { callback(false); }
		}

		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }

		public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }

		public static void ShowLeaderboardUI() { EnginePlayer.log("Social.ShowLeaderboardUI"); }

		public static void ShowAchievementsUI() { EnginePlayer.log("Social.ShowAchievementsUI"); }

		public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
	}
}
