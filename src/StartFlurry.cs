/*
 * Starts a Flurry Analytics session on Awake, passing the Inspector's iOS key before the Android
 * key.
 */
using UnityEngine;
using KHD;

public class StartFlurry : MonoBehaviour {
	public string androidKey;
	public string iosKey;

	// Use this for initialization
	void Awake () {
		FlurryAnalytics.Instance.StartSession (iosKey, androidKey, true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
