/*
 * Burning it once counts one win objective through GameManager.Score.
 */
using UnityEngine;

public class WinBurnable : Burnable {
	public override void Burn(bool bPlayer) {
		if(bBurnt) return;
		bBurnt=true;
		
		GameManager.Score();
	}
}
