/*
 * Scripted tutorial. A coroutine started in Start shows timed messages and, polling every half
 * second, waits for the player to reach each step: leaving the fishing rod, spawning the steam
 * engine, and running it. It then plays the victory music, announces the next chapter and waits
 * until no scrap is held before its last hint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chapter_01_Tuto : MonoBehaviour
{
    public Sprite leftClic, RightClic, AlphaNum2;
    private SteamEngine steamEngine;
    public string nextLevelName;

    private void Start() {
        StartCoroutine(Road());

        // The lookup runs after StartCoroutine has reached Road's first 2 s wait, so steamEngine
        // is set before it is polled. The as-cast gives null if the registered scrap is not a
        // SteamEngine.
        steamEngine = UniqueScrap.Get(MainScrap.SteamEngine) as SteamEngine;
    }

    /// <summary>
    /// One cached half-second wait is reused by every polling loop.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(0.5f);
    IEnumerator Road() {
        yield return new WaitForSeconds(2f);
        Message.AddMessage("First chapter - The dawn of a journey", null, 3f);
        yield return new WaitForSeconds(5f);

        Message.AddMessage("Fishing in the abyss : ", leftClic, 5f);
        while (PlayerController.main.tool is Fishrod) yield return wait;
        Message.AddMessage("Place an object : ", leftClic, 3f);
        while (!steamEngine.spawned) yield return wait;
        Message.AddMessage("Get the crowbar : ", AlphaNum2, 5f);
        while (!steamEngine.run) yield return wait;
        
        yield return new WaitForSeconds(10f);

        MusicPlayer.PlayVictoryMusic(0f);
        Message.AddMessage("Congratulation !", null, 8f);
        yield return new WaitForSeconds(10f);

        Message.AddMessage("Second chapter - Beyond the clouds",null, 7f);
        yield return new WaitForSeconds(10f);

        while (PlayerController.main.tool is Scrap) yield return wait;
        Message.AddMessage("Throw away your craps : ", RightClic, 5f);
    }

    void LoadNextLevel() {

    }
}
