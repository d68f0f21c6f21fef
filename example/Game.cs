// The start: builds in code the scene that the scripts expect and plays the steps given to it.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// With no arguments only the usage is printed and no scene is loaded; each argument is keys joined
/// by '+', a colon and a frame count, so "W+Space:5" holds W and Space for five frames and ":60"
/// holds nothing for sixty.
/// </summary>
public static class Game {
	public static void Main(string[] args) {
		if(args.Length == 0) System.Console.WriteLine("usage: KEYS:FRAMES ..., keys W A S D Space Escape; e.g. W+Space:5 :60");
		else Load();
		foreach(var arg in args) {
			var step = arg.Split(':');
			// Key names must match the KeyCode names exactly, or Enum.Parse throws.
			var keys = step[0].Split('+', System.StringSplitOptions.RemoveEmptyEntries).Select(System.Enum.Parse<KeyCode>).ToArray();
			for(int i = 0; i < int.Parse(step[1]); i++) Host.Frame(keys);
			var player = Object.FindObjectsOfType<FakeUFOSim>()[0];
			// A stalk is a child of a Burnable; a height scale of 2.9 or more counts as burnt,
			// just under the 3 that the tests require.
			var stalks = Object.FindObjectsOfType<Burnable>().SelectMany(b => b.transform.Cast<Transform>()).ToList();
			var ufo = Object.FindObjectsOfType<RealUFOScript>()[0];
			System.Console.WriteLine($"{arg} {GameManager.gameState} player {player.transform.position} {player.GetComponent<Renderer>().material.color} wheat burnt "
				+ $"{stalks.Count(s => s.localScale.y >= 2.9f)}/{stalks.Count} ufo {ufo.transform.position} beam {ufo.burnParticles.enableEmission} cam "
				+ $"{Object.FindObjectsOfType<FollowCam>()[0].transform.position} timeScale {Time.timeScale}");
		}
	}

	public static void Load() => Host.Load(() => {
		// Reset on each load because Time is static and keeps its value from an earlier run.
		Time.timeScale = 1;
		var body = Make<Rigidbody>(null, new Vector3(0, 2, 0));
		body.mass = 0.3f;
		body.drag = 1;
		var saucer = body.transform;
		saucer.gameObject.AddComponent<Collider>().size = new Vector3(2, 0.5f, 2);
		saucer.gameObject.AddComponent<MeshRenderer>();
		var player = saucer.gameObject.AddComponent<FakeUFOSim>();
		// Thrusters in front, behind, right and left.
		player.thrusters = new[] { new Vector3(0, 0, 1), new Vector3(0, 0, -1), new Vector3(1, 0, 0), new Vector3(-1, 0, 0) }
			.Select(p => Make<ParticleSystem>(saucer, p).transform).ToArray();
		player.burnParticles = Make<ParticleSystem>(saucer, Vector3.down);

		// The wheat template is a 1×1×1 Burnable with two stalks 0.5 apart; Host.Prefab takes it
		// and its stalks out of the object list, so FindObjectsOfType no longer sees them.
		var wheat = Place<Burnable>(Vector3.zero, 1).gameObject;
		Make<MeshRenderer>(wheat.transform, new Vector3(-0.25f, 0, 0));
		Make<MeshRenderer>(wheat.transform, new Vector3(0.25f, 0, 0));
		Host.Prefab(wheat);
		var manager = Make<GameManager>(null, Vector3.zero);
		manager.fieldWidth = 3;
		manager.fieldHeight = 8;
		manager.burnablePrefab = wheat;
		manager.player = player;

		Place<WinBurnable>(Vector3.zero, 1);
		Place<WinBurnable>(new Vector3(0, 0, -1), 1);
		// Place centres the collider on the position, so this 6-tall box spans y from -1 to 5.
		Place<DoomBurnable>(new Vector3(-5, 2, 0), 6);

		var ufo = Make<RealUFOScript>(null, new Vector3(2, 3, -6));
		ufo.burnParticles = Make<ParticleSystem>(ufo.transform, Vector3.zero);
		ufo.accel = 2;
		ufo.maxSpeed = 3;
		var actions = new[] { RealUFOWaypoint.BeamAction.Start, RealUFOWaypoint.BeamAction.None, RealUFOWaypoint.BeamAction.Stop };
		// Waypoints sit at x 2, y 3 and z -2, 0 and 2, paired with Start, None and Stop in that
		// order.
		ufo.waypoints = actions.Select((action, i) => {
			var waypoint = Make<MeshRenderer>(null, new Vector3(2, 3, 2 * i - 2)).gameObject.AddComponent<RealUFOWaypoint>();
			waypoint.beamAction = action;
			return waypoint;
		}).ToArray();

		// The camera target rides on the saucer and starts at world (0, 5, -6), two units ahead of
		// the camera in z.
		var mount = new GameObject().transform;
		mount.SetParent(saucer);
		mount.localPosition = new Vector3(0, 3, -6);
		Make<FollowCam>(null, new Vector3(0, 5, -8)).target = mount;
	});

	static T Make<T>(Transform parent, Vector3 position) where T : Component, new() {
		var g = new GameObject();
		g.transform.SetParent(parent);
		g.transform.localPosition = position;
		return g.AddComponent<T>();
	}

	static T Place<T>(Vector3 position, float height) where T : Burnable, new() {
		var burnable = Make<T>(null, position);
		burnable.gameObject.layer = LayerMask.NameToLayer("Burnables");
		burnable.gameObject.AddComponent<Collider>().size = new Vector3(1, height, 1);
		return burnable;
	}
}
