/*
 * On-screen message queue and black-screen fader, reached through static methods. AddMessage
 * pushes onto a stack, so when several are pending the most recently added one is shown first.
 * Update fades the panel in, shows one message for its time, fades out and then takes the next.
 * Awake registers the instance and starts fading the black screen out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour
{
    public struct MessageInfos {
        public string text;
        public Sprite image;
        public float time;

        public MessageInfos(string text, Sprite image, float time) {
            this.text = text;
            this.image = image;
            this.time = time;
        }
    }

    public Text text;
    public Image image;

    public CanvasGroup group;
    public CanvasGroup blackScreen;
    Stack<MessageInfos> messages = new Stack<MessageInfos>();
    bool displayMessage;

    float alpha;
    public float fadeSpeed = 3f;
    float timer;

    private static Message main;

    private void Awake() {
        main = this;
        ShowBlackScreen(false, 0f, null);
    }

    void Update()
    {
        // Alpha eases exponentially toward its target. A new message can be taken as soon as
        // displayMessage clears, before the fade-out finishes.
        alpha = Mathf.Lerp(alpha, displayMessage ? 1f : 0f, Time.deltaTime*fadeSpeed);
        group.alpha = alpha;

        if (!displayMessage && messages.Count > 0) {
            displayMessage = true;
            var infos = messages.Pop();

            text.text = infos.text;
            image.sprite = infos.image;
            // Multiplying by 0 makes the image fully transparent when the message has no sprite.
            image.color = Color.white * (infos.image == null ? 0 : 1);

            timer = infos.time;
        }

        // A message with a time of zero or less never clears displayMessage, so it stays on screen
        // and the queue stops there.
        if(timer>0f) {
            timer -= Time.deltaTime;
            if (timer < 0f) displayMessage = false;
        }
    }

    public static void AddMessage(string text, Sprite image, float time) {
        main.messages.Push(new MessageInfos(text, image, time));
    }
    public static void ShowBlackScreen(bool enable, float delay, Callback callback) {
        main.StartCoroutine(main.BlackScreen(enable,delay, callback));
    }

    public IEnumerator BlackScreen(bool enable, float delay, Callback callback) {
        yield return new WaitForSeconds(delay);
        float t = 0f;
        while(t<1f) {
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
            // Alpha changes after each frame's wait and runs over about one second after the
            // delay; the callback fires once the loop ends.
            blackScreen.alpha = enable ? t : 1f-t ;
        }
        if (callback != null) callback();
    }

    public delegate void Callback();
}
