using System.Collections;
using UnityEngine;

/// <summary>
/// Values shared by the scripts and across scenes, and the bounce that opens a window.
/// </summary>
public class CommonItem {

	public static Vector3 screenSize;	//画面の縦横(ワールド)
	public static float catStartPosY;	//猫が出てくる位置
	public static int nowScore;	//次のシーンへ渡すスコア
	public static int rankSeniKbn;
	// HttpRequestManager asks for the links only while this is still empty.
	public static string tweetURL = string.Empty;

	//ウインドをスケール0から開く
	public static void openWin(GameObject win){
		win.SetActive (true);
		win.transform.localScale = new Vector2 (0, 0);

		Hashtable args = new Hashtable();
		args.Add ("x", 1);
		args.Add ("y", 1);
		args.Add ("time", 0.5f);
		args.Add ("easeType", iTween.EaseType.easeOutBounce);
		iTween.ScaleTo(win, args);
	}
}
