/*
 * Burning it once fails the round through GameManager.Fail, without rescaling its children.
 */
using UnityEngine;

public class DoomBurnable : Burnable {
	public override void Burn(bool bPlayer) {
		if(bBurnt) return;
		bBurnt=true;
		
		GameManager.Fail();
	}
}
