// A plain stand-in for the Unity engine: one scene list, a frame loop and the members that src/ and example/ call; it renders nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<GameObject> Objects = new List<GameObject> ();
		public static Dictionary<IEnumerator, float> Routines = new Dictionary<IEnumerator, float> ();

		public static List<T> Active<T> ()
		{
			return Objects.Where (o => o.activeInHierarchy).SelectMany (o => o.Components).OfType<T> ().ToList ();
		}

		public static void Frame (float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			var scripts = Active<MonoBehaviour> ().Where (s => s.enabled).ToList ();
			foreach (var script in scripts.Where (s => !s.Started)) {
				script.Started = true;
				script.Call ("Start");
			}
			foreach (var script in scripts.Where (s => s.enabled)) {
				script.Call ("Update");
			}
			foreach (var routine in Routines.Keys.ToList ()) {
				if ((Routines [routine] -= Time.deltaTime) > 0) {
					continue;
				}
				if (routine.MoveNext ()) {
					Routines [routine] = routine.Current is WaitForSeconds wait ? wait.Seconds : 0;
				} else {
					Routines.Remove (routine);
				}
			}
			Input.touches = new Touch [0];
			Input.KeyDown = KeyCode.None;
			Input.Axes.Clear ();
		}
	}

	public class GameObject
	{
		public string name, tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;
		public List<Component> Components = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.Objects.Add (this);
		}

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value)
		{
			// Only sets the flag; Unity also calls OnEnable or OnDisable.
			activeSelf = value;
		}

		public T GetComponent<T> ()
		{
			return Components.OfType<T> ().FirstOrDefault ();
		}

		public T AddComponent<T> () where T : Component, new()
		{
			var component = new T { gameObject = this };
			Components.Add (component);
			return component;
		}

		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			return Engine.Objects.Where (o => o.activeInHierarchy && o.tag == tag).ToArray ();
		}
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class MonoBehaviour : Component
	{
		public bool enabled = true;
		public bool Started;

		public object Call (string method)
		{
			return GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
		}

		public void StartCoroutine (IEnumerator routine)
		{
			// Unity runs the routine to its first yield at once; here its first step waits for the
			// routine pass of the next Engine.Frame.
			Engine.Routines [routine] = 0;
		}

		public void StartCoroutine (string method)
		{
			StartCoroutine ((IEnumerator) Call (method));
		}

		public static void print (object message)
		{
			Console.WriteLine (message);
		}

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation)
		{
			// Copies only name and tag, not components or children; Unity clones the whole object
			// and names it with (Clone).
			var copy = new GameObject (original.name) { tag = original.tag };
			copy.transform.localPosition = position;
			return copy;
		}
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 localPosition, localEulerAngles;
		public string name { get { return gameObject.name; } }
		/// <summary>
		/// Adds the parent's position without applying its rotation or scale, unlike Unity.
		/// </summary>
		public Vector3 position { get { return parent == null ? localPosition : parent.position + localPosition; } }
		public Vector3 eulerAngles { get { return parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles; } }
		public Vector3 forward { get { return TransformDirection (Vector3.forward); } }

		public Vector3 TransformDirection (Vector3 direction)
		{
			// Only pitch and yaw are applied and roll is ignored, unlike Unity.
			float pitch = eulerAngles.x * MathF.PI / 180, yaw = eulerAngles.y * MathF.PI / 180;
			float y = direction.y * MathF.Cos (pitch) - direction.z * MathF.Sin (pitch);
			float z = direction.y * MathF.Sin (pitch) + direction.z * MathF.Cos (pitch);
			return new Vector3 (direction.x * MathF.Cos (yaw) + z * MathF.Sin (yaw), y, z * MathF.Cos (yaw) - direction.x * MathF.Sin (yaw));
		}

		public void LookAt (Transform target)
		{
			var to = target.position - position;
			localEulerAngles = new Vector3 (MathF.Atan2 (position.y - target.position.y, MathF.Sqrt (to.x * to.x + to.z * to.z)), MathF.Atan2 (to.x, to.z), 0) * (180 / MathF.PI);
		}

		public void Translate (Vector3 translation)
		{
			localPosition = localPosition + TransformDirection (translation);
		}
	}

	public class Camera : Component
	{
		public float fieldOfView = 60;

		public Ray ScreenPointToRay (Vector3 point)
		{
			float scale = MathF.Tan (fieldOfView * MathF.PI / 360) / (Screen.height / 2f);
			return new Ray (transform.position, transform.TransformDirection (new Vector3 ((point.x - Screen.width / 2f) * scale, (point.y - Screen.height / 2f) * scale, 1)));
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction * (1 / direction.magnitude);
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
	}

	public class Collider : Component
	{
		public float radius = 1;
		public string tag { get { return gameObject.tag; } }
	}

	public static class Physics
	{
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit ();
			foreach (var collider in Engine.Active<Collider> ()) {
				var toCentre = collider.transform.position - ray.origin;
				float along = Vector3.Dot (toCentre, ray.direction);
				// Each active collider counts as a sphere of its radius, whatever its shape, layer
				// or trigger setting, unlike Unity.
				float inside = collider.radius * collider.radius - Vector3.Dot (toCentre, toCentre) + along * along;
				float distance = along - MathF.Sqrt (inside);
				if (inside >= 0 && distance >= 0 && distance <= maxDistance) {
					maxDistance = distance;
					hit.collider = collider;
					hit.point = ray.origin + ray.direction * distance;
				}
			}
			return hit.collider != null;
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime;
	}

	public class WaitForSeconds
	{
		public float Seconds;

		public WaitForSeconds (float seconds)
		{
			Seconds = seconds;
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory only and never saved as in Unity, so values are shared by everything in
		/// the process.
		/// </summary>
		static Dictionary<string, int> Ints = new Dictionary<string, int> ();

		public static void SetInt (string key, int value)
		{
			Ints [key] = value;
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			return Ints.GetValueOrDefault (key, defaultValue);
		}

		public static bool HasKey (string key)
		{
			return Ints.ContainsKey (key);
		}
	}

	public enum KeyCode { None, Escape }

	public enum TouchPhase { Began }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector3 position;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch [0];
		public static KeyCode KeyDown;
		public static Dictionary<string, float> Axes = new Dictionary<string, float> ();
		public static int touchCount { get { return touches.Length; } }

		public static bool GetKeyDown (KeyCode key)
		{
			return key == KeyDown;
		}

		public static float GetAxis (string axis)
		{
			return Axes.GetValueOrDefault (axis);
		}
	}

	public class AudioClip
	{
		public string name;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying;

		public void Play ()
		{
			Console.WriteLine ("sound: " + clip.name);
			// Stays true until Stop is called; in Unity it turns false when a non-looping clip
			// ends.
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}

		public static void PlayClipAtPoint (AudioClip clip, Vector3 position, float volume)
		{
			Console.WriteLine ("sound: " + clip.name);
		}
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public enum RigidbodyConstraints { None, FreezeAll }

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints;
	}

	public static class Application
	{
		public static int loadedLevel;
		public static string SceneAsked;

		public static void LoadLevel (int index)
		{
			// Only records the request; Unity loads the scene.
			SceneAsked = index.ToString ();
		}

		public static void LoadLevel (string name)
		{
			SceneAsked = name;
		}
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return MathF.Sqrt (Dot (this, this)); } }

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d)
		{
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public static float Dot (Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static float Distance (Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public override string ToString ()
		{
			return string.Format ("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity;
	}

	public static class Mathf
	{
		public static float Clamp (float value, float min, float max)
		{
			return Math.Clamp (value, min, max);
		}

		public static float Floor (float f)
		{
			return MathF.Floor (f);
		}
	}
}
