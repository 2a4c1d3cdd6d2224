/*
 * Moves this camera on a sphere around the world origin under damped mouse control, and lets other
 * code copy its pose through the static ApplyPosition.
 */
using UnityEngine;

public class OrbitCamera : MonoBehaviour
{
    public float zoom = 10f;
    public float pitch = 0f;
    public float yaw = 0f;

    public float pitchVelocity = 0f;
    public float yawVelocity = 0f;
    public float zoomSensibility = 0f;
    public float dampen = .9f;
    public float yawSensibility = 0f;
    public float pitchSensibility = 0f;

    private static OrbitCamera main;

    private void Awake() {
        main = this;
    }


    private void Update() {
        //Calcul de la position de la camera et du decalage
        float cosPitch = Mathf.Cos(pitch);
        // The unit offset is built from the angles before they are updated, so the pose lags input
        // by one frame. Pitch is in radians and clamped to ±1.5, just short of straight up or
        // down, so LookRotation keeps a usable up vector.
        var idealPos = new Vector3(Mathf.Sin(yaw) * cosPitch, Mathf.Sin(pitch), Mathf.Cos(yaw) * cosPitch);

        yaw += yawVelocity;
        pitch = Mathf.Clamp(pitch+pitchVelocity, -1.5f, +1.5f);

        //Input
        yawVelocity += Input.GetAxis("Mouse X") * yawSensibility;
        pitchVelocity += Input.GetAxis("Mouse Y") * pitchSensibility;

        //Dernier deplacement qui se dilue
        yawVelocity *= dampen;
        pitchVelocity *= dampen;

        zoom += Input.GetAxis("Mouse ScrollWheel") * zoomSensibility;

        //Application
        transform.position = idealPos * zoom;
        // Faces from the offset back toward the origin.
        transform.rotation = Quaternion.LookRotation(-idealPos, Vector3.up);
    }

    public static void ApplyPosition(Transform target) {
        target.position = main.transform.position;
        target.rotation = main.transform.rotation;
    }

}
