using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test body in its own load context, with fresh copies of the game, the stand-ins and the
/// host, so that no static state (singletons, saved data, engine objects) leaks between tests.
/// </summary>
static class Fresh
{
	static readonly string[] own = { "Game", "Stubs", "Host", "Tests", "protobuf-net", "protobuf-net.Core" };

	class Context : AssemblyLoadContext
	{
		public Context() : base("fresh game", true) { }

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return Array.IndexOf(own, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
		}
	}

	/// <summary>
	/// Runs body (a lambda that captures nothing) in a fresh context, with the game's files in
	/// dataPath (a new folder if none): running it again on the same folder restarts the game.
	/// </summary>
	public static void Run(Action body, string dataPath = null)
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath ?? Play.NewDataPath());
		var context = new Context();
		try {
			var type = context.LoadFromAssemblyName(new AssemblyName("Tests")).GetType(body.Method.DeclaringType.FullName);
			var method = type.GetMethod(body.Method.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			object target = method.IsStatic ? null : type.GetField("<>9", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) ?? Activator.CreateInstance(type);
			method.Invoke(target, null);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		} finally {
			context.Unload();
		}
	}
}
