/*
 * Fits the background to the screen width and stacks the base layers up from the bottom of the
 * view. It publishes the scale factor in the static xScale, and the view size and cat spawn height
 * through CommonItem. GameController, Player and Sweets read these values, so this Start has to
 * run before they are used.
 */
using UnityEngine;

public class SetScale : MonoBehaviour {

	public static float xScale;

	public GameObject back2Obj;	//後ろの背景の後ろ
	public GameObject baseUnderObj;
	public GameObject baseUnder2Obj;
	public GameObject baseObj;

	// Use this for initialization
	void Start () {
		//転写物のサイズを求める
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		float mheight = Camera.main.orthographicSize * 2;
		// The world view height is twice the orthographic size, and the width follows the pixel
		// aspect; size 5 on a 1080×1920 screen gives 10 by 5.625.
		float mWidth = mheight / Screen.height * Screen.width;

		//縦横いっぱい
		CommonItem.screenSize = new Vector3 (mWidth, mheight, 0);

		float width = spriteRenderer.sprite.bounds.size.x;
		float height = spriteRenderer.sprite.bounds.size.y;
		// Scale that makes this sprite span the view width exactly.
		xScale = CommonItem.screenSize.x / width;

		//画面幅に合わせたスケール
		transform.localScale = new Vector2 (xScale, xScale);
		back2Obj.transform.localScale = new Vector2 (xScale, xScale);
		baseUnderObj.transform.localScale = new Vector2 (xScale, xScale);
		baseUnder2Obj.transform.localScale = new Vector2 (xScale, xScale);
		baseObj.transform.localScale = new Vector2 (xScale, xScale);

		Vector3 backpos = transform.position;
		// Puts the scaled background's bottom edge at minus half the view height, so any extra
		// height extends upward.
		backpos.y = ((height * xScale) - CommonItem.screenSize.y) / 2;
		transform.position = backpos;

		//単色背景を上にずらす
		Vector3 back2pos = back2Obj.transform.position;
		back2pos.y = backpos.y + height * xScale;
		back2Obj.transform.position = back2pos;


		//シャンパンドンペリ下側の処理
		//アイフォンだとシャンパンドンペリ下に緑色が増えるのでそれの対応
		//セーフエリアのサイズを取る
		Rect area = Screen.safeArea;
		float down = 0;
		// The bottom safe-area inset is applied only for this exact pixel size, in either
		// orientation; otherwise down stays 0.
		if( (Screen.width == 1125 && Screen.height==2436) || (Screen.width == 2436 && Screen.height==1125)){
			// Changes the safe-area pixel offset into world units by scaling with the world height
			// over the screen height in pixels.
			down = area.position.y *CommonItem.screenSize.y / Screen.height;
		}
		//シャンパンドンペリ下の緑の帯のサイズを調べて
		float baseUnderHeight = baseUnderObj.GetComponent<SpriteRenderer>().sprite.bounds.size.y * xScale;
		//Baseの位置補正
		Vector3 baseUnderpos = baseUnderObj.transform.position;
		// This strip's bottom edge sits at the screen bottom plus the inset.
		baseUnderpos.y = - CommonItem.screenSize.y / 2 + baseUnderHeight / 2 + down;
		baseUnderObj.transform.position = baseUnderpos;


		//Baseの位置の決定
		float baseHeight = baseObj.GetComponent<SpriteRenderer>().sprite.bounds.size.y * xScale;
		Vector3 basepos = baseObj.transform.position;
		// The base rests on top of that strip, lowered by 0.1 scaled units so the two overlap.
		basepos.y = - CommonItem.screenSize.y / 2 + baseUnderHeight + baseHeight / 2 + down - 0.1f * xScale;
		baseObj.transform.position = basepos;

		//緑色の帯の位置の決定
		float baseUnder2Height = baseUnder2Obj.GetComponent<SpriteRenderer>().sprite.bounds.size.y * xScale;
		Vector3 baseUnder2pos = baseUnder2Obj.transform.position;
		// This strip ignores the inset and keeps its bottom at the screen bottom, filling the band
		// below the raised layers.
		baseUnder2pos.y = - CommonItem.screenSize.y / 2 + baseUnder2Height /2;
		baseUnder2Obj.transform.position = baseUnder2pos;

		//猫が出てくる位置
		CommonItem.catStartPosY = 3 * xScale + down;
	}

	// Update is called once per frame
	void Update () {
		
	}
}
