/*
 * A fishing-rod tool that Use casts and retrieves in turn. While it is cast, FindRoutine waits two
 * seconds and then rolls a chance every half second. On success it spawns a scrap at crapLocator
 * and retrieves it through Find. The caught scrap waits in the scrap field until the next Use
 * hands it to the player, or until SpecialAction throws it. SetPhysic moves the magnet between
 * animator control as a child of the rod and physics control under the rod's parent. launchTime
 * blocks Use for 1.5 seconds after each throw or retrieve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fishrod : Tool
{
	[Header("Components")]
	public MeshRenderer botRope;

	public MeshRenderer topRope;
	public Animator anim;
	public AudioSource src;

	public AudioClip throwClip;
	public AudioClip retrieveClip;
	public HingeJoint joint;
	public float shakeForce;
	public Vector2 checkGroundOffset;

	[HideInInspector]
	public Scrap scrap;
	public Transform magnet;
	public Transform ropeEnd;
	public Transform crapLocator;

	[HideInInspector]
	public bool inUse;

	[HideInInspector]
	public bool usePhysic;
	[HideInInspector]
	public bool failing;
	float bend;
	/// <summary>
	/// Starts at -5 so the first Use is not blocked by the 1.5 second gate, because Time.time
	/// begins at 0.
	/// </summary>
	float launchTime = -5f;
	float chanceTime = -5f;

	[Header("Scale")]
	public AnimationCurve scaleCurve;

	public float scaleCurveSpeed;
	public float chances = 0.5f;

	private void Awake()
	{
		SetPhysic(true);
		Tool.fishrod = this;
	}

	private void Update()
	{
		FindRoutine();
	}

	/// <summary>
	/// Plays the curve from 0 to 0.5 when the rod is cast and holds that value while inUse. After
	/// the retrieve it plays the rest up to 1. With scaleCurveSpeed 2, each moving half takes 0.25
	/// seconds.
	/// </summary>
	IEnumerator ScaleAnim()
	{
		float t = 0;
		while (t < 0.5f)
		{
			transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
			t += Time.deltaTime * scaleCurveSpeed;
			yield return new WaitForEndOfFrame();
		}
		while (inUse)
		{
			transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
			yield return new WaitForEndOfFrame();
		}
		while (t < 1f)
		{
			transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
			t += Time.deltaTime * scaleCurveSpeed;
			yield return new WaitForEndOfFrame();
		}
	}

	private void LateUpdate()
	{
		// Gives the rope shader the rope end's position in the magnet's local space. FixedUpdate
		// repeats this so the rope also follows physics steps.
		botRope.sharedMaterial.SetVector("_Anchor", magnet.worldToLocalMatrix.MultiplyPoint(ropeEnd.position));
		topRope.sharedMaterial.SetFloat("_Bend", bend);

		// Eases toward 1 only once the rod is cast and 1.5 seconds have passed, otherwise toward
		// 0, at about 3 per second.
		bend = Mathf.Lerp(bend, inUse && Time.time - launchTime > 1.5f ? 1f : 0f, Time.deltaTime * 3f);
	}

	private void FixedUpdate()
	{
		botRope.sharedMaterial.SetVector("_Anchor", magnet.worldToLocalMatrix.MultiplyPoint(ropeEnd.position));
	}

	public override void Use()
	{
		if (Time.time - launchTime < 1.5f)
			return;

		// Find sets scrap only after its own Use call, so a caught scrap is handed over on the
		// player's next Use rather than on the retrieve.
		if (scrap != null)
		{
			PlayerController.AssignNewTool(scrap);
			scrap = null;
			return;
		}
		failing = false;
		// Ground is checked only when casting; a retrieve is never refused.
		if (!inUse && !CanFishHere())
		{
			failing = true;
			SetPhysic(false);
			anim.SetTrigger("ThrowFail");
			launchTime = Time.time;
			src.clip = throwClip;
			src.Play();
			return;
		}

		// The clip is chosen before inUse flips, so a cast rod plays the retrieve sound.
		src.clip = inUse ? retrieveClip : throwClip;
		src.Play();
		if (usePhysic)
		{
			SetPhysic(false);
		}
		inUse = !inUse;
		launchTime = Time.time;
		anim.SetBool("Throw", inUse);
		if (inUse)
			StartCoroutine(ScaleAnim());
	}

	public override void SpecialAction()
	{
		if (scrap != null)
		{
			if (scrap.canbeThrow)
			{
				scrap.transform.SetParent(null);
				scrap.SetFree(true);
				scrap.rigid.AddForce(Camera.main.transform.forward * 10f, ForceMode.Impulse);
				Sources.PlaySound(transform.position, SoundPack.CushionImpact);
				scrap = null;
			}
		}
	}

	protected override void SetActifCallback (bool value)
	{
		SetPhysic(value);
		gameObject.SetActive(value);

		// Clearing and then restoring connectedBody makes the joint connect again to the same body
		// after the activation change.
		Rigidbody tmpRigid = joint.connectedBody;
		joint.connectedBody = null;
		joint.connectedBody = tmpRigid;
	}

	public void FindRoutine()
	{
		// For example, a cast at t=10 gets its first roll at t=12 and further rolls every 0.5
		// seconds. With chances 0.5, about half of the rolls catch a scrap.
		if (!inUse || Time.time - launchTime < 2f)
			return;
		if (Time.time - chanceTime > 0.5f)
		{
			chanceTime = Time.time;
			if (Random.Range(0f, 1f) < chances)
			{
				Find(Sources.InstantiateScrap(crapLocator));
			}
		}
	}

	public void Find(Scrap scrap)
	{
		// FindRoutine only runs after 2 seconds, so this Use passes the 1.5 second gate and, with
		// scrap still null, retrieves the rod.
		Use();
		Sources.PlaySound(crapLocator.position, scrap.soundPack);
		Render.ApplyCamerShake(shakeForce * scrap.mass);
		this.scrap = scrap;
	}

	/// <summary>
	/// Requests within 0.5 seconds of a launch are ignored, so the throw animation is not cut short
	/// by physics.
	/// </summary>
	public void EnablePhysic()
	{
		if (Time.time - launchTime < 0.5f)
			return;
		SetPhysic(true);
	}

	public void EndRetrieving()
	{

	}

	void SetPhysic(bool enable)
	{
		// Physics mode turns the animator off and moves the magnet under the rod's parent.
		// Animation mode makes the magnet a child again, and Rebind resets the animator pose.
		anim.enabled = !enable;
		magnet.SetParent(enable ? transform.parent : transform);
		usePhysic = enable;

		if (!enable)
			anim.Rebind();
	}

	bool CanFishHere()
	{
		// Uses the rod's horizontal backward direction: checkGroundOffset.x moves along it and
		// checkGroundOffset.y moves sideways. Fishing is allowed only when nothing is hit within
		// 10 units below.
		Vector3 myDir = -transform.forward;
		myDir.y = 0;
		myDir.Normalize();
		Vector3 right = Vector3.Cross(myDir, Vector3.up);
		Vector3 pos = transform.position + myDir * checkGroundOffset.x + right * checkGroundOffset.y;
		Ray ray = new Ray(pos, Vector3.down);
		return !Physics.Raycast(ray, 10f);
	}

	void OnDrawGizmos()
	{
		// Outside play mode, keeps the rope preview in the editor in line with the rope end.
		if (Application.isPlaying)
			return;
		if (botRope != null && ropeEnd != null)
		{
			botRope.sharedMaterial.SetVector("_Anchor", magnet.worldToLocalMatrix.MultiplyPoint(ropeEnd.position));
		}
	}
}
