/*
 * A tool that plays a swing animation and a scale pulse when used. While the animation has sparks
 * enabled, it keeps the first Scrap its trigger touches. RemoveScrap then hands that scrap to the
 * player as the new tool, with a sound and a mass-delayed camera shake. Use clears the kept scrap,
 * so each swing must make a new hit.
 */
using UnityEngine;

public class Crowbar : Tool {
    public Animator anim;
    public ParticleSystem particles;

    public AnimationCurve scaleCurve;
    public float scaleCurveSpeed;
    public float shakeForce;

    private bool canSpawnSparks;
    private void Awake() {
        // Registers itself as the shared crowbar instance and hides until it is selected.
        crowbar = this;
        gameObject.SetActive(false);
    }

    System.Collections.IEnumerator ScaleAnim() {
        float t = 0;

        while (t<1f) {
            transform.localScale = Vector3.one* scaleCurve.Evaluate(t);
            t += Time.deltaTime* scaleCurveSpeed;
            yield return new WaitForEndOfFrame();
        }
    }

    protected override void SetActifCallback(bool value) {
        gameObject.SetActive(value);
    }

    private float lastUse = -5f;
    public override void Use() {
        // Allows at most one use per second. lastUse starts at -5, so the first click always
        // passes.
        if (Time.time - lastUse < 1f) return;
        lastUse = Time.time;
        anim.SetTrigger("Use");
        StartCoroutine(ScaleAnim());
        scrap = null;
    }

    public void StartSpawnSparks() {
        canSpawnSparks = true;
    }
    public void StopSpawnSparks() {
        canSpawnSparks = false;
    }

    private Scrap scrap;
    public void OnTriggerEnter(Collider other) {
        if (canSpawnSparks) {
            particles.Play();
            // Once a Scrap has been found, later contacts keep it, still spawning sparks and
            // playing its sound.
            if (!scrap) scrap = other.GetComponent<Scrap>();
            
            if(scrap!= null) {
                Sources.PlaySound(transform.position, scrap.soundPack, 0.2f);
            }
        }
    }

    public void RemoveScrap() {
        if (scrap != null) {
            if (scrap.free) scrap.SetFree(false);
            PlayerController.AssignNewTool(scrap);

            Sources.PlaySound(transform.position, scrap.soundPack);
            // The shake delay scales with the scrap's mass; for example, mass 2 waits 0.4 s.
            Render.ApplyCamerShake(shakeForce, 0.2f * scrap.mass);
        }
    }
}
