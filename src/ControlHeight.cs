/*
 * Every frame, in edit mode too, sets this rect's height to the distance between its anchored
 * position and the anchor's. For example, (0,0,0) and (0,300,0) give 300. It resizes only when the
 * value changes.
 */
using UnityEngine;

[RequireComponent (typeof(RectTransform))]
[ExecuteInEditMode()]
public class ControlHeight : MonoBehaviour {
	
	private RectTransform _t;

	RectTransform t {
		get {
			if(_t != null) return _t;
			else {
				_t = GetComponent<RectTransform>();
				return _t;
			}
		}
	}

	public RectTransform anchor;

	private Vector2 _szdelta = new Vector2(0,0);
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if(!t) return;
		if(!anchor) return;

		var s = t.sizeDelta;
		s.y = Vector3.Distance(t.anchoredPosition3D, anchor.anchoredPosition3D);
		

		if(_szdelta != s) {
			t.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, s.y);
			_szdelta = s;
		}
	}
}
