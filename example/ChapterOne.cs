// Lays the chapter-one scene in code, as Unity loads it, from the game's own components; meshes, clips and sprites are blank placeholders.
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Program calls Lay before Engine.Play, and the static fields keep the objects that Program.State
/// reads back when it prints the game's state.
/// </summary>
public static class ChapterOne
{
	public static Message message;
	public static MusicPlayer music;
	public static Transform environment, wind;
	/// <summary>
	/// One mesh and one material are shared by the flock, the lying scraps and the unique scraps,
	/// while Drawn gives each renderer its own copy of the material.
	/// </summary>
	static readonly Mesh mesh = new Mesh { name = "blank" };
	static readonly Material material = new Material { name = "blank" };

	/// <summary>
	/// Builds the scene in order: ground, player with its three tools, unique scraps, environment,
	/// scrap sources, UI, music, tutorial and orbit camera. Objects made by Node with no parent are
	/// top-level, so their positions are world ones.
	/// </summary>
	public static void Lay()
	{
		// The island's box is 12 by 12 and 1 high, centred half a unit down, so its top face lies
		// at y = 0, the height at which the unique scraps and the crate are placed.
		Box(Node("Island"), new Vector3(0, -0.5f, 0), new Vector3(12, 1, 12));

		GameObject player = Node("Player");
		// The controller's box is 0.8 wide and 2 high, centred one unit up, so it spans y 0 to 2
		// above the player's origin.
		Box(player.AddComponent<CharacterController>(), Vector3.up, new Vector3(0.8f, 2, 0.8f));
		// Both anchors are children of the player, so their offsets are in its local space and
		// move with it.
		Transform toolAnchor = Node("ToolAnchor", player.transform, new Vector3(0.3f, 0.8f, 0.6f)).transform;
		Transform scrapAnchor = Node("ScrapAnchor", player.transform, new Vector3(0, 0.8f, 1.1f)).transform;
		GameObject camera = Node("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<Render>();

		GameObject rod = Node("Fishrod", toolAnchor);
		Fishrod fishrod = rod.AddComponent<Fishrod>();
		fishrod.anim = rod.AddComponent<Animator>();
		// When the trigger ThrowFail fires, or the bool Throw is set to false, EnablePhysic is
		// sent to the rod object one second later. The key reads "Throw=False" because a C# bool
		// prints as False.
		fishrod.anim.events["ThrowFail"] = new[] { (1f, "EnablePhysic") };
		fishrod.anim.events["Throw=False"] = new[] { (1f, "EnablePhysic") };
		fishrod.src = rod.AddComponent<AudioSource>();
		fishrod.throwClip = Clip("throw");
		fishrod.retrieveClip = Clip("retrieve");
		fishrod.botRope = Drawn(Node("BotRope", rod.transform));
		fishrod.topRope = Drawn(Node("TopRope", rod.transform));
		fishrod.magnet = Node("Magnet", rod.transform, new Vector3(0, 0, 1)).transform;
		fishrod.joint = rod.AddComponent<HingeJoint>();
		// The magnet's body is kinematic, so the physics step leaves it wherever the rod puts it.
		fishrod.joint.connectedBody = fishrod.magnet.gameObject.AddComponent<Rigidbody>();
		fishrod.joint.connectedBody.isKinematic = true;
		fishrod.ropeEnd = Node("RopeEnd", rod.transform, new Vector3(0, 0, 1)).transform;
		fishrod.crapLocator = Node("Hook", fishrod.magnet).transform;
		fishrod.shakeForce = 0.2f;
		fishrod.checkGroundOffset = new Vector2(-2f, 0f);
		// The scale goes from 1 at time 0 to 1.2 at 0.5 and back to 1 at time 1.
		fishrod.scaleCurve = Curve(0, 1, 0.5f, 1.2f, 1, 1);
		fishrod.scaleCurveSpeed = 2f;

		GameObject bar = Node("Crowbar", toolAnchor);
		Crowbar crowbar = bar.AddComponent<Crowbar>();
		crowbar.anim = bar.AddComponent<Animator>();
		// One Use trigger schedules three calls on the crowbar object: sparks start at 0.05 s,
		// RemoveScrap runs at 0.4 s and sparks stop at 0.5 s.
		crowbar.anim.events["Use"] = new[] { (0.05f, "StartSpawnSparks"), (0.4f, "RemoveScrap"), (0.5f, "StopSpawnSparks") };
		crowbar.particles = bar.AddComponent<ParticleSystem>();
		// The crowbar's box is a trigger, so Physics.Solids skips it and it blocks no motion.
		Box(bar.AddComponent<BoxCollider>(), new Vector3(0, 0, 0.6f), new Vector3(0.3f, 0.3f, 1.2f)).isTrigger = true;
		crowbar.scaleCurve = Curve(0, 0.1f, 0.5f, 1, 1, 1);
		crowbar.scaleCurveSpeed = 1f;
		crowbar.shakeForce = 0.3f;

		GameObject scope = Node("Telescope", toolAnchor);
		Telescope telescope = scope.AddComponent<Telescope>();
		Drawn(scope);
		scope.AddComponent<AudioSource>().clip = Clip("telescope");
		telescope.camPosOffset = new Vector3(0, 0, 0.3f);
		telescope.scale = Curve(0, 1, 1, 0.5f);
		telescope.postProcess = Curve(0, 0, 1, 1);
		telescope.cursor = Node("Cursor");
		telescope.volume = Node("PostProcess").AddComponent<PostProcessVolume>();

		PlayerController controller = player.AddComponent<PlayerController>();
		// The fishing rod is the tool held at the start.
		controller.tool = fishrod;
		controller.moveSpeed = 3f;
		controller.yawSensibility = 1.5f;
		controller.pitchSensibility = 1.5f;
		controller.toolMovement = Curve(0, 0, 0.5f, 1, 1, 0);
		controller.toolMovementSpeed = 0.5f;
		controller.breathSpeed = 0.2f;
		controller.toolPosMove = new Vector3(0, 0.05f, 0);
		controller.toolRotMove = new Vector3(3, 0, 0);
		controller.assignToolCurve = Curve(0, 0, 0.5f, -1, 1, 0);
		controller.assignMovementSpeed = 3f;
		controller.toolAnchor = toolAnchor;
		controller.scrapAnchor = scrapAnchor;

		environment = Node("Environment").transform;
		// Unique scraps are top-level. The engine and the wood deposit sit side by side at x = -3,
		// and the propeller sits at z = -5.
		SteamEngine engine = Unique<SteamEngine>(MainScrap.SteamEngine, new Vector3(-3, 0, 0), 1.5f, SoundPack.HeavyMetal);
		engine.burnMat = new Material { name = "burn" };
		engine.burnColor = new Color(1, 0.5f, 0);
		WoodDeposit deposit = Unique<WoodDeposit>(MainScrap.WoodDeposit, new Vector3(-3, 0, -1.5f), 1f, SoundPack.WoodImpact);
		deposit.disposable = false;
		deposit.open = Clip("open");
		deposit.close = Clip("close");
		deposit.feed = Clip("feed");
		Propeller propeller = Unique<Propeller>(MainScrap.Propeller, new Vector3(0, 0, -5), 1.5f, SoundPack.HeavyMetal);
		propeller.speedFactor = 120f;
		propeller.envSpeedFactor = 1f;
		// The propeller gets the same Environment transform whose position State prints as
		// surroundings.
		propeller.env_Anchor = environment;
		propeller.particleThreshold = 0.5f;
		propeller.particles = propeller.gameObject.AddComponent<ParticleSystem>();

		// Flock and wind are children of Environment, so whatever moves that transform carries
		// them too.
		BoidsManager flock = Node("Flock", environment, new Vector3(0, 30, 0)).AddComponent<BoidsManager>();
		flock.count = 20;
		flock.areaRange = 40f;
		flock.minAreaRange = 20f;
		flock.mesh = mesh;
		flock.material = material;
		flock.speed = 5f;
		Wind blow = Node("Wind", environment, new Vector3(0, 10, 0)).AddComponent<Wind>();
		blow.globalDirection = new Vector3(1, 0, 0);
		blow.speed = 3f;
		// Kept so that State can print the wind object's position.
		wind = blow.transform;

		// The crate lies at x = 3 on the island with no parent. It is the only scrap placed
		// directly in the scene rather than built through Prefab.
		Lying(Node("Crate", null, new Vector3(3, 0, 0)), ScrapType.UniquePlace, MainScrap.WoodDeposit, SoundPack.WoodImpact, 1f).fishingScale = 1f;
		// Sources is not put in the scene. It is registered in Resources.assets below, so
		// Resources.Load<Sources>("Sources") finds it.
		Sources sources = new Sources { name = "Sources", placementMat = material };
		// Each predicted part shares the MainScrap value of the unique scrap it belongs to, and
		// each entry is built by Prefab.
		sources.predict = new[] {
			Prefab("SteamEnginePart", ScrapType.UniquePlace, MainScrap.SteamEngine, SoundPack.HeavyMetal, 0.5f),
			Prefab("PropellerPart", ScrapType.UniquePlace, MainScrap.Propeller, SoundPack.HeavyMetal, 0.5f) };
		sources.scraps = new[] {
			Prefab("Barrel", ScrapType.Projectable, MainScrap.SteamEngine, SoundPack.MetalImpact, 0.6f),
			Prefab("Tire", ScrapType.Dropable, MainScrap.SteamEngine, SoundPack.CushionImpact, 0.6f),
			Prefab("WoodPiece", ScrapType.UniquePlace, MainScrap.WoodDeposit, SoundPack.WoodImpact, 0.5f) };
		sources.metalImpact = new[] { Clip("metal") };
		sources.removeScrap = new[] { Clip("remove") };
		sources.woodImpact = new[] { Clip("wood") };
		sources.cushionImpact = new[] { Clip("cushion") };
		sources.HeavyMetalImpact = new[] { Clip("heavy") };
		Resources.assets["Sources"] = sources;

		GameObject canvas = Node("Canvas");
		message = canvas.AddComponent<Message>();
		message.text = canvas.AddComponent<Text>();
		message.image = canvas.AddComponent<Image>();
		message.group = canvas.AddComponent<CanvasGroup>();
		// The message starts invisible, and State prints its text only while alpha is above 0.1.
		message.group.alpha = 0f;
		message.blackScreen = Node("BlackScreen", canvas.transform).AddComponent<CanvasGroup>();

		music = Node("Music").AddComponent<MusicPlayer>();
		music.idleMusic = Node("IdleMusic", music.transform).AddComponent<AudioSource>();
		// The 600 s length keeps isPlaying true for ten minutes of game time after Play, whereas
		// Clip's default length is 1 s.
		music.idleMusic.clip = Clip("idle", 600f);
		// Idle music starts while the scene is being laid, but victory music is only given a clip.
		music.idleMusic.Play();
		music.victoryMusic = Node("VictoryMusic", music.transform).AddComponent<AudioSource>();
		music.victoryMusic.clip = Clip("victory", 600f);
		music.transitionCurve = Curve(0, 0, 1, 1);
		music.transitionSpeed = 0.5f;

		Chapter_01_Tuto tuto = Node("Chapter_01_Tuto").AddComponent<Chapter_01_Tuto>();
		tuto.leftClic = new Sprite { name = "leftClic" };
		tuto.RightClic = new Sprite { name = "RightClic" };
		tuto.AlphaNum2 = new Sprite { name = "AlphaNum2" };

		OrbitCamera orbit = Node("OrbitCamera").AddComponent<OrbitCamera>();
		orbit.pitch = 0.3f;
		orbit.zoomSensibility = 2f;
		orbit.yawSensibility = 0.02f;
		orbit.pitchSensibility = 0.02f;
	}

	/// <summary>
	/// The parent is set before the position, and the stub's parent setter keeps local values. So
	/// position is an offset from the parent, or a world position when parent is null.
	/// </summary>
	static GameObject Node(string name, Transform parent = null, Vector3 position = default)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>
	/// Returns the collider so a call can continue from it, as with isTrigger on the crowbar.
	/// </summary>
	static T Box<T>(T collider, Vector3 center, Vector3 size) where T : Collider
	{
		collider.center = center;
		collider.size = size;
		return collider;
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size) => Box(go.AddComponent<BoxCollider>(), center, size);

	/// <summary>
	/// Each renderer gets its own copy of the blank material, so a value set on one renderer's
	/// material does not reach the others.
	/// </summary>
	static MeshRenderer Drawn(GameObject go)
	{
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material(material);
		return renderer;
	}

	static AudioClip Clip(string name, float length = 1f) => new AudioClip { name = name, length = length };

	// Keys as time, value, time, value...
	static AnimationCurve Curve(params float[] keys)
	{
		// An odd count drops the last value: 5 keys give 5 / 2 = 2 frames. For example, Curve(0,
		// 1, 1, 0.5) gives the keys (0, 1) and (1, 0.5).
		var frames = new Keyframe[keys.Length / 2];
		for (int i = 0; i < frames.Length; i++)
			frames[i] = new Keyframe(keys[2 * i], keys[2 * i + 1]);
		return new AnimationCurve(frames);
	}

	/// <summary>
	/// Gives one unique scrap its own top-level object named after its MainScrap value. The object
	/// gets a cube box of the given size, a renderer, an Animator and a sound clip of the same
	/// name.
	/// </summary>
	static T Unique<T>(MainScrap type, Vector3 position, float size, SoundPack sound) where T : UniqueScrap, new()
	{
		GameObject go = Node(type.ToString(), null, position);
		// The box's centre is raised by half its size, so its base sits at the object's origin:
		// size 1.5 gives centre y 0.75 and a box from 0 to 1.5.
		Box(go, new Vector3(0, size / 2, 0), Vector3.one * size);
		Drawn(go);
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>().clip = Clip(type.ToString());
		T unique = go.AddComponent<T>();
		unique.scrapType = type;
		unique.material = material;
		unique.soundPack = sound;
		unique.spawnShake = 0.2f;
		return unique;
	}

	/// <summary>
	/// Readies a scrap that lies still: its body is kinematic and has no gravity, so the physics
	/// step does not move it while it stays kinematic. Its mesh collider is sized as a cube of the
	/// given size.
	/// </summary>
	static Scrap Lying(GameObject go, ScrapType type, MainScrap unique, SoundPack sound, float size)
	{
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		Box(go.AddComponent<MeshCollider>(), new Vector3(0, size / 2, 0), Vector3.one * size);
		Rigidbody rigid = go.AddComponent<Rigidbody>();
		rigid.isKinematic = true;
		rigid.useGravity = false;
		Scrap scrap = go.AddComponent<Scrap>();
		scrap.type = type;
		scrap.uniqueScrap = unique;
		scrap.soundPack = sound;
		scrap.contactsCountNeeded = 1;
		scrap.canRotate = true;
		scrap.rotateAxis = Vector3.up;
		return scrap;
	}

	/// <summary>
	/// A prefab is a top-level object at the origin, handed to Engine.Prefab before its parts are
	/// added.
	/// </summary>
	static Scrap Prefab(string name, ScrapType type, MainScrap unique, SoundPack sound, float size)
	{
		GameObject go = Node(name);
		Engine.Prefab(go);
		return Lying(go, type, unique, sound, size);
	}
}
