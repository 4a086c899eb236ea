// Stand-in for the Unity engine API (Camera, Renderer, MeshRenderer, Material, Animation,
// AudioClip, AudioSource, TextAsset, ScriptableObject). Nothing is drawn or played: the actual engine
// is not on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Engine.cameras)
				{
					if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		// Pixels from the bottom left of the screen (within the camera's rect); z is the distance in
		// front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float w = rect.width * Screen.width, h = rect.height * Screen.height;
			float hh = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
			if (hh == 0) hh = 1e-6f;
			return new Vector3(rect.x * Screen.width + (v.x * h / (hh * w) * 0.5f + 0.5f) * w, rect.y * Screen.height + (v.y / hh * 0.5f + 0.5f) * h, v.z);
		}
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string property, float value) { floats[property] = value; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer { }

	public class Animation : Behaviour
	{
		// No clips exist, so nothing ever plays.
		public bool isPlaying { get { return false; } }
		public bool Play() { return false; }
		public bool Play(string animation) { return false; }
		public void Stop() { }
	}

	public class AudioClip : Object { }

	// Prints what would play: the sound device is not rebuilt.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		static void Record(AudioClip c) { Console.WriteLine("[sound] play " + (c == null ? "(none)" : c.name)); }

		public void Play() { Record(clip); }
		public void Stop() { }
		public void Pause() { }
		public void PlayOneShot(AudioClip c) { Record(c); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}
}
