using UnityEngine;

/// <summary>
/// Stops and restarts every body of the scene. Tweens and Invoke go on, so windows still move.
/// </summary>
public static class Pauser {

	public static void Pause(){
		setSimulated (false);
	}

	public static void Resume(){
		setSimulated (true);
	}

	private static void setSimulated(bool value){
		foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D> ()) {
			rb.simulated = value;
		}
	}
}
