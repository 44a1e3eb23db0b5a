using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game world of a normal run: path generation, obstacles, effects and the camera. The first
/// stretch runs straight up to a corner tile at z = 80; the next section then runs along z = 80.
/// </summary>
public class WorldTests
{
	const string NoTutorial = "TutorialFinished\tint\t1";

	static PlayerControl Player
	{
		get { return PlayerControl.Instance; }
	}

	static PathGenerator Path
	{
		get { return PathGenerator.Instance; }
	}

	/// <summary>
	/// The live objects placed under the named parent (Tiles, Obstacles or Items), on ones only.
	/// </summary>
	static List<GameObject> Under(string parent)
	{
		return EngineHost.AllObjects.Where(go => go.activeInHierarchy && go.transform.parent != null
			&& go.transform.parent.gameObject.name == parent).ToList();
	}

	/// <summary>
	/// One of the generator's prefabs placed ahead of the player, as the generator places it.
	/// </summary>
	static GameObject Place(GameObject prefab, float ahead, float y = 0f)
	{
		Transform p = Player.transform;
		return (GameObject)UnityEngine.Object.Instantiate(prefab, p.position + p.forward * ahead + Vector3.up * y, p.rotation);
	}

	/// <summary>
	/// Plays on for the given seconds as a careful player: in a corner's turn area it swipes the
	/// corner's way (left at a fork), and a ghost potion laid just ahead every 4 s keeps it
	/// invincible, so it runs through every obstacle, outdoor doors included.
	/// </summary>
	static void Drive(float seconds, Func<bool> until = null)
	{
		float end = Time.time + seconds;
		float nextGhost = 6f;
		Vector3 handled = Vector3.zero;
		while (Time.time < end && (until == null || !until()))
		{
			Transform p = Player.transform;
			if (Time.time >= nextGhost)
			{
				Place(Path.itemPrefabs[6], 1.5f, 0.35f);
				nextGhost = Time.time + 4f;
			}
			GameObject corner = Under("Tiles").FirstOrDefault(tile =>
			{
				Vector3 to = tile.transform.position - p.position;
				float ahead = to.x * p.forward.x + to.z * p.forward.z;
				return !tile.name.StartsWith("PathTileStraight") && !tile.name.StartsWith("PathTileW") && !tile.name.StartsWith("PathTileO")
					&& ahead > 0.5f && ahead < 6f && Mathf.Abs(to.x * p.forward.z - to.z * p.forward.x) < 2f && tile.transform.position != handled;
			});
			if (corner != null)
			{
				handled = corner.transform.position;
				Program.Swipe(corner.name.StartsWith("PathTileRight") ? "right" : "left");
			}
			else
			{
				EngineHost.Step(1f / 30f);
			}
		}
		Assert.False(Player.IsPlayerCrashed());
	}

	static string Shader(Material material)
	{
		return material.shader.name;
	}

	static bool Near(float a, float b)
	{
		return Mathf.Abs(a - b) < 0.01f;
	}

	static bool On(string name)
	{
		GameObject go = Program.Find(name);
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// The newest copy of the named prefab that is on.
	/// </summary>
	static GameObject Newest(string prefab)
	{
		return EngineHost.AllObjects.Last(go => go.name == prefab + "(Clone)" && go.activeInHierarchy);
	}

	[Fact]
	public void TheNextSectionSpawnsAtTheLastVisibleTileAndPassedTilesAndObstaclesAreReused()
	{
		TestHost.Start("GameScene", NoTutorial);
		float side = On("PathTileRight(Clone)") ? 1f : -1f;
		List<GameObject> first = Under("Tiles").Where(t => t.transform.position.z > 5f && t.transform.position.z < 65f).ToList();
		Assert.Equal(6, first.Count);
		Assert.DoesNotContain(Under("Tiles"), t => Near(t.transform.position.z, 80f) && !Near(t.transform.position.x, 0f));

		TestHost.Run("wait 7");
		Assert.DoesNotContain(Under("Tiles"), t => Near(t.transform.position.z, 80f) && !Near(t.transform.position.x, 0f));
		Drive(3f);
		List<GameObject> row = Under("Tiles").Where(t => Near(t.transform.position.z, 80f) && !Near(t.transform.position.x, 0f)).ToList();
		for (int i = 1; i <= 4; i++)
		{
			Assert.Contains(row, t => Near(t.transform.position.x, side * 10f * i));
		}
		Assert.DoesNotContain(first, t => t.activeInHierarchy && t.transform.position.z < 65f);
		Assert.Contains(first, t => row.Contains(t));
		Assert.Contains(EngineHost.AllObjects, d => d.name.StartsWith("Decal") && d.activeInHierarchy && row.Contains(d.transform.parent.gameObject)
			&& (Mathf.Abs(d.transform.position.z - 80f) > 1.89f || Near(d.transform.position.y, 3.95f)));
		Assert.Contains(Under("Items"), i => i.transform.position.z > 78.9f && i.transform.position.z < 81.1f);

		GameObject obstacle = Under("Obstacles").OrderBy(o => Mathf.Abs(o.transform.position.x)).First();
		float x = obstacle.transform.position.x;
		Drive(10f, () => (Player.transform.position.x - x) * side > 21f);
		Assert.False(obstacle.activeInHierarchy && Near(obstacle.transform.position.x, x));
	}

	[Fact]
	public void ObstaclesAreSpacedBetweenTheMinimumAndMaximumWhichNarrowAfter25Seconds()
	{
		TestHost.Start("GameScene", NoTutorial);
		Dictionary<GameObject, Vector3> seen = new Dictionary<GameObject, Vector3>();
		List<KeyValuePair<float, float>> gaps = new List<KeyValuePair<float, float>>();
		Drive(100f, () =>
		{
			List<GameObject> now = Under("Obstacles").Where(o => !o.name.StartsWith("ObstacleE")).ToList();
			List<GameObject> placed = now.Where(o => !seen.ContainsKey(o) || seen[o] != o.transform.position).ToList();
			seen = now.ToDictionary(o => o, o => o.transform.position);
			if (placed.Count > 1)
			{
				Vector3 f = placed[0].transform.forward;
				List<float> along = placed.Select(o => o.transform.position.x * f.x + o.transform.position.z * f.z).OrderBy(a => a).ToList();
				for (int i = 1; i < along.Count; i++)
				{
					gaps.Add(new KeyValuePair<float, float>(Time.time, along[i] - along[i - 1]));
				}
			}
			return false;
		});

		Assert.Contains(gaps, g => g.Key < 25f);
		foreach (KeyValuePair<float, float> gap in gaps)
		{
			float elapsed = gap.Key - 0.1f;
			float min = elapsed < 25f ? 12f : -0.0323f * gap.Key + 12.806f;
			float max = elapsed < 25f ? 27f : -0.0194f * elapsed + 27.484f;
			Assert.InRange(gap.Value, min - 0.05f, max + 0.05f);
		}
		Assert.Contains(gaps, g => g.Value < 12f);
	}

	[Fact]
	public void NoItemIsPlacedWhereAnObstacleBlocksItsLane()
	{
		foreach (bool blocked in new[] { false, true })
		{
			TestHost.Start("GameScene", NoTutorial);
			float side = On("PathTileRight(Clone)") ? 1f : -1f;
			if (blocked)
			{
				for (float x = 6f; x < 200f; x += 0.9f)
				{
					UnityEngine.Object.Instantiate(Path.obstacles[5], new Vector3(side * x, 0f, 80f), Quaternion.Euler(0f, 90f, 0f));
				}
			}
			TestHost.Run("wait 8.2");
			Assert.Equal(!blocked, Under("Items").Any());
		}
	}

	[Fact]
	public void AnOutdoorStretchBringsItsPropsDoorsLightsAndANewAtlasAfterwards()
	{
		TestHost.Start("GameScene", NoTutorial);
		Drive(150f, () => On("PathTileOutdoorsEnd(Clone)"));
		List<GameObject> tiles = Under("Tiles").Where(t => t.name == "PathTileOutdoors(Clone)").ToList();
		Assert.InRange(tiles.Count, 12, 17);
		foreach (GameObject tile in tiles)
		{
			Transform props = tile.transform.Find("OutdoorsPropsTile(Clone)");
			int placed = props.childCount;
			Assert.InRange(placed, 1, 2);
			props.GetComponent<PropsOutdoorsManager>().TryInstantiateProps();
			Assert.Equal(placed, props.childCount);
			Assert.True(props.Find("PropGround0(Clone)") || props.Find("PropGround1(Clone)") || props.Find("PropGround2(Clone)"));
		}
		List<GameObject> doors = Under("Obstacles").Where(o => o.name.StartsWith("ObstacleE")).OrderBy(o => (o.transform.position - Player.transform.position).magnitude).ToList();
		Assert.Equal(2, doors.Count);
		Assert.True(doors[0].transform.Find("Wall").gameObject.activeSelf);
		Assert.False(doors[1].transform.Find("Wall").gameObject.activeSelf);
		Assert.Equal(0.45f, Path.worldLight1.intensity);
		Assert.Equal("WorldAtlas0", Path.curvableMaterials[4].mainTexture.name);

		Drive(10f, () => Path.curvableMaterials[0].GetVector("_QOffset").y == 10f);
		Assert.Equal("Custom/Curved", Shader(Path.curvableMaterials[0]));
		Assert.Equal(10f, Path.curvableMaterials[0].GetVector("_QOffset").y);
		Assert.Equal(0.55f, Path.worldLight1.intensity);
		Assert.Equal(0.35f, Path.worldLight2.intensity);
		Assert.Equal("WorldAtlas0", Path.curvableMaterials[4].mainTexture.name);

		Drive(30f, () => Shader(Path.curvableMaterials[0]) != "Custom/Curved");
		Assert.Equal("Mobile/Diffuse", Shader(Path.curvableMaterials[0]));
		Assert.Equal(0.45f, Path.worldLight1.intensity);
		Assert.Equal(0.25f, Path.worldLight2.intensity);
		Assert.Equal("WorldAtlas1", Path.curvableMaterials[4].mainTexture.name);
	}

	[Fact]
	public void ALongStraightStretchCurvesTheWorldAtItsCornerAndAShortOneStraightensIt()
	{
		TestHost.Start("GameScene", NoTutorial);
		Func<bool> curvedIndoors = () => Shader(Path.curvableMaterials[0]) == "Custom/Curved" && Path.curvableMaterials[0].GetVector("_QOffset").y == 0f;
		Drive(150f, curvedIndoors);
		Assert.True(curvedIndoors());
		Assert.Equal(20f, Mathf.Abs(Path.curvableMaterials[0].GetVector("_QOffset").x));
		Assert.All(Path.curvableMaterials, m => Assert.Equal("Custom/Curved", Shader(m)));
		Assert.Equal("Custom/CurvedParticleAdd", Shader(Path.curvableParticleAddMaterials[0]));
		Assert.Equal("Custom/CurvedParticleMult", Shader(Path.curvableParticleMultMaterials[0]));
		Assert.Equal("Custom/CurvedUnlit", Shader(Path.curvableUnlitMaterials[0]));

		Drive(60f, () => Shader(Path.curvableMaterials[0]) != "Custom/Curved");
		Assert.All(Path.curvableMaterials, m => Assert.Equal("Mobile/Diffuse", Shader(m)));
		Assert.Equal("Mobile/Particles/Additive", Shader(Path.curvableParticleAddMaterials[0]));
		Assert.Equal("Mobile/Particles/Multiply", Shader(Path.curvableParticleMultMaterials[0]));
		Assert.Equal("Unlit/Texture", Shader(Path.curvableUnlitMaterials[0]));
	}

	[Fact]
	public void ResetPathStartsTheStraightFirstStretchAgain()
	{
		TestHost.Start("GameScene", NoTutorial);
		Drive(150f, () => Path.curvableMaterials[4].mainTexture.name != "WorldAtlas0");
		TestHost.Run("wait 6.5");
		while (!Player.IsPlayerCrashed())
		{
			Place(Path.obstacles[5], 2f);
			TestHost.Run("wait 0.3");
		}
		TestHost.Run("wait 8");
		Assert.True(TestHost.Active("GameOverHUD"));

		TestHost.Run("send Player ResetGame", "wait 0.1");
		List<GameObject> tiles = Under("Tiles");
		Assert.Equal(9, tiles.Count);
		for (int i = 0; i < 9; i++)
		{
			Assert.Contains(tiles, t => t.transform.position == new Vector3(0f, 0f, 10f * i));
		}
		Assert.Empty(Under("Obstacles"));
		Assert.Empty(Under("Items"));
		Assert.Equal("WorldAtlas0", Path.curvableMaterials[4].mainTexture.name);
		Assert.Equal("Mobile/Diffuse", Shader(Path.curvableMaterials[0]));
	}

	[Fact]
	public void BreakableObstaclesPlayTheirDestroyClipDropTheirColliderAndComeBackWholeOnReuse()
	{
		TestHost.Start("GameScene", NoTutorial);
		string[] clips = { "DestroyLeft", "DestroyCenter", "DestroyRight" };
		foreach (int index in new[] { 2, 3, 4, 9, 10, 11 })
		{
			for (int lane = -1; lane <= 1; lane++)
			{
				GameObject obstacle = Place(Path.obstacles[index], 20f);
				TestHost.Run("wait 0.1");
				Transform destroyed = obstacle.transform.Find("Destroyed");
				Animation clip = (destroyed ?? obstacle.transform).GetComponent<Animation>();
				obstacle.GetComponent<ObstacleManager>().DestroyStart(lane);
				Assert.False(obstacle.GetComponent<Collider>().enabled);
				string expected = index == 3 ? "HitAttack" : index < 5 ? "Destroy" : clips[lane + 1];
				Assert.True(clip.IsPlaying(expected), obstacle.name + " " + expected);
				if (destroyed != null)
				{
					Assert.True(destroyed.gameObject.activeSelf);
					Assert.False(obstacle.transform.Find("Static").gameObject.activeSelf);
				}
				TestHost.Run("wait 0.1");
				Assert.True(clip.IsPlaying(expected));
				TestHost.Run("wait 0.3");
				Assert.False(clip.isPlaying);

				obstacle.SetActive(false);
				obstacle.SetActive(true);
				obstacle.GetComponent<ObstacleManager>().ResetObstacle();
				Assert.True(obstacle.GetComponent<Collider>().enabled);
				Assert.False(clip.isPlaying);
				if (destroyed != null)
				{
					Assert.False(destroyed.gameObject.activeSelf);
					Assert.True(obstacle.transform.Find("Static").gameObject.activeSelf);
				}
				obstacle.SetActive(false);
			}
		}
	}

	[Fact]
	public void SmallObstaclesTurnTheirMeshAtRandomOnStartAndOnReset()
	{
		TestHost.Start("GameScene", NoTutorial);
		foreach (int index in new[] { 0, 1 })
		{
			GameObject obstacle = Place(Path.obstacles[index], 20f);
			Transform mesh = obstacle.transform.Find("Mesh");
			Assert.Equal(0f, mesh.eulerAngles.y);
			TestHost.Run("wait 0.1");
			obstacle.SetActive(false);
			for (int i = 0; i < 3; i++)
			{
				float angle = mesh.eulerAngles.y;
				Assert.NotEqual(0f, angle);
				obstacle.GetComponent<ObstacleManager>().ResetObstacle();
				Assert.NotEqual(angle, mesh.eulerAngles.y);
			}
		}
		GameObject cowboy = Place(Path.obstacles[1], 20f);
		TestHost.Run("wait 0.1");
		float turn = cowboy.transform.Find("Mesh2").eulerAngles.y;
		Assert.True(turn <= 18.001f || turn >= 340.999f, "Mesh2 " + turn);
		cowboy.SetActive(false);
	}

	[Fact]
	public void CorkboardsShiftTheirUvsHalfTheTimeAndColouredDoorsByTheirRowOnce()
	{
		TestHost.Start("GameScene", NoTutorial);
		List<float> shifts = new List<float>();
		for (int i = 0; i < 15; i++)
		{
			GameObject obstacle = Place(Path.obstacles[i < 12 ? 7 + i % 2 : i - 3], 20f);
			TestHost.Run("wait 0.1");
			obstacle.SetActive(false);
			obstacle.SetActive(true);
			obstacle.GetComponent<ObstacleManager>().ResetObstacle();
			TestHost.Run("wait 0.1");
			obstacle.SetActive(false);
			Transform mesh = obstacle.transform.Find("Corkboard") ?? obstacle.transform.Find("Static/Door");
			Vector2[] uv = mesh.GetComponent<MeshFilter>().mesh.uv;
			Assert.Equal(1f, uv[3].y - uv[0].y, 4);
			shifts.Add(uv[0].y);
		}
		Assert.All(shifts.Take(12), s => Assert.True(s == 0f || Mathf.Abs(s + 0.292f) < 1e-5f, "corkboard " + s));
		Assert.Contains(shifts.Take(12), s => s < 0f);
		Assert.Contains(shifts.Take(12), s => s == 0f);
		Assert.Equal(0f, shifts[12]);
		Assert.Equal(-0.185f, shifts[13], 4);
		Assert.Equal(-0.37f, shifts[14], 4);
	}

	[Fact]
	public void AnOutdoorDoorSwitchesShaderAndLightsOnceWhenDestroyedOrPassedWhileInvincible()
	{
		TestHost.Start("GameScene", NoTutorial);
		ObstacleEManager start = Place(Path.obstacles[9], 20f).GetComponent<ObstacleEManager>();
		ObstacleEManager end = Place(Path.obstacles[10], 30f).GetComponent<ObstacleEManager>();
		ObstacleEManager plain = Place(Path.obstacles[11], 40f).GetComponent<ObstacleEManager>();
		TestHost.Run("wait 0.1");
		start.SetOutdoors(true);
		end.SetOutdoors(false);
		Assert.True(start.wallMesh.activeSelf);
		Assert.False(end.wallMesh.activeSelf);

		start.DestroyStart(0);
		Assert.Equal("Custom/Curved", Shader(Path.curvableMaterials[0]));
		Assert.Equal(10f, Path.curvableMaterials[0].GetVector("_QOffset").y);
		Assert.Equal(0.55f, Path.worldLight1.intensity);
		Assert.Equal(0.35f, Path.worldLight2.intensity);

		plain.DestroyStart(0);
		plain.ForceShaderChange();
		Assert.Equal("Custom/Curved", Shader(Path.curvableMaterials[0]));
		Assert.Equal(0.55f, Path.worldLight1.intensity);

		end.ForceShaderChange();
		Assert.Equal("Mobile/Diffuse", Shader(Path.curvableMaterials[0]));
		Assert.Equal(0.45f, Path.worldLight1.intensity);
		Assert.Equal(0.25f, Path.worldLight2.intensity);
		start.DestroyStart(0);
		start.ForceShaderChange();
		Assert.Equal("Mobile/Diffuse", Shader(Path.curvableMaterials[0]));
		Assert.Equal(0.45f, Path.worldLight1.intensity);

		start.ResetObstacle();
		start.SetOutdoors(true);
		start.ForceShaderChange();
		Assert.Equal("Custom/Curved", Shader(Path.curvableMaterials[0]));
		end.SetOutdoors(false);
		end.ResetObstacle();
		Assert.True(end.wallMesh.activeSelf);
		end.DestroyStart(0);
		Assert.Equal("Custom/Curved", Shader(Path.curvableMaterials[0]));
		Assert.Equal(0.55f, Path.worldLight1.intensity);
	}

	[Fact]
	public void PlayFxReusesADeadPooledEffectAndMakesANewOneWhileTheOldLives()
	{
		TestHost.Start("GameScene", NoTutorial);
		TestHost.Run("wait 2");
		FXManager fx = FXManager.Instance;
		Func<List<GameObject>> jumps = () => EngineHost.AllObjects.Where(go => go.name == "EndJumpFX(Clone)").ToList();
		int pooled = jumps().Count;
		fx.PlayFX(fx.endJump, new Vector3(1f, 0f, 0f));
		TestHost.Run("wait 0.2");
		fx.PlayFX(fx.endJump, new Vector3(2f, 0f, 0f));
		Assert.Equal(pooled + 2, jumps().Count);
		Assert.Equal(2, jumps().Count(go => go.activeInHierarchy));
		TestHost.Run("wait 0.4");
		Assert.Equal(new Vector3(2f, 0f, 0f), jumps().Single(go => go.activeInHierarchy).transform.position);
		TestHost.Run("wait 0.2");
		Assert.DoesNotContain(jumps(), go => go.activeInHierarchy);

		fx.PlayFX(fx.endJump, new Vector3(3f, 0f, 0f), Player.transform);
		Assert.Equal(pooled + 2, jumps().Count);
		GameObject reused = jumps().Single(go => go.activeInHierarchy);
		Assert.Equal(new Vector3(3f, 0f, 0f), reused.transform.position);
		Assert.Same(Player.transform, reused.transform.parent);
		TestHost.Run("wait 0.6");
		Assert.False(reused.activeInHierarchy);
	}

	[Fact]
	public void TheShotgunEffectStopsAndTheKatanaSlashShowsStepsItsRowsAndFades()
	{
		TestHost.Start("GameScene", NoTutorial);
		TestHost.Run("wait 2");
		FXManager fx = FXManager.Instance;
		fx.PlayShotgunFX(Vector3.zero, Quaternion.identity, null);
		GameObject shot = EngineHost.AllObjects.Single(go => go.name == "ShotgunFX(Clone)" && go.activeInHierarchy);
		fx.StopShotgunFX();
		Assert.False(shot.activeInHierarchy);

		fx.slashKatana.SetActive(false);
		Mesh mesh = fx.slashKatana.GetComponent<MeshFilter>().mesh;
		fx.PlaySlashFX();
		Assert.True(fx.slashKatana.activeInHierarchy);
		Assert.Equal(0f, mesh.uv[0].y);
		Assert.Equal(1f, fx.slashFadeMaterial.material.color.a);
		float[] rows = { 0f, -0.25f, -0.5f, -0.75f, -0.75f };
		foreach (float row in rows)
		{
			Assert.Equal(row, mesh.uv[0].y, 4);
			Assert.Equal(row + 1f, mesh.uv[2].y, 4);
			EngineHost.Step(0.1f);
		}
		Assert.Equal(0f, fx.slashFadeMaterial.material.color.a);
	}

	[Fact]
	public void AurasStopEmittingAfterTheirDelayAndEmitAgainWhenReplayed()
	{
		TestHost.Start("GameScene", NoTutorial);
		TestHost.Run("wait 2");
		FXManager fx = FXManager.Instance;
		fx.PlayFX(fx.speedIncAura, Vector3.zero);
		fx.PlayFX(fx.ghostAura, Vector3.zero);
		GameObject speed = Newest("SpeedIncAuraFX");
		GameObject ghost = Newest("GhostAuraFX");
		ParticleSystem rate = speed.transform.Find("Particles").GetComponent<ParticleSystem>();
		ParticleEmitter emitter = ghost.transform.Find("Legacy").GetComponent<ParticleEmitter>();
		Assert.Equal(0, EngineHost.EmittedBursts(emitter));
		TestHost.Run("wait 0.9");
		Assert.Equal(1, EngineHost.EmittedBursts(emitter));
		Assert.Equal(10f, rate.emissionRate);
		TestHost.Run("wait 0.2");
		Assert.Equal(0f, rate.emissionRate);
		TestHost.Run("wait 1");
		Assert.False(speed.activeInHierarchy);
		fx.PlayFX(fx.speedIncAura, Vector3.zero);
		Assert.True(speed.activeInHierarchy);
		Assert.Equal(10f, rate.emissionRate);

		TestHost.Run("wait 1.8");
		Assert.True(emitter.emit);
		TestHost.Run("wait 0.2");
		Assert.False(emitter.emit);
		TestHost.Run("wait 1");
		Assert.False(ghost.activeInHierarchy);
		fx.PlayFX(fx.ghostAura, Vector3.zero);
		emitter = EngineHost.AllObjects.Single(go => go.name == "GhostAuraFX(Clone)" && go.activeInHierarchy)
			.transform.Find("Legacy").GetComponent<ParticleEmitter>();
		Assert.True(emitter.emit);
		Assert.Equal(1, EngineHost.EmittedBursts(emitter));
	}

	[Fact]
	public void ParticleHelpersEndDeadSystemsHoldEmissionBackAndReemitAfterTheBlink()
	{
		TestHost.Start("GameScene", NoTutorial);
		TestHost.Run("wait 2");
		FXManager fx = FXManager.Instance;
		fx.PlayFX(fx.crash, Vector3.zero);
		GameObject kept = Newest("CrashFX");
		GameObject gone = Place(fx.crash, 0f);
		gone.GetComponent<AutoDestructShuriken>().OnlyDeactivate = false;
		TestHost.Run("wait 0.9");
		Assert.True(kept.activeInHierarchy);
		Assert.True(gone != null);
		TestHost.Run("wait 0.7");
		Assert.False(kept.activeInHierarchy);
		Assert.True(kept != null);
		Assert.True(gone == null);

		fx.PlayFX(fx.resurrectAura, Vector3.zero);
		ParticleEmitter held = Newest("ResurrectAuraFX").transform.Find("Legacy").GetComponent<ParticleEmitter>();
		TestHost.Run("wait 0.1");
		Assert.Equal(0f, held.maxEmission);
		TestHost.Run("wait 0.2");
		Assert.Equal(0f, held.minEmission);
		TestHost.Run("wait 0.1");
		Assert.Equal(5f, held.minEmission);
		Assert.Equal(10f, held.maxEmission);

		fx.PlayFX(fx.itemGoodPickup, Vector3.zero);
		GameObject pickup = Newest("ItemGoodPickupFX");
		TestHost.Run("wait 1.1");
		Assert.False(pickup.activeInHierarchy);
		fx.PlayFX(fx.itemGoodPickup, Vector3.zero);
		Assert.True(pickup.activeInHierarchy);
		GameObject blink = pickup.transform.Find("Legacy").gameObject;
		ParticleEmitter sparkle = blink.GetComponent<ParticleEmitter>();
		EngineHost.Step(1f / 30f);
		Assert.False(blink.activeSelf);
		Assert.Equal(0, EngineHost.EmittedBursts(sparkle));
		EngineHost.Step(1f / 30f);
		Assert.True(blink.activeSelf);
		Assert.Equal(1, EngineHost.EmittedBursts(sparkle));
	}

	[Fact]
	public void AfterATurnTheCameraFollowsFreelyThenIsParentedAgainAndStopsFollowing()
	{
		TestHost.Start("GameScene", NoTutorial);
		Transform cam = TestHost.Find("Main Camera").transform;
		SmoothFollow follow = cam.GetComponent<SmoothFollow>();
		Drive(10f, () => Player.transform.forward.z < 0.5f);
		Assert.Null(cam.parent);
		Assert.True(follow.enabled);
		float yaw = Player.transform.eulerAngles.y;
		TestHost.Run("wait 0.2");
		float behind = Mathf.Abs(Mathf.DeltaAngle(cam.eulerAngles.y, yaw));
		Assert.InRange(behind, 10f, 80f);
		TestHost.Run("wait 0.2");
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(cam.eulerAngles.y, yaw)) < behind);
		TestHost.Run("wait 0.5");
		Assert.Null(cam.parent);
		TestHost.Run("wait 0.2");
		Assert.Same(Player.transform, cam.parent);
		TestHost.Run("wait 0.3");
		Assert.True(follow.enabled);
		TestHost.Run("wait 0.2");
		Assert.False(follow.enabled);
		Vector3 local = cam.localPosition;
		TestHost.Run("wait 1");
		Assert.Equal(local, cam.localPosition);
	}

	[Fact]
	public void ACrashForcesTheCameraBackAtOnceAndShakesItAroundItsPose()
	{
		TestHost.Start("GameScene", NoTutorial);
		TestHost.Run("wait 6");
		Transform cam = TestHost.Find("Main Camera").transform;
		CameraControl.Instance.UnparentAndFollow();
		Place(Path.obstacles[5], 1.5f);
		TestHost.Run("wait 0.2");
		Assert.True(Player.IsPlayerCrashed());
		Assert.Same(Player.transform, cam.parent);
		Assert.False(cam.GetComponent<SmoothFollow>().enabled);

		CamShake.Instance.Shake(0.5f, 1f);
		Vector3 pose = cam.localPosition;
		List<float> offsets = new List<float>();
		for (int i = 0; i < 20; i++)
		{
			EngineHost.Step(0.05f);
			offsets.Add((cam.localPosition - pose).magnitude);
		}
		Assert.All(offsets.Take(9), o => Assert.True(o > 0f && o <= 0.5f));
		Assert.True(offsets.Skip(5).Take(4).Max() <= 0.25f + 1e-4f);
		Assert.Equal(offsets[18], offsets[19]);
		Assert.Same(Player.transform, cam.parent);
		Assert.False(cam.GetComponent<SmoothFollow>().enabled);
	}
}
