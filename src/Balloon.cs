/*
 * Holds a reference to a UI Text; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class Balloon : MonoBehaviour {
	public Text textAsset;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
