/*
 * Camera eases toward its target, closing 10% of the gap each physics step.
 */
using UnityEngine;

public class FollowCam : MonoBehaviour {
	public Transform target;
	
	void FixedUpdate() {
		Vector3 dir = (target.position - transform.position);
		transform.position += dir * 0.1f;
	}
}
