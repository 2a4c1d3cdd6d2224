/*
 * Simulates a flock of count boids around this object's position and draws them with GPU
 * instancing. Awake sizes the boid, matrix and colour arrays from count, so count should stay
 * fixed once play starts. Each Update steers every boid from nearby neighbours plus noise, moves
 * it, and bends its heading to keep it in the shell between minAreaRange and areaRange. It then
 * calls Render, which sends one matrix per boid. Boid positions are stored relative to the
 * transform and are offset by it only when drawn or gizmo-drawn.
 */
using UnityEngine;

public class BoidsManager : MonoBehaviour
{
    //////////  PARAMETRAGE OnInspector
    public int count = 0;
    public int maxInfluenceCount = 5;
    public float areaRange = 128f;
    public float minAreaRange = 64f;
    public float influenceRange = 10f;
    public float repulsion = 2f;
    public Mesh mesh;
    public Material material;
    public float boidSize = 1f;
    private MaterialPropertyBlock block;

    //////////  PARAMETRAGE SPHERE DE VALEUR
    [Range(0, 1)] public float repulsionFactor = .1f;
    [Range(0, 1)] public float alignmentFactor = .1f;
    [Range(0, 1)] public float randomFactor = .1f;
    public float speed = 0f;

    //////////  DEPLACEMENT DES BOIDS SELON LES PARAMETRES 
    private Boid[] boids;
    private void Awake() {
        // Boids, mats and colors share one index per boid, and Render relies on all three having
        // count elements.
        boids = new Boid[count];
        mats = new Matrix4x4[count];
        colors = new Vector4[count];
        for (int x = 0; x < count; x++) {
            // Each boid starts at a random point inside a sphere of radius areaRange, with a
            // random heading and a size between 0.9 and 1.1.
            boids[x] = new Boid(areaRange, .9f, 1.1f);
            colors[x] = Random.ColorHSV();
        }
        //Instantiate a material
        material = new Material(material);
        block = new MaterialPropertyBlock();
    }
    private void Update() {
        for (int b = 0; b < boids.Length; b++) {
            Vector3 newDirection = Vector3.zero;

            int influenceCount = 0;
            for (int o = 0; o < boids.Length; o++) { //determine direction
                if (o == b || influenceCount > maxInfluenceCount) continue;
                Vector3 boidDiff = boids[b].position - boids[o].position;
                float distance = boidDiff.magnitude;

                // The factor falls linearly from 1 at zero distance to 0 at influenceRange. With
                // influenceRange 10, a neighbour 4 units away gives 0.6, and any neighbour at 10
                // or more is skipped by the next check.
                float distanceFactor = (influenceRange - distance) / influenceRange;
                if (distanceFactor <= 0) continue;
                Debug.DrawLine(transform.position+boids[b].position, transform.position+boids[o].position, Color.red);
                Vector3 boidAvoidance = boidDiff / distance;
                // Strength is distance minus repulsion, clamped to -1..1. With repulsion 2, a
                // neighbour 1.5 away gives -0.5, adding a pull against boidAvoidance, that is
                // toward the neighbour. At 2.5 away it gives +0.5 along boidAvoidance, away from
                // it.
                float strength = Mathf.Clamp(distance - repulsion, -1f, 1f);

                newDirection += Quaternion.LookRotation(boidAvoidance) * Vector3.forward * strength * repulsionFactor * distanceFactor;
                // Alignment adds the neighbour's heading, weighted by how close it is.
                newDirection += boids[o].direction * distanceFactor * alignmentFactor;
            }
            newDirection += Random.onUnitSphere * randomFactor;  //Add a litle bit of random

            //Apply the direction and recalculate rotation
            boids[b].direction = Vector3.Slerp(boids[b].direction, newDirection.normalized, Time.deltaTime * 3);
            boids[b].rotation = Quaternion.LookRotation(boids[b].direction, Vector3.up);

            // Boids advance speed units per second along their heading, so with the default speed
            // of 0 they turn but stay in place.
            boids[b].position += boids[b].direction * speed * Time.deltaTime;

            float distanceFromOrigin = boids[b].position.magnitude;
            // Outside areaRange the heading is bent 10% toward the origin, and inside minAreaRange
            // 10% away from it. This runs after the move, so it shapes the next frame's motion.
            if (distanceFromOrigin > areaRange) {
                boids[b].direction = Vector3.Slerp(boids[b].direction, -boids[b].position.normalized, .1f);
            }
            else if (distanceFromOrigin < minAreaRange) {
                boids[b].direction = Vector3.Slerp(boids[b].direction, boids[b].position.normalized, .1f);
            }
        }

        Render();
    }

    private struct Boid {
        public Vector3 position;
        public Vector3 direction;
        public Quaternion rotation;
        public float size; 

        public Boid(float areaRange, float minSize, float maxSize) { //constructeur
            position = Random.insideUnitSphere * areaRange;
            direction = Random.onUnitSphere;
            rotation = Quaternion.identity;
            size = Random.Range(minSize, maxSize);
        }
    }

    //////////  RENDU DES BOIDS SELON LEUR PARAMETRES 
    private Matrix4x4[] mats;
    private Vector4[] colors;
    private void Render() {
        var pos = transform.position;
        for (int b = 0; b < boids.Length; b++) {
            // Each matrix places a boid at the manager position plus its relative position, with
            // its stored rotation and a uniform boidSize scale.
            mats[b].SetTRS(pos + boids[b].position, boids[b].rotation, Vector3.one * boidSize);
        }
        // The per-boid colours go into the block as the _Color vector array, indexed alongside
        // mats. A single DrawMeshInstanced call accepts at most 1023 instances.
        block.SetVectorArray("_Color", colors);
        Graphics.DrawMeshInstanced(mesh, 0, material, mats, count, block);
    }
    private void OnDrawGizmos() {
        Gizmos.color = Color.green;
        // The green spheres mark the outer and inner limits. The white per-boid spheres appear
        // only after Awake has filled the array.
        Gizmos.DrawWireSphere(transform.position, areaRange);
        Gizmos.DrawWireSphere(transform.position, minAreaRange);

        if (boids == null) return;
        Gizmos.color = Color.white;
        for (int b = 0; b < boids.Length; b++) {
            Gizmos.DrawWireSphere(transform.position + boids[b].position, 1f);
        }
    }
}
