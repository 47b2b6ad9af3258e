/*
 * Holds RawImage and CanvasGroup references; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageHodor : MonoBehaviour {
	public RawImage image;
	public CanvasGroup cg;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
