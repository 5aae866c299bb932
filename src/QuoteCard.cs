/*
 * Shows a status icon that matches mindState: 0 hides it and sets noneIcon, 1 shows someIcon and 2
 * shows allIcon, while other values leave it as it is. Start applies this once, so a later change
 * to mindState needs a call to UpdateMindState.
 */
using UnityEngine;

public class QuoteCard : MonoBehaviour {
	public int mindState;
	public Sprite noneIcon;
	public Sprite someIcon;
	public Sprite allIcon;
	public GameObject backQuad;
	public GameObject text;
	public GameObject tilesAnchor;
	public GameObject icon;
	public long quoteId;

	void Start () {
		UpdateMindState();
	}

	public void UpdateMindState() {
		if (mindState == 0) {
			icon.gameObject.SetActive(false);
			icon.GetComponent<SpriteRenderer>().sprite = noneIcon;
		}
		if (mindState == 1) {
			icon.gameObject.SetActive(true);
			icon.GetComponent<SpriteRenderer>().sprite = someIcon;
		}
		if (mindState == 2) {
			icon.gameObject.SetActive(true);
			icon.GetComponent<SpriteRenderer>().sprite = allIcon;
		}
	}
	
	void Update () {
	}
}
