/*
 * Holds a text element's RectTransform, Text and CanvasGroup for other scripts to reach.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextHodor : MonoBehaviour {
	public RectTransform rt;
	public Text text;
	public CanvasGroup cg;

	void Start () {
	
	}
	
	void Update () {
	}
}
