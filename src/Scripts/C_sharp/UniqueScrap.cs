/*
 * A placeable object, one per type, registered in a static dictionary by scrapType during Awake
 * and then deactivated. HighLight shows or hides it as a placement preview until it is spawned.
 * Spawn keeps it active, shakes the camera, plays its sound and gives every child renderer its
 * material.
 */
using System.Collections.Generic;
using UnityEngine;

public class UniqueScrap : Tool
{
	public MainScrap scrapType;
	public Material material;
	public SoundPack soundPack;
	public float spawnShake = 0.1f;
	static Dictionary<MainScrap, UniqueScrap> uniques = new Dictionary<MainScrap, UniqueScrap>();
	public bool disposable = true;
	[HideInInspector]
	public bool highlighted;
	[HideInInspector]
	public bool spawned;

	BoxCollider box;
	/// <summary>
	/// A box aligned to the axes, built from the collider's local center and size moved by the
	/// world position.
	/// </summary>
	public Bounds bounds { get { return new Bounds(box.center + transform.position, box.size); } }

	protected virtual void Awake()
	{
		// Dictionary.Add throws on a second object with the same scrapType, and Get throws for a
		// type that was never registered.
		uniques.Add(scrapType, this);
		gameObject.SetActive(false);
		box = GetComponent<BoxCollider>();
	}

	public static UniqueScrap Get(MainScrap scrap)
	{
		return uniques[scrap];
	}

	public virtual void HighLight(bool value)
	{
		// Once spawned, the object stays visible whatever highlight requests follow.
		if (spawned || highlighted == value)
			return;
		highlighted = value;
		gameObject.SetActive(value);
	}

	public virtual void Spawn()
	{
		spawned = true;
		gameObject.SetActive(true);
		gameObject.layer = 0;
		Render.ApplyCamerShake(spawnShake);
		Sources.PlaySound(transform.position, soundPack);

		MeshRenderer[] childRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer rend in childRenderers)
		{
			rend.material = material;
		}
	}
}
