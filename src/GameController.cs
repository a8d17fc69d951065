/*
 * Runs the cat-stacking round: after the scene fade it shows the instructions, starts play on a
 * tap, spawns cats and obstacle sweets, lets the player drag and rotate the current cat, and leads
 * to the result scene when the round ends. Control passes through shared static flags. gameStart
 * sets nextCatFlg, Update answers with makeCat, and the spawn tween's callback makeCatAfter
 * enables dragging. Releasing the touch turns on physics, and Player sets nextCatFlg again once
 * the cat settles. On every third point makeSweets runs instead, and the cat waits until the
 * dropped sweets report swtStopFlg.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class GameController : MonoBehaviour {

	/// <summary>
	/// Instructions window; sceneStart opens it and the first tap shrinks it away before play
	/// begins.
	/// </summary>
	public GameObject setumei;
	/// <summary>
	/// Pause window; stopTap grows it from zero scale and tapReturn shrinks it back to zero.
	/// </summary>
	public GameObject stopWin;
	/// <summary>
	/// These two buttons are shown only once the pause window has finished opening, and are hidden
	/// as soon as it starts closing.
	/// </summary>
	public GameObject titleBtn;
	public GameObject returnBtn;

	public GameObject mCamera;
	public GameObject[] catPrefab;		//猫のプレハブ
	public GameObject[] jyamaPrefab;		//オヤツ邪魔オブジェクトのプレハブ
	public GameObject nekoDispPart;		//猫を出すときのパーティクル

	private GameObject nowCat;		//今動かす猫
	/// <summary>
	/// Player component of nowCat; catMove reads its drag limits and the release sets its
	/// chkSleeping.
	/// </summary>
	private Player nowCatScript;

	/// <summary>
	/// Set once the end sequence starts, so Update, stopTap and the pause buttons stop reacting.
	/// </summary>
	private bool noLoopFlg;
	/// <summary>
	/// Blocks input while a window animates or a scene change is under way; tapOK, gameStart and
	/// the pause-window callbacks clear it.
	/// </summary>
	private bool noTapFlg;

	/// <summary>
	/// True from the end of a cat's spawn tween until the finger lifts; only then can the cat be
	/// dragged or rotated.
	/// </summary>
	public static bool catOperationFlg;
	/// <summary>
	/// True while paused; Update does nothing until afterCloseStopWin clears it.
	/// </summary>
	public static bool stopFlg;
	public static bool gameStartFlg;
	/// <summary>
	/// Raised by gameStart and by Player once a cat settles; Update consumes it on the next frame
	/// to award a point and spawn what comes next.
	/// </summary>
	public static bool nextCatFlg;
	/// <summary>
	/// Set by Player when a cat drops below the screen or touches the ground.
	/// </summary>
	public static bool gameEndFlg;
	public static bool noStopFlg;	//猫が出てる最中のストップタップの抑止

	public GameObject end;
	public Text score;

	public Image rotaBtnL;		//回転ボタン
	public Image rotaBtnR;		//回転ボタン

	public Sprite rotaBtnOffL;		//回転ボタン
	public Sprite rotaBtnOnL;		//回転ボタン
	public Sprite rotaBtnOffR;		//回転ボタン
	public Sprite rotaBtnOnR;		//回転ボタン

	/// <summary>
	/// rotaLRKbn is +1 for the left button and -1 for the right, and it multiplies the 90 degrees
	/// per second turn; rotaSECnt counts rotating frames to pace the sound.
	/// </summary>
	private bool rotaFlg;
	private int rotaLRKbn;
	private int rotaSECnt;

//オヤツ関係
	private float baseStartPosX;
	/// <summary>
	/// World x of the base's left and right edges and of its one-third and two-thirds points, used
	/// to spread the sweets.
	/// </summary>
	private float baseEndPosX;
	private float base3on1PosX;
	private float base3on2PosX;

	/// <summary>
	/// True from makeSweets until every dropped sweet reports it has stopped; Update then spawns
	/// the cat.
	/// </summary>
	private bool sweetDropChkFlg;
	/// <summary>
	/// Holds 0, 1 or 2, meaning one, two or three sweets; swtScript2 and swtScript3 are refreshed
	/// only when that many are dropped.
	/// </summary>
	private int sweetDropCnt;	//乗せる数
	private Sweets swtScript1;
	private Sweets swtScript2;
	private Sweets swtScript3;

	/// <summary>
	/// A release counts only for a touch that began while the cat was controllable.
	/// </summary>
	private bool tapStartFlg;
	private bool firstCatFlg;//最初の猫は邪魔オヤツの処理を通さないフラグ


	// Use this for initialization
	void Start () {
		// Statics outlive the scene, so each round resets them here.
		gameStartFlg = false;
		// Input stays blocked until tapOK runs, one second after the instructions open.
		noTapFlg = true;
		stopFlg = false;
		noLoopFlg = false;
		catOperationFlg = false;
		rotaFlg = false;
		tapStartFlg = false;
		nextCatFlg = false;
		firstCatFlg = true;

		sweetDropChkFlg = false;

		gameEndFlg = false;
		noStopFlg = false;

		//baseの左端、右端の計算
		SpriteRenderer spriteRenderer = GameObject.Find("base").GetComponent<SpriteRenderer> ();
		// The base is centred on x=0. For a sprite 6 units wide at xScale 1, the edges are -3 and
		// 3 and the thirds are -1 and 1. These values rely on SetScale.xScale already being set;
		// at its default of zero all four are 0.
		baseStartPosX = -spriteRenderer.sprite.bounds.size.x * SetScale.xScale / 2;
		baseEndPosX = baseStartPosX + spriteRenderer.sprite.bounds.size.x * SetScale.xScale;
		base3on1PosX = baseStartPosX + spriteRenderer.sprite.bounds.size.x * SetScale.xScale / 3;
		base3on2PosX = baseStartPosX +  spriteRenderer.sprite.bounds.size.x * SetScale.xScale / 3 * 2;

		//フェードで暗い状態から元に戻す
		FDManager.sceneFade (sceneStart);
		//フェードが終わりゲーム開始
		SoundManager.Instance.PlayBGM(1);
	}
		
	/// <summary>
	/// Fade-completion callback: it opens the instructions and lets taps through only after a
	/// one-second delay.
	/// </summary>
	private void sceneStart(){
		CommonItem.openWin (setumei);
		Invoke ("tapOK", 1);
	}

	private void tapOK(){
		//遊び方を読むまでタップを抑止
		noTapFlg = false;
	}

	// Update is called once per frame
	void Update () {
		//ゲームの最後にループから抜けるための制御
		if(noLoopFlg || noTapFlg || stopFlg){
			// Nothing below runs while paused, while input is blocked, or after the end sequence
			// starts.
			return;
		}

		//ゲームの終了
		if (gameEndFlg) {
			// Set first so this block runs once; the early return above then keeps Update idle
			// while the banner drops in.
			noLoopFlg = true;
			SoundManager.Instance.PlaySE(2);
			SoundManager.Instance.StopBGM();

			//バナーを出して終了
			Invoke("endSEPlay",0.5f);

			// Moves the end banner to local (0,0) with a bounce over two seconds, then afterEnd
			// stores the score.
			Hashtable args = new Hashtable();
			args.Add ("x", 0);
			args.Add ("y", 0);
			args.Add ("time", 2f);
			args.Add ("easeType", iTween.EaseType.easeOutBounce);
			args.Add ("oncomplete", "afterEnd"); 
			args.Add ("oncompletetarget", gameObject);
			args.Add ("isLocal", true);
			iTween.MoveTo(end, args);

			return;
		}

		//ゲーム開始タップの処理
		if (!gameStartFlg) {
			// The first release of a touch after tapOK closes the instructions. noTapFlg stays set
			// until gameStart, so no cat appears during the closing animation.
			if (GodTouches.GodTouch.GetPhase () == GodTouches.GodPhase.Ended) {
					//説明をスケール変更で閉じる
					SoundManager.Instance.PlaySE(0);
					noTapFlg = true;
					
					Hashtable args = new Hashtable ();
					args.Add ("x", 0);
					args.Add ("y", 0);
					args.Add ("time", 0.3f);
					args.Add ("easeType", iTween.EaseType.easeInBack);
					args.Add ("oncomplete", "afterGo"); 
					args.Add ("oncompletetarget", gameObject);
					iTween.ScaleTo (setumei, args);

				return;
			}
		}

		//オヤツドロップ待ち
		if(sweetDropChkFlg){
			// sweetDropCnt follows makeSweets: 2 means three sweets, 1 means two and anything else
			// means one. The cat spawns only when each dropped sweet has set swtStopFlg.
			bool endFlg = false;
			switch(sweetDropCnt){
			case 2://３個
				//３つ止まったか？
				if(swtScript1.swtStopFlg == true && swtScript2.swtStopFlg == true && swtScript3.swtStopFlg == true){
					endFlg=true;
				}
				break;

			case 1://２個
				//２つ止まったか？
				if(swtScript1.swtStopFlg == true && swtScript2.swtStopFlg == true ){
					endFlg=true;
				}
				break;
			default://１個
				//１つ止まったか？
				if(swtScript1.swtStopFlg == true){
					endFlg=true;
				}
				break;
			}
			if(endFlg){
				sweetDropChkFlg = false;
				makeCat();
			}
		
		}

		//次の猫の出現タイミング判定
		if(nextCatFlg){
			// Cleared at once, so one settled cat yields exactly one point and one spawn.
			nextCatFlg=false;
			//最初の猫ならスコアは増えない。
			if(! firstCatFlg){
				//スコアの加算
				int catScore = int.Parse( score.text);
				catScore++;
				score.text = catScore.ToString();

				//シングル猫、邪魔オヤツの判定をする。
				if(catScore % 3 == 0){
					makeSweets();
				}else{
					makeCat();
				}
			}else{
				// The first cat scores nothing and never brings sweets.
				firstCatFlg=false;
				makeCat();
			}
		}

		//乗っている猫の操作
		if (catOperationFlg) {
			// Turns at 90 degrees per second around the world z axis, positive for the left button
			// and negative for the right, and keeps turning while the button is held.
			if (rotaFlg) {
				//回転ボタン
				nowCat.transform.Rotate (new Vector3 (0, 0, 90 * rotaLRKbn) * Time.deltaTime, Space.World);

				//回転の音は10フレームおき
				if (rotaSECnt % 10 == 0) {
					SoundManager.Instance.PlaySE(4);
				}
				rotaSECnt++;
			}

			//UI ボタンを押した時だけ未検知
			if (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId)) {
				return;
			}

			//猫の左右にずらす
			if (GodTouches.GodTouch.GetPhase () == GodTouches.GodPhase.Began && gameStartFlg) {
				tapStartFlg = true;
				catMove ();
			} else if (GodTouches.GodTouch.GetPhase () == GodTouches.GodPhase.Moved && gameStartFlg  && tapStartFlg) {
				catMove ();
			} else if (GodTouches.GodTouch.GetPhase () == GodTouches.GodPhase.Ended && tapStartFlg) {
				// Clearing this first stops further drags and rotate-button presses for this cat.
				catOperationFlg = false;
				Rigidbody2D rb = nowCat.GetComponent<Rigidbody2D> ();
				rb.isKinematic = false;
				// Player's FixedUpdate waits for this before checking whether the body sleeps.
				nowCatScript.chkSleeping = true;
				tapStartFlg = false;
			}
		}
	}

	/// <summary>
	/// Only x follows the finger, and y stays at the spawn height. With leftMaxPosX at -2.5, a
	/// touch at world x -3 places the cat at -2.5.
	/// </summary>
	private void catMove(){
		Vector3 pos = nowCat.transform.position;
		pos.x = Camera.main.ScreenToWorldPoint(GodTouches.GodTouch.GetPosition()).x;

		//画面からはみ出さないように,行き過ぎなら戻す
		if(pos.x < nowCatScript.leftMaxPosX){
			pos.x = nowCatScript.leftMaxPosX;
		}else if(pos.x > nowCatScript.rightMaxPosX){
			pos.x = nowCatScript.rightMaxPosX;
		}
		nowCat.transform.position = pos;
	}

	/// <summary>
	/// Works only while a cat is controllable; the button shows its pressed sprite and rotation
	/// starts on the next Update.
	/// </summary>
	public void startRotaTap(int lrKbn){	//0左　1右
		//タップ中
		if (catOperationFlg) {
			if (lrKbn == 0) {
				rotaBtnL.sprite = rotaBtnOnL;
				rotaLRKbn = 1;
			} else {
				rotaBtnR.sprite = rotaBtnOnR;
				rotaLRKbn = -1;
			}
			rotaFlg = true;
			rotaSECnt = 0;
		}
	}

	public void releaseRotaBtn(int lrKbn){	//0左　1右
		// A turn still going when the cat was dropped stops too.
		if (catOperationFlg || rotaFlg) {
			rotaFlg = false;
			if (lrKbn == 0) {
				rotaBtnL.sprite = rotaBtnOffL;
			} else {
				rotaBtnR.sprite = rotaBtnOffR;
			}
		}
	}

	private void endSEPlay(){
		SoundManager.Instance.PlaySE(3);
	}

	/// <summary>
	/// Stores the final score for the next scene and waits three seconds before the scene change.
	/// </summary>
	private void afterEnd(){
		CommonItem.nowScore = int.Parse(score.text);
		CommonItem.rankSeniKbn=0;
		Invoke ("NextScene", 3);
	}

	private void NextScene(){
		FDManager.nextScene (FDManager.sceneid.instshow);
	}

	//スケール変更で説明が消えた後、カウントスタート
	private void afterGo(){
		// One second after the instructions shrink away, gameStart enables play.
		Invoke ("gameStart", 1);
	}

	//最初の猫の出現
	private void gameStart(){
		//猫の操作可能にする
		noTapFlg=false;
		// noStopFlg stays set until the first cat's spawn tween ends, so pausing is refused during
		// the spawn.
		gameStartFlg=true;
		noStopFlg=true;

		// Update sees this on the next frame and spawns the first cat.
		nextCatFlg=true;
	}

	private void makeCat(){

		//ランダムな猫を出す
		int kind = UnityEngine.Random.Range(0,6);
		// Spawn height is relative to the camera, so cats appear higher as the camera climbs.
		nowCat = Instantiate(catPrefab[kind], new Vector3(0, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);

		// Tweens the cat to the shared xScale and then calls makeCatAfter; the cat cannot be
		// dragged during this half-second tween.
		Hashtable args = new Hashtable ();
		args.Add ("x", SetScale.xScale);
		args.Add ("y", SetScale.xScale);
		args.Add ("time", 0.5f);
		args.Add ("easeType", iTween.EaseType.easeOutBounce);
		args.Add ("oncomplete", "makeCatAfter"); 
		args.Add ("oncompletetarget", gameObject);
		iTween.ScaleTo (nowCat, args);

		// Player.Start, which sets the drag limits, runs before this tween ends and control
		// begins.
		nowCatScript = nowCat.GetComponent<Player>();

		Instantiate (nekoDispPart, new Vector3(0, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
		SoundManager.Instance.PlaySE(5);
	}

	//猫の出現終了、ストップ可能にする
	private void makeCatAfter(){
		// Pausing becomes possible again only now, at the same moment as dragging.
		noStopFlg=false;
		catOperationFlg=true;
	}
	//邪魔オヤツの出現
	private void makeSweets(){

		//乗せる数
		sweetDropCnt = UnityEngine.Random.Range(0,3);	//0,1,2
		//落とすオヤツの種類
		int swtKind = 5;

		//落とすプレハブの設定
		switch (sweetDropCnt) {
		// One sweet anywhere over the base. swtKind 5 limits jyamaPrefab indices to 0 through 4.
		case 0:	//オヤツ１個
			//オヤツの出現場所
			float xPos = UnityEngine.Random.Range(baseStartPosX, baseEndPosX);

			//オヤツ
			int jrand = UnityEngine.Random.Range(0,swtKind);
			GameObject sw1 = Instantiate (jyamaPrefab [jrand], new Vector3 (xPos, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			swtScript1 = sw1.GetComponent<Sweets> ();

			//傾きランダム
			float ra = UnityEngine.Random.Range(0f,360f);
			sw1.transform.Rotate (new Vector3 (0, 0, ra));

			//オヤツを落とすパーティクル
			Instantiate (nekoDispPart, new Vector3(xPos, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);

			//オヤツの到着待ちフラグ, 到着後、猫が出る
			sweetDropChkFlg = true;
			break;

		case 1://オヤツ２個
			// Two sweets: the first lands in the left half of the base, and the second lands
			// between 1.2 scaled sweet widths to its right and the base's right edge. With the
			// base from -3 to 3, a first sweet at -2 with a scaled width of 1 puts the second
			// between -0.8 and 3.
			float xPos1 = UnityEngine.Random.Range(baseStartPosX, 0);
			//オヤツ1
			int jrand1 = UnityEngine.Random.Range(0,swtKind);
			GameObject sw11 = Instantiate (jyamaPrefab [jrand1], new Vector3 (xPos1, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			swtScript1 = sw11.GetComponent<Sweets> ();
			// The width comes from the sprite's own bounds times xScale, because Sweets.Start has
			// not yet applied its scale.
			SpriteRenderer spriteRenderer1 = sw11.GetComponent<SpriteRenderer>();

			float xPos2 = UnityEngine.Random.Range(xPos1 + spriteRenderer1.sprite.bounds.size.x * SetScale.xScale * 1.2f, baseEndPosX);
			//オヤツ２
			int jrand2 = UnityEngine.Random.Range(0,swtKind);
			GameObject sw12 = Instantiate (jyamaPrefab [jrand2], new Vector3 (xPos2, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			swtScript2 = sw12.GetComponent<Sweets> ();

			//傾きランダム
			float ra1 = UnityEngine.Random.Range(0f,360f);
			sw11.transform.Rotate (new Vector3 (0, 0, ra1));
			float ra2 = UnityEngine.Random.Range(0f,360f);
			sw12.transform.Rotate (new Vector3 (0, 0, ra2));

			Instantiate (nekoDispPart, new Vector3(xPos1, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			Instantiate (nekoDispPart, new Vector3(xPos2, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);

			sweetDropChkFlg = true;
			break;

		default:
			// Three sweets: the first goes in the left third of the base. The second goes from 1.2
			// widths past the first up to the two-thirds point, and the third from 1.2 widths past
			// the second up to the right edge.
			float xxPos1 = UnityEngine.Random.Range(baseStartPosX, base3on1PosX);
			int jjrand1 = UnityEngine.Random.Range(0,swtKind);
			GameObject sw21 = Instantiate (jyamaPrefab [jjrand1], new Vector3 (xxPos1, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			swtScript1 = sw21.GetComponent<Sweets> ();
			SpriteRenderer spriteRenderer11 = sw21.GetComponent<SpriteRenderer>();

			float xxPos2 = UnityEngine.Random.Range(xxPos1 + spriteRenderer11.sprite.bounds.size.x * SetScale.xScale * 1.2f, base3on2PosX);
			int jjrand2 = UnityEngine.Random.Range(0,swtKind);
			GameObject sw22 = Instantiate (jyamaPrefab [jjrand2], new Vector3 (xxPos2, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			swtScript2 = sw22.GetComponent<Sweets> ();
			SpriteRenderer spriteRenderer12 = sw22.GetComponent<SpriteRenderer>();

			float xxPos3 = UnityEngine.Random.Range(xxPos2 + spriteRenderer12.sprite.bounds.size.x * SetScale.xScale * 1.2f, baseEndPosX);
			int jjrand3 = UnityEngine.Random.Range(0,swtKind);
			GameObject sw23 = Instantiate (jyamaPrefab [jjrand3], new Vector3 (xxPos3, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			// swtScript3 is set only in this branch, and Update reads it only when sweetDropCnt is
			// 2.
			swtScript3 = sw23.GetComponent<Sweets> ();

			float rra1 = UnityEngine.Random.Range(0f,360f);
			sw21.transform.Rotate (new Vector3 (0, 0, rra1));
			float rra2 = UnityEngine.Random.Range(0f,360f);
			sw22.transform.Rotate (new Vector3 (0, 0, rra2));
			float rra3 = UnityEngine.Random.Range(0f,360f);
			sw23.transform.Rotate (new Vector3 (0, 0, rra3));

			Instantiate (nekoDispPart, new Vector3(xxPos1, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			Instantiate (nekoDispPart, new Vector3(xxPos2, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);
			Instantiate (nekoDispPart, new Vector3(xxPos3, mCamera.transform.position.y + CommonItem.catStartPosY, 0), Quaternion.identity);

			sweetDropChkFlg = true;
			break;
		}
		SoundManager.Instance.PlaySE(5);

	}

	/// <summary>
	/// Refused before play, after the end, while a window is animating, while already paused, and
	/// during a spawn (noStopFlg).
	/// </summary>
	public void stopTap(){
		//ゲーム開始前と終了後とタップ表示中にストップタップを抑止
		if(noTapFlg || ! gameStartFlg || noLoopFlg || stopFlg || noStopFlg){
			return;
		}

		// noTapFlg blocks tapReturn and tapGoTitle until afterOpenStopWin, so the window cannot be
		// closed while it is still opening.
		noTapFlg=true;
		stopFlg=true;
		//時間を止める
		Pauser.Pause();

		SoundManager.Instance.PlaySE(0);
		stopWin.SetActive (true);
		// Starts from zero scale, so the tween below grows the window to full size.
		stopWin.GetComponent<Transform> ().localScale = new Vector2 (0, 0);

		//ストップ用のウインドを出す
		Hashtable args = new Hashtable();
		args.Add ("x", 1);
		args.Add ("y", 1);
		args.Add ("time", 0.5f);
		args.Add ("easeType", iTween.EaseType.easeOutBounce);
		args.Add ("oncomplete", "afterOpenStopWin"); 
		args.Add ("oncompletetarget", gameObject);
		iTween.ScaleTo(stopWin, args);
	}

	/// <summary>
	/// Buttons appear and taps are accepted only after the window is fully open.
	/// </summary>
	private void afterOpenStopWin(){
		titleBtn.SetActive (true);
		returnBtn.SetActive (true);
		noTapFlg = false;
	}

	//タイトルへ戻る
	public void tapGoTitle(){
		//制御中は抑止
		if(noTapFlg || noLoopFlg){
			return;
		}

		// Set before the scene change, so a second tap cannot call nextScene again.
		noTapFlg=true;
		SoundManager.Instance.PlaySE(0);
		//フェードからシーン遷移
		FDManager.nextScene (FDManager.sceneid.title);
	}

	/// <summary>
	/// Hides the buttons at once; play resumes only in afterCloseStopWin, once the window has
	/// shrunk to zero.
	/// </summary>
	public void tapReturn(){
		if(noTapFlg || noLoopFlg){
			return;
		}

		noTapFlg=true;

		SoundManager.Instance.PlaySE(0);
		//ウインドを閉じてまた動き出す。
		Hashtable args = new Hashtable();
		args.Add ("x", 0);
		args.Add ("y", 0);
		args.Add ("time", 0.3f);
		args.Add ("easeType", iTween.EaseType.easeInBack);
		args.Add ("oncomplete", "afterCloseStopWin"); 
		args.Add ("oncompletetarget", gameObject);
		iTween.ScaleTo(stopWin, args);
		titleBtn.SetActive (false);
		returnBtn.SetActive (false);
	}

	private void afterCloseStopWin(){
		// noTapFlg is cleared here as well, so input returns together with motion.
		Pauser.Resume();
		stopFlg = false;
		noTapFlg = false;
	}
}
