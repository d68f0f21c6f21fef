/*
 * Holds a global static level number that starts at 1.
 */
using UnityEngine;

public static class Settings {
	public static int Level = 1;
}
