/*
 * Drifts this object across the XZ plane along a heading blended from globalDirection and Perlin
 * noise sampled at its position. When it goes beyond areaSize from the origin, its position is
 * mirrored through the origin.
 */
using UnityEngine;

public class Wind : MonoBehaviour
{
    public float areaSize= 256f;
    [Range(0f, 1f)]
    public float globalFactor = 0.2f;
    [Range(0f,1f)]
    public float turbulencesFactor = 0.2f;
    public Vector3 globalDirection;
    public Vector3 localDirection;
    public float noiseSize = 0.1f;
    public float speed;

    private void Update() {
        Vector2 sample = new Vector2(transform.position.x, transform.position.z);
        sample *= noiseSize;

        // globalFactor sets how much noise mixes into the global direction, and turbulencesFactor
        // sets how fast the heading follows that blend each frame.
        localDirection = Vector3.Slerp(localDirection, 
            Vector3.Slerp(globalDirection, NoiseDir(sample), globalFactor),
            turbulencesFactor);
        Debug.DrawRay(transform.position, NoiseDir(sample)*3f);

        transform.position += localDirection* speed* Time.deltaTime;
        if (transform.position.magnitude>areaSize) {
            transform.position = -transform.position;
        }
    }

    private Vector3 NoiseDir(Vector2 sample) {
        // Each component is Perlin noise recentred to about -0.5..0.5, sampled at shifted
        // coordinates so x and z vary independently; y is always 0.
        return new Vector3(Mathf.PerlinNoise(sample.x, sample.y+15.465f) - .5f,0f ,Mathf.PerlinNoise(sample.x+782.12f, sample.y)-.5f);
    }

}
