/*
 * Sets a 60 fps target, fades the loading scene in, and moves to the title scene one second later.
 */
using UnityEngine;

public class LoadScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Application.targetFrameRate = 60;
	}

	void Start () {
		//フェードで暗い状態から元に戻す
		FDManager.sceneFade ();

		//1秒後に遷移
		Invoke ("loadNext", 1f);
	}
	
	private void loadNext(){
		FDManager.nextScene (FDManager.sceneid.title);
	}
}
