// Stand-in for the iTween add-on, not its code: MoveTo and ScaleTo with the keys the game passes, run on
// the engine stand-in's clock as a component of the object it moves.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInBack, easeOutBounce }

	Hashtable args;
	bool scale;
	Vector3 from, to;
	float elapsed;

	public static void MoveTo(GameObject target, Hashtable args) => start(target, args, false);
	public static void ScaleTo(GameObject target, Hashtable args) => start(target, args, true);

	// An axis that is not given stays; isLocal is the same as world here, as objects have no parents.
	static void start(GameObject target, Hashtable args, bool scale) {
		iTween t = target.AddComponent<iTween>();
		t.args = args;
		t.scale = scale;
		t.from = t.to = scale ? target.transform.localScale : target.transform.position;
		if (args.Contains("x")) t.to.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) t.to.y = Convert.ToSingle(args["y"]);
	}

	void Update() {
		elapsed += Time.deltaTime;
		float p = Math.Min(elapsed / Convert.ToSingle(args["time"]), 1);
		Vector3 v = from + (to - from) * ease((EaseType)args["easeType"], p);
		if (scale) transform.localScale = v;
		else transform.position = v;
		if (p < 1) return;
		Engine.Destroy(this);
		if (args["oncomplete"] is string method) ((GameObject)args["oncompletetarget"] ?? gameObject).SendMessage(method);
	}

	static float ease(EaseType type, float p) {
		switch (type) {
		case EaseType.easeInBack:
			return p * p * (2.70158f * p - 1.70158f);
		case EaseType.easeOutBounce:
			if (p < 1 / 2.75f) return 7.5625f * p * p;
			if (p < 2 / 2.75f) return 7.5625f * (p -= 1.5f / 2.75f) * p + 0.75f;
			if (p < 2.5f / 2.75f) return 7.5625f * (p -= 2.25f / 2.75f) * p + 0.9375f;
			return 7.5625f * (p -= 2.625f / 2.75f) * p + 0.984375f;
		default:
			return p;
		}
	}
}
