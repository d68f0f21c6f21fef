/*
 * Runs the scene from Game.Load under xUnit: each test drives frames through Play, sometimes moves
 * the saucer or calls Burn directly, then checks positions, stalk scales, colors, emission flags,
 * the game state and Time.timeScale. Stalks are found by their parent's x and z, and one counts as
 * burnt only when its height scale is exactly 3.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameManager;
using static UnityEngine.KeyCode;
using Object = UnityEngine.Object;

// The engine's state is static, so the tests stay in this one class and load the scene afresh.
public class GameTests {
	public GameTests() => Game.Load();

	static void Play(int frames, params KeyCode[] keys) {
		for(int i = 0; i < frames; i++) Host.Frame(keys);
	}

	static T One<T>() => Object.FindObjectsOfType<T>()[0];

	static Transform Player => One<FakeUFOSim>().transform;

	/// <summary>
	/// Single throws unless exactly one Burnable with stalks stands at that x and z; the win and
	/// doom targets have no children and are skipped.
	/// </summary>
	static Transform Stalk(float x, float z) => Object.FindObjectsOfType<Burnable>()
		.Single(b => b.transform.childCount > 0 && b.transform.position.x == x && b.transform.position.z == z).transform.GetChild(0);

	static bool Burnt(float x, float z) => Stalk(x, z).localScale.y == 3;

	[Fact]
	public void FieldIsMirroredAroundTheGap() {
		// Game.Load sets a field of 3 by 8, and the test expects 48 two-stalk burnables from it.
		Assert.Equal(48, Object.FindObjectsOfType<Burnable>().Count(b => b.transform.childCount == 2));
		Assert.False(Burnt(-3, -4) || Burnt(3, 3));
	}

	[Fact]
	public void StalksSwayButBurntOnesStayStretched() {
		Stalk(3, 0).parent.GetComponent<Burnable>().Burn(false);
		Play(20);
		Assert.InRange(Stalk(-3, 0).localScale.y, 1.01f, 1.2f);
		Assert.Equal(new Vector3(1, 3, 0.2f), Stalk(3, 0).localScale);
	}

	[Fact]
	public void ThrustersSteerTheSaucerWhichLevelsAndStaysInBounds() {
		foreach(var (key, x, z) in new[] { (W, 0, 1), (S, 0, -1), (A, -1, 0), (D, 1, 0) }) {
			// Each direction starts from a fresh scene, and the saucer's position projected on the
			// expected direction must pass 0.2.
			Game.Load();
			Play(40, key, Space);
			Assert.True(Player.position.x * x + Player.position.z * z > 0.2f);
		}
		Play(1, A);
		// Thrusters are ordered front, behind, right, left, so pressing A is expected to light
		// only the right one.
		Assert.Equal(new[] { false, false, true, false }, One<FakeUFOSim>().thrusters.Select(t => t.GetComponent<ParticleSystem>().enableEmission));
		Play(300, Space);
		Assert.True((Player.rotation * Vector3.up).y > 0.99f);
		Player.position = new Vector3(25, 25, 15);
		Play(20, Space);
		Assert.True(Player.position.x < 25 && Player.position.y < 25 && Player.position.z < 15);
	}

	[Fact]
	public void BeamLiftsAndBurnsWithinThreeUnits() {
		Player.position = new Vector3(2, 3.6f, 0);
		Play(1, Space);
		Assert.False(Burnt(2, 0));
		Player.position = new Vector3(2, 3.4f, 0);
		Play(10, Space);
		Assert.True(Burnt(2, 0) && Player.position.y > 3.4f);
	}

	[Fact]
	public void LandingBurnsAndStayPrintsTheImpactSpeed() {
		Player.position = new Vector3(2, 2, 0);
		var output = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(output);
		Play(60);
		Console.SetOut(stdout);
		Assert.True(Burnt(2, 0) && float.Parse(output.ToString().Split('\n')[0]) > 0);
	}

	[Fact]
	public void LandingOnBothTargetsWinsEachOnceAndTheWinStands() {
		// One returns the same target both times, so burning one target twice must not win.
		One<WinBurnable>().Burn(true);
		One<WinBurnable>().Burn(true);
		Assert.Equal(GameState.Gameplay, gameState);
		Play(30);
		float y = Player.position.y;
		Play(30);
		One<DoomBurnable>().Burn(true);
		Assert.Equal(GameState.Win, gameState);
		Assert.Equal(Color.green, Player.GetComponent<Renderer>().material.color);
		Assert.True(Player.position.y > y && One<FakeUFOSim>().burnParticles.enableEmission);
	}

	[Fact]
	public void BurningTheBarnLosesForGood() {
		// The barn's box spans y from -1 to 5, so the saucer starts just above it.
		Player.position = new Vector3(-5, 6, 0);
		Play(1, Space);
		Play(5, W);
		foreach(var target in Object.FindObjectsOfType<WinBurnable>()) target.Burn(true);
		Assert.Equal(GameState.Lose, gameState);
		Assert.Equal(Color.red, Player.GetComponent<Renderer>().material.color);
		Assert.False(One<FakeUFOSim>().thrusters[1].GetComponent<ParticleSystem>().enableEmission);
	}

	[Fact]
	public void EscapePausesAndResumes() {
		Play(1, Escape);
		var state = () => (Player.position, One<RealUFOScript>().transform.position, Stalk(-3, 0).localScale);
		var before = state();
		Play(30);
		Assert.Equal(before, state());
		Play(1, Escape);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void ScriptedSaucerBurnsFromStartToStop() {
		var ufo = One<RealUFOScript>().transform;
		// Frames run until the saucer reaches the first waypoint at z -2, capped at 200.
		for(int i = 0; i < 200 && ufo.position.z != -2; i++) Play(1);
		Play(1);
		Assert.InRange(ufo.position.z, -2, -1.999f);
		Play(400);
		Assert.Equal(new Vector3(2, 3, 2), ufo.position);
		Assert.True(Burnt(2, -2) && Burnt(2, 2) && !Burnt(2, -3) && !Burnt(2, 3));
	}

	[Fact]
	public void WaypointMarkersLoseTheirRenderers() {
		Assert.All(Object.FindObjectsOfType<RealUFOWaypoint>(), w => Assert.Null(w.GetComponent<Renderer>()));
	}

	[Fact]
	public void CameraClosesATenthOfTheGapEachStep() {
		var cam = One<FollowCam>();
		float z = cam.transform.position.z, gap = cam.target.position.z - z;
		Play(1);
		// Compares to four decimal places; from the positions set in Game.Load the gap is 2.
		Assert.Equal(z + gap * 0.1f, cam.transform.position.z, 4);
	}
}
