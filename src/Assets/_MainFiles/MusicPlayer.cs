/*
 * Crossfades from the idle track to the victory track through a static entry point. Start
 * registers the instance, so PlayVictoryMusic needs Start to have run first.
 */
using System.Collections;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public AudioSource idleMusic;
    public AudioSource victoryMusic;
    public AnimationCurve transitionCurve;
    public float transitionSpeed;
    private static MusicPlayer main;

    private void Start() {
        idleMusic.volume = 1f;
        victoryMusic.volume = 0f;
        main = this;
    }

    public static void PlayVictoryMusic(float delay) {
        main.StartCoroutine(main.Transition(delay));
    }

    IEnumerator Transition(float delay) {
        victoryMusic.Play();
        victoryMusic.time = 14.25f; //Valeur moyenne, pour synchroniser avec celle du telephone
        yield return new WaitForSeconds(delay);

        float t = 0f;
        // t advances by transitionSpeed per second. The curve sets the victory volume and its
        // mirrored value sets the idle volume. The final volumes are forced after the loop because
        // the last step can overshoot 1.
        while(t<1f) {
            t += Time.deltaTime*transitionSpeed;
            idleMusic.volume = transitionCurve.Evaluate(1f-t);
            victoryMusic.volume = transitionCurve.Evaluate(t);

            yield return new WaitForEndOfFrame();
        }
        idleMusic.volume = 0f;
        victoryMusic.volume = 1f;
        idleMusic.Pause();
    }
}
