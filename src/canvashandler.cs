/*
 * Counts down from Parameters.Constants.TimeLimit while timeScale is exactly 1 and shows the time
 * left as mm:ss on this object's TextMesh.
 */
using UnityEngine;


public class canvashandler : MonoBehaviour
{
	public TextMesh TimerMinutesText;
	
	public float Timing;
	float TimerForMinutes;
	float TimerForSeconds;
	
	public bool RestartTimer;
	
	void Start ()
	{
		TimerMinutesText = gameObject.GetComponent<TextMesh> ();
		Timing = Parameters.Constants.TimeLimit;
	}
	
	void Update ()
	{
		if (!RestartTimer) {
			if (Time.timeScale == 1) {
				Timing -= Time.deltaTime;//backwards decrement 
			} 
			
			// For example, 125.7 seconds shows "02:05".
			TimerForMinutes = Mathf.Floor (Timing / 60);
			TimerForSeconds = Mathf.Floor (Timing % 60);
			TimerMinutesText.text = TimerForMinutes.ToString ("00") + ":" + TimerForSeconds.ToString ("00");
		} else {
			Timing = Parameters.Constants.TimeLimit;
			RestartTimer = false;
		}
	}
}
