/*
 * Builds the whole game scene in code and wires every reference the scripts read. Build makes the
 * managers, then the player, then calls one builder per area in a fixed sequence. Each builder
 * fills public fields on the objects it is given: PlayerControl, FXManager, PathGenerator,
 * QuestManager and XpManager. The scripts share state only through those fields and the objects
 * passed between builders; the attack and costume buttons, for one, are set on both the player and
 * the path. Path prefabs are placeholders built from tagged, layered boxes, so the player's tag
 * checks and layer masks can tell them apart.
 */
using UnityEngine;
using static SceneKit;

/// <summary>
/// The game scene: the managers, the player with its models, camera marks and effects, the path
/// generator with its placeholder tiles, obstacles, items, props and tutorial triggers, and the
/// HUD. Distances are the scripts' own: tiles 10 long, lanes 1 wide. Layers: 2 trigger volumes
/// and pickups (raycasts skip them), 8 breakable by both costumes, 9 by the cowboy only, 10 by the
/// ninja only.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Layer 2 is the engine's built-in Ignore Raycast layer. Volume and Item put every trigger box
	/// and pickup on it.
	/// </summary>
	const int TriggerLayer = 2;
	/// <summary>
	/// No mask below includes layer 0, so obstacles built with layer 0 (A, C, D) can be broken by
	/// neither costume.
	/// </summary>
	const int BothLayer = 8;
	const int CowboyLayer = 9;
	const int NinjaLayer = 10;

	/// <summary>
	/// Every object is made here, once per scene load. The builders rely on the components they are
	/// handed already existing, so these Make calls come first.
	/// </summary>
	public static void Build()
	{
		// Start runs in creation order, as the script execution order had it: the saved items, xp,
		// effects, path and quests are ready before the player starts.
		Make("ValuableItemsManager").AddComponent<ValuableItemsManager>();
		// The XpManager and QuestManager references are kept only to hand them to BuildHud, which
		// fills their game over widgets.
		XpManager xp = Make("XpManager").AddComponent<XpManager>();
		FXManager fx = Make("FXManager").AddComponent<FXManager>();
		PathGenerator path = Make("PathGenerator").AddComponent<PathGenerator>();
		QuestManager quests = Make("QuestManager").AddComponent<QuestManager>();

		GameObject player = Make("Player");
		PlayerControl pc = player.AddComponent<PlayerControl>();
		// The capsule spans from the player's origin up to 2 units (center 1, height 2). Its
		// radius of 0.25 is a quarter of the 1-unit lane.
		CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0f, 1f, 0f);
		capsule.height = 2f;
		capsule.radius = 0.25f;
		// As a trigger, it reports overlaps with crash boxes, coins and volumes without pushing
		// against them.
		capsule.isTrigger = true;
		Make("TouchInput").AddComponent<TouchInputControl>();

		// BuildPlayer must precede BuildHud and the SkinPicker, which read the materials and
		// models it sets. It also fills FXManager's slash fields before BuildEffects fills the
		// rest.
		BuildPlayer(pc, player, fx);
		BuildCamera(pc, player);
		BuildEffects(fx, pc);
		BuildPath(path);
		BuildHud(pc, path, quests, xp);

		// The picker receives the same Material objects the player holds, so a texture change made
		// through either is seen by both.
		SkinPicker skins = Make("SkinPicker").AddComponent<SkinPicker>();
		skins.SallyCowboy1 = pc.cowboyMaterial1;
		skins.SallyCowboy2 = pc.cowboyMaterial2;
		skins.SallyNinja1 = pc.ninjaMaterial1;
		skins.SallyNinja2 = pc.ninjaMaterial2;
	}

	static void BuildPlayer(PlayerControl pc, GameObject player, FXManager fx)
	{
		// Lanes are 1 unit apart. The 4-wide trigger volumes on the tiles therefore cover the
		// three lanes with half a unit spare on each side.
		pc.laneWidth = 1f;
		// Worked out: the cowboy mask is 256 + 512 = 768 (layers 8 and 9), and the ninja mask is
		// 256 + 1024 = 1280 (layers 8 and 10).
		pc.breakableCowboyLayerMask = (1 << BothLayer) | (1 << CowboyLayer);
		pc.breakableNinjaLayerMask = (1 << BothLayer) | (1 << NinjaLayer);
		// Shader.Find returns null for a shader that is not in the build, so these names must
		// match shaders shipped with the project.
		pc.normalShader = Shader.Find("Mobile/Diffuse");
		pc.fadeShader = Shader.Find("Transparent/Diffuse");
		pc.ninjaMaterial1 = Material("SallyNinja1");
		pc.ninjaMaterial2 = Material("SallyNinja2");
		pc.cowboyMaterial1 = Material("SallyCowboy1");
		pc.cowboyMaterial2 = Material("SallyCowboy2");
		pc.ghostMaterial = Material("Ghost");

		// Only the ninja model is active at build time. The cowboy and ghost models are inactive
		// children of the player.
		pc.ninjaPrefab = Model("Ninja", player, true);
		pc.cowboyPrefab = Model("Cowboy", player, false);
		pc.ghostPrefab = Model("GhostModel", player, false);
		// Both katanas are children of the ninja model, so they disappear with it when that model
		// is turned off. The one in hand starts hidden.
		pc.katanaInHand = Make("KatanaInHand", pc.ninjaPrefab, false);
		pc.katanaInCase = Make("KatanaInCase", pc.ninjaPrefab);
		// The shotgun hangs under the cowboy model, and the shoot source under the player itself,
		// 1 up and 0.3 ahead.
		pc.shotgunTransform = Make("Shotgun", pc.cowboyPrefab, new Vector3(0.3f, 1.2f, 0.4f)).transform;
		pc.shootSource = Make("ShootSource", player, new Vector3(0f, 1f, 0.3f)).transform;
		pc.shadowDecal = Make("ShadowDecal", player, new Vector3(0f, 0.02f, -0.026f)).transform;
		pc.shieldAura = Make("ShieldAura", player, false);
		pc.lockLaneAura = Make("LockLaneAura", player, false);
		// The bully starts hidden, 3 units behind the player; as a child, it keeps that offset as
		// the player moves.
		pc.bullyPrefab = Make("Bully", player, false);
		pc.bullyPrefab.transform.localPosition = new Vector3(0f, 0f, -3f);
		Clips(pc.bullyPrefab, 1f, "Chase");

		// The balloon rides 4 units above and 2 ahead of the player, and its
		// BalloonSandwichManager plays the Fly clip through myAnim.
		GameObject balloon = Make("BalloonSandwich", player, new Vector3(0f, 4f, 2f));
		pc.balloonSandwich = balloon.AddComponent<BalloonSandwichManager>();
		pc.balloonSandwich.myAnim = Clips(balloon, 5f, "Fly");

		// The katana slash stays in the scene: PlaySlashFX shows it, steps its UV rows and fades it.
		GameObject slash = Make("SlashKatana", pc.ninjaPrefab, new Vector3(0f, 1f, 0.5f));
		// The slash gets an empty mesh here. UVanimation is given its MeshFilter to fill, stepping
		// through the 4 rows set by nRows.
		slash.AddComponent<MeshFilter>().mesh = new Mesh();
		UVanimation uv = slash.AddComponent<UVanimation>();
		uv.slashMesh = slash.GetComponent<MeshFilter>();
		uv.nRows = 4;
		FadeMaterial fade = slash.AddComponent<FadeMaterial>();
		fade.material = Material("Slash");
		// The slash object lives under the ninja model, so it is hidden whenever that model is
		// inactive.
		fx.slashKatana = slash;
		fx.slashUVanimation = uv;
		fx.slashFadeMaterial = fade;
	}

	/// <summary>
	/// A character model with the clips the player plays; Run, Sprint and Idle loop.
	/// </summary>
	static GameObject Model(string name, GameObject player, bool active)
	{
		GameObject model = Make(name, player, active);
		Animation anim = Clips(model, 0.4f, "JumpStart", "JumpEnd", "Roll", "RollQuick", "Attack", "AttackQuick",
			"Hit", "CriticalHit", "SlideLeft", "SlideRight");
		// All three models get the same clip names, so the player can play a clip by name
		// whichever model is shown.
		anim.AddClip("Run", 0.8f, true);
		anim.AddClip("Sprint", 0.6f, true);
		anim.AddClip("Idle", 1f, true);
		return model;
	}

	static void BuildCamera(PlayerControl pc, GameObject player)
	{
		// Each mark is a child of the player, so its pose moves with it. The main mark sits 3 up
		// and 5 behind, pitched down 15 degrees.
		pc.mainCameraT = Mark("MainCameraMark", player, new Vector3(0f, 3f, -5f), new Vector3(15f, 0f, 0f));
		// The first cutscene mark stands 6 ahead and is turned 180 degrees to look back at the
		// player.
		pc.cutsceneCamera1T = Mark("CutsceneCamera1", player, new Vector3(0f, 2f, 6f), new Vector3(10f, 180f, 0f));
		// The second stands 2 to the right and 4 ahead. Its 210-degree yaw looks back and 30
		// degrees in toward the player's line.
		pc.cutsceneCamera2T = Mark("CutsceneCamera2", player, new Vector3(2f, 2.5f, 4f), new Vector3(10f, 210f, 0f));
		pc.cutsceneCamera3T = Mark("CutsceneCamera3", player, new Vector3(0f, 4f, -6f), new Vector3(20f, 0f, 0f));

		// The camera starts as a child at the main mark's pose. Its follow distance 5 and height 3
		// match that mark's offset, so enabling SmoothFollow later starts from the same view.
		GameObject cam = Make("Main Camera", player, pc.mainCameraT.localPosition);
		// The MainCamera tag is what Camera.main looks up.
		cam.tag = "MainCamera";
		cam.transform.localRotation = pc.mainCameraT.localRotation;
		cam.AddComponent<Camera>();
		SmoothFollow follow = cam.AddComponent<SmoothFollow>();
		follow.target = player.transform;
		follow.distance = 5f;
		follow.height = 3f;
		// Disabled at build, so until something enables it the camera simply rides along as the
		// player's child.
		follow.enabled = false;
		cam.AddComponent<CamShake>();
		cam.AddComponent<CameraControl>();
	}

	static Transform Mark(string name, GameObject parent, Vector3 localPosition, Vector3 euler)
	{
		Transform mark = Make(name, parent, localPosition).transform;
		mark.localRotation = Quaternion.Euler(euler);
		return mark;
	}

	static void BuildEffects(FXManager fx, PlayerControl pc)
	{
		// Every effect is created under this root object.
		fx.fxParent = Make("FX").transform;
		fx.costumeCowboy = Effect("CostumeCowboyFX");
		fx.costumeNinja = Effect("CostumeNinjaFX");
		// Effect's number is the lifetime the crash comment refers to. The landing and shotgun
		// effects last 0.5.
		fx.endJump = Effect("EndJumpFX", 0.5f);
		fx.crashShield = Effect("CrashShieldFX");
		fx.attackStartShotgun = Effect("ShotgunFX", 0.5f);
		fx.hitShotgunLocker = Effect("HitShotgunLockerFX");
		fx.hitKatanaLocker = Effect("HitKatanaLockerFX");
		fx.hitShotgunDartboard = Effect("HitShotgunDartboardFX");
		fx.hitShotgunDoor = Effect("HitShotgunDoorFX");
		fx.hitKatanaLog = Effect("HitKatanaLogFX");
		fx.hitKatanaDoor = Effect("HitKatanaDoorFX");
		fx.itemBadPickup = Effect("ItemBadPickupFX");
		fx.foilPickup = Effect("FoilPickupFX");

		// The crash effect turns itself off once its particles are gone (1 s), before its 2 s
		// lifetime runs out.
		fx.crash = Effect("CrashFX", 2f);
		fx.crash.AddComponent<ParticleSystem>().duration = 1f;
		fx.crash.transform.Find("Particles").GetComponent<ParticleSystem>().duration = 1f;
		fx.crash.AddComponent<AutoDestructShuriken>().OnlyDeactivate = true;

		// Auras stop emitting after a while; Reset makes a replayed one emit again.
		fx.speedIncAura = Effect("SpeedIncAuraFX", 2f);
		fx.speedRedAura = Effect("SpeedRedAuraFX", 2f);
		// Each aura's first Shuriken system (index 0, so at least one must exist) gets a stop
		// component. That component is also stored back on the aura's ParticleLifetime.
		foreach (GameObject aura in new GameObject[] { fx.speedIncAura, fx.speedRedAura })
		{
			StopEmissionShuriken stop = aura.AddComponent<StopEmissionShuriken>();
			stop.particles = aura.GetComponent<ParticleLifetime>().shurikenParticles[0];
			aura.GetComponent<ParticleLifetime>().emissionShuriken = stop;
		}

		// Legacy particles: the ghost aura emits on start and stops after its delay; the pickup
		// sparkle is re-emitted after its fix object blinks; the resurrect aura holds back at first.
		fx.ghostAura = Effect("GhostAuraFX", 5f);
		// The ghost's single emitter is referenced by both the auto-emit and the stop component.
		// The 4 s stop delay is 1 s short of the 5 s lifetime given to Effect.
		ParticleEmitter ghostEmitter = Legacy(fx.ghostAura);
		fx.ghostAura.AddComponent<AutoEmitLegacy>().legacyParticles = new ParticleEmitter[] { ghostEmitter };
		StopEmissionLegacy ghostStop = fx.ghostAura.AddComponent<StopEmissionLegacy>();
		ghostStop.particles = ghostEmitter;
		ghostStop.delayStopTime = 4f;
		fx.ghostAura.GetComponent<ParticleLifetime>().emissionLegacy = ghostStop;

		fx.itemGoodPickup = Effect("ItemGoodPickupFX");
		Legacy(fx.itemGoodPickup);
		// Find depends on Legacy having just made a child named Legacy, so the call above must
		// come first.
		fx.itemGoodPickup.GetComponent<ParticleLifetime>().legacyFixGO = fx.itemGoodPickup.transform.Find("Legacy").gameObject;

		fx.resurrectAura = Effect("ResurrectAuraFX", 1.5f);
		// StepParticleDelayer goes on the emitter's own object, not on the effect root.
		Legacy(fx.resurrectAura).gameObject.AddComponent<StepParticleDelayer>();
	}

	/// <summary>
	/// Makes a child named Legacy that emits 5 to 10 particles. It replaces the effect's
	/// legacyParticles with an array holding just that emitter.
	/// </summary>
	static ParticleEmitter Legacy(GameObject effect)
	{
		ParticleEmitter emitter = Make("Legacy", effect).AddComponent<ParticleEmitter>();
		emitter.minEmission = 5f;
		emitter.maxEmission = 10f;
		effect.GetComponent<ParticleLifetime>().legacyParticles = new ParticleEmitter[] { emitter };
		return emitter;
	}

	static void BuildPath(PathGenerator path)
	{
		path.tilesParent = Make("Tiles").transform;
		path.obstacleParent = Make("Obstacles").transform;
		path.itemsParent = Make("Items").transform;
		path.propsParent = Make("Props").transform;
		// The start indexes describe the pathTiles array below: 0 is the left turn, 1 to 5 are
		// straight, 6 is the choice and 7 is the right turn. Reordering the array means updating
		// these three values.
		path.straightTilesStartIndex = 1;
		path.choiceTilesStartIndex = 6;
		path.rightTilesStartIndex = 7;

		path.pathTiles = new GameObject[]
		{
			TurnTile("PathTileLeft", -1f, "TurnLeft"),
			Prefab("PathTileStraight"),
			Prefab("PathTileWindowRight"),
			Prefab("PathTileWindowLeft"),
			Prefab("PathTileOutdoors"),
			Prefab("PathTileOutdoorsEnd"),
			ChoiceTile(),
			TurnTile("PathTileRight", 1f, "TurnRight")
		};

		// On layer 8, B and E can be broken by both costumes. BC and ECowboy are on 9 (cowboy
		// only), BLog and ENinja on 10 (ninja only). A, C and D are on layer 0.
		path.obstacles = new GameObject[]
		{
			ObstacleA("ObstacleA", false),
			ObstacleA("ObstacleA2", true),
			ObstacleB("ObstacleB", false, BothLayer),
			ObstacleBC(),
			ObstacleB("ObstacleBLog", true, NinjaLayer),
			Obstacle("ObstacleC", 0, new Vector3(0f, 0.4f, 0f), new Vector3(3f, 0.8f, 1f)),
			Obstacle("ObstacleC2", 0, new Vector3(0f, 0.4f, 0f), new Vector3(3f, 0.8f, 1f)),
			ObstacleD("ObstacleD"),
			ObstacleD("ObstacleD2"),
			ObstacleE("ObstacleE", BothLayer, false, false),
			ObstacleE("ObstacleECowboy", CowboyLayer, true, false),
			ObstacleE("ObstacleENinja", NinjaLayer, false, true)
		};

		path.itemPrefabs = new GameObject[]
		{
			CoinSet("CoinSet5", 5, 3.8f),
			CoinSet("CoinSet7", 7, 5.25f),
			CoinSet("CoinSet9", 9, 6.8f),
			Item("LockLane"),
			Item("Shield"),
			Item("SpeedInc"),
			Item("Ghost"),
			Item("Foil")
		};
		// Index 3 is the LockLane item in the array above. Its effect child is both turned off by
		// FxDeactivator and turned back on by ChildrenActivator.
		GameObject lockFx = Make("LockLaneFX", path.itemPrefabs[3]);
		path.itemPrefabs[3].AddComponent<FxDeactivator>().fxObjects = new GameObject[] { lockFx };
		path.itemPrefabs[3].AddComponent<ChildrenActivator>().children = new GameObject[] { lockFx };

		// Twelve decals, named Decal0 to Decal11.
		path.indoorsDecals = new GameObject[12];
		for (int i = 0; i < path.indoorsDecals.Length; i++)
		{
			path.indoorsDecals[i] = Prefab("Decal" + i);
		}
		path.outdoorsPropsTileBase = Prefab("OutdoorsPropsTile");
		path.outdoorsPropsTileBase.AddComponent<PropsOutdoorsManager>();
		path.outdoorsPropsGround = new GameObject[] { Prefab("PropGround0"), Prefab("PropGround1"), Prefab("PropGround2") };
		path.outdoorsPropsTrees = new GameObject[] { Prefab("PropTree0"), Prefab("PropTree1") };
		// A null parent leaves these at the scene root. Both are made inactive.
		path.OutsideWall = Make("OutsideWall", null, false);
		path.cutsceneTileToDelete = Make("CutsceneTile", null, false);
		// The cutscene tile sits at z -10, one 10-unit tile behind the origin.
		path.cutsceneTileToDelete.transform.position = new Vector3(0f, 0f, -10f);

		// Tuto1 has no distances, so it gets no trigger volumes.
		path.tutorialMsgPrefabs = new GameObject[]
		{
			TutorialSigns("Tuto1"),
			TutorialSigns("Tuto2", 25f),
			// A sign that asks for a jump, roll, attack or costume change stands 3-4 m before its
			// obstacle, so the action taken as soon as time slows clears it.
			TutorialSigns("Tuto3", 21f, 66f),
			TutorialSigns("Tuto4", 26f, 44f, 59f),
			TutorialSigns("Tuto5", 30f, 48f, 88f),
			TutorialSigns("Tuto6", 16f, 46f),
			TutorialSigns("Tuto7", 35f, 78f)
		};

		// Five world materials, World0 to World4.
		path.curvableMaterials = new Material[5];
		for (int i = 0; i < path.curvableMaterials.Length; i++)
		{
			path.curvableMaterials[i] = Material("World" + i);
		}
		path.curvableParticleAddMaterials = new Material[] { Material("ParticleAdd") };
		path.curvableParticleMultMaterials = new Material[] { Material("ParticleMult") };
		path.curvableUnlitMaterials = new Material[] { Material("Unlit") };
		path.atlasWorldTextures = new Texture[] { Texture("WorldAtlas0"), Texture("WorldAtlas1") };
		// Each curved shader is listed with its flat counterpart for the same material group:
		// world, additive particles, multiplied particles and unlit.
		path.curvedShader = Shader.Find("Custom/Curved");
		path.normalShader = Shader.Find("Mobile/Diffuse");
		path.curvedParticleAddShader = Shader.Find("Custom/CurvedParticleAdd");
		path.particleAddShader = Shader.Find("Mobile/Particles/Additive");
		path.curvedParticleMultShader = Shader.Find("Custom/CurvedParticleMult");
		path.particleMultShader = Shader.Find("Mobile/Particles/Multiply");
		path.curvedUnlitShader = Shader.Find("Custom/CurvedUnlit");
		path.unlitShader = Shader.Find("Unlit/Texture");

		path.worldLight1 = Make("WorldLight1").AddComponent<Light>();
		path.worldLight1.intensity = 0.45f;
		path.worldLight2 = Make("WorldLight2").AddComponent<Light>();
		path.worldLight2.intensity = 0.25f;
	}

	/// <summary>
	/// A corner, placed already facing the new way, so the player comes in along the tile's right
	/// axis (side -1, left turn) or left axis (side 1, right turn). The turn area covers the last
	/// 10 m before the corner, as the tutorial trigger does; walls stand where running straight
	/// on or turning the wrong way would hit.
	/// </summary>
	static GameObject TurnTile(string name, float side, string turnTag)
	{
		GameObject tile = Prefab(name);
		// For side -1, the 12-long area centred at x -4 spans x -10 to 2; for side 1, it spans x
		// -2 to 10.
		Volume("TurnArea", tile, turnTag, new Vector3(4f * side, 1f, 0f), new Vector3(12f, 2f, 4f));
		// For side -1, this wall stands at x 5.5, just past the tile's far edge, across the path
		// of a player running straight on. The next wall, at z -5.5, blocks the wrong turn.
		Wall(tile, new Vector3(-5.5f * side, 1.5f, 0f), new Vector3(1f, 3f, 10f));
		Wall(tile, new Vector3(0f, 1.5f, -5.5f), new Vector3(10f, 3f, 1f));
		GameObject area = Volume("TriggerArea", tile, "Tutorial", new Vector3(4f * side, 2f, 0f), Vector3.one);
		// This volume gets its extent from scale rather than box size. A unit box scaled to 12 by
		// 4 by 4 matches the turn area's footprint but is 4 tall.
		area.transform.localScale = new Vector3(12f, 4f, 4f);
		return tile;
	}

	/// <summary>
	/// A fork: the player comes in along the tile's forward axis and turns left or right; straight
	/// on is a wall.
	/// </summary>
	static GameObject ChoiceTile()
	{
		GameObject tile = Prefab("PathTileChoice");
		// The choice area spans z -10 to 2, and the wall at z 5.5 closes off running straight on.
		Volume("ChoiceArea", tile, "Choice", new Vector3(0f, 1f, -4f), new Vector3(4f, 2f, 12f));
		Wall(tile, new Vector3(0f, 1.5f, 5.5f), new Vector3(10f, 3f, 1f));
		return tile;
	}

	/// <summary>
	/// Every volume is tagged, put on the trigger layer, and given a box centred on its own origin.
	/// </summary>
	static GameObject Volume(string name, GameObject parent, string tag, Vector3 localPosition, Vector3 size)
	{
		GameObject volume = Make(name, parent, localPosition);
		volume.tag = tag;
		volume.layer = TriggerLayer;
		Box(volume, Vector3.zero, size);
		return volume;
	}

	static void Wall(GameObject tile, Vector3 localPosition, Vector3 size)
	{
		// Walls are tagged CrashWall, which keeps them apart from obstacles, tagged Crash.
		GameObject wall = Make("CrashWall", tile, localPosition);
		wall.tag = "CrashWall";
		Box(wall, Vector3.zero, size);
	}

	/// <summary>
	/// The tutorial section's trigger volumes across the three lanes, at the given distances along
	/// the section from the corner where it is placed.
	/// </summary>
	static GameObject TutorialSigns(string name, params float[] distances)
	{
		GameObject signs = Prefab(name);
		foreach (float distance in distances)
		{
			// Each trigger is 4 wide and 1 deep, and reaches from the ground to 4 units up (centre
			// 2, height 4).
			Volume("TutorialTrigger", signs, "Tutorial", new Vector3(0f, 2f, distance), new Vector3(4f, 4f, 1f));
		}
		return signs;
	}

	static GameObject Obstacle(string name, int layer, Vector3 center, Vector3 size)
	{
		GameObject obstacle = Prefab(name);
		obstacle.tag = "Crash";
		// Layer 0 is the engine's Default layer, which neither breakable mask includes.
		obstacle.layer = layer;
		Box(obstacle, center, size);
		return obstacle;
	}

	static GameObject ObstacleA(string name, bool secondMesh)
	{
		// A box 0.6 square and 0.8 tall, resting on the ground, covering one lane.
		GameObject obstacle = Obstacle(name, 0, new Vector3(0f, 0.4f, 0f), new Vector3(0.6f, 0.8f, 0.6f));
		ObstacleAManager manager = obstacle.AddComponent<ObstacleAManager>();
		manager.meshTransform = Make("Mesh", obstacle).transform;
		// Only ObstacleA2 gets the second mesh.
		if (secondMesh)
		{
			manager.mesh2OptionalTransform = Make("Mesh2", obstacle).transform;
		}
		return obstacle;
	}

	static GameObject ObstacleB(string name, bool isLog, int layer)
	{
		// B obstacles are one lane wide and 2.5 tall. The intact part starts shown, and the
		// destroyed part starts hidden until its Destroy clip plays.
		GameObject obstacle = Obstacle(name, layer, new Vector3(0f, 1.25f, 0f), new Vector3(0.6f, 2.5f, 0.6f));
		ObstacleBManager manager = obstacle.AddComponent<ObstacleBManager>();
		manager.staticGO = Make("Static", obstacle);
		manager.destroyedGO = Make("Destroyed", obstacle, false);
		manager.destroyAnimation = Clips(manager.destroyedGO, 0.6f, "Destroy");
		manager.myCollider = obstacle.GetComponent<Collider>();
		manager.isLog = isLog;
		return obstacle;
	}

	static GameObject ObstacleBC()
	{
		// BC shares B's box but uses its own clips for being attacked or crashed into. It sits on
		// the cowboy-only layer.
		GameObject obstacle = Obstacle("ObstacleBC", CowboyLayer, new Vector3(0f, 1.25f, 0f), new Vector3(0.6f, 2.5f, 0.6f));
		ObstacleBCManager manager = obstacle.AddComponent<ObstacleBCManager>();
		manager.destroyAnimation = Clips(obstacle, 0.6f, "HitAttack", "HitCrash");
		manager.myCollider = obstacle.GetComponent<Collider>();
		return obstacle;
	}

	static GameObject ObstacleD(string name)
	{
		// The D box spans 3 units across and y 1.4 to 3.0, on layer 0.
		GameObject obstacle = Obstacle(name, 0, new Vector3(0f, 2.2f, 0f), new Vector3(3f, 1.6f, 0.5f));
		GameObject board = Make("Corkboard", obstacle);
		board.AddComponent<MeshFilter>().mesh = new Mesh();
		obstacle.AddComponent<ObstacleDManager>().corkboardMesh = board.GetComponent<MeshFilter>();
		return obstacle;
	}

	static GameObject ObstacleE(string name, int layer, bool cowboy, bool ninja)
	{
		// E boxes cover 3 units across and y 0 to 3. The two flags record which costume alone can
		// break them; both are false for the shared one.
		GameObject obstacle = Obstacle(name, layer, new Vector3(0f, 1.5f, 0f), new Vector3(3f, 3f, 0.5f));
		ObstacleEManager manager = obstacle.AddComponent<ObstacleEManager>();
		manager.cowboyObstacle = cowboy;
		manager.ninjaObstacle = ninja;
		manager.staticGO = Make("Static", obstacle);
		manager.destroyedGO = Make("Destroyed", obstacle, false);
		manager.wallMesh = Make("Wall", obstacle);
		manager.destroyAnimation = Clips(manager.destroyedGO, 0.6f, "DestroyCenter", "DestroyLeft", "DestroyRight");
		manager.myCollider = obstacle.GetComponent<Collider>();
		// The door is a child of the static part, so it hides when the static part is turned off.
		GameObject door = Make("Door", manager.staticGO);
		door.AddComponent<MeshFilter>().mesh = new Mesh();
		manager.doorMeshes = new MeshFilter[] { door.GetComponent<MeshFilter>() };
		return obstacle;
	}

	/// <summary>
	/// Coins in a row along the set's length; the set turns them all back on when it is reused.
	/// </summary>
	static GameObject CoinSet(string name, int count, float length)
	{
		GameObject set = Prefab(name);
		GameObject[] coins = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			// Coins are spread evenly from 0 to the set's length. For CoinSet5 (3.8 long) they sit
			// at 0, 0.95, 1.9, 2.85 and 3.8. The spacing divides by count - 1, so count must be 2
			// or more.
			coins[i] = Volume("Coin", set, "Coin", new Vector3(0f, 0f, length * i / (count - 1)), new Vector3(0.5f, 0.5f, 0.5f));
		}
		set.AddComponent<ChildrenActivator>().children = coins;
		return set;
	}

	/// <summary>
	/// The same string is used both as the prefab name and as the tag the pickup is recognised by.
	/// </summary>
	static GameObject Item(string tag)
	{
		GameObject item = Prefab(tag);
		item.tag = tag;
		item.layer = TriggerLayer;
		Box(item, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
		return item;
	}

	static void BuildHud(PlayerControl pc, PathGenerator path, QuestManager quests, XpManager xp)
	{
		GameObject hud = Make("HUD");
		pc.distanceLabel = Label("DistanceLabel", hud, "0m");
		pc.coinsLabel = Label("CoinsLabel", hud, "0");
		pc.pauseButton = Button("PauseButton", hud).gameObject;
		pc.spriteButtonAttack = TweenedButton("ButtonAttack", hud);
		pc.spriteButtonCostume = TweenedButton("ButtonCostume", hud);
		// The path generator gets the same two button objects as the player.
		path.spriteButtonAttack = pc.spriteButtonAttack;
		path.spriteButtonCostume = pc.spriteButtonCostume;
		path.tutorialWidgetHUD = Make("TutorialWidget", hud);
		pc.lockedLaneL = Make("LockedLaneL", hud, false);
		pc.lockedLaneR = Make("LockedLaneR", hud, false);

		// Each shield and item slot hands back its button object, its sprite and its
		// ButtonFunctions straight into the player's fields.
		pc.hudShield1 = ItemButton("HudShield1", hud, out pc.hudShield1Spr, out pc.bfHudShield1);
		pc.hudShield2 = ItemButton("HudShield2", hud, out pc.hudShield2Spr, out pc.bfHudShield2);
		pc.hudShield3 = ItemButton("HudShield3", hud, out pc.hudShield3Spr, out pc.bfHudShield3);
		pc.hudItemL1 = ItemButton("HudItemL1", hud, out pc.hudItemL1Spr, out pc.bfHudItemL1);
		pc.hudItemL2 = ItemButton("HudItemL2", hud, out pc.hudItemL2Spr, out pc.bfHudItemL2);

		GameObject banner = Make("QuestCompleteBanner", hud, false);
		// The QuestCompleteHUD sits on an active object of its own and holds the hidden banner and
		// its xp label.
		pc.questCompleteHUD = Make("QuestCompleteHUD", hud).AddComponent<QuestCompleteHUD>();
		pc.questCompleteHUD.banner = banner;
		pc.questCompleteHUD.xpLabel = Label("QuestCompleteXp", banner);

		// The resurrect offer after a crash: its bar runs down to game over.
		pc.resurrectHUD = Make("ResurrectHUD", hud, false);
		// Every part of the resurrect offer is a child of its hidden root, and both the resurrect
		// button and the buy-foils prompt are kept as object and ButtonFunctions.
		pc.resurrectSlider = Make("ResurrectBar", pc.resurrectHUD).AddComponent<UISlider>();
		pc.resurrectPriceLabel = Label("ResurrectPrice", pc.resurrectHUD);
		pc.resurrectCurrentFoilsLabel = Label("ResurrectFoils", pc.resurrectHUD);
		pc.bfButtonResurrect = Button("ButtonResurrect", pc.resurrectHUD);
		pc.buttonResurrect = pc.bfButtonResurrect.gameObject;
		pc.bfPromptResurrect = Button("PromptBuyFoils", pc.resurrectHUD, false);
		pc.promptResurrect = pc.bfPromptResurrect.gameObject;

		BuildPauseMenu(pc, hud);
		BuildGameOver(pc, quests, xp, hud);

		// ToArray copies ButtonSounds as it is at this point, so it comes after the pause menu and
		// game over buttons are made.
		pc.buttonSounds = ButtonSounds.ToArray();
	}

	static GameObject TweenedButton(string name, GameObject hud)
	{
		// The button starts inactive with its alpha tween disabled.
		GameObject button = Button(name, hud, false).gameObject;
		TweenAlpha tween = button.AddComponent<TweenAlpha>();
		tween.enabled = false;
		return button;
	}

	static GameObject ItemButton(string name, GameObject hud, out UISprite sprite, out ButtonFunctions bf)
	{
		bf = Button(name, hud, false);
		// GetComponent returns null if the button's object has no UISprite.
		sprite = bf.GetComponent<UISprite>();
		return bf.gameObject;
	}

	static void BuildPauseMenu(PlayerControl pc, GameObject hud)
	{
		GameObject menu = Make("PauseMenu", hud, false);
		// HudManager sits on its own active object, so it still runs while the pause menu it
		// toggles is inactive.
		Make("HudManager", hud).AddComponent<HudManager>().pauseMenu = menu;
		pc.pauseQuest1Label = Label("PauseQuest1", menu);
		pc.pauseQuest2Label = Label("PauseQuest2", menu);
		pc.pauseQuest3Label = Label("PauseQuest3", menu);
		pc.pauseQuest1xpLabel = Label("PauseQuest1Xp", menu);
		pc.pauseQuest2xpLabel = Label("PauseQuest2Xp", menu);
		pc.pauseQuest3xpLabel = Label("PauseQuest3Xp", menu);
		pc.pauseQuest1Stamp = Make("PauseQuest1Stamp", menu, false);
		pc.pauseQuest2Stamp = Make("PauseQuest2Stamp", menu, false);
		pc.pauseQuest3Stamp = Make("PauseQuest3Stamp", menu, false);

		ButtonActions actions = Make("ButtonActions", menu).AddComponent<ButtonActions>();
		actions.resumeButton = Button("ButtonResume", menu);
		actions.restartButton = Button("ButtonRestart", menu);
		actions.backmenuButton = Button("ButtonBackMenu", menu);
		actions.promptQuit = Button("PromptQuitGame", menu, false);
		GameObject dark = Make("DarkMenu", menu);
		dark.AddComponent<UISprite>();
		actions.darkmenuTweenA = dark.AddComponent<TweenAlpha>();
		// The dark sheet tweens to 0.6 alpha over 0.3, and the tween stays disabled until the menu
		// enables it.
		actions.darkmenuTweenA.to = 0.6f;
		actions.darkmenuTweenA.duration = 0.3f;
		actions.darkmenuTweenA.enabled = false;
	}

	static void BuildGameOver(PlayerControl pc, QuestManager quests, XpManager xp, GameObject hud)
	{
		// The game over root starts hidden, and XpManager plays its GameOverEnter clip.
		GameObject over = Make("GameOverHUD", hud, false);
		pc.gameOverHUD = over;
		xp.gameOverHUDAnim = Clips(over, 1f, "GameOverEnter");
		pc.finalDistanceLabel = Label("FinalDistance", over);
		pc.finalCoinsIncrementLabel = Label("FinalCoinsIncrement", over);
		pc.finalCoinsTotalLabel = Label("FinalCoinsTotal", over);
		pc.coinIncGameOver = Make("CoinCounter", over).AddComponent<CoinIncrementGameOver>();
		// The coin counter writes to the same label stored as the final coin total.
		pc.coinIncGameOver.coinsLabel = pc.finalCoinsTotalLabel;
		pc.distanceRecordStamp = Stamp("RecordStamp", over);

		// The tutorial's advice takes the place of the quest cards until the tutorial is done.
		GameObject advice = Make("TutorialAdvice", over, false);
		advice.AddComponent<UILabel>();
		pc.tutorialAdviceLabel = advice.AddComponent<ChangeLabelText>();
		// The same advice object is stored twice: the quest manager holds the object itself, and
		// the player holds its ChangeLabelText.
		quests.tutorialAdviceLabel = advice;

		// Each card returns its animation and fills the quest manager's title, xp label and stamp
		// fields for that number.
		quests.quest1anim = QuestCard(1, over, out quests.quest1Label, out quests.quest1xpLabel, out quests.quest1Stamp);
		quests.quest2anim = QuestCard(2, over, out quests.quest2Label, out quests.quest2xpLabel, out quests.quest2Stamp);
		quests.quest3anim = QuestCard(3, over, out quests.quest3Label, out quests.quest3xpLabel, out quests.quest3Stamp);

		GameObject xpPanel = Make("XpPanel", over);
		quests.questXp = xpPanel.AddComponent<QuestXpManager>();
		xp.xpBar = Make("XpBar", xpPanel).AddComponent<UISlider>();
		xp.levelLabel = Label("LevelLabel", xpPanel);
		xp.xpToNextLevelLabel = Label("XpToNextLevel", xpPanel);
		xp.levelStamp = Stamp("LevelStamp", xpPanel);
		xp.bfFullscreenButton = Button("ButtonFullscreen", over);
		xp.bfTweetButton = Button("ButtonTweet", over, false);
		xp.bfButton1 = Button("ButtonPlayAgain", over);
		xp.bfButton2 = Button("ButtonMenu", over);
		xp.bfButton3 = Button("ButtonStore", over);
		xp.promptLevelMaxAnim = Prompt("PromptLevelMax", over);
		xp.promptLevelMaxGO = xp.promptLevelMaxAnim.gameObject;
		xp.labelLevelMax = Label("LevelMaxText", xp.promptLevelMaxGO);

		// The results screen shows the quests unless the run was the tutorial.
		AutoActivate showCards = over.AddComponent<AutoActivate>();
		// The xp panel is the object this component switches, and it is skipped in the tutorial
		// run.
		showCards.autoActivateWhat = xpPanel;
		showCards.autoDeactivateInTutorial = true;
	}

	static QuestAnim QuestCard(int n, GameObject parent, out ChangeLabelText title, out ChangeLabelText xpLabel, out StampAnim stamp)
	{
		// For card n, the objects are named QuestCardn, QuestnTitle, QuestnXp and QuestnStamp
		// under the given parent.
		GameObject card = Make("QuestCard" + n, parent);
		QuestAnim anim = card.AddComponent<QuestAnim>();
		anim.myAnim = Clips(card, 0.5f, "QuestEnter", "QuestExit");
		title = Label("Quest" + n + "Title", card);
		xpLabel = Label("Quest" + n + "Xp", card);
		stamp = Stamp("Quest" + n + "Stamp", card);
		return anim;
	}

	static StampAnim Stamp(string name, GameObject parent)
	{
		GameObject go = Make(name, parent);
		// The stamp's clip and its sprite both live on its own object.
		StampAnim stamp = go.AddComponent<StampAnim>();
		stamp.myAnim = Clips(go, 0.3f, "Stamp");
		stamp.sprite = go.AddComponent<UISprite>();
		return stamp;
	}
}
