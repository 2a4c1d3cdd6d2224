/*
 * Camera-side effects. After each render it draws the meshes queued in the static renders stack
 * and applies a shake offset. Before culling it removes that offset and, when useTelescope is set,
 * renders from the OrbitCamera pose, restoring the saved pose after drawing. The two callbacks
 * undo each other's changes, so they must run as a pair every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Render : MonoBehaviour
{
    public static bool useTelescope;
    private Vector3 lastPos;
    private Quaternion lastRot;

    public static Stack<RenderInfo> renders = new Stack<RenderInfo>();

    private static float trauma;
    private Vector3 offset;
    public float shakeRemanence = 6f;
    private static Render main;

    private void Awake() {
        main = this;
    }

    private void OnPostRender() {
        // The count is read once, so everything queued before this post-render is drawn and the
        // stack is emptied. Each mesh uses pass 0 of its material.
        for (int c = renders.Count, i = 0; i < c; i++) {
            RenderInfo info = renders.Pop();
            info.material.SetPass(0);
            Graphics.DrawMeshNow(info.mesh, info.position, info.rotation);
        }

        if (trauma>0) {
            // The shake is a random direction with z zeroed, scaled by trauma. Trauma then eases
            // toward 0 at shakeRemanence per second, and the next OnPreCull undoes the offset.
            offset = Random.onUnitSphere;
            offset.z = 0f;
            offset *= trauma;
            transform.Translate(offset, Space.World);
            trauma = Mathf.Lerp(trauma, 0f, Time.deltaTime * shakeRemanence);
        }

        if (useTelescope) {
            transform.position = lastPos;
            transform.rotation = lastRot;
        }
    }

    public static void ApplyCamerShake(float trauma) {
        // Adds immediately, so overlapping shakes stack.
        Render.trauma += trauma;
    }
    public static void ApplyCamerShake(float trauma, float delay) {
        main.StartCoroutine(main.DelayTrauma(trauma, delay));
    }
    public IEnumerator DelayTrauma(float trauma, float delay) {
        yield return new WaitForSeconds(delay);
        // This delayed variant replaces trauma rather than adding to it.
        Render.trauma = trauma;
    }

    private void OnPreCull() {
        transform.Translate(-offset, Space.World);
        if (useTelescope) {
            lastPos = transform.position;
            lastRot = transform.rotation;
            OrbitCamera.ApplyPosition(transform);
        }
    }

    #region RenderInfo
    public struct RenderInfo {
        public Mesh mesh;
        public Vector3 position;
        public Quaternion rotation;
        public Material material;

        public RenderInfo(Mesh mesh, Vector3 position, Quaternion rotation, Material material) {
            this.mesh = mesh;
            this.position = position;
            this.rotation = rotation;
            this.material = material;
        }
    }
    #endregion
}
