/*
 * Keeps game-wide settings and state in static nested classes shared across scripts. Start copies
 * the scene's Positions into Variables.Player, unlocks only the first one in AllowedPosition,
 * resets the position index to 0 and the move flag to true, sets mouse sensitivity to 12, and
 * finally marks IsReady.
 */
using UnityEngine;
using System.Collections.Generic;

public class Parameters : MonoBehaviour
{
	public static bool IsReady;
	public GameObject[] Positions;

	public static class Variables
	{
		public static Constants.GAME_STATES GameState;
		public static float MouseSensitivity;

		public static class Player
		{
			public static bool ShouldMove;
			public static int PositionNumber;
			public static GameObject[] MovementPosition;
			public static Dictionary<GameObject, bool> AllowedPosition;
		}

		public static class Target
		{
			public static GameObject[] EnemyGroup1, EnemyGroup2, EnemyGroup3;
		}
	}

	public static class Constants
	{
		public enum GAME_STATES { In_Game, In_Pause, In_GameOver }

		public const float TimeLimit = 180;
	}

	void Start ()
	{
		Variables.Player.MovementPosition = Positions;
		Variables.Player.AllowedPosition = new Dictionary<GameObject, bool> ();
		foreach (var position in Positions) {
			Variables.Player.AllowedPosition [position] = position == Positions [0];
		}
		Variables.Player.PositionNumber = 0;
		Variables.Player.ShouldMove = true;
		Variables.MouseSensitivity = 12;
		IsReady = true;
	}
}
