/*
 * Watches one spawned cat. After GameController releases it, it waits for the body to sleep,
 * freezes it, raises the camera if the stack has grown, then signals for the next cat. It also
 * ends the round when the cat drops below the screen or touches the ground, and it talks to
 * GameController only through static flags.
 */
using System.Collections;
using UnityEngine;

public class Player : MonoBehaviour {

	private Camera _mainCamera;	//メインカメラ
	private GameObject cameraObj;

	private bool noChkFlg;		//結果チェック中断
	private float catYSize;		//画面最下部を猫が超えているかの判定
	private bool dropSEFlg;		//最初の一回だけドロップ音を鳴らす

	//猫の可動域
	public float leftMaxPosX;
	public float rightMaxPosX;

	public bool chkSleeping;

	// Use this for initialization
	void Start () {
		noChkFlg = false;
		dropSEFlg = true;

		//猫の可動域
		leftMaxPosX = -CommonItem.screenSize.x / 2 + GetComponent<SpriteRenderer>().sprite.bounds.size.x * SetScale.xScale /2;
		rightMaxPosX = CommonItem.screenSize.x / 2 - GetComponent<SpriteRenderer>().sprite.bounds.size.x * SetScale.xScale / 2;

		rb = GetComponent<Rigidbody2D> ();

		cameraObj = GameObject.Find ("Main Camera");

		// Half the rendered height, so the fall check tests the cat's top edge against the screen
		// bottom.
		catYSize = GetComponent<SpriteRenderer> ().bounds.size.y / 2;
	}

	Rigidbody2D rb;

	// Update is called once per frame
	void Update () {

	}

	// 物理演算用のフレーム毎
	void FixedUpdate(){

		// Set after the first settle, a fall or a ground hit, so each cat is reported once.
		if (noChkFlg) {
			return;
		}

		//猫が止まったらsleeping=trueになってる
		if (chkSleeping && rb.IsSleeping ()) {
			chkSleeping = false;
			noChkFlg = true;

			//止める
			rb.isKinematic = true;

			//カメラ移動
			Vector3 movecam = cameraObj.transform.position;
			//猫が上の方に積み上がるとカメラを上げる
			if (transform.position.y > movecam.y + 1 * SetScale.xScale) {
				Hashtable args = new Hashtable ();
				args.Add ("y", movecam.y + SetScale.xScale * 1.3f);
				args.Add ("time", 0.5f);
				args.Add ("easeType", iTween.EaseType.linear);
				args.Add ("oncomplete", "nextCat"); 
				args.Add ("oncompletetarget", gameObject);
				iTween.MoveTo (cameraObj, args);
			} else {
				nextCat ();
			}
		}

		//猫が画面下に落ちたら終わり
		Vector2 pos = Camera.main.ViewportToWorldPoint (Vector2.zero);
		if (transform.position.y + catYSize <  pos.y) {
			noChkFlg = true;
			GameController.gameEndFlg = true;
		}
	}

	//カメラ移動処理後、ゲーム側に次が出ていいか知らせる
	private void nextCat(){
		GameController.noStopFlg = true;
		GameController.nextCatFlg = true;
	}

	private void OnCollisionEnter2D(Collision2D coll) {
		if (dropSEFlg) {
			dropSEFlg = false;
			SoundManager.Instance.PlaySE (6);
		}
		// Ground contact pauses time and ends the round at once.
		if (coll.gameObject.tag == "ground") {
			noChkFlg = true;

			//止める
			rb.isKinematic = true;
			//時間を止める
			Pauser.Pause ();

			GameController.gameEndFlg = true;
		}
	}
}
