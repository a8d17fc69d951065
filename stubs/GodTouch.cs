// Stand-in for the GodTouch add-on, not its code: the finger's phase and screen position, read from
// the engine stand-in's Input.
using UnityEngine;

namespace GodTouches {
	public enum GodPhase { None, Began, Moved, Stationary, Ended, Canceled }

	public static class GodTouch {
		// The phases after None follow TouchPhase's order.
		public static GodPhase GetPhase() => Input.touchCount == 0 ? GodPhase.None : (GodPhase)(Input.GetTouch(0).phase + 1);
		public static Vector3 GetPosition() => Input.GetTouch(0).position;
	}
}
