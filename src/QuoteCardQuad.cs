/*
 * The first time the quad becomes visible, a call 0.01 s later passes the parent QuoteCard's
 * quoteId to Trivia.cSpecificPuzzle, then creates tiles under the card's tilesAnchor.
 */
using UnityEngine;

public class QuoteCardQuad : MonoBehaviour {
	public bool tilesCreated;

	void Start () {
	}
	
	void Update () {
	}
	
	void OnBecameVisible() {
		Debug.Log("OnBecameVisible");
		
		if (!tilesCreated) {
			Invoke ("OnBecameVisible2", 0.01f);
			tilesCreated = true;
		}
	}
	
	void OnBecameVisible2() {
		QuoteCard qc = this.gameObject.transform.parent.gameObject.GetComponent<QuoteCard>();
		Trivia.cSpecificPuzzle(qc.quoteId, GameScene.gs.demo);
		GameScene.gs.CreateTiles(qc.tilesAnchor, false);
	}
}
