/*
 * Drives whole levels through Program.Run commands and checks the shared static state, scene
 * objects and console output that result. Each test starts with Program.Build, because Engine,
 * Variables, Time and PlayerPrefs are static and outlive a test. Build clears only objects and
 * coroutines, so the level's own scripts must restore the rest. Console output goes to a writer
 * per test, so tests can assert on the sound and ad lines the stubs print.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Variables = Parameters.Variables;
using GAME_STATES = Parameters.Constants.GAME_STATES;

public class GameTests
{
	/// <summary>
	/// xUnit creates the class anew for each test, so this writer holds only that test's output.
	/// </summary>
	readonly StringWriter Output = new StringWriter ();

	public GameTests ()
	{
		Console.SetOut (Output);
		// PlayerPrefs persist across tests in one process, and one test sets sound to 0, so every
		// test starts with sound on.
		PlayerPrefs.SetInt ("sound", 1);
	}

	static void Play (params string[] commands)
	{
		foreach (var command in commands) {
			Program.Run (command);
		}
	}

	static void PlayLevel ()
	{
		for (int group = 1; group <= 3; group++) {
			// For each group: 4 s to reach the position, a shot, a 24° turn (2 × sensitivity 12,
			// the yaw between a group's two animals in Program.Build), then a second shot.
			Play ("wait 4", "tap FireButton", "look 2 0", "tap FireButton");
		}
	}

	/// <summary>
	/// Looked up on each use because every Build replaces the player.
	/// </summary>
	static GameObject Player { get { return Program.Find ("Player"); } }

	static EnemyMovement[] Group (int number)
	{
		return GameObject.FindGameObjectsWithTag ("enemygroup" + number).Select (a => a.GetComponent<EnemyMovement> ()).ToArray ();
	}

	static float DistanceTo (string position)
	{
		return Vector3.Distance (Player.transform.position, Program.Find (position).transform.position);
	}

	[Fact]
	public void LevelStartReadiesTheLevelAgainAndWalksToTheFirstPosition ()
	{
		Program.Build (1);
		Play ("wait 4", "tap FireButton", "look 2 0", "tap FireButton", "key Escape");
		// Rebuilding after a paused game checks that the level's start restores state that Build
		// leaves alone, such as timeScale 0.
		Program.Build (1);
		Play ("wait 1");
		Assert.Equal (GAME_STATES.In_Game, Variables.GameState);
		Assert.Equal (1, Time.timeScale);
		Assert.True (Program.Find ("CrossHair").activeSelf);
		Assert.False (Program.Find ("Scope").activeSelf);
		Assert.True (Player.GetComponent<AudioSource> ().isPlaying);
		Assert.True (Variables.Player.ShouldMove);
		// After 1 + 3 s of walking, the player is within one unit of Position1.
		Play ("wait 3");
		Assert.False (Variables.Player.ShouldMove);
		Assert.Equal (0, Variables.Player.PositionNumber);
		Assert.InRange (DistanceTo ("Position1"), 0, 1);
		Assert.Equal (RigidbodyConstraints.FreezeAll, Player.GetComponent<Rigidbody> ().constraints);
		PlayerPrefs.SetInt ("sound", 0);
		Program.Build (1);
		Play ("wait 1");
		Assert.Equal (0, PlayerPrefs.GetInt ("sound"));
		Assert.False (Player.GetComponent<AudioSource> ().isPlaying);
	}

	[Fact]
	public void HittingTheWholeGroupUnlocksTheNextPosition ()
	{
		Program.Build (1);
		Play ("wait 4", "tap FireButton", "wait 2");
		Assert.Equal (0, Variables.Player.PositionNumber);
		// The first shot hits only one animal, so the position stays 0 until the second animal is
		// hit.
		Play ("look 2 0", "tap FireButton", "wait 4");
		Assert.Equal (1, Variables.Player.PositionNumber);
		Assert.False (Variables.Player.ShouldMove);
		Assert.InRange (DistanceTo ("Position2"), 0, 1);
		// Exactly one such line appears, so the Normal clip starts only once over both walks.
		Assert.Single (Output.ToString ().Split ('\n'), "sound: Normal");
	}

	[Fact]
	public void AShotHitsAnAnimalOnceAndNothingWhilePaused ()
	{
		Program.Build (1);
		// Two taps on consecutive frames leave one animal hit and one EnemyBlood shown.
		Play ("wait 4", "tap FireButton", "tap FireButton");
		Assert.Contains ("sound: Shot", Output.ToString ());
		Assert.Single (Group (1), a => a.IsHit);
		Assert.Single (Engine.Objects, o => o.name == "EnemyBlood" && o.activeSelf);
		// While paused, a shot at the second animal changes nothing.
		Play ("look 2 0", "key Escape", "tap FireButton");
		Assert.Single (Group (1), a => a.IsHit);
		Assert.Single (Engine.Objects, o => o.name == "EnemyBlood" && o.activeSelf);
	}

	[Fact]
	public void AShotAtAPositionAlertsItsGroupAndAnAlertAnimalRunsUntilHit ()
	{
		Program.Build (1);
		Play ("wait 4", "tap FireButton");
		var runner = Group (1).Single (a => !a.IsHit);
		Assert.True (runner.AmIAlert);
		Assert.DoesNotContain (Group (2), a => a.AmIAlert);
		var start = runner.transform.position;
		Play ("wait 1");
		// 64 frames × 1/64 s × Speed 5 gives 5 units, checked to three decimals.
		Assert.Equal (5, Vector3.Distance (start, runner.transform.position), 3);
		Play ("look 2 0", "tap FireButton");
		var stop = runner.transform.position;
		Play ("wait 1");
		Assert.True (runner.IsHit);
		Assert.Equal (stop, runner.transform.position);
	}

	[Fact]
	public void TheMouseTurnsThePlayerBySensitivityUnlessPaused ()
	{
		Program.Build (1);
		Play ("wait 4", "look 1 -1");
		// Mouse Y is negated, so look 1 -1 gives pitch +12 and yaw +12.
		Assert.Equal (new Vector3 (12, 12, 0), Player.transform.localEulerAngles);
		Play ("tap ScopeButton", "look 1 0");
		// The scope lowers sensitivity to 5, so yaw becomes 12 + 5 = 17; while paused,
		// MouseLooking is disabled and Engine.Frame skips it.
		Assert.Equal (17, Player.transform.localEulerAngles.y);
		Play ("key Escape", "look 1 0");
		Assert.Equal (17, Player.transform.localEulerAngles.y);
	}

	[Fact]
	public void TheScopeZoomsAndSwapsOverlaysWithAHalfSecondLock ()
	{
		Program.Build (1);
		// The second tap falls inside the half-second lock, so the scope stays on; after wait 0.5
		// (32 frames), a tap turns it off.
		Play ("tap ScopeButton", "tap ScopeButton");
		Assert.Equal (20, Program.Find ("MainCamera").GetComponent<Camera> ().fieldOfView);
		Assert.True (Program.Find ("Scope").activeSelf);
		Assert.False (Program.Find ("CrossHair").activeSelf);
		Assert.Equal (5, Variables.MouseSensitivity);
		Play ("wait 0.5", "tap ScopeButton");
		Assert.Equal (70, Program.Find ("MainCamera").GetComponent<Camera> ().fieldOfView);
		Assert.False (Program.Find ("Scope").activeSelf);
		Assert.True (Program.Find ("CrossHair").activeSelf);
		Assert.Equal (12, Variables.MouseSensitivity);
	}

	static void AssertPaused (bool paused)
	{
		Assert.Equal (paused ? GAME_STATES.In_Pause : GAME_STATES.In_Game, Variables.GameState);
		Assert.Equal (paused ? 0 : 1, Time.timeScale);
		Assert.Equal (paused, Program.Find ("PauseLayer").activeSelf);
		Assert.Equal (!paused, Player.GetComponent<MouseLooking> ().enabled);
		Assert.Equal (!paused, Player.GetComponent<PlayerController> ().ActionAllowed);
	}

	[Fact]
	public void EscapeAndTheButtonsPauseAndResume ()
	{
		Program.Build (1);
		Play ("key Escape");
		AssertPaused (true);
		Assert.Contains ("ad asked for: Unity Ads", Output.ToString ());
		Play ("key Escape");
		AssertPaused (false);
		Play ("tap PauseButton");
		AssertPaused (true);
		Play ("tap ResumeButton");
		AssertPaused (false);
	}

	[Fact]
	public void HittingTheLastGroupCompletesTheLevelASecondLater ()
	{
		Program.Build (2);
		Assert.Equal (0, PlayerPrefs.GetInt ("Level2"));
		PlayLevel ();
		Assert.Equal (GAME_STATES.In_GameOver, Variables.GameState);
		// The layer appears between 0.5 and 1 s after the last hit.
		Play ("wait 0.5");
		Assert.False (Program.Find ("LevelCompleteLayer").activeSelf);
		Play ("wait 0.5");
		Assert.True (Program.Find ("LevelCompleteLayer").activeSelf);
		Assert.Equal (1, PlayerPrefs.GetInt ("Level2"));
		Assert.Equal (0, Time.timeScale);
		Assert.Contains ("ad asked for: Heyzap", Output.ToString ());
		Assert.Empty (Engine.Routines);
	}

	[Fact]
	public void SceneButtonsAskForTheirScenes ()
	{
		Program.Build (1);
		Play ("key Escape", "tap ClearInstruction");
		Assert.Equal (GAME_STATES.In_Game, Variables.GameState);
		Assert.Equal (1, Time.timeScale);
		Assert.Contains ("scene asked LevelSelectionScene", Program.Run ("tap HomeButton"));
		Program.Build (1);
		PlayLevel ();
		Play ("wait 1");
		// Run asks for level 1 and rebuilds it, so the next PlayLevel plays a fresh level.
		Assert.Contains ("scene asked 1", Program.Run ("tap RetryButton"));
		PlayLevel ();
		Play ("wait 1");
		// The status is taken before the rebuild, so it still shows the completed level and its
		// loading screen.
		Assert.Contains ("shown CrossHair LevelCompleteLayer LoadingScreen | scene asked 2", Program.Run ("tap NextButton"));
		Assert.Equal (2, Application.loadedLevel);
		Program.Build (6);
		PlayLevel ();
		Play ("wait 1");
		// After level 6, the next button asks for the selection scene rather than level 7.
		Assert.Contains ("scene asked LevelSelectionScene", Program.Run ("tap NextButton"));
	}

	[Fact]
	public void TheTimerCountsDownOnlyAtNormalSpeed ()
	{
		Program.Build (1);
		Play ("wait 2");
		var timer = Program.Find ("Timer").GetComponent<canvashandler> ();
		Assert.Equal ("02:58", timer.TimerMinutesText.text);
		float left = timer.Timing;
		// At timeScale 0 each frame's deltaTime is 0, so 5 s of paused frames leave Timing
		// unchanged.
		Play ("key Escape", "wait 5");
		Assert.Equal (left, timer.Timing);
		Play ("key Escape", "wait 1");
		Assert.Equal (left - 1, timer.Timing, 3);
	}
}
