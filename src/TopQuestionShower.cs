/*
 * Shows the question banner at full opacity, then after five seconds fades it to zero over one
 * second; a new call cancels any pending fade first.
 */
using UnityEngine;

public class TopQuestionShower : Yielder {
	public CanvasGroup questionCanvasGroup;
	
	private LTDescr ltd;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowTextTemp() {
		if(ltd != null) ltd.cancel(questionCanvasGroup.gameObject);

		questionCanvasGroup.alpha = 1f;
		ltd = LeanTween.value(questionCanvasGroup.gameObject, 1f, 0f, 1f)
			.setOnUpdate((float value)=>{
				questionCanvasGroup.alpha = value;
			})
			.setDelay(5f);
	}
}
