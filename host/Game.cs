using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does the engine player's part. It builds each scene the game loads (Scenes), loads
/// "Loader" and steps frames at a fixed 1/60 s until Application.Quit or the given seconds.
/// </summary>
public static class Game {
	public const float frameTime = 1f / 60f;

	public static void Main(string[] args) {
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
		Start(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, "data"));
		Run(seconds);
		foreach (Exception e in EnginePlayer.errors) {
			Console.Error.WriteLine(e);
		}
	}

	/// <summary>
	/// Clears the engine, keeps the game's files in dataPath and loads the first scene.
	/// </summary>
	public static void Start(string dataPath) {
		EnginePlayer.Reset(dataPath);
		EnginePlayer.sceneBuilder = Scenes.Build;
		EnginePlayer.resourceBuilder = Scenes.Resource;
		Application.LoadLevel("Loader");
	}

	/// <summary>
	/// Steps frames for the given game seconds of real frames, or until the game quits.
	/// </summary>
	public static void Run(float seconds) {
		for (float t = 0; t < seconds && !EnginePlayer.quit; t += frameTime) {
			EnginePlayer.Step(frameTime);
		}
	}

	/// <summary>
	/// Steps frames until done() holds, for at most the given seconds; tells whether it held.
	/// </summary>
	public static bool RunUntil(Func<bool> done, float seconds = 30f) {
		for (float t = 0; t < seconds && !EnginePlayer.quit; t += frameTime) {
			if (done()) {
				return true;
			}
			EnginePlayer.Step(frameTime);
		}
		return done();
	}

	/// <summary>
	/// The live, registered button of that type (the first, or the one that also fits where).
	/// </summary>
	internal static ButtonController Button(buttonTypes type, Func<ButtonController, bool> where = null) {
		return GuiManager.instance.buttonList.Values.FirstOrDefault(b => b && b.buttonType == type && b.gameObject.activeSelf && (where == null || where(b)));
	}

	static readonly FieldInfo touchCamera = typeof(GuiManager).GetField("touchCamera", BindingFlags.NonPublic | BindingFlags.Instance);

	/// <summary>
	/// Touches a button as a finger does: a touch that begins and ends on the button's point on
	/// screen, as GuiManager's camera for touches sees it, so that the game's own touch handling
	/// (GuiManager.DetectTouch or DetectTouchLevel) decides, in the frame the touch ends.
	/// </summary>
	internal static void Touch(ButtonController button) {
		Vector2 point = ((Camera)touchCamera.GetValue(GuiManager.instance)).WorldToScreenPoint(button.collider.bounds.center);
		EnginePlayer.Touch(point, TouchPhase.Began);
		EnginePlayer.Step(frameTime);
		EnginePlayer.Touch(point, TouchPhase.Ended);
		EnginePlayer.Step(frameTime);
	}

	/// <summary>
	/// Touches a button, then lets a frame pass.
	/// </summary>
	internal static void Press(ButtonController button) {
		Touch(button);
		EnginePlayer.Step(frameTime);
	}

	internal static void Press(buttonTypes type) {
		ButtonController button = Button(type);
		if (button == null) {
			throw new InvalidOperationException("No " + type + " button in " + Application.loadedLevelName);
		}
		Press(button);
	}
}
