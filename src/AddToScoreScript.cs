/*
 * Score popup that tweens toward the top-right corner, fades within 2.5 seconds and destroys
 * itself after 4.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AddToScoreScript : MonoBehaviour {

	private RectTransform rect;
	void Awake () {

		
		Destroy(this.gameObject, 4f);

		rect = gameObject.GetComponent<RectTransform>();
		
		transform.DOMove(new Vector2(Screen.width * 0.88f, Screen.height * 0.95f),3f);	
		GetComponent<Text>().DOFade(0f, 2.5f);

	}

}
