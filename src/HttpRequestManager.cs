/*
 * Fetches remote data when its scene starts: a banner image with its app link, and the store links
 * for the share text. Each request is a coroutine that waits in CheckTimeOut until the request
 * completes or times out, and it skips on error. The banner image is requested only after the
 * banner address reply succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System;

public class HttpRequestManager : MonoBehaviour {

	public GameObject imageObj;
	/// <summary>
	/// Filled from the second field of the banner reply and shared through the static.
	/// </summary>
	public static string appURL = string.Empty;
	// The game's server; the requests are built from this address.
	public string serverURL = "https://appserver.example/";

	private string bannerURL = string.Empty;
	private string os_id = "1";
	private string app_id = "42";

	private float timeoutsec = 5f;

	// Use this for initialization
	void Start () {
		RectTransform rt = GameObject.Find("Canvas").GetComponent<RectTransform>();

		// In either scene, the banner is requested only when the canvas height exceeds 1080.
		if (SceneManager.GetActiveScene().name == "Result") {
			if (rt.sizeDelta.y > 1080) {
				StartCoroutine(HttpGetBannerURL(serverURL + "getBannerURL.php?osid=" + os_id + "&aid=" + app_id));	
			}
		} else {
			if (rt.sizeDelta.y > 1080) {
				StartCoroutine(HttpGetBannerURL(serverURL + "getBannerURL.php?osid=" + os_id + "&aid=" + app_id));	
			}
		}
		//ツイートURLを取る
		if (CommonItem.tweetURL == string.Empty) {
			// Requested only while CommonItem.tweetURL is still empty, so once it is filled the
			// links are not appended again.
			StartCoroutine (HttpGetTweetURL (serverURL + "getTweetURL.php?osid=" + os_id + "&aid=" + app_id));
		}

	}

	private IEnumerator HttpGetBannerURL(string url)
	{
		WWW www = new WWW(url);
		yield return StartCoroutine (CheckTimeOut (www, timeoutsec));

		if (www.error != null) {
			Debug.Log("バナーURL取得失敗");
		} else if (www.isDone) {
			// The reply is two fields split at '|', image address then app address; for a reply of
			// "a|b", bannerURL is a and appURL is b.
			string[] wwwText = www.text.Split("|"[0]);
			bannerURL = wwwText[0];
			appURL = wwwText[1];

			//取れてたらバナー画像のリクエストをかける。
			if( bannerURL != string.Empty && appURL != string.Empty){
				StartCoroutine(HttpGetBannerImg(bannerURL));
			}
		}
	}
	private IEnumerator HttpGetBannerImg(string url)
	{
		WWW www = new WWW (url);
		yield return StartCoroutine (CheckTimeOut (www, timeoutsec));

		if (www.error != null) {
			Debug.Log ("バナー画像取得失敗");
		} else if (www.isDone) {
			Image bannerIMG = GameObject.Find ("bannerIMG").GetComponent<Image> ();
			// Pivot at the bottom-left; opaque white leaves the downloaded colours unchanged.
			bannerIMG.sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), Vector2.zero);
			bannerIMG.color = new Color (1f, 1f, 1f, 1f);
		}
	}

	private IEnumerator HttpGetTweetURL(string url)
	{
		WWW www = new WWW(url);
		yield return StartCoroutine (CheckTimeOut (www, timeoutsec));

		if (www.error != null) {
			Debug.Log("TweetURL取得失敗");
		} else if (www.isDone) {
			string[] wwwText = www.text.Split("|"[0]);
			// "NON" marks a platform with no link; each link that is present adds its own line.
			if (wwwText [0] != "NON") {
				CommonItem.tweetURL += Environment.NewLine;
				CommonItem.tweetURL += "ios：" + wwwText [0];
			}
			if (wwwText [1] != "NON") {
				CommonItem.tweetURL += Environment.NewLine;
				CommonItem.tweetURL += "Android：" + wwwText [1];
			}
		}
	}

	/*
	 * 
	 * タイムアウトをチェックするコルーチン 
	 * 
	 */
	IEnumerator CheckTimeOut ( WWW www, float timeout )
	{
		// タイムアウトチェック 
		float requestTime = Time.time;

		// Polls once a frame; after timeout seconds of Time.time it gives up, leaving isDone
		// false, so the caller's success branch is skipped.
		while ( !www.isDone ) {
			if ( ( Time.time - requestTime ) < timeout ) {
				yield return null;
			} else {
				Debug.Log ( "TimeOut" );
				break;
			}
		}
		yield return null;
	}
}
