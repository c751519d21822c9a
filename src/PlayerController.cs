/*
 * Runs the in-game input for a shooting level: pausing and resuming, firing, scope zoom, level
 * navigation and the level-complete check. Each touch that begins casts a ray from HUDCamera, and
 * the tag of the HUD collider it hits picks the action. Firing casts a second ray through the
 * centre of MyCam and marks the enclosing "Target Animal" as hit, then hands progress to
 * PlayerMovement. State is shared through Parameters.Variables (GameState, Player.ShouldMove,
 * Player.PositionNumber, MouseSensitivity). Pausing sets Time.timeScale to 0 and disables
 * MouseLooking, and resuming reverses both.
 */
using UnityEngine;
using System.Collections;
using Variables = Parameters.Variables;
using Constants = Parameters.Constants;

public class PlayerController : MonoBehaviour
{
	public GameObject EnemyBlood;
	public GameObject Bullet;
	public AudioClip Shot;
	public GameObject PauseLayer;
	public GameObject LoadingScreen;
	public GameObject LevelCompleteLayer;

	public GameObject Scope;
	public GameObject CrossHair;
	public Camera MyCam, HUDCamera;
	public AudioClip Normal, Danger;

	public bool ActionAllowed;
	GameObject[] Enemies;
	float ScreenMid_x, ScreenMid_y;
	float MinFOV, MaxFOV;
	bool ScopeActive, ScopeTriggered, ShouldDogBark;
	Ray RayForHUD;
	Ray RayForScreen;
	RaycastHit HitForHUD, HitForScreen;

	void Start ()
	{
		Variables.GameState = Constants.GAME_STATES.In_Game;

		Time.timeScale = 1;

		MinFOV = 20;
		MaxFOV = 100;

		ActionAllowed = true;
		ScopeActive = false;
		ScopeTriggered = false;
		ShouldDogBark = false;
		CrossHair.SetActive (true);
		Scope.SetActive (false);
		// Writing the value back stores the default 1 when the key is absent, so the HasKey test
		// below always passes; a stored value other than 0 or 1 leaves the audio as it is.
		PlayerPrefs.SetInt ("sound", PlayerPrefs.GetInt ("sound", 1));//off =0 and on =1
		if (PlayerPrefs.HasKey ("sound")) {
			if (PlayerPrefs.GetInt ("sound") == 1) {
				audio.Play ();
			} else if (PlayerPrefs.GetInt ("sound") == 0) {
				audio.Stop ();
			}
		}
	}
	
	void Update ()
	{
		// Input, touches and the walking sound wait for Parameters.IsReady, but the victory check
		// below runs every frame regardless.
		if (Parameters.IsReady) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				if (Variables.GameState == Constants.GAME_STATES.In_Game) {

					ShowAds.ShowUnityadd ();
					ActionAllowed = false;
					Time.timeScale = 0;
					gameObject.GetComponent<MouseLooking> ().enabled = false;
					PauseLayer.SetActive (true);
					Variables.GameState = Constants.GAME_STATES.In_Pause;
					print ("ads are calling here");
				} else if (Variables.GameState == Constants.GAME_STATES.In_Pause) {
					ActionAllowed = true;
					Time.timeScale = 1;
					gameObject.GetComponent<MouseLooking> ().enabled = true;
					PauseLayer.SetActive (false);
					Variables.GameState = Constants.GAME_STATES.In_Game;
				}
			
			}
			TouchControl ();
			// The clip is restarted only when Normal is not already playing, so calling this every
			// frame while moving does not restart it each frame.
			if (Variables.Player.ShouldMove && PlayerPrefs.GetInt ("sound") == 1 && !(audio.isPlaying && audio.clip == Normal)) {
				audio.clip = Normal;
				audio.Play ();
			}
		}

		// Setting In_GameOver before starting the coroutine keeps it from being started again next
		// frame. If the scene has no objects tagged enemygroup3, the count is 0 and victory begins
		// at once.
		if (NumberOfTargetsLeft ("enemygroup3") < 1 && Variables.GameState != Constants.GAME_STATES.In_GameOver) {
			Variables.GameState = Constants.GAME_STATES.In_GameOver;
			ActionAllowed = false;
			StartCoroutine (InitiateVictory ());
		}

	}

	IEnumerator InitiateVictory ()
	{
		// WaitForSeconds runs on scaled time, so this delay stalls while timeScale is 0.
		yield return new WaitForSeconds (1f);
		LevelCompleteLayer.SetActive (true);
		// Marks the level done under "Level" plus the scene index, e.g. "Level3" for scene 3.
		PlayerPrefs.SetInt ("Level" + Application.loadedLevel, 1);
		Time.timeScale = 0f;
		print ("ads are calling here");
		ShowAds.ShowHeyzapp ();
	}

	//function to handle touch controls
	void TouchControl ()
	{
		// Only touches in the Began phase act, so a held finger fires or toggles once.
		Touch[] Tc = Input.touches;
		for (int i=0; i<Input.touchCount; i++) {

			if (Tc [i].phase == TouchPhase.Began) {
				// convert the touch position to a ray
				RayForHUD = HUDCamera.ScreenPointToRay (Tc [i].position);

				// check if the ray hits something
				if (Physics.Raycast (RayForHUD, out HitForHUD, 100)) {
					if (HitForHUD.collider.tag == "FireButton") {
						if (ActionAllowed) {

							// Enemies has to be refreshed here, because
							// CheckIfEnemyIsAlertForThisPosition iterates it after the shot.
							GetEnemyObjectsForThisPosition ();

							if (PlayerPrefs.GetInt ("sound") == 1) {
								AudioSource.PlayClipAtPoint (Shot, gameObject.transform.position, 1f);
							}


							// Screen.width / 2 is integer division before it is stored, e.g. a
							// width of 1281 gives 640.
							ScreenMid_x = Screen.width / 2;
							ScreenMid_y = Screen.height / 2;

							RayForScreen = MyCam.ScreenPointToRay (new Vector3 (ScreenMid_x, ScreenMid_y, 0));
							if (Physics.Raycast (RayForScreen, out HitForScreen, 1000)) {

								if (HitForScreen.collider.tag == "enemyneck" || HitForScreen.collider.tag == "enemyleg" || HitForScreen.collider.tag == "enemyhead" || HitForScreen.collider.tag == "enemybody") {
									// GetParentObj climbs from the struck body part to its "Target
									// Animal" root. An animal already hit gets no new blood and no
									// new progress check.
									if (!GetParentObj (HitForScreen.collider.gameObject, "Target Animal").GetComponent <EnemyMovement> ().IsHit) {
										Instantiate (EnemyBlood, HitForScreen.point, Quaternion.identity);
										GetParentObj (HitForScreen.collider.gameObject, "Target Animal").GetComponent <EnemyMovement> ().IsHit = true;

										// Progress is checked only while the player stands still,
										// not during a walk.
										if (!Parameters.Variables.Player.ShouldMove) {
											GetComponent <PlayerMovement> ().CheckTaskPerformed ();
										}
									}
								} 

								// This runs after any centre hit within 1000 units, not only after
								// enemy hits; a ray that hits nothing skips it.
								CheckIfEnemyIsAlertForThisPosition ();
							}
						}
					} 

					// The tag tests are separate ifs rather than else-ifs; a collider has one tag,
					// so at most one of them matches.
					if (HitForHUD.collider.tag == "PauseButton" && Variables.GameState == Constants.GAME_STATES.In_Game) {

						if (ActionAllowed) {
							ShowAds.ShowUnityadd ();
							Variables.GameState = Constants.GAME_STATES.In_Pause;
							PauseLayer.SetActive (true);
							ActionAllowed = false;
							Time.timeScale = 0;
							gameObject.GetComponent<MouseLooking> ().enabled = false;
							print ("ads are calling here");
						}
					} 

					if (HitForHUD.collider.tag == "HomeButton") {
						Application.LoadLevel ("LevelSelectionScene");
					} 

					if (HitForHUD.collider.tag == "ResumeButton" && Variables.GameState == Constants.GAME_STATES.In_Pause) {
						Variables.GameState = Constants.GAME_STATES.In_Game;
						Time.timeScale = 1;
						PauseLayer.SetActive (false);
						ActionAllowed = true;
						gameObject.GetComponent<MouseLooking> ().enabled = true;
					} 

					if (HitForHUD.collider.tag == "ClearInstruction") {
						Variables.GameState = Constants.GAME_STATES.In_Game;	
						Time.timeScale = 1;
						ActionAllowed = true;
					}


					if (HitForHUD.collider.tag == "RetryButton") {
						Time.timeScale = 1;
						Application.LoadLevel (Application.loadedLevel);
					} 

					if (HitForHUD.collider.tag == "NextButton") {

						// Scene index 6 is taken as the last level, which returns to level
						// selection instead of loading index 7.
						bool lastLevel = Application.loadedLevel == 6;
						if (lastLevel) {
							Application.LoadLevel ("LevelSelectionScene");
						}
						Time.timeScale = 0;
						LoadingScreen.SetActive (true);
						if (!lastLevel) {
							Application.LoadLevel (Application.loadedLevel + 1);
						}

					} 
					// ScopeTriggered blocks a second toggle until RefreshZoomCall clears it.
					// Because of the clamp, starting at 60 zooms in to 10, clamped to 20, and
					// zooms back out to 70, not 60.
					if (HitForHUD.collider.tag == "ScopeButton" && !ScopeTriggered) {
						if (ActionAllowed) {
							
							ScopeTriggered = true;

							if (!ScopeActive) {
								Variables.MouseSensitivity = 5f;
								float FOV = MyCam.fieldOfView;
								FOV -= 50;
								FOV = Mathf.Clamp (FOV, MinFOV, MaxFOV);
								MyCam.fieldOfView = FOV;
								Scope.SetActive (true);
								CrossHair.SetActive (false);
								ScopeActive = true;

							} else if (ScopeActive) {
								Variables.MouseSensitivity = 12f;
								
								float FOV = MyCam.fieldOfView;
								FOV += 50;
								FOV = Mathf.Clamp (FOV, MinFOV, MaxFOV);
								MyCam.fieldOfView = FOV;
								Scope.SetActive (false);
								CrossHair.SetActive (true);
								ScopeActive = false;
							}
							

							StartCoroutine ("RefreshZoomCall");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Obj must be, or sit under, an object named ParentName, since the loop climbs parents until
	/// the name matches.
	/// </summary>
	GameObject GetParentObj (GameObject Obj, string ParentName)
	{
		while (Obj.transform.name != ParentName) {
			Obj = Obj.transform.parent.gameObject;
		}
		return Obj;
	}

	/// <summary>
	/// Positions 0, 1 and 2 map to enemy groups 1 to 3; any other number leaves Enemies unchanged.
	/// </summary>
	void GetEnemyObjectsForThisPosition () //using tag for get enemy object
	{
		switch (Parameters.Variables.Player.PositionNumber) {
		case 0:
			Enemies = GameObject.FindGameObjectsWithTag ("enemygroup1");
			break;
		case 1:
			Enemies = GameObject.FindGameObjectsWithTag ("enemygroup2");
			break;
		case 2:
			Enemies = GameObject.FindGameObjectsWithTag ("enemygroup3");
			break;
		}
	}

	/// <summary>
	/// The distance test does not depend on the enemy, so it holds for all of them or none; only
	/// enemies not yet alert are asked to check.
	/// </summary>
	void CheckIfEnemyIsAlertForThisPosition () //(CurrentDestination - player distance <5)=>the next player is target position , so it is already checking the distance
	{
		foreach (var enemy in Enemies) {
			if (Vector3.Distance (GetComponent<PlayerMovement> ().CurrentDestination.transform.position, transform.position) < 5
			    && !enemy.GetComponent<EnemyMovement> ().AmIAlert) {
				enemy.GetComponent<EnemyMovement> ().CheckIsEnemyAlert ();
			}
		}
	}

	/// <summary>
	/// Returns the tagged objects minus those hit, e.g. 4 tagged with 3 hit gives 1.
	/// </summary>
	int NumberOfTargetsLeft (string enemyGroup)
	{
		int count = 0;

		GameObject[] enemy;

		enemy = GameObject.FindGameObjectsWithTag (enemyGroup);

		count = enemy.Length;

		foreach (var item in enemy) {

			if (item.GetComponent<EnemyMovement> ().IsHit) {

				count -= 1;
			}

		}

		return count;

	}


	/// <summary>
	/// Clears the scope lock after half a second of scaled time, so it stays locked while paused.
	/// </summary>
	IEnumerator RefreshZoomCall ()
	{
		yield return new WaitForSeconds (0.5f);

		ScopeTriggered = false;

	}
}
