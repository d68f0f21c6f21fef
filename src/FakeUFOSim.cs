/*
 * Player craft moved only by Rigidbody forces: W, S, A and D push at four thruster points, Space
 * lifts it and burns Burnables below, and Autostabilize levels its tilt. Soft limits pull it back
 * into the play box even after death. Once it is dead or out of gameplay, input is ignored, and a
 * win keeps pushing it up with the beam on.
 */
using UnityEngine;

public class FakeUFOSim : MonoBehaviour {
	public const float BURN_RANGE = 3f;
	public const float STABILIZE_MULT = 0.4f;
	
	public Transform[] thrusters;
	private ParticleSystem[] thrusterParticles;
	public ParticleSystem burnParticles;
	
	private Rigidbody rigidB;
	
    /// <summary>
    /// Set in Awake and read by RealUFOScript, so that script's beam needs this Awake to have run
    /// first.
    /// </summary>
    public static LayerMask LAYER_BURNABLE;
	
	private bool bDead;
	private float hp;
	
	void Awake() {
		hp = 100f;
		
		bDead = false;
		rigidB = GetComponent<Rigidbody>();
		
		LAYER_BURNABLE = LayerMask.GetMask("Burnables");
		
		thrusterParticles = new ParticleSystem[thrusters.Length];
		// Each thruster needs a ParticleSystem among its children, inactive ones included, and the
		// first one found is used.
		for(int i=0;i<thrusters.Length;i++)
			thrusterParticles[i] = thrusters[i].GetComponentsInChildren<ParticleSystem>(true)[0];
	}
	
	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// Any scale above 0.5 pauses, and pausing also halts FixedUpdate and with it all
			// forces.
			if(Time.timeScale > 0.5f) Time.timeScale = 0;
			else Time.timeScale = 1;
		}
	}
	
	void FixedUpdate()
    {    
		// Outside a limit the pull grows with distance: at x = 25 the force on x is -25; height
		// has only a ceiling, so y = 23 gives -3.
		Vector3 totalF = Vector3.zero;
		
		// Z-limit
		if(Mathf.Abs(transform.position.z) > 10) totalF.z = -transform.position.z;
		
		// X-limit
		if(Mathf.Abs(transform.position.x) > 20) totalF.x = -transform.position.x;
		
		// Y-limit
		if(transform.position.y > 20) totalF.y = 20-transform.position.y;
		
		rigidB.AddForce(totalF);
		
		if(bDead || !GameManager.inGameplay) {
			if(GameManager.gameState == GameManager.GameState.Win) {
				rigidB.AddForceAtPosition(transform.rotation*Vector3.up*4, transform.position);
				burnParticles.enableEmission = true;
				
				Autostabilize();
			}
			return;
		}
		
		// Cleared every step so thruster flames show only while their key is held.
		foreach(ParticleSystem part in thrusterParticles) part.enableEmission = false;
		
		if(Input.GetKey(KeyCode.W)) Thrust(1);
		if(Input.GetKey(KeyCode.S)) Thrust(0);
		
		if(Input.GetKey(KeyCode.A)) Thrust(2);
		if(Input.GetKey(KeyCode.D)) Thrust(3);
		
		if(Input.GetKey(KeyCode.Space)) {
			rigidB.AddForceAtPosition(transform.rotation*Vector3.up*5, transform.position);
			Burn();
			burnParticles.enableEmission = true;
		} else burnParticles.enableEmission = false;
		
		Autostabilize();
	}
	
	void Thrust(int thrNum) {
		rigidB.AddForceAtPosition(thrusters[thrNum].rotation*Vector3.up*1, thrusters[thrNum].position);		
		thrusterParticles[thrNum].enableEmission = true;
	}
	
	void Burn() {
		// Hits every Burnable within 3 units along the craft's local down, not only the nearest.
		var burnList = Physics.RaycastAll(transform.position, transform.rotation*Vector3.down, BURN_RANGE, LAYER_BURNABLE);
		foreach(var rayHit in burnList) {
			var burn = rayHit.collider.GetComponent<Burnable>();
			if(burn!=null)
				burn.Burn(true);
		}
	}
	
	public void Die() {
		if(bDead) return;
		
		bDead = true;
		MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer r in rends) r.material.color = Color.red;
	}
	
	public void Win() {
		MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer r in rends) r.material.color = Color.green;
	}

	/// <summary>
	/// Levels pairs 0/1 and 2/3 with opposite forces sized by their height gap: thruster 0 at y 1.2
	/// and thruster 1 at 1.0 give 0.08 up at 1 and down at 0, and five times that on a win.
	/// </summary>
	void Autostabilize() {		
		float mult = STABILIZE_MULT;
		if(GameManager.gameState == GameManager.GameState.Win) mult *= 5;
		
		float force = thrusters[0].transform.position.y - thrusters[1].transform.position.y;
		rigidB.AddForceAtPosition(transform.rotation*Vector3.up*force*mult, thrusters[1].transform.position);
		rigidB.AddForceAtPosition(transform.rotation*Vector3.down*force*mult, thrusters[0].transform.position);
		
		force = thrusters[2].transform.position.y - thrusters[3].transform.position.y;
		rigidB.AddForceAtPosition(transform.rotation*Vector3.up*force*mult, thrusters[3].transform.position);
		rigidB.AddForceAtPosition(transform.rotation*Vector3.down*force*mult, thrusters[2].transform.position);
	}
	
	void OnCollisionEnter(Collision coll) {
		if(coll.gameObject.GetComponent<Burnable>())
			coll.gameObject.GetComponent<Burnable>().Burn(true);
	}
	void OnCollisionStay(Collision coll) {
		if(!GameManager.inGameplay) return;
		
		print(coll.relativeVelocity.magnitude);
		if(coll.relativeVelocity.magnitude > 2f) {
		}
	}
}
