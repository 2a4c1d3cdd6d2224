/*
 * A tool that Use toggles between held in the hand and raised to the eye. smoothUse eases between
 * 0 and 1 and blends the pose from the captured hand pose to an offset from the camera, with an XZ
 * scale taken from a curve. Above 0.9 it hides its mesh and the cursor, sets Render.useTelescope
 * and fades in post-processing. When smoothUse falls below 0.01 after use, it goes back under the
 * player's tool anchor.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class Telescope : Tool
{
	public Vector3 camPosOffset;
	public Vector3 camRotOffset;
	public AnimationCurve scale;
	public AnimationCurve postProcess;

	[HideInInspector]
	public bool inUse;

	[HideInInspector]
	public bool inFront;

	[HideInInspector]
	public float smoothUse;

	Vector3 handPos;

	Quaternion handRot;

	public GameObject cursor;

	Transform toolAnchor;
	MeshRenderer rend;
	AudioSource src;
	public PostProcessVolume volume;
	float postWeight;

	void Awake()
	{
		telescope = this;
		// Starts inactive until activated as a tool.
		gameObject.SetActive(false);
		rend = GetComponent<MeshRenderer>();
		src = GetComponent<AudioSource>();
	}

	void Start()
	{
		toolAnchor = PlayerController.main.toolAnchor;
	}

	void Update()
	{
		smoothUse = Mathf.Lerp(smoothUse, inUse ? 1f : 0f, Time.deltaTime * 3f);
		if (smoothUse > 0.01f)
		{
			Transform cam = Camera.main.transform;
			transform.position = Vector3.Lerp(handPos, cam.localToWorldMatrix.MultiplyPoint(camPosOffset), smoothUse);
			transform.rotation = Quaternion.Slerp(handRot, cam.rotation * Quaternion.Euler(camRotOffset), smoothUse);
			float newScale = scale.Evaluate(smoothUse);
			transform.localScale = new Vector3(newScale, 1f, newScale);
		}
		// While lowered, the hand pose follows the anchor, so the blend back ends at the hand's
		// current place.
		if (!inUse)
		{
			handPos = toolAnchor.position;
			handRot = toolAnchor.rotation;
		}
		if (inFront && smoothUse < 0.01f)
		{
			inFront = false;
			transform.SetParent(toolAnchor);
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
		bool render = smoothUse > 0.9f;
		Render.useTelescope = render;
		rend.enabled = !render;
		cursor.SetActive(!render);
		// postWeight moves 0.5 per second, so the full effect through the curve takes 2 seconds.
		// The volume weight drops to 0 at once when the view ends.
		postWeight = Mathf.Clamp01(postWeight + (render ? 1f : -1f) * Time.deltaTime *0.5f);
		volume.weight = render ? postProcess.Evaluate(postWeight) : 0f;
	}

	protected override void SetActifCallback(bool value)
	{
		gameObject.SetActive(value);
	}

	public override void Use()
	{
		inUse = !inUse;
		if (inUse)
		{
			src.Play();
			inFront = true;
			handPos = transform.position;
			handRot = transform.rotation;
			// Detached so it can follow the camera in world space.
			transform.SetParent(null);
		}
	}
}
