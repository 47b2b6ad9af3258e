/*
 * Shows a brief notice by fading a CanvasGroup in over 0.25 s, holding it for 3 s, then fading it
 * out over 0.25 s.
 */
using UnityEngine;

public class LieFi : Yielder
{
    /// <summary>
    /// The last instance to run Awake becomes the one that Show uses. Show requires that such an
    /// instance exists.
    /// </summary>
    private static LieFi _instance;

    public CanvasGroup cg;
    private bool showing = false;

    void Awake()
    {
        _instance = this;
    }

    public static void Show()
    {
        // The showing flag blocks overlapping calls until the fade-out completes, so repeated
        // triggers do not restart the animation.
        if (_instance.showing) return;
        _instance.showing = true;

        LeanTween.value(_instance.gameObject, 0f, 1f, .25f)
            .setOnUpdate((float val) =>
                {
                    _instance.cg.alpha = val;
                })
                .setEase(LeanTweenType.easeOutBack)
                .setOnComplete(() =>
                {
                    LeanTween.value(_instance.gameObject, 1f, 0f, .25f)
                        .setDelay(3f)
                        .setOnUpdate((float val) =>
                        {
                            _instance.cg.alpha = val;
                        })
                        .setEase(LeanTweenType.easeOutBack)
                        .setOnComplete(() =>
                        {
                            _instance.showing = false;
                        });
                });
    }
}
