/*
 * Turns the object each frame by the mouse axes times the shared sensitivity.
 */
using UnityEngine;
using Variables = Parameters.Variables;

public class MouseLooking : MonoBehaviour
{
	void Update ()
	{
		transform.localEulerAngles += new Vector3 (-Input.GetAxis ("Mouse Y"), Input.GetAxis ("Mouse X"), 0) * Variables.MouseSensitivity;
	}
}
