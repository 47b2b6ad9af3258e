/*
 * Fades a full-screen clock overlay in over one second, holds it for 1.8 seconds, then fades it
 * out, all through a static instance registered in Awake.
 */
using UnityEngine;

public class FullscreenClock : Yielder
{
    private static FullscreenClock _instance;
    public CanvasGroup cg;
    private bool showing;
    void Awake()
    {
        _instance = this;
    }



    public static void Show()
    {
        // Calls made during a show are ignored until the fade-out completes, and Awake must have
        // run first.
        if (_instance.showing)
            return;
        
        _instance.showing = true;
         
        
        LeanTween.value(_instance.gameObject, 0f, 1f, 1f)
            .setOnUpdate((float val) =>
                {
                    _instance.cg.alpha = val;
                })
			.setEase(LeanTweenType.easeOutBack)
			.setOnComplete(() => {
            	LeanTween.value(_instance.gameObject, 1f, 0f, 1f)
				.setDelay(1.8f)
                .setOnUpdate((float val) =>
                    {
                        _instance.cg.alpha = val;
                    })
				.setEase(LeanTweenType.easeOutBack)
				.setOnComplete(() => {
                	    _instance.showing = false;
					});
		});
    }
}
