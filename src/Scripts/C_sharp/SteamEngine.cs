/*
 * A unique scrap that burns fuel. Fill adds to filling and starts the engine; while it runs,
 * filling drains at burnSpeed per second. Speed eases toward a target taken from filling and
 * drives both the animator and the Propeller. Spawning it makes the wood deposit available for
 * placement.
 */
using UnityEngine;

public class SteamEngine : UniqueScrap
{
	public float maxRotationSpeed = 3f;
	public float burnSpeed = 1f;
	public float speedSmooth = 3f;

	public Material burnMat;
	[ColorUsage(true, true)]
	public Color burnColor;
	AudioSource src;
	[HideInInspector]
	public Animator anim;
	float filling;
	[HideInInspector]
	public bool run = false;
	float smoothRun;
	float speed;
	public float fillShake = 0.1f;
	Propeller propeller;

	protected override void Awake()
	{
		base.Awake();
		anim = GetComponent<Animator>();
		src = GetComponent<AudioSource>();
	}

	public override void Spawn()
	{
		base.Spawn();
		UniqueScrap.Get(MainScrap.WoodDeposit).disposable = true;
		propeller = UniqueScrap.Get(MainScrap.Propeller) as Propeller;
		GetComponent<MeshRenderer>().sharedMaterials = new Material[2] { material, burnMat };
	}

	private void Update()
	{
		if (run)
		{
			filling -= Time.deltaTime * burnSpeed;
			// The target is min(filling / 2, 1) times maxRotationSpeed, so filling 1 with the
			// default 3 aims at 1.5, and full speed needs filling of at least 2.
			speed = Mathf.Lerp(speed, Mathf.Clamp01(filling * 0.5f) * maxRotationSpeed, Time.deltaTime* speedSmooth);

			// The engine stops only when both speed and filling have fallen near zero, so speed
			// winds down before the stop.
			if (speed < 0.001f && filling < 0.001f)
				StopEngine();

			anim.speed = speed;
			propeller.speed = speed;
		}
		else if (propeller != null)
		{
			propeller.speed = 0;
		}
		else
		{
			// Looks up the propeller while it is not yet known.
			propeller = UniqueScrap.Get(MainScrap.Propeller) as Propeller;
		}
		smoothRun = Mathf.Lerp(smoothRun, run ? 1f : 0f, Time.deltaTime * 3f);
		// The emission flickers with Perlin noise and fades in or out with smoothRun.
		burnMat.SetColor("_EmissionColor", burnColor * smoothRun * Mathf.PerlinNoise(Time.time, 37.21f));
	}

	public void Fill(float amount)
	{
		Render.ApplyCamerShake(fillShake);
		filling += amount;
		StartEngine();
	}

	void StartEngine()
	{
		if (run)
			return;
		run = true;
		anim.SetBool("Full", true);
		src.Play();
	}

	void StopEngine()
	{
		if (!run)
			return;
		run = false;
		anim.SetBool("Full", false);
	}
}
