/*
 * Scripted UFO that travels from waypoint to waypoint, accelerating from rest on each leg, and
 * applies each waypoint's beam action on arrival. While the beam emits, it burns the Burnable
 * directly below on every physics step.
 */
using UnityEngine;

public class RealUFOScript : MonoBehaviour {
	public ParticleSystem burnParticles;
	
	public RealUFOWaypoint[] waypoints;
	private int currentWaypoint;
	
	public float accel;
	public float maxSpeed;
	private float speed;
	
	void Awake() {
		currentWaypoint = 0;
		speed = 0;
	}
	
	void Update() {
		if(currentWaypoint < waypoints.Length) {
			var tgtWaypnt = waypoints[currentWaypoint];
			var dPos = tgtWaypnt.transform.position - transform.position;
			
			if(speed < maxSpeed) {
				speed += accel*Time.deltaTime;
				if(speed > maxSpeed) speed = maxSpeed;
			}
			
			// Snaps when this frame's step would overshoot: at speed 4 and deltaTime 0.02 the step
			// is 0.08, so a waypoint 0.05 away counts as reached.
			if(dPos.magnitude < speed*Time.deltaTime) {
				transform.position = tgtWaypnt.transform.position;
				
				if(waypoints[currentWaypoint].beamAction == RealUFOWaypoint.BeamAction.Start)
					burnParticles.enableEmission = true;
				else if(waypoints[currentWaypoint].beamAction == RealUFOWaypoint.BeamAction.Stop)
					burnParticles.enableEmission = false;
				
				currentWaypoint++;
				speed = 0;
			} else transform.position += dPos.normalized * speed * Time.deltaTime;
		}
	}
	
	void FixedUpdate() {
		if(burnParticles.enableEmission) Burn();
	}
	
	void Burn() {
		RaycastHit rayHit;
		// Takes only the nearest hit straight down within 1000 units, unlike the player's beam.
		if(Physics.Raycast(transform.position, Vector3.down, out rayHit, 1000, FakeUFOSim.LAYER_BURNABLE)) {
			var burn = rayHit.collider.GetComponent<Burnable>();
			if(burn!=null)
				burn.Burn(false);
		}
	}
	
}
