/*
 * Moves an alerted animal forward at Speed units per second until it is hit.
 */
using UnityEngine;

public class EnemyMovement : MonoBehaviour
{
	public bool IsHit;
	public bool AmIAlert;
	public float Speed = 5;

	void Update ()
	{
		if (AmIAlert && !IsHit) {
			transform.Translate (Vector3.forward * Speed * Time.deltaTime);
		}
	}

	public void CheckIsEnemyAlert ()
	{
		AmIAlert = true;
	}
}
