/*
 * Pulses a CanvasGroup's alpha between Min and Max, each leg lasting Duration seconds. Each
 * coroutine run starts one LeanTween value tween, picks its direction from reverse and flips it,
 * and the tween's completion starts the next run.
 */
using UnityEngine;
using System.Collections;

public class CanvasGroupFader : MonoBehaviour 
{
    public CanvasGroup Target;
    public float Min = 0.5f;
    public float Max = 0.9f;
    public float Duration = 1f;
	void Start () 
    {
        Target.alpha = Min;
        // Setting alpha to Min first means the first Min-to-Max leg starts without a jump.
        StartCoroutine("TweenRoutine");
	}
	private bool reverse;
    private bool stopped;

    void OnEnable()
    {
        // A chain that ended while the object was inactive starts again here.
        if (!stopped) return;
        stopped = false;
        StartCoroutine("TweenRoutine");
    }

    private IEnumerator TweenRoutine()
    {
        float from = Min;
        float to = Max;

        if (reverse)
        {
            from = Max;
            to = Min;
        }

        LeanTween.value(gameObject, UpdaterFloat, from, to, Duration).setOnComplete(() => {
            // kind of a hack since we can't tell how many "in progress" tweens we have going
            // with leantween; we can tell by having to ask for the LTDescr if it has completed, though.
            // we could use a system of having all related tweens have the same identifier (other than -1),
            // and then using LeanTween.cancel, but that kind of defeats the purpose of using one of the
            // async extensions, since that affects any/all running tweens of the specified identifier
            stopped = !gameObject.activeInHierarchy;
            if (stopped)
                return; // hack to avoid errors on exit

            StartCoroutine("TweenRoutine");
        });

        reverse = !reverse;

        yield return null;
    }

    public void UpdaterFloat(float val)
    {
        Target.alpha = val;
    }

	// Update is called once per frame
	void Update () {
	
	}
}
