/*
 * Builds a level out of plain objects and plays it from text commands, printing a status line
 * after each. Main reads commands from the console until the level selection scene is asked for or
 * input ends. Run turns a command into input that lasts one frame, steps Engine for one frame or
 * for the seconds asked, reads Status, and only then rebuilds if a numbered scene was asked for.
 * Build clears every object and coroutine first, so Find and Status see only the current level.
 */
using System;
using System.Linq;
using UnityEngine;
using Variables = Parameters.Variables;

public static class Program
{
	/// <summary>
	/// Frames last 1/64 s: wait 4 runs 256 frames, wait 0.5 runs 32, and every other command runs
	/// one.
	/// </summary>
	const float FrameTime = 1 / 64f;
	const string Usage = "commands: wait SECONDS, look DX DY, tap BUTTON, key Escape";
	/// <summary>
	/// A button's index here sets its x in Layer, 3 units apart from -10.5 (index 0) to 10.5 (index
	/// 7).
	/// </summary>
	static readonly string[] Buttons = { "FireButton", "ScopeButton", "PauseButton", "ClearInstruction", "ResumeButton", "HomeButton", "RetryButton", "NextButton" };

	static void Main (string[] args)
	{
		Build (args.Length > 0 ? int.Parse (args [0]) : 1);
		Console.WriteLine ("level " + Application.loadedLevel + "; " + Usage + "; buttons: " + string.Join (" ", Buttons));
		string line;
		while (Application.SceneAsked != "LevelSelectionScene" && (line = Console.ReadLine ()) != null) {
			try {
				Console.WriteLine (Run (line));
			} catch (Exception e) {
				// Bad numbers, missing words and unknown button or key names throw and are
				// reported here, and the loop goes on.
				Console.WriteLine (e.Message + "; " + Usage);
			}
		}
	}

	public static string Run (string command)
	{
		// An empty line has no first word, so it falls to the default case and returns Usage
		// without running a frame.
		var words = command.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		int frames = 1;
		switch (words.FirstOrDefault ()) {
		case "wait":
			frames = (int) Math.Round (float.Parse (words [1]) / FrameTime);
			break;
		case "look":
			// Engine.Frame clears the axes after every frame, so a look turns by its amount only
			// once.
			Input.Axes ["Mouse X"] = float.Parse (words [1]);
			Input.Axes ["Mouse Y"] = float.Parse (words [2]);
			break;
		case "tap":
			var offset = Find (words [1]).transform.position - Find ("HUDCamera").transform.position;
			// Projects the button onto the 1280×720 screen through the 90° HUD camera: FireButton
			// sits at offset (-10.5, 0, 10), giving x = 640 - 1.05 × 360 = 262 and y = 360.
			var point = new Vector3 (Screen.width / 2f + offset.x / offset.z * Screen.height / 2f, Screen.height / 2f + offset.y / offset.z * Screen.height / 2f, 0);
			// Touches are reset after the frame, so a tap is a single press.
			Input.touches = new [] { new Touch { phase = TouchPhase.Began, position = point } };
			break;
		case "key":
			Input.KeyDown = Enum.Parse<KeyCode> (words [1]);
			break;
		default:
			return Usage;
		}
		for (int i = 0; i < frames; i++) {
			Engine.Frame (FrameTime);
		}
		// Status is read before a rebuild, so it still shows the frame that asked for the scene.
		string status = Status ();
		if (int.TryParse (Application.SceneAsked, out int level)) {
			Build (level);
		}
		return status;
	}

	public static void Build (int level)
	{
		Engine.Objects.Clear ();
		Engine.Routines.Clear ();
		Application.loadedLevel = level;
		Application.SceneAsked = null;

		var positions = new GameObject [3];
		for (int group = 1; group <= 3; group++) {
			positions [group - 1] = new GameObject ("Position" + group);
			positions [group - 1].transform.localPosition = new Vector3 (0, 0, 30 * group);
			// Two animals per group stand 20 units ahead of their position, at yaw 0 and 24: for
			// Position1 at z 30 they are at (0, 0, 50) and about (8.1, 0, 48.3).
			for (int yaw = 0; yaw <= 24; yaw += 24) {
				var animal = new GameObject ("Target Animal") { tag = "enemygroup" + group };
				animal.transform.localEulerAngles = new Vector3 (0, yaw, 0);
				animal.transform.localPosition = positions [group - 1].transform.position + animal.transform.forward * 20;
				animal.AddComponent<EnemyMovement> ();
				var head = new GameObject ("Head") { tag = "enemyhead" };
				head.transform.parent = animal.transform;
				head.AddComponent<Collider> ();
			}
		}
		// Parameters is created before Player, so Engine.Frame, which starts scripts in creation
		// order, runs its Start first.
		new GameObject ("Parameters").AddComponent<Parameters> ().Positions = positions;

		var player = new GameObject ("Player");
		player.AddComponent<PlayerMovement> ();
		var controller = player.AddComponent<PlayerController> ();
		player.AddComponent<MouseLooking> ();
		player.AddComponent<Rigidbody> ();
		controller.Shot = new AudioClip { name = "Shot" };
		controller.Normal = new AudioClip { name = "Normal" };
		player.AddComponent<AudioSource> ().clip = controller.Normal;

		var mainCamera = new GameObject ("MainCamera");
		mainCamera.transform.parent = player.transform;
		controller.MyCam = mainCamera.AddComponent<Camera> ();
		controller.MyCam.fieldOfView = 70;
		var hud = new GameObject ("HUDCamera");
		hud.transform.localPosition = new Vector3 (0, 5000, 0);
		controller.HUDCamera = hud.AddComponent<Camera> ();
		// A 90° field of view (tan 45° = 1) is what the screen projection in Run assumes.
		controller.HUDCamera.fieldOfView = 90;
		Layer ("HUD", hud, "FireButton", "ScopeButton", "PauseButton", "ClearInstruction");
		controller.PauseLayer = Layer ("PauseLayer", hud, "ResumeButton", "HomeButton");
		controller.LevelCompleteLayer = Layer ("LevelCompleteLayer", hud, "RetryButton", "NextButton");
		// While inactive, these layers' colliders drop out of Engine.Active and so out of
		// Physics.Raycast.
		controller.PauseLayer.SetActive (false);
		controller.LevelCompleteLayer.SetActive (false);
		controller.Scope = new GameObject ("Scope");
		controller.CrossHair = new GameObject ("CrossHair");
		controller.LoadingScreen = new GameObject ("LoadingScreen");
		controller.LoadingScreen.SetActive (false);
		controller.EnemyBlood = new GameObject ("EnemyBlood");
		controller.EnemyBlood.SetActive (false);

		var timer = new GameObject ("Timer");
		timer.AddComponent<TextMesh> ();
		timer.AddComponent<canvashandler> ();
	}

	static GameObject Layer (string name, GameObject hud, params string[] buttons)
	{
		var layer = new GameObject (name);
		layer.transform.parent = hud.transform;
		foreach (var button in buttons) {
			var touchable = new GameObject (button) { tag = button };
			touchable.transform.parent = layer.transform;
			touchable.transform.localPosition = new Vector3 (3 * Array.IndexOf (Buttons, button) - 10.5f, 0, 10);
			touchable.AddComponent<Collider> ();
		}
		return layer;
	}

	public static GameObject Find (string name)
	{
		// Throws when no object has the name; with duplicates, the first one created wins.
		return Engine.Objects.First (o => o.name == name);
	}

	public static string Status ()
	{
		var player = Find ("Player").transform;
		var animals = Engine.Active<EnemyMovement> ();
		var shown = new [] { "CrossHair", "Scope", "PauseLayer", "LevelCompleteLayer", "LoadingScreen" }.Where (name => Find (name).activeSelf);
		return $"level {Application.loadedLevel} | {Variables.GameState} | timeScale {Time.timeScale} | position {Variables.Player.PositionNumber} | player {player.position} facing {player.localEulerAngles}"
			+ $" | fov {Find ("MainCamera").GetComponent<Camera> ().fieldOfView} | hit {animals.Count (a => a.IsHit)}/{animals.Count} alert {animals.Count (a => a.AmIAlert)}"
			+ $" | timer {Find ("Timer").GetComponent<TextMesh> ().text} | shown {string.Join (" ", shown)} | scene asked {Application.SceneAsked ?? "none"} | Level{Application.loadedLevel} {PlayerPrefs.GetInt ("Level" + Application.loadedLevel)}";
	}
}
