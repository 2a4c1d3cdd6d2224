// A plain stand-in of the Unity engine (not Unity's code): what draws, animates, sounds or shows keeps the state it was given and outputs nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// In this stub the first active Camera is main whatever its tag, whereas Unity returns the
		/// first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main => Engine.Active<Camera>().FirstOrDefault();
	}

	public class Material : Object
	{
		public Dictionary<string, object> values = new Dictionary<string, object>();
		public Material() { }
		public Material(Material source) { name = source.name; values = new Dictionary<string, object>(source.values); }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetColor(string name, Color value) { values[name] = value; }
		public void SetPass(int pass) { Graphics.pass = this; }
	}

	public class MaterialPropertyBlock
	{
		public Dictionary<string, Vector4[]> arrays = new Dictionary<string, Vector4[]>();
		public void SetVectorArray(string name, Vector4[] values) { arrays[name] = values; }
	}

	// Each draw call of the frame: its mesh, material and one matrix an instance.
	public static class Graphics
	{
		public static List<(Mesh mesh, Material material, Matrix4x4[] matrices)> draws = new List<(Mesh, Material, Matrix4x4[])>();
		internal static Material pass;
		/// <summary>
		/// Nothing is drawn in this stub: the call is only recorded, with the material of the last
		/// SetPass, whereas Unity draws the mesh at once.
		/// </summary>
		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { draws.Add((mesh, pass, new[] { Matrix4x4.TRS(position, rotation, Vector3.one) })); }
		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties)
		{
			draws.Add((mesh, material, matrices.Take(count).ToArray()));
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[1];
		public Material sharedMaterial { get => sharedMaterials[0]; set => sharedMaterials[0] = value; }
		public Material material { set => sharedMaterial = value; }
	}
	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	// Its parameters, and the events that the scene gives each trigger or bool value ("Name" or "Name=True"), called on its object after their time.
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public Dictionary<string, (float time, string function)[]> events = new Dictionary<string, (float, string)[]>();
		List<(float time, string function)> pending = new List<(float, string)>();

		public void SetTrigger(string name) { Play(name); }
		public void SetBool(string name, bool value) { bools[name] = value; Play(name + "=" + value); }
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
		public void Rebind() { pending.Clear(); }

		void Play(string state)
		{
			if (events.TryGetValue(state, out var list))
				pending.AddRange(list.Select(e => (Time.time + e.time, e.function)));
		}

		void Update()
		{
			foreach (var e in pending.Where(e => e.time <= Time.time).ToList())
			{
				pending.Remove(e);
				Engine.SendMessage(gameObject, e.function);
			}
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend, time;
		bool playing;
		float start;
		public bool isPlaying => playing && Time.time - start < clip.length;
		public void Play() { playing = true; start = Time.time; }
		public void Pause() { playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource src = go.AddComponent<AudioSource>();
			src.clip = clip;
			src.Play();
			Destroy(go, clip.length);
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component { public string text; }
	public class Image : Component { public Sprite sprite; public Color color; }
}

namespace UnityEngine.Rendering.PostProcessing
{
	public class PostProcessVolume : Component { public float weight; }
}
