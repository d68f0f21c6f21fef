/*
 * Builds the wheat field, holds global game state, sways unburnt wheat, and turns DoomBurnable and
 * WinBurnable burns into a loss or a win. Fail and Score rely on the singleton set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	public enum GameState { Preamble, Gameplay, Win, Lose }
	public static GameState gameState;
	
	public int fieldWidth;
	public int fieldHeight;
	
	public GameObject burnablePrefab;
	public FakeUFOSim player;
	
	private static GameManager singleton;
	
	private static int remainingWinObjectives=0;
	
	// Wheat
	private static List<Transform> wheat;
	private float wheatPhase;
	
	public static bool inGameplay {
		get { 
			return gameState == GameState.Gameplay;
		}
	}

	void Awake() {
		gameState = GameState.Gameplay;
		
		wheat = new List<Transform>();
		
		var rot = Quaternion.Euler(90,0,0);
		
		for(int i=0;i<fieldWidth;i++)
		for(int j=0;j<fieldHeight;j++) {
			// Mirrored columns: fieldWidth 3 and fieldHeight 4 put x at ±1 to ±3 and z from -2 to
			// 1, leaving x = 0 empty.
			Instantiate(burnablePrefab, new Vector3(i+1, 0, j-fieldHeight/2), rot);
			Instantiate(burnablePrefab, new Vector3(-i-1, 0, j-fieldHeight/2), rot);
		}
		
		foreach(var burn in FindObjectsOfType<Burnable>()) {
			var tr = burn.transform;
			if(tr.childCount > 0) {
				for(int i=0;i<tr.childCount;i++)
					wheat.Add(tr.GetChild(i));
			}
		}
		
		remainingWinObjectives = FindObjectsOfType<WinBurnable>().Length;
		
		singleton = this;
	}
	
	public void Update() {
		// Sine Wheat!
		wheatPhase += Time.deltaTime*2;
		// Wraps at 10, the period of the sine below, so the sway stays continuous.
		if(wheatPhase>10) wheatPhase -= 10;
		
		// Burnable.Burn sets y to 3, which the check below treats as burnt.
		foreach(var w in wheat) {
			if(w.localScale.y >= 2.9f) continue; // skip if it's burnt
			
			float t = Mathf.Sin((wheatPhase+w.position.z) * Mathf.PI / 5);
			// Squared and scaled, t stays in 0 to 0.2, stretching height as depth shrinks.
			t = t*t*0.2f;
			
			
			w.localScale = new Vector3(1, 1+t, 1-t);
		}
	}
	
	public static void Fail() {
		if(gameState != GameState.Gameplay) return;
		singleton.player.Die();
		gameState = GameState.Lose;
	}
	
	public static void Score() {
		if(gameState != GameState.Gameplay) return;
		
		remainingWinObjectives--;
		if(remainingWinObjectives<=0) {
			gameState = GameState.Win;
			singleton.player.Win();
		}
	}
}
