/*
 * Scales a dropped sweet to the shared xScale and freezes it in place on contact. One second after
 * a contact it sets swtStopFlg, which GameController polls before spawning the cat.
 */
using UnityEngine;

public class Sweets : MonoBehaviour {

	private Rigidbody2D rb;
	public bool swtStopFlg;		//着地したかを判定するフラグ

	private bool dropSEFlg;

	// Use this for initialization
	void Start () {
		//スケール変更
		transform.localScale = new Vector2 (SetScale.xScale, SetScale.xScale);

		rb = GetComponent<Rigidbody2D> ();
		swtStopFlg = false;
		dropSEFlg = true;
	}

	// Update is called once per frame
	void Update () {
		
	}

	private void OnCollisionEnter2D(Collision2D coll) {
		if(dropSEFlg){
			dropSEFlg=false;
			SoundManager.Instance.PlaySE (7);
		}
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.velocity = Vector2.zero;
		rb.isKinematic = true;

		Invoke ("nextSweets", 1);
	}

	private void nextSweets(){
		swtStopFlg = true;
	}
}
