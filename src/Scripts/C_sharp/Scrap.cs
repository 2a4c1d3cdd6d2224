/*
 * A scrap item held as a tool. While it is active, each frame the projectable and droppable types
 * compute a placement pose and push a preview mesh to Render. The types tied to a unique scrap
 * test whether they overlap that scrap's bounds. Use moves the scrap to the projected pose or
 * spawns the matching UniqueScrap, and SpecialAction throws it with physics. Project sweeps the
 * rigidbody along the camera's forward or straight down, and GetAnchors tries to span two hit
 * points. A free scrap runs physics until its rigidbody sleeps; below y = -10 it is destroyed
 * after 5 seconds.
 */
using UnityEngine;

public class Scrap : Tool
{
	/// <summary>
	/// Callers only test for Nothing: TwoAnchors comes from GetAnchors and OneAnchor from the
	/// fallbacks.
	/// </summary>
	enum ProjectResult { Nothing, OneAnchor, TwoAnchors }
	MeshCollider collider;
	public Rigidbody rigid;

	[Header("Main settings")]
	public ScrapType type;
	public SoundPack soundPack;
	public float mass = 1f;
	public MainScrap uniqueScrap;
	public bool canbeThrow = true;
	public bool fixedUp;
	public int contactsCountNeeded;
	public float contactsMinDist;
	public bool canRotate;
	public Vector3 rotateAxis;
	public Vector3 projectRotOffset;
	[Header("Transform")]
	public float fishingScale = 0.7f;
	/// <summary>
	/// Angle built up by ScrollWheel; it is multiplied by rotateAxis to give Euler degrees.
	/// </summary>
	float rotate;

	public float placementDepthOffset = 0.2f;

	[HideInInspector]
	private Mesh mesh;

	private bool canPlaceUnique;

	[HideInInspector]
	public bool free;
	/// <summary>
	/// Forward projections whose first hit lies further away than this are rejected.
	/// </summary>
	const float maxDist = 5f;

	void Awake()
	{
		collider = GetComponent<MeshCollider>();
		mesh = GetComponent<MeshFilter>().sharedMesh;
		rigid = GetComponent<Rigidbody>();
		// Caught scraps begin at fishingScale, and SetActifCallback resets the scale to 1 when the
		// scrap becomes active.
		transform.localScale = Vector3.one * fishingScale;
	}

	public void Update()
	{
		if (free)
		{
			// Once the thrown body comes to rest it becomes kinematic again.
			if (rigid.IsSleeping())
			{
				SetFree(false);
			}
			else
			{
				if (transform.position.y < -10)
				{
					// Clearing free stops this branch from running again and again for the falling
					// object.
					Destroy(gameObject, 5);
					free = false;
				}
			}
		}
		if (!actif)
			return;

		if (type == ScrapType.Projectable || type == ScrapType.ProjectAndPlace || type == ScrapType.Dropable || type == ScrapType.DropableAndPlace)
		{
			Vector3 pos;
			Quaternion rot;
			ProjectResult result = Project(out pos, out rot);
			// The preview is hidden while the scrap fits its unique slot.
			if (result != ProjectResult.Nothing && !canPlaceUnique)
			{
                Render.renders.Push(new Render.RenderInfo(mesh, pos, rot, Sources.instance.placementMat));
			}
		}
		if (type == ScrapType.UniquePlace || type == ScrapType.ProjectAndPlace || type == ScrapType.DropableAndPlace)
		{
			canPlaceUnique = CheckUniquePlace();
		}
		else
		{
			canPlaceUnique = false;
		}
	}

	protected virtual int BurnPower()
	{
		return 0;
	}

	public override void ScrollWheel(float delta)
	{
		// A delta of 0.1 adds 1 degree about rotateAxis.
		rotate += delta * 10f;
	}

	public override void Use()
	{
		if (type == ScrapType.Projectable ||
			type == ScrapType.ProjectAndPlace ||
		 type == ScrapType.Dropable ||
			type == ScrapType.DropableAndPlace)
		{
			Vector3 pos;
			Quaternion rot;
			ProjectResult result = Project(out pos, out rot);
			// A failed projection returns here, so combined types also skip the unique placement
			// that follows.
			if (result == ProjectResult.Nothing)
				return;

			PlayerController.AssignLastTool();
			Sources.PlaySound(transform.position, soundPack);
			transform.SetParent(null);
			transform.position = pos;
			transform.rotation = rot;
		}
		if (type == ScrapType.UniquePlace || type == ScrapType.ProjectAndPlace || type == ScrapType.DropableAndPlace)
		{
			if (canPlaceUnique)
			{
				// Switching to UniquePlace makes SetActifCallback destroy this object once it
				// stops being active.
				type = ScrapType.UniquePlace;
				PlayerController.AssignLastTool();
				UniqueScrap.Get(uniqueScrap).Spawn();
			}
		}
	}

	public override void SpecialAction()
	{
		if (canbeThrow)
		{
			SetFree(true);
			rigid.AddForce(Camera.main.transform.forward * 10f, ForceMode.Impulse);
			Sources.PlaySound(transform.position, SoundPack.CushionImpact);
			PlayerController.AssignLastTool();
		}
	}

	ProjectResult Project(out Vector3 pos, out Quaternion rot)
	{
		pos = Vector3.zero;
		rot = transform.rotation * Quaternion.Euler(projectRotOffset);

		Vector3 projectDir = Camera.main.transform.forward;

		if (type == ScrapType.Dropable || type == ScrapType.DropableAndPlace)
		{
			projectDir = Vector3.down;
		}

		// Sweeps the scrap's own colliders along the direction and collects every hit.
		RaycastHit[] hits = rigid.SweepTestAll(projectDir);
		if (hits.Length > 0)
		{
			if (type == ScrapType.Dropable || type == ScrapType.DropableAndPlace)
			{
				// Drop mode takes the highest hit point and lowers the scrap by that hit's sweep
				// distance plus 0.1. For example, at y = 3 with a distance of 2 the result is y =
				// 0.9.
				float maxY = hits[0].point.y;
				int saveId = 0;
				for (int i = 0; i < hits.Length; i++)
				{
					if (hits[i].point.y > maxY)
					{
						maxY = hits[i].point.y;
						saveId = i;
					}
				}
				pos = transform.position + Vector3.down * hits[saveId].distance + Vector3.down * 0.1f;
				rot = Quaternion.identity;

				if (canRotate)
				{
					rot *= (Quaternion.Euler(projectRotOffset) * Quaternion.Euler(rotateAxis * rotate));
				}
				return ProjectResult.OneAnchor;
			}

			// The first hit's distance is the reference for the 5 unit limit and for the fallback
			// position.
			float maxDistance = hits[0].distance;
			if (maxDistance > maxDist)
				return ProjectResult.Nothing;

			for (int i = 0; i < hits.Length; i++)
			{
				// Pushes every hit point deeper along the sweep by placementDepthOffset, so the
				// scrap sinks slightly into the surface.
				hits[i].point += projectDir * placementDepthOffset;
			}

			if (GetAnchors(hits, out pos, out rot))
				return ProjectResult.TwoAnchors;

			// Fallback with one anchor: moves along the sweep by the reference distance and faces
			// along it.
			pos = projectDir * maxDistance + transform.position;
			rot = Quaternion.LookRotation(projectDir, Vector3.up);
			if (canRotate)
			{
				rot *= (Quaternion.Euler(projectRotOffset) * Quaternion.Euler(rotateAxis * rotate));
			}

			return ProjectResult.OneAnchor;
		}
		return ProjectResult.Nothing;
	}

	bool CheckUniquePlace()
	{
		UniqueScrap s = UniqueScrap.Get(uniqueScrap);
		// A unique scrap that is not disposable can never be placed.
		if (!s.disposable)
			return false;
		// Overlap test: the point on this collider's bounds closest to the unique scrap's box
		// center lies inside that box.
		Vector3 closest = collider.ClosestPointOnBounds(s.bounds.center);
		bool res = s.bounds.Contains(closest);
		s.HighLight(res);
		return res;
	}

	protected override void SetActifCallback(bool value)
	{
		if (!value && type == ScrapType.UniquePlace)
		{
			Destroy(gameObject);
			return;
		}
		if (!value)
			transform.SetParent(null);
		if (value)
		{
			transform.localScale = Vector3.one;
			gameObject.layer = 0;
		}
	}

	bool GetAnchors(RaycastHit[] hits, out Vector3 pos, out Quaternion rot)
	{
		pos = Vector3.zero;
		rot = Quaternion.identity;

		// Too few hits means no anchor pose. A single needed contact uses the first hit and the
		// camera's facing.
		if (hits.Length < contactsCountNeeded)
			return false;

		if (contactsCountNeeded == 1)
		{
			pos = hits[0].point;
			rot = Quaternion.LookRotation(Camera.main.transform.forward, Vector3.up);
			if (canRotate)
			{
				rot *= (Quaternion.Euler(projectRotOffset) * Quaternion.Euler(rotateAxis * rotate));
			}
			return true;
		}

		// Takes the first pair of points further apart than contactsMinDist and puts the scrap at
		// their midpoint. It faces across the line between them, flipped toward the camera's
		// forward. For points (0,0,0) and (2,0,0), the cross product gives (0,0,1), and a camera
		// looking along -Z flips it to (0,0,-1).
		for (int i = 0; i < hits.Length; i++)
		{
			for (int j = 0; j < hits.Length; j++)
			{
				if (i == j)
					continue;

				if (Vector3.Distance(hits[j].point, hits[i].point) > contactsMinDist)
				{
					pos = (hits[j].point + hits[i].point) / 2f;
					Vector3 norm = Vector3.Normalize(Vector3.Cross(Vector3.Normalize(hits[j].point - hits[i].point), Vector3.up));
					if (Vector3.Dot(norm, Camera.main.transform.forward) < 0)
						norm = -norm;
					rot = Quaternion.LookRotation(norm, Vector3.up) * Quaternion.Euler(projectRotOffset);
					return true;
				}
			}
		}
		return false;
	}

	public void SetFree(bool value)
	{
		free = value;
		// Free means dynamic with gravity; not free makes the body kinematic and holds it in
		// place.
		rigid.isKinematic = !value;
		rigid.useGravity = value;
	}
}
