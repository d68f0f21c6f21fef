/*
 * Waypoint marker with a beam action; its renderer is destroyed on Awake.
 */
using UnityEngine;

public class RealUFOWaypoint : MonoBehaviour
{
	public enum BeamAction { Start, Stop, None }
	public BeamAction beamAction;
	
	void Awake() {
		Destroy(GetComponent<Renderer>());
	}
}
