/*
 * Ties a CanvasGroup's alpha to a ScrollRect's vertical scroll position, so the group fades as
 * content is scrolled toward the bottom.
 */
using UnityEngine.UI;

using UnityEngine;

public class FadeWhenScrolling : MonoBehaviour
{
	CanvasGroup cg;
	public ScrollRect scrollRect;
	
	void Awake()
	{
		// Needs a CanvasGroup on the same GameObject.
		cg = GetComponent<CanvasGroup>();
	}
	
	void Update()
	{
		float val = scrollRect.verticalNormalizedPosition;
		
		// At the bottom end (0.05 or below) the group is fully hidden rather than left faintly
		// visible.
		if (val <= 0.05f)
		{
			cg.alpha = 0f;
			return;
		}
		
		cg.alpha = val;
	}
}
