/*
 * Burns once, stretching each child to scale (1,3,0.2), which the wheat sway treats as burnt.
 */
using UnityEngine;

public class Burnable : MonoBehaviour {
	
	protected bool bBurnt = false;
	
	public virtual void Burn(bool bPlayer) {
		if(bBurnt) return;
		
		foreach(Transform child in transform) child.localScale = new Vector3(1,3,0.2f);
		bBurnt = true;
	}
}
