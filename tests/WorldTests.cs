/*
 * Drives the game scene through a test host and checks path generation, obstacle spacing and
 * placement, outdoor stretches, world curving, breaking and resetting obstacles, pooled effects
 * and the camera. Every test starts GameScene with NoTutorial, then advances time with TestHost
 * waits or steps. Objects are read through EngineHost.AllObjects and filtered with Under by their
 * parent. Drive plays the run on its own, swiping at corners and laying ghost potions, and stores
 * the corner it last swiped in the static lastCorner, which one test reads. Objects made with
 * Place sit at the root, outside those parents.
 */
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
	/// <summary>
	/// Extra argument to every TestHost.Start here: a tab-separated name, type and value.
	/// </summary>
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
	/// The objects that are on directly under the named parent (Tiles, Obstacles or Items).
	/// </summary>
	static List<GameObject> Under(string parent)
	{
		// Only direct children active in the hierarchy count, so pooled objects that are switched
		// off are left out.
		return EngineHost.AllObjects.Where(go => go.activeInHierarchy && go.transform.parent != null
			&& go.transform.parent.gameObject.name == parent).ToList();
	}

	/// <summary>
	/// A prefab placed ahead of the player, facing its way, as the path generator places them.
	/// </summary>
	static GameObject Place(GameObject prefab, float ahead, float y = 0f)
	{
		Transform p = Player.transform;
		// Placed copies have no parent, so Under never lists them; y lifts them above the player's
		// position.
		return (GameObject)UnityEngine.Object.Instantiate(prefab, p.position + p.forward * ahead + Vector3.up * y, p.rotation);
	}

	/// <summary>
	/// The corner tile the last Drive swiped at.
	/// </summary>
	static string lastCorner;

	/// <summary>
	/// Plays on for up to the given seconds: in a corner's turn area it swipes the corner's way
	/// (left at a fork); a ghost potion laid ahead every 4 s lets it run through every obstacle.
	/// </summary>
	static void Drive(float seconds, Func<bool> until = null)
	{
		// end and nextGhost are absolute Time.time values, not durations from this call.
		float end = Time.time + seconds;
		// The first potion therefore comes on the first pass with Time.time at or past 6, then
		// every 4 s after.
		float nextGhost = 6f;
		// A corner stays inside the 0.5 to 6 window for several frames; remembering its position
		// keeps it from being swiped again.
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
				// ahead is the xz distance along the player's forward, and the next expression is
				// the sideways distance. Facing +z at (0, 0, 76), a corner at (0, 0, 80) gives
				// ahead 4 and side 0, so it qualifies.
				float ahead = to.x * p.forward.x + to.z * p.forward.z;
				// The tile name with "(Clone)" removed must be found inside this space-separated
				// list.
				return "PathTileLeft PathTileRight PathTileChoice".Contains(tile.name.Replace("(Clone)", ""))
					&& ahead > 0.5f && ahead < 6f && Mathf.Abs(to.x * p.forward.z - to.z * p.forward.x) < 2f && tile.transform.position != handled;
			});
			if (corner != null)
			{
				handled = corner.transform.position;
				lastCorner = corner.name;
				// Only PathTileRight swipes right; left corners and forks (PathTileChoice) swipe
				// left.
				TestHost.Run("swipe " + (corner.name.StartsWith("PathTileRight") ? "right" : "left"));
			}
			else
			{
				// Time moves on by one 30 Hz frame only on passes that sent no swipe.
				TestHost.Step(1f / 30f);
			}
		}
		// Every Drive ends by checking that the player survived, so callers rely on the potions to
		// pass obstacles.
		Assert.False(Player.IsPlayerCrashed());
	}

	static bool Near(float a, float b)
	{
		return Mathf.Abs(a - b) < 0.01f;
	}

	/// <summary>
	/// Whether the object stands on the row z = 80 past the first corner.
	/// </summary>
	static bool OnRow(GameObject go)
	{
		// The x test leaves out the corner tile itself, which stands at x = 0 on that row.
		return Near(go.transform.position.z, 80f) && !Near(go.transform.position.x, 0f);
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

	static ParticleEmitter Legacy(GameObject effect)
	{
		return effect.transform.Find("Legacy").GetComponent<ParticleEmitter>();
	}

	static string Shader(Material material)
	{
		return material.shader.name;
	}

	static void World(string shader, float light1, float light2)
	{
		Assert.Equal(shader, Shader(Path.curvableMaterials[0]));
		Assert.Equal(light1, Path.worldLight1.intensity);
		Assert.Equal(light2, Path.worldLight2.intensity);
	}

	[Fact]
	public void TheNextSectionSpawnsAtTheLastVisibleTileAndPassedTilesAndObstaclesAreReused()
	{
		TestHost.Start("GameScene", NoTutorial);
		// side is +1 when a right corner is on, so the row runs toward +x, and -1 otherwise.
		float side = On("PathTileRight(Clone)") ? 1f : -1f;
		// The six tiles at z = 10 to 60, strictly between the start and the corner.
		List<GameObject> first = Under("Tiles").Where(t => t.transform.position.z > 5f && t.transform.position.z < 65f).ToList();
		Assert.Equal(6, first.Count);
		TestHost.Run("wait 7");
		// Seven seconds in, no tile stands on the row yet.
		Assert.DoesNotContain(Under("Tiles"), OnRow);

		Drive(3f);
		List<GameObject> row = Under("Tiles").Where(OnRow).ToList();
		for (int i = 1; i <= 4; i++)
		{
			// Row tiles sit every 10 units past the corner: x = 10, 20, 30 and 40, times side.
			Assert.Contains(row, t => Near(t.transform.position.x, side * 10f * i));
		}
		// The passed first-stretch tiles must be off or moved, and at least one of them now serves
		// in the row.
		Assert.DoesNotContain(first, t => t.activeInHierarchy && t.transform.position.z < 65f);
		Assert.Contains(first, row.Contains);
		// A decal on a row tile lies either more than 1.89 off z = 80 or at height 3.95.
		Assert.Contains(EngineHost.AllObjects, d => d.name.StartsWith("Decal") && d.activeInHierarchy && row.Contains(d.transform.parent.gameObject)
			&& (Mathf.Abs(d.transform.position.z - 80f) > 1.89f || Near(d.transform.position.y, 3.95f)));
		Assert.Contains(Under("Items"), i => Mathf.Abs(i.transform.position.z - 80f) < 1.1f);

		// The obstacle nearest x = 0 is tracked. The drive stops once the player is 21 units past
		// it along the row, and by then it must be off or moved.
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
		List<Vector2> gaps = new List<Vector2>();
		Drive(100f, () =>
		{
			// ObstacleE doors are left out. An obstacle counts as placed on this pass when it is
			// new or has moved since the last pass.
			List<GameObject> now = Under("Obstacles").Where(o => !o.name.StartsWith("ObstacleE")).ToList();
			List<GameObject> placed = now.Where(o => !seen.ContainsKey(o) || seen[o] != o.transform.position).ToList();
			seen = now.ToDictionary(o => o, o => o.transform.position);
			Vector3 f = placed.Count > 0 ? placed[0].transform.forward : Vector3.zero;
			// Positions are projected onto the first placed obstacle's forward and sorted.
			// Neighbouring differences are stored with the current time.
			List<float> along = placed.Select(o => o.transform.position.x * f.x + o.transform.position.z * f.z).OrderBy(a => a).ToList();
			for (int i = 1; i < along.Count; i++)
			{
				gaps.Add(new Vector2(Time.time, along[i] - along[i - 1]));
			}
			return false;
		});

		// At least one gap must come from the first 25 s, so the fixed bounds are exercised.
		Assert.Contains(gaps, g => g.x < 25f);
		foreach (Vector2 gap in gaps)
		{
			float elapsed = gap.x - 0.1f;
			// Before 25 s the gap must lie between 12 and 27; after that both bounds fall
			// linearly. At elapsed 25: min = 12.806 - 0.0323 × 25.1 ≈ 11.995 and max = 27.484 -
			// 0.0194 × 25 = 26.999. Near 100 s they are about 9.58 and 25.55.
			float min = elapsed < 25f ? 12f : -0.0323f * gap.x + 12.806f;
			float max = elapsed < 25f ? 27f : -0.0194f * elapsed + 27.484f;
			Assert.InRange(gap.y, min - 0.05f, max + 0.05f);
		}
		// At least one gap below 12 shows the minimum did narrow.
		Assert.Contains(gaps, g => g.y < 12f);
	}

	[Fact]
	public void NoItemIsPlacedWhereAnObstacleBlocksItsLane()
	{
		foreach (bool blocked in new[] { false, true })
		{
			TestHost.Start("GameScene", NoTutorial);
			float side = On("PathTileRight(Clone)") ? 1f : -1f;
			// Copies of obstacles[5] every 0.9 units along the row, from x = 6 to just under 200,
			// turned 90° to lie across it. They are root objects, so Under("Obstacles") does not
			// see them.
			for (float x = 6f; blocked && x < 200f; x += 0.9f)
			{
				UnityEngine.Object.Instantiate(Path.obstacles[5], new Vector3(side * x, 0f, 80f), Quaternion.Euler(0f, 90f, 0f));
			}
			TestHost.Run("wait 8.2");
			// Items must appear only when the row is left open.
			Assert.Equal(!blocked, Under("Items").Any());
		}
	}

	[Fact]
	public void AnOutdoorStretchBringsItsPropsDoorsLightsAndANewAtlasAfterwards()
	{
		TestHost.Start("GameScene", NoTutorial);
		// Stops as soon as the tile ending the outdoor stretch is on.
		Drive(150f, () => On("PathTileOutdoorsEnd(Clone)"));
		List<GameObject> tiles = Under("Tiles").Where(t => t.name == "PathTileOutdoors(Clone)").ToList();
		Assert.InRange(tiles.Count, 12, 17);
		foreach (GameObject tile in tiles)
		{
			Transform props = tile.transform.Find("OutdoorsPropsTile(Clone)");
			int placed = props.childCount;
			// Each outdoor tile carries one or two props, and a second TryInstantiateProps adds
			// none.
			Assert.InRange(placed, 1, 2);
			props.GetComponent<PropsOutdoorsManager>().TryInstantiateProps();
			Assert.Equal(placed, props.childCount);
		}
		List<GameObject> doors = Under("Obstacles").Where(o => o.name.StartsWith("ObstacleE"))
			.OrderBy(o => (o.transform.position - Player.transform.position).magnitude).ToList();
		// The two ObstacleE doors, nearer first: the nearer shows its wall and the farther does
		// not.
		Assert.Equal(2, doors.Count);
		Assert.True(doors[0].transform.Find("Wall").gameObject.activeSelf);
		Assert.False(doors[1].transform.Find("Wall").gameObject.activeSelf);
		Assert.Equal(0.45f, Path.worldLight1.intensity);

		// A _QOffset.y of 10 comes with the curved shader, lights of 0.55 and 0.35, and the first
		// atlas still in place.
		Drive(10f, () => EngineHost.MaterialVector(Path.curvableMaterials[0], "_QOffset").y == 10f);
		World("Custom/Curved", 0.55f, 0.35f);
		Assert.Equal("WorldAtlas0", Path.curvableMaterials[4].mainTexture.name);
		// After the stretch the world returns to Mobile/Diffuse with lower lights and swaps to
		// WorldAtlas1.
		Drive(30f, () => Shader(Path.curvableMaterials[0]) != "Custom/Curved");
		World("Mobile/Diffuse", 0.45f, 0.25f);
		Assert.Equal("WorldAtlas1", Path.curvableMaterials[4].mainTexture.name);
	}

	[Fact]
	public void ALongStraightStretchCurvesTheWorldAtItsCornerAndAShortOneStraightensIt()
	{
		TestHost.Start("GameScene", NoTutorial);
		// The expected strings below hold eight shaders: five for curvableMaterials and one each
		// for the other three lists, in this order.
		Material[] all = Path.curvableMaterials.Concat(Path.curvableParticleAddMaterials)
			.Concat(Path.curvableParticleMultMaterials).Concat(Path.curvableUnlitMaterials).ToArray();
		string before = Shader(all[0]);
		Drive(150f, () =>
		{
			// Fires on the pass where the shader flips from diffuse to curved with _QOffset.y of
			// 0, so an outdoor switch (y = 10) is not counted. It is also skipped when the last
			// corner swiped was a fork.
			bool curved = before == "Mobile/Diffuse" && Shader(all[0]) == "Custom/Curved" && EngineHost.MaterialVector(all[0], "_QOffset").y == 0f
				&& !lastCorner.Contains("Choice");
			before = Shader(all[0]);
			return curved;
		});
		// The curve's x offset is checked without its sign.
		Assert.Equal(20f, Mathf.Abs(EngineHost.MaterialVector(all[0], "_QOffset").x));
		Assert.Equal("Custom/Curved Custom/Curved Custom/Curved Custom/Curved Custom/Curved Custom/CurvedParticleAdd "
			+ "Custom/CurvedParticleMult Custom/CurvedUnlit", string.Join(" ", all.Select(Shader)));

		// The next flip away from curved must put all eight materials back on mobile shaders.
		Drive(60f, () => Shader(all[0]) != "Custom/Curved");
		Assert.Equal("Mobile/Diffuse Mobile/Diffuse Mobile/Diffuse Mobile/Diffuse Mobile/Diffuse Mobile/Particles/Additive "
			+ "Mobile/Particles/Multiply Unlit/Texture", string.Join(" ", all.Select(Shader)));
	}

	[Fact]
	public void ResetPathStartsTheStraightFirstStretchAgain()
	{
		TestHost.Start("GameScene", NoTutorial);
		Drive(150f, () => Path.curvableMaterials[4].mainTexture.name != "WorldAtlas0");
		TestHost.Run("wait 6.5");
		// Crashes the player by laying an obstacle 2 ahead every 0.3 s until the crash registers.
		while (!Player.IsPlayerCrashed())
		{
			Place(Path.obstacles[5], 2f);
			TestHost.Run("wait 0.3");
		}
		TestHost.Run("wait 8");

		TestHost.Run("send Player ResetGame", "wait 0.1");
		List<GameObject> tiles = Under("Tiles");
		// ResetGame must rebuild nine tiles at z = 0, 10 … 80, clear obstacles and items, and
		// restore WorldAtlas0 and diffuse shaders.
		Assert.Equal(9, tiles.Count);
		for (int i = 0; i < 9; i++)
		{
			Assert.Contains(tiles, t => t.transform.position == new Vector3(0f, 0f, 10f * i));
		}
		Assert.Empty(Under("Obstacles"));
		Assert.Empty(Under("Items"));
		Assert.Equal("WorldAtlas0", Path.curvableMaterials[4].mainTexture.name);
		Assert.Equal("Mobile/Diffuse", Shader(Path.curvableMaterials[0]));

		// A crash just past a tile border pushes the player back over it; the next run still
		// leaves its first tile behind.
		TestHost.Run("wait 6");
		// Waits until z modulo 10 is between 5.3 and 6.5; for example, z = 45.8 gives 5.8.
		while (Player.transform.position.z % 10f is < 5.3f or > 6.5f)
		{
			TestHost.Run("wait 0.02");
		}
		GameObject wall = Place(Path.obstacles[5], 0.6f);
		TestHost.Run("wait 2", "send Player SkipResurrect", "wait 3");
		// The wall is switched off after the run ends, so it cannot block the next run.
		wall.SetActive(false);
		TestHost.Run("send Player ResetGame", "wait 7.5");
		Assert.DoesNotContain(Under("Tiles"), t => t.transform.position == Vector3.zero);
	}

	[Fact]
	public void BreakableObstaclesPlayTheirDestroyClipDropTheirColliderAndComeBackWholeOnReuse()
	{
		TestHost.Start("GameScene", NoTutorial);
		string[] doorClips = { "DestroyLeft", "DestroyCenter", "DestroyRight" };
		// Obstacles 2, 3 and 4 are tried in lane 0 only; 9, 10 and 11 in lanes -1, 0 and 1.
		foreach (int index in new[] { 2, 3, 4, 9, 10, 11 })
		{
			for (int lane = index < 9 ? 0 : -1; lane <= (index < 9 ? 0 : 1); lane++)
			{
				GameObject obstacle = Place(Path.obstacles[index], 20f);
				TestHost.Run("wait 0.1");
				Transform broken = obstacle.transform.Find("Destroyed");
				// The clip plays on the Destroyed child when there is one, otherwise on the
				// obstacle itself.
				Animation clips = (broken ?? obstacle.transform).GetComponent<Animation>();
				// Obstacle 3 plays HitAttack, the others below 9 play Destroy, and doors play one
				// clip per lane. Lane -1 gives doorClips[0], DestroyLeft.
				string clip = index == 3 ? "HitAttack" : index < 9 ? "Destroy" : doorClips[lane + 1];
				obstacle.GetComponent<ObstacleManager>().DestroyStart(lane);
				Assert.False(obstacle.GetComponent<Collider>().enabled);
				// With a Destroyed child, breaking shows it and hides Static.
				Assert.True(broken == null || broken.gameObject.activeSelf && !obstacle.transform.Find("Static").gameObject.activeSelf);
				TestHost.Run("wait 0.1");
				Assert.True(clips.IsPlaying(clip));

				// Off and on again, then ResetObstacle, must bring back the collider and either
				// Static or a stopped clip.
				obstacle.SetActive(false);
				obstacle.SetActive(true);
				obstacle.GetComponent<ObstacleManager>().ResetObstacle();
				Assert.True(obstacle.GetComponent<Collider>().enabled);
				Assert.True(broken == null ? !clips.isPlaying : !broken.gameObject.activeSelf && obstacle.transform.Find("Static").gameObject.activeSelf);
				// A second break after reset has played out within 0.4 s.
				obstacle.GetComponent<ObstacleManager>().DestroyStart(lane);
				TestHost.Run("wait 0.4");
				Assert.False(clips.isPlaying);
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
			// At placement the mesh yaw is still 0; it is turned once 0.1 s has passed.
			Assert.Equal(0f, mesh.eulerAngles.y);
			TestHost.Run("wait 0.1");
			obstacle.SetActive(false);
			for (int i = 0; i < 3; i++)
			{
				float angle = mesh.eulerAngles.y;
				Assert.NotEqual(0f, angle);
				// Each ResetObstacle must give a different yaw from the one before.
				obstacle.GetComponent<ObstacleManager>().ResetObstacle();
				Assert.NotEqual(angle, mesh.eulerAngles.y);
			}
		}
		GameObject cowboy = Place(Path.obstacles[1], 20f);
		TestHost.Run("wait 0.1");
		cowboy.SetActive(false);
		float turn = cowboy.transform.Find("Mesh2").eulerAngles.y;
		// eulerAngles reports 0 to 360, so this accepts turns from -19 to 18 degrees; a turn of
		// -10 reads as 350.
		Assert.True(turn <= 18.001f || turn >= 340.999f, "Mesh2 " + turn);
	}

	[Fact]
	public void CorkboardsShiftTheirUvsHalfTheTimeAndColouredDoorsByTheirRowOnce()
	{
		TestHost.Start("GameScene", NoTutorial);
		List<float> shifts = new List<float>();
		for (int i = 0; i < 15; i++)
		{
			// For i below 12 this alternates obstacles 7 and 8; i = 12, 13 and 14 place doors 9,
			// 10 and 11.
			GameObject obstacle = Place(Path.obstacles[i < 12 ? 7 + i % 2 : i - 3], 20f);
			TestHost.Run("wait 0.1");
			obstacle.SetActive(false);
			obstacle.SetActive(true);
			// The reset runs on an obstacle that was already started, so a shift applied twice
			// would show in the values.
			obstacle.GetComponent<ObstacleManager>().ResetObstacle();
			TestHost.Run("wait 0.1");
			obstacle.SetActive(false);
			Transform mesh = obstacle.transform.Find("Corkboard") ?? obstacle.transform.Find("Static/Door");
			Vector2[] uv = mesh.GetComponent<MeshFilter>().mesh.uv;
			// The UV span stays exactly one, whatever the shift.
			Assert.Equal(1f, uv[3].y - uv[0].y, 4);
			shifts.Add(uv[0].y);
		}
		// Corkboards show either 0 or -0.292, and both must turn up in the 12 placements.
		Assert.All(shifts.Take(12), s => Assert.True(s == 0f || Near(s, -0.292f), "corkboard " + s));
		Assert.Contains(shifts.Take(12), s => s < 0f);
		Assert.Contains(shifts.Take(12), s => s == 0f);
		// Doors 9, 10 and 11 land on rows 0, -0.185 and -0.37.
		Assert.Equal(new Vector3(0f, -0.185f, -0.37f), new Vector3(shifts[12], shifts[13], shifts[14]));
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

		// Breaking start switches the world at once: curved shader, lights of 0.55 and 0.35,
		// _QOffset.y of 10.
		start.DestroyStart(0);
		World("Custom/Curved", 0.55f, 0.35f);
		Assert.Equal(10f, EngineHost.MaterialVector(Path.curvableMaterials[0], "_QOffset").y);
		// plain, never given SetOutdoors, changes nothing. end switches back to diffuse, and a
		// second switch from start is ignored.
		plain.DestroyStart(0);
		plain.ForceShaderChange();
		World("Custom/Curved", 0.55f, 0.35f);
		end.ForceShaderChange();
		World("Mobile/Diffuse", 0.45f, 0.25f);
		start.DestroyStart(0);
		start.ForceShaderChange();
		World("Mobile/Diffuse", 0.45f, 0.25f);

		// After ResetObstacle and SetOutdoors(true), start switches again.
		start.ResetObstacle();
		start.SetOutdoors(true);
		start.ForceShaderChange();
		World("Custom/Curved", 0.55f, 0.35f);
		// ResetObstacle after SetOutdoors(false) brings end's wall back, and breaking it then
		// leaves the world curved.
		end.SetOutdoors(false);
		end.ResetObstacle();
		Assert.True(end.wallMesh.activeSelf);
		end.DestroyStart(0);
		World("Custom/Curved", 0.55f, 0.35f);
	}

	[Fact]
	public void PlayFxReusesADeadPooledEffectAndMakesANewOneWhileTheOldLives()
	{
		TestHost.Start("GameScene", NoTutorial);
		TestHost.Run("wait 2");
		FXManager fx = FXManager.Instance;
		Func<List<GameObject>> jumps = () => EngineHost.AllObjects.Where(go => go.name == "EndJumpFX(Clone)").ToList();
		// Clones already in the pool after 2 s; each later count is measured against it.
		int pooled = jumps().Count;
		fx.PlayFX(fx.endJump, new Vector3(1f, 0f, 0f));
		TestHost.Run("wait 0.2");
		fx.PlayFX(fx.endJump, new Vector3(2f, 0f, 0f));
		// The first effect is still alive 0.2 s later, so the second needs a new clone.
		Assert.Equal(pooled + 2, jumps().Count);
		TestHost.Run("wait 0.4");
		// At 0.6 s the first is off while the second, 0.4 s old, still runs; at 0.8 s both are
		// off.
		Assert.Equal(new Vector3(2f, 0f, 0f), jumps().Single(go => go.activeInHierarchy).transform.position);
		TestHost.Run("wait 0.2");
		Assert.DoesNotContain(jumps(), go => go.activeInHierarchy);

		fx.PlayFX(fx.endJump, new Vector3(3f, 0f, 0f), Player.transform);
		// With a dead clone to hand, no new one is made: the reused one moves to (3, 0, 0) under
		// the given parent.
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
		GameObject shot = Newest("ShotgunFX");
		fx.StopShotgunFX();
		Assert.False(shot.activeInHierarchy);

		fx.slashKatana.SetActive(false);
		Mesh mesh = fx.slashKatana.GetComponent<MeshFilter>().mesh;
		fx.PlaySlashFX();
		Assert.True(fx.slashKatana.activeInHierarchy);
		// Every 0.1 s the slash moves a quarter down its atlas and stops at -0.75. Alpha falls as
		// 1 - i/3, held at 0 or above: 1, 0.667, 0.333, 0, 0.
		float[] rows = { 0f, -0.25f, -0.5f, -0.75f, -0.75f };
		for (int i = 0; i < rows.Length; i++)
		{
			Assert.Equal(rows[i], mesh.uv[0].y, 4);
			Assert.Equal(rows[i] + 1f, mesh.uv[2].y, 4);
			Assert.Equal(Mathf.Max(0f, 1f - i / 3f), fx.slashFadeMaterial.material.color.a, 3);
			TestHost.Step(0.1f);
		}

		// A second slash before the first has stepped starts the rows again, one step at a time.
		fx.PlaySlashFX();
		TestHost.Step(0.05f);
		fx.PlaySlashFX();
		TestHost.Step(0.1f);
		// Only one 0.1 s step has run since the restart, so the slash is on its second row.
		Assert.Equal(-0.25f, mesh.uv[0].y, 4);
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
		ParticleEmitter emitter = Legacy(ghost);
		Assert.Equal(0, EngineHost.EmittedBursts(emitter));
		TestHost.Run("wait 0.9");
		// The ghost's legacy emitter bursts once within the first 0.9 s. The speed aura emits at
		// 10 until between 0.9 and 1.1 s, then at 0, and is off by 2.1 s.
		Assert.Equal(1, EngineHost.EmittedBursts(emitter));
		Assert.Equal(10f, rate.emissionRate);
		TestHost.Run("wait 0.2");
		Assert.Equal(0f, rate.emissionRate);
		TestHost.Run("wait 1");
		Assert.False(speed.activeInHierarchy);
		fx.PlayFX(fx.speedIncAura, Vector3.zero);
		// Replaying reactivates the same pooled object with its rate restored.
		Assert.True(speed.activeInHierarchy);
		Assert.Equal(10f, rate.emissionRate);

		TestHost.Run("wait 1.8");
		// The ghost aura, played alongside, still emits at 3.9 s, stops by 4.1 s and is off by 5.1
		// s.
		Assert.True(emitter.emit);
		TestHost.Run("wait 0.2");
		Assert.False(emitter.emit);
		TestHost.Run("wait 1");
		Assert.False(ghost.activeInHierarchy);
		fx.PlayFX(fx.ghostAura, Vector3.zero);
		// The replay may use another clone, so the active one is looked up again.
		emitter = Legacy(EngineHost.AllObjects.Single(go => go.name == "GhostAuraFX(Clone)" && go.activeInHierarchy));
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
		// With OnlyDeactivate false this copy destroys itself instead of switching off.
		gone.GetComponent<AutoDestructShuriken>().OnlyDeactivate = false;
		TestHost.Run("wait 0.9");
		Assert.True(kept.activeInHierarchy && gone != null);
		TestHost.Run("wait 0.7");
		// By 1.6 s the pooled crash effect is off but still exists, while the other is destroyed,
		// which Unity's == null reports.
		Assert.True(kept != null && !kept.activeInHierarchy);
		Assert.True(gone == null);

		fx.PlayFX(fx.resurrectAura, Vector3.zero);
		ParticleEmitter held = Legacy(Newest("ResurrectAuraFX"));
		TestHost.Run("wait 0.1");
		// The resurrect aura holds emission back: the maximum is 0 by 0.1 s and the minimum 0 by
		// 0.3 s. Both are back at 5 and 10 by 0.4 s.
		Assert.Equal(0f, held.maxEmission);
		TestHost.Run("wait 0.2");
		Assert.Equal(0f, held.minEmission);
		TestHost.Run("wait 0.1");
		Assert.Equal(new Vector2(5f, 10f), new Vector2(held.minEmission, held.maxEmission));

		fx.PlayFX(fx.itemGoodPickup, Vector3.zero);
		GameObject pickup = Newest("ItemGoodPickupFX");
		TestHost.Run("wait 1.1");
		Assert.False(pickup.activeInHierarchy);
		fx.PlayFX(fx.itemGoodPickup, Vector3.zero);
		Assert.True(pickup.activeInHierarchy);
		ParticleEmitter sparkle = Legacy(pickup);
		GameObject blink = sparkle.gameObject;
		// On the first frame after play the legacy child is off with no burst; one frame later it
		// is on and has burst once.
		TestHost.Step(1f / 30f);
		Assert.False(blink.activeSelf);
		Assert.Equal(0, EngineHost.EmittedBursts(sparkle));
		TestHost.Step(1f / 30f);
		Assert.True(blink.activeSelf);
		Assert.Equal(1, EngineHost.EmittedBursts(sparkle));
	}

	[Fact]
	public void AfterATurnTheCameraFollowsFreelyThenIsParentedAgainAndStopsFollowing()
	{
		TestHost.Start("GameScene", NoTutorial);
		Transform cam = TestHost.Find("Main Camera").transform;
		SmoothFollow follow = cam.GetComponent<SmoothFollow>();
		// forward.z below 0.5 means the player faces more than 60 degrees away from +z.
		Drive(10f, () => Player.transform.forward.z < 0.5f);
		Assert.Null(cam.parent);
		Assert.True(follow.enabled);
		float yaw = Player.transform.eulerAngles.y;
		TestHost.Run("wait 0.2");
		float behind = Mathf.Abs(Mathf.DeltaAngle(cam.eulerAngles.y, yaw));
		// 0.2 s after the turn the camera lags the player's yaw by 10 to 80 degrees, and the lag
		// shrinks by 0.4 s.
		Assert.InRange(behind, 10f, 80f);
		TestHost.Run("wait 0.2");
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(cam.eulerAngles.y, yaw)) < behind);
		TestHost.Run("wait 0.5");
		// It stays free until between 0.9 and 1.1 s, is then parented to the player, and stops
		// following between 1.4 and 1.6 s.
		Assert.Null(cam.parent);
		TestHost.Run("wait 0.2");
		Assert.Same(Player.transform, cam.parent);
		TestHost.Run("wait 0.3");
		Assert.True(follow.enabled);
		TestHost.Run("wait 0.2");
		Assert.False(follow.enabled);
	}

	[Fact]
	public void ACrashForcesTheCameraBackAtOnceAndShakesItAroundItsPose()
	{
		TestHost.Start("GameScene", NoTutorial);
		TestHost.Run("wait 6");
		Transform cam = TestHost.Find("Main Camera").transform;
		// Unparented first, so the crash's return to the player can be seen.
		CameraControl.Instance.UnparentAndFollow();
		Place(Path.obstacles[5], 1.5f);
		TestHost.Run("wait 0.2");
		Assert.True(Player.IsPlayerCrashed());
		Assert.Same(Player.transform, cam.parent);
		// Within 0.2 s the crash has parented the camera to the player and stopped its following.
		Assert.False(cam.GetComponent<SmoothFollow>().enabled);

		CamShake.Instance.Shake(0.5f, 1f);
		Vector3 pose = cam.localPosition;
		List<float> offsets = new List<float>();
		for (int i = 0; i < 20; i++)
		{
			TestHost.Step(0.05f);
			offsets.Add((cam.localPosition - pose).magnitude);
		}
		// Samples run from 0.05 to 1.0 s. The first nine offsets lie above 0 and at most 0.5, and
		// those from 0.3 to 0.45 s are at most 0.25. The last two are equal, so the camera has
		// settled by 0.95 s.
		Assert.All(offsets.Take(9), o => Assert.True(o > 0f && o <= 0.5f));
		Assert.True(offsets.Skip(5).Take(4).Max() <= 0.25f + 1e-4f);
		Assert.Equal(offsets[18], offsets[19]);

		// A shake on top of a shake still ends with the camera back where it rests.
		Vector3 rest = cam.localPosition;
		CamShake.Instance.Shake(0.5f, 1f);
		TestHost.Step(0.05f);
		CamShake.Instance.Shake(0.5f, 1f);
		for (int i = 0; i < 20; i++)
		{
			TestHost.Step(0.05f);
		}
		Assert.Equal(rest, cam.localPosition);
	}
}
