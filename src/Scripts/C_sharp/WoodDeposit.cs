/*
 * The unique scrap that fuels the steam engine. Highlighting opens the engine's door animation
 * with a sound. Placing wood adds 10 fuel, closes the door and hides the deposit, which never
 * becomes spawned.
 */
using UnityEngine;

public class WoodDeposit : UniqueScrap
{
	SteamEngine engine;
	public AudioClip open;
	public AudioClip close;
	public AudioClip feed;

	bool highlight;

	void Start()
	{
		engine = (SteamEngine)UniqueScrap.Get(MainScrap.SteamEngine);
	}

	public override void Spawn()
	{
		engine.Fill(10f);
		gameObject.SetActive(false);
		engine.anim.SetBool("Open", false);
		AudioSource.PlayClipAtPoint(feed, transform.position);
		AudioSource.PlayClipAtPoint(close, transform.position);
	}

	public override void HighLight(bool value)
	{
		// Its own flag keeps repeated calls from playing sounds again. The engine is looked up
		// here if HighLight runs before Start.
		if (highlight == value)
			return;
		highlight = value;
		if (engine == null)
			engine = (SteamEngine)UniqueScrap.Get(MainScrap.SteamEngine);

		highlighted = value;
		engine.anim.SetBool("Open", value);
		AudioSource.PlayClipAtPoint(value ? open : close, transform.position);
	}
}
