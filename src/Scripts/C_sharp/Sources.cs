/*
 * A ScriptableObject asset, loaded the first time it is needed from Resources under the name
 * "Sources". It holds scrap prefabs, impact clip arrays and the placement preview material.
 * InstantiateScrap first gives out the predict prefabs in order, counted by a static index, and
 * then random scraps. PlaySound picks a random clip for a pack and plays it through a temporary
 * AudioSource.
 */
using UnityEngine;

public class Sources : ScriptableObject
{
	static Sources _instance;
	public static Sources instance
	{
		get
		{
			if (_instance == null)
				_instance = Resources.Load<Sources>("Sources");
			return _instance;
		}
	}
	public bool bypassPredict = false;
	public Scrap[] scraps;
	public Scrap[] predict;

	public AudioClip[] metalImpact;
	public AudioClip[] removeScrap;
	public AudioClip[] woodImpact;
	public AudioClip[] cushionImpact;
	public AudioClip[] HeavyMetalImpact;

	public Material placementMat;

	/// <summary>
	/// Static, so the order of predicted scraps carries on across calls and is never reset here.
	/// </summary>
	static int predictId;

	public static Scrap InstantiateScrap(Transform parent)
	{
		GameObject scrap;
		if (!instance.bypassPredict && predictId < instance.predict.Length)
		{
			scrap = Object.Instantiate(instance.predict[predictId].gameObject, parent);
			++predictId;
		}
		else
		{
			int id = Random.Range(0, instance.scraps.Length);
			scrap = Object.Instantiate(instance.scraps[id].gameObject, parent);
		}
		return scrap.GetComponent<Scrap>();
	}

	public static void PlaySound(Vector3 position, SoundPack pack)
	{
		PlaySound(position, pack, 1f);
	}

	public static void PlaySound(Vector3 position, SoundPack pack, float volume)
	{
		AudioClip clip;
		switch (pack)
		{
			case SoundPack.HeavyMetal:
				clip = instance.HeavyMetalImpact[Random.Range(0, instance.HeavyMetalImpact.Length)];
				break;

			case SoundPack.CushionImpact:
				clip = instance.cushionImpact[Random.Range(0, instance.cushionImpact.Length)];
				break;

			case SoundPack.RemoveScrap:
				clip = instance.removeScrap[Random.Range(0, instance.removeScrap.Length)];
				break;

			case SoundPack.WoodImpact:
				clip = instance.woodImpact[Random.Range(0, instance.woodImpact.Length)];
				break;

			// MetalImpact, CrowImpact and FindScrap all use the metalImpact clips.
			default:
			case SoundPack.FindScrap:
				clip = instance.metalImpact[Random.Range(0, instance.metalImpact.Length)];
				break;
		}
		// A spatial blend of 0.2 sounds mostly 2D, and a random pitch between 0.8 and 1.2 varies
		// repeated sounds.
		PlayClip(clip, position, 0.2f , Random.Range(0.8f,1.2f), volume);
	}

	public static void PlayClip(AudioClip clip, Vector3 position, float spatialBlend, float pitch, float volume)
	{
		GameObject temp = new GameObject();
		AudioSource src = temp.AddComponent<AudioSource>();
		temp.transform.position = position;
		src.clip = clip;
		src.spatialBlend = spatialBlend;
		src.pitch = pitch;
		src.volume = volume;
		// Keeps the temporary object out of the hierarchy and out of saved scenes.
		temp.hideFlags = HideFlags.HideAndDontSave;
		// Lives 1.5 times the clip length, but at least 10 seconds: a 4 second clip lasts 10
		// seconds and an 8 second clip lasts 12.
		GameObject.Destroy(temp, Mathf.Max(clip.length * 1.5f, 10f));
		src.Play();
	}
}
