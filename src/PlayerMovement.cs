/*
 * Walks the player through positions held in Parameters.Variables.Player.MovementPosition, indexed
 * by PositionNumber. Update heads for the current destination while ShouldMove is set and that
 * destination is flagged in AllowedPosition; getting within 1 unit stops movement and freezes the
 * rigidbody. PlayerController calls CheckTaskPerformed after a hit. Once the group guarding the
 * current stage is all hit, the next position is unlocked and PositionNumber advances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Variables = Parameters.Variables;

public class PlayerMovement : MonoBehaviour
{
	int curWaypoint ;//current			
	public GameObject CurrentDestination;

	public float Speed = 10;

	void Update ()
	{
		if (Parameters.IsReady) {
			if (Variables.Player.ShouldMove && Variables.Player.AllowedPosition [Variables.Player.MovementPosition [Variables.Player.PositionNumber]]) {
				
				CurrentDestination = Variables.Player.MovementPosition [Variables.Player.PositionNumber];

				move (CurrentDestination);
	
			}
		}
	}

	void move (GameObject Destination)
	{
		// LookAt comes before Translate so that local forward points at the destination.
		if (Vector3.Distance (transform.position, Destination.transform.position) > 1) {
			transform.LookAt (Destination.transform);
			transform.Translate (Vector3.forward * Speed * Time.deltaTime);
		} else {
			Variables.Player.ShouldMove = false;
			rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
	}

	public void CheckTaskPerformed ()
	{
		Variables.Target.EnemyGroup1 = GameObject.FindGameObjectsWithTag ("enemygroup1");
		Variables.Target.EnemyGroup2 = GameObject.FindGameObjectsWithTag ("enemygroup2");
		Variables.Target.EnemyGroup3 = GameObject.FindGameObjectsWithTag ("enemygroup3");

		// The later stage is tested first. For example, with only position 0 allowed, hitting all
		// of enemygroup1 unlocks position 1 and moves PositionNumber from 0 to 1.
		if (PositionAllowed (1)) {
			if (AreAllEnemiesInGroupHit (Variables.Target.EnemyGroup2)) {
				ReadyForPosition (2);
				Variables.Player.PositionNumber += 1;
				// At 3 there is no further walk, so movement stops instead of starting the
				// coroutine.
				if (Variables.Player.PositionNumber < 3) {
					StartCoroutine (UpdatePlayerPosition ());
				} else {
					Variables.Player.ShouldMove = false;
				}
			}
		} else if (PositionAllowed (0)) {
			if (AreAllEnemiesInGroupHit (Variables.Target.EnemyGroup1)) {
				ReadyForPosition (1);
				Variables.Player.PositionNumber += 1;
				if (Variables.Player.PositionNumber < 3) {
					StartCoroutine (UpdatePlayerPosition ());
				} else {
					Variables.Player.ShouldMove = false;
				}
			}
		}
	}

	IEnumerator UpdatePlayerPosition ()
	{
		yield return new WaitForSeconds (1f);
		Variables.Player.ShouldMove = true;
		// The rigidbody constraints are released a second after ShouldMove was set by
		// ReadyForPosition.
		rigidbody.constraints = RigidbodyConstraints.None;
	}

	/// <summary>
	/// An empty group counts as all hit.
	/// </summary>
	bool AreAllEnemiesInGroupHit (GameObject[] Group)
	{
		foreach (var enemy in Group) {
			if (!enemy.GetComponent<EnemyMovement> ().IsHit) {
				return false;
			} 
		}
		return true;
	}

	bool PositionAllowed (int pos)
	{
		return Variables.Player.AllowedPosition [Variables.Player.MovementPosition [pos]];
	}

	void ReadyForPosition (int number)
	{
		Variables.Player.AllowedPosition [Variables.Player.MovementPosition [number]] = true;
		Variables.Player.ShouldMove = true;
	}
}
