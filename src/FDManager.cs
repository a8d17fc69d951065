/*
 * A black full-screen Image fades between two alphas over half a second: sceneFade goes from black
 * to clear, and nextScene goes to black and then loads the scene named by the enum value, title or
 * instshow. Every call goes through get, so one instance and its Image serve all fades. fade sets
 * the ends and restarts the clock, Update moves the alpha each frame, and the callback runs once,
 * when the time is up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades a full-screen black image in and out between scenes. Made on first use and kept across scenes.
/// </summary>
public class FDManager : MonoBehaviour {

	public enum sceneid { title, instshow }

	private const float fadeTime = 0.5f;
	private static FDManager instance;

	private Image fadeImage;
	private float fromAlpha;
	private float toAlpha;
	/// <summary>
	/// Starting at fadeTime keeps Update idle until the first fade is asked for.
	/// </summary>
	private float elapsed = fadeTime;
	private Action onEnd;

	//暗い状態から元に戻す
	public static void sceneFade(Action callback = null){
		get ().fade (1, 0, callback);
	}

	//暗くしてからシーン遷移
	public static void nextScene(sceneid id){
		get ().fade (0, 1, () => SceneManager.LoadScene (id.ToString ()));
	}

	private static FDManager get(){
		if (instance == null) {
			GameObject obj = new GameObject ("FDManager");
			DontDestroyOnLoad (obj);
			Image image = obj.AddComponent<Image> ();
			instance = obj.AddComponent<FDManager> ();
			instance.fadeImage = image;
		}
		return instance;
	}

	private void fade(float from, float to, Action callback){
		fromAlpha = from;
		toAlpha = to;
		onEnd = callback;
		elapsed = 0;
		fadeImage.color = new Color (0, 0, 0, from);
	}

	void Update () {
		if (elapsed >= fadeTime) {
			return;
		}
		elapsed += Time.deltaTime;
		fadeImage.color = new Color (0, 0, 0, fromAlpha + (toAlpha - fromAlpha) * Math.Min (elapsed / fadeTime, 1));
		if (elapsed >= fadeTime && onEnd != null) {
			onEnd ();
		}
	}
}
