/*
 * First-person controller. Each frame it reads input, moves the CharacterController, aims the
 * camera, sways the held tool and forwards clicks and scroll to that tool. Tool swaps go through
 * the static AssignNewTool, which runs a coroutine that dips the current tool and, at the
 * midpoint, reparents the new one under the tool or scrap anchor. While a fishing rod is in its
 * locked state, walking stops, sway stops and the anchor is held at the pose captured when the
 * lock began. Awake sets main, which every static method uses.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    public Tool tool;
    public float moveSpeed = 6f;
    public float yawSensibility = 1f;
    public float pitchSensibility = 1f;

    private Vector2 move;
    private float yaw, pitch;

    [Header("Tool")]
    public AnimationCurve toolMovement;
    public float toolMovementSpeed;
    public float breathSpeed;
    public Vector3 toolPosMove;
    public Vector3 toolRotMove;

    private float walkedDistance;

    private Vector3 toolPosOffset;
    private Quaternion toolRotOffset;
    private Vector3 scrapPosOffset;
    private Quaternion scrapRotOffset;

    public AnimationCurve assignToolCurve;
    public float assignMovementSpeed;
    private float toolAssignOffset;

    private CharacterController chara;
    private new Camera camera;
    public Transform toolAnchor;
    public Transform scrapAnchor;

    public static PlayerController main;

    private float scrollVelocity;
    private Vector3 lastPos;
    private float toolPitch;

    private Vector3 toolLockPos;
    private Quaternion toolLockRot;
    private bool lockTool;
    private static MainTool lastMainTool;

    private void Awake() {
        main = this;

        chara = GetComponent<CharacterController>();
        camera = Camera.main;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // The anchor poses set in the scene become the rest offsets that sway is added to.
        toolPosOffset = toolAnchor.localPosition;
        toolRotOffset = toolAnchor.localRotation;

        scrapPosOffset = scrapAnchor.localPosition;
        scrapRotOffset = scrapAnchor.localRotation;

        lastPos = transform.localPosition;

        tool.actif = true;
        lastMainTool = MainTool.FishRod;
    }

    private void Update() {
        GetInputs();
        // Movement is in units per second along the body's axes. The constant 0.2 downward per
        // frame keeps the controller pressed against the ground.
        Vector3 movement = ((transform.forward * move.y + transform.right * move.x) * Time.deltaTime + Vector3.down*0.2f);
        chara.Move(movement);
        chara.transform.localEulerAngles = Vector3.up * yaw;

        // walkedDistance drives the sway phase, so the tool bobs with the distance walked as well
        // as with time.
        walkedDistance += Vector3.Distance(transform.localPosition, lastPos);
        lastPos = transform.localPosition;
        SetLocal(camera.transform, Vector3.up * 1f, Quaternion.Euler(Vector3.right * pitch));

        if (!lockTool) {

            // Raises or lowers the tool with the camera's forward y, floored at -0.4 so it sinks
            // only so far when looking down.
            Vector3 posOffset = Mathf.Max(-.4f, camera.transform.forward.y) * Vector3.up;
            float effectiveDistance = walkedDistance + Time.time * breathSpeed;
            // The phase wraps into 0..1 before toolMovement is sampled; for example,
            // effectiveDistance 2.3 with toolMovementSpeed 1 samples 0.3. toolAssignOffset adds
            // the dip from a tool swap.
            float intensity = toolMovement.Evaluate((effectiveDistance * toolMovementSpeed) % 1f) + toolAssignOffset;

            //Mvt outil
            SetLocal(toolAnchor,
                toolPosOffset + intensity * toolPosMove + posOffset,
                toolRotOffset * Quaternion.Euler(intensity * toolRotMove) * Quaternion.Euler(Vector3.left * pitch*0.7f));

            //Mvt scrap
            SetLocal(scrapAnchor,
                scrapPosOffset + intensity * toolPosMove + posOffset,
                scrapRotOffset);
        }
        else {
            // Holds the anchor at the world pose captured when locking began, regardless of body
            // motion.
            toolAnchor.SetPositionAndRotation(toolLockPos, toolLockRot);
        }

        if (Input.GetMouseButtonDown(0) && tool != null) tool.Use();
        if (Input.GetMouseButtonDown(1) && tool != null) tool.SpecialAction();

        // Scroll input accumulates and decays by 10% a frame, so the tool receives a smoothed
        // value for several frames after the wheel stops.
        scrollVelocity += Input.GetAxis("Mouse ScrollWheel");
        if (tool!= null && Mathf.Abs(scrollVelocity) > 0.001f) {
            tool.ScrollWheel(scrollVelocity);
        }

        scrollVelocity *= .9f;

        //Respawn
        if (transform.position.y < -5f)
            transform.position = Vector3.up * 2f;

    }

    private void SetLocal(Transform target, Vector3 pos, Quaternion rot) {
        // Converts a pose given in the player's local space into world space, so the anchors
        // follow the body.
        pos = transform.localToWorldMatrix.MultiplyPoint(pos);
        rot = transform.localToWorldMatrix.rotation * rot;
        target.SetPositionAndRotation(pos, rot);
    }

    private void GetInputs() {
        // The lock holds while the tool is a Fishrod that is neither using physics nor failing.
        bool lockTool = tool is Fishrod fish && !fish.usePhysic && !fish.failing;
        float valueToLock = lockTool ? 0 : 1f;
        // A telescope scales movement by one minus smoothUse, so walking stops when smoothUse
        // reaches 1.
        if (tool is Telescope tel) {
            valueToLock *= 1f - tel.smoothUse;
        }
        // On each change of lock state the current anchor pose is stored, and the locked branch in
        // Update then holds it.
        if(this.lockTool != lockTool) {
            this.lockTool = lockTool;
            toolLockPos = toolAnchor.position;
            toolLockRot = toolAnchor.rotation;
        }

        move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * valueToLock;
        // Clamping to length 1 keeps diagonal input from being faster, before scaling by
        // moveSpeed.
        if (move.magnitude > 1f) move.Normalize();
        move *= moveSpeed;

        yaw += Input.GetAxis("Mouse X") * yawSensibility;
        pitch += Input.GetAxis("Mouse Y") * pitchSensibility;
        // Pitch here is in degrees, limited to -80..85.
        pitch = Mathf.Clamp(pitch, -80f, 85f);
        if(!lockTool) toolPitch = pitch;

        // The number keys switch main tools only when the rod is not locked and no scrap is held.
        if (!lockTool && !(tool is Scrap)) {
            if (Input.GetKeyDown(KeyCode.Alpha1)) AssignNewTool(Tool.fishrod);
            if (Input.GetKeyDown(KeyCode.Alpha2)) AssignNewTool(Tool.crowbar);
            if (Input.GetKeyDown(KeyCode.Alpha3)) AssignNewTool(Tool.telescope);
        }
    }

    #region AssignNewTool
    public static void AssignNewTool(Tool newTool) {
        // While the telescope is the last main tool and is in use, the current tool's Use is
        // called before the swap starts.
        if(lastMainTool==MainTool.Telescope && Tool.telescope.inUse) {
            main.tool.Use();
        }
        main.StartCoroutine(main.AssignNewToolCoroutine(newTool));

        // lastMainTool changes only for the three main tools, so after a scrap is taken,
        // AssignLastTool returns to the main tool held before it.
        if (newTool is Fishrod) lastMainTool = MainTool.FishRod;
        else if (newTool is Crowbar) lastMainTool = MainTool.CrowBar;
        else if (newTool is Telescope) lastMainTool = MainTool.Telescope;

    }
    public static void AssignLastTool() {
        main.StartCoroutine(main.AssignNewToolCoroutine(Tool.GetMainTool(lastMainTool)));
    }

    public IEnumerator AssignNewToolCoroutine(Tool newTool) {

        float t = 0f;
        // Runs for about 1/assignMovementSpeed seconds, with toolAssignOffset following
        // assignToolCurve over that time.
        while (t < 1f) {

            float nextT = t + Time.deltaTime * assignMovementSpeed;

            toolAssignOffset = assignToolCurve.Evaluate(t);

            // The swap happens only on the frame t steps across 0.5, in the middle of the curve.
            // The old tool is deactivated before the new one is parented, zeroed on its anchor and
            // activated.
            if (t < 0.5f && nextT > 0.5f) {
                tool.actif = false;
                tool = newTool;
                tool.transform.SetParent((tool is Scrap) ? scrapAnchor : toolAnchor);
                tool.transform.localPosition = Vector3.zero;
                tool.transform.localRotation = Quaternion.identity;
                tool.actif = true;
            }
            t = nextT;
            yield return new WaitForEndOfFrame();
        }

    }
    #endregion
}
