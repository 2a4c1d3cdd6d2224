// One test for each thing the game does, then the rules they rest on, each played on a fresh chapter-one scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Jobs
{
	/// <summary>
	/// Every static field of the game and engine assemblies that is neither const nor readonly is
	/// reset before each test. Types whose name holds '&lt;' are skipped.
	/// </summary>
	static readonly FieldInfo[] statics = new[] { typeof(Tool).Assembly, typeof(Engine).Assembly }.SelectMany(a => a.GetTypes()).Where(t => !t.Name.Contains('<'))
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
	/// <summary>
	/// Read once when this class first loads. Value-type fields keep that boxed value; reference
	/// fields are recorded as null and rebuilt by the constructor.
	/// </summary>
	static readonly object[] initial = statics.Select(f => f.FieldType.IsValueType ? f.GetValue(null) : null).ToArray();

	// Unity's play mode starts from fresh statics: the game's and the engine's are set back, then the scene is laid.
	public Jobs()
	{
		for (int i = 0; i < statics.Length; i++)
			statics[i].SetValue(null, initial[i] ?? (typeof(System.Collections.IEnumerable).IsAssignableFrom(statics[i].FieldType) ? Activator.CreateInstance(statics[i].FieldType) : null));
		// A fixed seed gives every test the same random draws, such as pool catches and the
		// flock's start.
		UnityEngine.Random.InitState(7);
		ChapterOne.Lay();
		Engine.Play();
	}

	static PlayerController Player => PlayerController.main;
	static Fishrod Rod => Tool.fishrod;
	static T Unique<T>(MainScrap type) where T : UniqueScrap => (T)UniqueScrap.Get(type);
	static void Play(params string[] steps) { foreach (string step in steps) Program.Step(step); }
	/// <summary>
	/// Fails instead of hanging. The tutorial test counts 60 "0" steps per second, so 1200 steps is
	/// about 20 seconds.
	/// </summary>
	static void Until(Func<bool> done) { for (int i = 0; i < 1200 && !done(); i++) Program.Step("0"); Assert.True(done()); }
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) => Assert.True(Vector3.Distance(expected, actual) < tolerance, $"{actual} is not {expected}");
	static bool Playing(string clip) => Engine.Active<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);
	/// <summary>
	/// The camera normally rests exactly one unit above the player, so any offset above 1e-3 counts
	/// as shake.
	/// </summary>
	static bool Shaken() => Vector3.Distance(Camera.main.transform.position, Player.transform.position + Vector3.up) > 1e-3f;
	static GameObject Named(string name) => Engine.objects.First(o => o.name == name);

	// A scrap handed as the rod hands its catch.
	static Scrap Hold(Scrap prefab)
	{
		// Cloned with no parent so the prefab itself is never handed out. The half second lets the
		// tool switch finish.
		Scrap scrap = UnityEngine.Object.Instantiate(prefab.gameObject, null).GetComponent<Scrap>();
		PlayerController.AssignNewTool(scrap);
		Play("0.5");
		return scrap;
	}

	static readonly string[] toDeposit = { "1 Mouse_X=-1", "0.5 Horizontal=-1", "0.5 Vertical=1" };

	[Fact]
	public void WalkAndLook()
	{
		Play("1 Mouse_X=-1", "1 Vertical=1");
		Near(new Vector3(-3, 0, 0), Player.transform.position);
		Near(Vector3.left, Player.transform.forward);
		// Recomputes the breathing sway at the current time. The 3 in the assertion is decimal
		// places, not a tolerance.
		float sway = Player.toolMovement.Evaluate((3f + Time.time * Player.breathSpeed) * Player.toolMovementSpeed % 1f);
		Assert.Equal(0.8f + sway * Player.toolPosMove.y, Player.toolAnchor.localPosition.y, 3);
		// Walking past the edge drops the player below -1; one second later he is back at the
		// origin.
		Play("1.2 Vertical=1", "0.2");
		Assert.True(Player.transform.position.y < -1f);
		Play("1");
		Near(Vector3.zero, Player.transform.position);
		// Thirty frames of 1/30 s must cover the same 3 units as one 1 s step, so movement scales
		// with frame time.
		Input.axes["Vertical"] = 1f;
		for (int frame = 0; frame < 30; frame++)
			Engine.Frame(1f / 30f);
		Near(new Vector3(-3, 0, 0), Player.transform.position);
	}

	[Fact]
	public void ChangeTools()
	{
		Play("0 Alpha2", "0.5");
		Assert.IsType<Crowbar>(Player.tool);
		Assert.True(Tool.crowbar.gameObject.activeSelf && !Rod.gameObject.activeSelf);
		Play("0 Alpha3", "0.5");
		Assert.IsType<Telescope>(Player.tool);
		Play("0 Alpha1", "0.5");
		Assert.IsType<Fishrod>(Player.tool);
	}

	[Fact]
	public void KeysAreRefusedWhileFishingOrHoldingAScrap()
	{
		// Alpha2 is pressed while the line is out and must be refused; Alpha3 below is refused the
		// same way while a scrap is held.
		Play("1.5 Vertical=1", "0 Mouse0", "0 Alpha2", "0.5");
		Assert.IsType<Fishrod>(Player.tool);
		Until(() => Rod.scrap != null);
		Play("1.5", "0 Mouse0", "0.5", "0 Alpha3", "0.5");
		Assert.IsType<Scrap>(Player.tool);
	}

	[Fact]
	public void Fish()
	{
		Play("1.5 Vertical=1", "0 Mouse0");
		Assert.True(Rod.inUse);
		Play("1 Vertical=1");
		// 4.5 is where the 1.5 s walk ended, so the player cannot walk while the rod is in use.
		Near(new Vector3(0, 0, 4.5f), Player.transform.position);
		Until(() => Rod.scrap != null);
		Assert.Equal("SteamEnginePart(Clone)", Rod.scrap.name);
		Assert.True(Playing("retrieve") && Playing("heavy") && Shaken());
		Play("1.5", "0 Mouse0", "0.5");
		Assert.Equal("SteamEnginePart(Clone)", Player.tool.name);
	}

	[Fact]
	public void CastOverGroundFails()
	{
		Play("0 Mouse0");
		Assert.True(Rod.failing && !Rod.inUse);
		Play("1 Vertical=1", "5");
		// A failed cast does not block walking: one second still gives the usual 3 units.
		Near(new Vector3(0, 0, 3), Player.transform.position);
		Assert.True(Rod.scrap == null);
	}

	[Fact]
	public void PredictListComesBeforeThePool()
	{
		var caught = new List<string>();
		Play("1.5 Vertical=1");
		for (int i = 0; i < 3; i++)
		{
			Play("0 Mouse0");
			Until(() => Rod.scrap != null);
			caught.Add(Rod.scrap.name.Replace("(Clone)", ""));
			// Mouse1 throws the catch away, and the rod gets 2 s to come back before the next
			// cast.
			Play("0 Mouse1", "2");
		}
		// The first two catches follow the predict list in order; only the third comes from the
		// pool.
		Assert.Equal(new[] { "SteamEnginePart", "PropellerPart" }, caught.Take(2));
		Assert.Contains(caught[2], Sources.instance.scraps.Select(s => s.name));
	}

	[Fact]
	public void ThrowScrapAway()
	{
		Play("1.5 Vertical=1");
		Scrap scrap = Hold(Sources.instance.scraps[0]);
		Play("0 Mouse1", "1");
		Assert.IsType<Fishrod>(Player.tool);
		Assert.True(scrap != null && scrap.transform.position.y < 0f && scrap.transform.parent == null);
		Until(() => scrap == null);
	}

	[Fact]
	public void ScrapThrownOnTheIslandRestsThere()
	{
		Scrap scrap = Hold(Sources.instance.scraps[0]);
		Play("0.33 Mouse_Y=1", "0 Mouse1", "10");
		Assert.True(scrap != null && !scrap.free);
		Assert.InRange(scrap.transform.position.z, 1f, 5f);
	}

	[Fact]
	public void PlaceScrap()
	{
		Scrap barrel = Hold(Sources.instance.scraps[0]);
		Play("0.33 Mouse_Y=1");
		Matrix4x4 preview = Graphics.draws.Single(d => d.material == Sources.instance.placementMat).matrices[0];
		Play("0.2 Mouse_ScrollWheel=1");
		// Scrolling rotates the preview, which changes m00 of its matrix.
		Assert.NotEqual(preview.m00, Graphics.draws.Single(d => d.material == Sources.instance.placementMat).matrices[0].m00, 2);
		Play("0 Mouse0", "1");
		Assert.IsType<Fishrod>(Player.tool);
		Vector3 placed = barrel.transform.position;
		Assert.True(barrel.transform.parent == null && placed.z > 1f && Mathf.Abs(placed.y) < 0.3f);
		Play("2");
		// A placed scrap must not fall or drift afterwards.
		Near(placed, barrel.transform.position, 1e-4f);
	}

	[Fact]
	public void PlacingNeedsGroundWithinReachAndADropableFallsStraight()
	{
		Scrap barrel = Hold(Sources.instance.scraps[0]);
		Play("0.33 Mouse_Y=-1");
		Assert.DoesNotContain(Graphics.draws, d => d.material == Sources.instance.placementMat);
		// Looking up leaves no ground in reach, so the click does nothing. The player then backs
		// out of reach and the second click does nothing either, so the barrel stays held.
		Play("0 Mouse0", "1", "0.33 Mouse_Y=1", "1 Mouse_X=1", "1.33 Vertical=-1", "0 Mouse0", "1");
		Assert.Equal(barrel, Player.tool);
		Play("0.5 Vertical=1", "0 Mouse0", "1");
		Assert.True(barrel.transform.parent == null && barrel.transform.position.x > 2f);
		Scrap tire = Hold(Sources.instance.scraps[1]);
		Vector3 held = tire.transform.position;
		Play("0 Mouse0", "1");
		Assert.True(tire.transform.parent == null);
		// A dropped tire keeps its held x and z and falls straight down to -0.1.
		Near(new Vector3(held.x, -0.1f, held.z), tire.transform.position);
	}

	[Fact]
	public void BuildTheMachine()
	{
		SteamEngine engine = Unique<SteamEngine>(MainScrap.SteamEngine);
		Scrap part = Hold(Sources.instance.predict[0]);
		Play("1 Mouse_X=-1", "0.5 Vertical=1");
		Assert.True(engine.highlighted && engine.gameObject.activeSelf && !engine.spawned);
		Play("0 Mouse0", "1");
		// The part is consumed, so its Unity reference compares equal to null.
		Assert.True(engine.spawned && Unique<WoodDeposit>(MainScrap.WoodDeposit).disposable && part == null);
		Assert.IsType<Fishrod>(Player.tool);
	}

	[Fact]
	public void WoodDepositIsNotUsableBeforeTheEngineStands()
	{
		SteamEngine engine = Unique<SteamEngine>(MainScrap.SteamEngine);
		Scrap wood = Hold(Sources.instance.scraps[2]);
		Play(toDeposit);
		Play("0 Mouse0", "1");
		// The engine has not been built, so the deposit refuses the wood and it stays in hand.
		Assert.False(engine.anim.GetBool("Open") || engine.run);
		Assert.Equal(wood, Player.tool);
	}

	[Fact]
	public void RunTheEngineUntilItsFuelIsBurnt()
	{
		SteamEngine engine = Unique<SteamEngine>(MainScrap.SteamEngine);
		Propeller propeller = Unique<Propeller>(MainScrap.Propeller);
		// Spawned directly to skip building the machine.
		engine.Spawn();
		propeller.Spawn();
		Hold(Sources.instance.scraps[2]);
		Play(toDeposit);
		Assert.True(engine.anim.GetBool("Open"));
		Play("0 Mouse0", "3");
		Assert.True(engine.run && propeller.speed > propeller.particleThreshold && propeller.particles.isPlaying);
		Assert.True(ChapterOne.environment.position.z > 1f);
		// Fifteen seconds burns all the fuel, and the propeller stops at exactly zero.
		Play("15");
		Assert.False(engine.run || propeller.particles.isPlaying);
		Assert.Equal(0f, propeller.speed);
	}

	[Fact]
	public void PryWithTheCrowbarOncePerSecond()
	{
		GameObject crate = Named("Crate");
		// The second click comes 0.8 s after the first and must do nothing. The third, 1.3 s
		// after, pries the crate free.
		Play("0 Alpha2", "0.5 Horizontal=1", "0 Mouse0", "0.6", "0.2 Mouse_X=5", "0 Mouse0", "0.5");
		Assert.True(crate.transform.parent == null && !Tool.crowbar.particles.isPlaying);
		Play("0 Mouse0", "0.7");
		Assert.Equal(crate, Player.tool.gameObject);
		Assert.True(Tool.crowbar.particles.isPlaying && Playing("wood"));
	}

	/// <summary>
	/// Records the camera's position at culling time, which is where that frame was rendered from.
	/// </summary>
	class Eye : MonoBehaviour
	{
		public Vector3 seen;
		void OnPreCull() { seen = transform.position; }
	}

	[Fact]
	public void Telescope()
	{
		Eye eye = Camera.main.gameObject.AddComponent<Eye>();
		Transform orbit = Named("OrbitCamera").transform;
		Play("0 Alpha3", "1", "0 Mouse0", "2");
		float weight = Tool.telescope.volume.weight;
		Vector3 view = orbit.position;
		Play("1 Vertical=1 Mouse_X=1 Mouse_ScrollWheel=0.1");
		Assert.True(Render.useTelescope && Tool.telescope.volume.weight > weight && weight > 0f);
		Near(orbit.position, eye.seen, 1e-3f);
		Assert.True(Vector3.Distance(view, orbit.position) > 1f && orbit.position.magnitude > view.magnitude);
		// Vertical input drives the orbit view, not the player, while the telescope is up.
		Assert.True(Player.transform.position.magnitude < 0.1f);
		Play("0 Mouse0", "2");
		Assert.False(Render.useTelescope);
	}

	[Fact]
	public void CameraShakeAndPreviews()
	{
		Render.ApplyCamerShake(0.5f, 0.5f);
		Play("0.3");
		// With (0.5, 0.5), nothing moves by 0.3 s, but shake shows by 0.6 s.
		Assert.False(Shaken());
		Play("0.3");
		Assert.True(Shaken());
		Material material = new Material();
		Render.renders.Push(new Render.RenderInfo(new Mesh(), Vector3.one, Quaternion.identity, material));
		Play("0");
		Assert.Empty(Render.renders);
		// m03 is the x translation, 1 from Vector3.one. The queue is drained on that same frame.
		Assert.Contains(Graphics.draws, d => d.material == material && d.matrices[0].m03 == 1f);
	}

	[Fact]
	public void Flock()
	{
		BoidsManager flock = Named("Flock").GetComponent<BoidsManager>();
		Play("3");
		var draw = Assert.Single(Graphics.draws);
		Assert.Equal(flock.count, draw.matrices.Length);
		Assert.All(draw.matrices, m => Assert.True(Vector3.Distance(new Vector3(m.m03, m.m13, m.m23), flock.transform.position) < flock.areaRange * 1.2f));
		// With these three at zero, boid 0 must end up facing away from boid 1, which sits 3 units
		// along +x.
		flock.randomFactor = flock.alignmentFactor = flock.speed = 0f;
		FieldInfo boids = typeof(BoidsManager).GetField("boids", BindingFlags.NonPublic | BindingFlags.Instance);
		Type boid = boids.FieldType.GetElementType();
		Array pair = Array.CreateInstance(boid, 2);
		for (int b = 0; b < 2; b++)
		{
			object one = Activator.CreateInstance(boid);
			boid.GetField("position").SetValue(one, new Vector3(3f * b, 0, 30));
			boid.GetField("direction").SetValue(one, Vector3.up);
			pair.SetValue(one, b);
		}
		boids.SetValue(flock, pair);
		Play("2");
		Assert.True(Vector3.Dot((Vector3)boid.GetField("direction").GetValue(pair.GetValue(0)), Vector3.left) > 0.9f);
	}

	[Fact]
	public void Wind()
	{
		Vector3 start = ChapterOne.wind.position;
		Play("2");
		Assert.True(ChapterOne.wind.position.x > start.x + 2f && ChapterOne.wind.position.z != start.z);
		ChapterOne.wind.position = new Vector3(300, 10, 0);
		Play("0");
		// Wind past x 300 wraps to the far side.
		Assert.True(ChapterOne.wind.position.x < -299f);
	}

	[Fact]
	public void VictoryMusic()
	{
		Play("0");
		MusicPlayer.PlayVictoryMusic(0f);
		Play("3");
		Assert.Equal(0f, ChapterOne.music.idleMusic.volume);
		Assert.Equal(1f, ChapterOne.music.victoryMusic.volume);
		Assert.True(Playing("victory") && !Playing("idle"));
	}

	[Fact]
	public void ChapterOneTutorial()
	{
		var shown = new List<string>();
		foreach (string[] words in File.ReadLines("tutorial.txt").Where(l => l != "" && !l.StartsWith("#")).Select(l => l.Split(' ')))
		{
			// Only axis=value tokens repeat on later frames; plain key presses fire on the first
			// frame only.
			string held = string.Join(" ", words.Skip(1).Where(w => w.Contains('=')));
			// At least one frame even for a zero duration; 0.5 s gives 30 frames.
			for (int frame = 0; frame < Math.Max(1, (int)Math.Round(float.Parse(words[0]) * 60)); frame++)
			{
				Program.Step("0 " + (frame == 0 ? string.Join(" ", words.Skip(1)) : held));
				if (ChapterOne.message.text.text == shown.LastOrDefault())
					continue;
				shown.Add(ChapterOne.message.text.text);
				// The congratulation may only show once the engine runs.
				Assert.True(shown.Last() != "Congratulation !" || Unique<SteamEngine>(MainScrap.SteamEngine).run);
			}
		}
		Assert.Equal(new[] { "First chapter - The dawn of a journey", "Fishing in the abyss : ", "Place an object : ", "Get the crowbar : ",
			"Congratulation !", "Second chapter - Beyond the clouds", "Throw away your craps : " }, shown);
		Assert.True(Playing("victory"));
	}

	[Fact]
	public void MessagesAndBlackScreen()
	{
		Message.AddMessage("Hello", null, 0.5f);
		Play("0.4");
		Assert.Equal("Hello", ChapterOne.message.text.text);
		Assert.True(ChapterOne.message.group.alpha > 0.5f);
		Assert.InRange(ChapterOne.message.blackScreen.alpha, 0.5f, 0.7f);
		Play("1.2");
		Assert.True(ChapterOne.message.group.alpha < 0.1f && ChapterOne.message.blackScreen.alpha < 0.05f);
	}

	[Fact]
	public void Sounds()
	{
		// Indexed by the SoundPack value, so the order must follow the enum.
		string[] clips = { "metal", "metal", "metal", "remove", "wood", "cushion", "heavy" };
		foreach (SoundPack pack in Enum.GetValues<SoundPack>())
		{
			Sources.PlaySound(new Vector3(1, 2, 3), pack);
			AudioSource src = Engine.objects.Last().GetComponent<AudioSource>();
			Assert.Equal(clips[(int)pack], src.clip.name);
			Assert.True(src.isPlaying && src.pitch >= 0.8f && src.pitch <= 1.2f);
			Near(new Vector3(1, 2, 3), src.transform.position);
		}
		Play("11");
		// Sound objects must be gone within 11 s.
		Assert.DoesNotContain(Engine.objects, o => o.name == "New Game Object");
	}

	[Fact]
	public void VectorHelpers()
	{
		Assert.Equal(new Vector3(1, 0, 2), new Vector2(1, 2).Horizontal());
		Assert.Equal(new Vector3(1, -1, 2), new Vector2(1, 2).HorizontalGravity());
	}
}
