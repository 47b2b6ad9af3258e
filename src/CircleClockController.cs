/*
 * Drives a countdown dial: AdjustPointer maps a completion fraction onto every circle's fill and
 * the pointer's angle, and the Play methods switch the Animator between its idle and alert states.
 */
using UnityEngine;

public class CircleClockController :  MonoBehaviour
{
    public UnityEngine.UI.Extensions.UICircle[] circles;
    public RectTransform pointer;
    public Animator animator;
    public float pointerStartingZDeg = 105.0118f;
    public float pointerDir = -1;
    public void AdjustPointer(float completion)
    {
        if(circles == null || circles.Length == 0)
        {
            return;
        }

        foreach(UnityEngine.UI.Extensions.UICircle circle in circles)
        {
            circle.fillPercent = Mathf.FloorToInt(completion * 100);
            circle.SetAllDirty();
        }
        // Example: with the defaults, completion 0.25 gives 105.0118 - 90 = 15.0118 degrees;
        // pointerDir sets the turn direction.
        pointer.localRotation = Quaternion.Euler(0f, 0f, pointerStartingZDeg + pointerDir * 360 * completion);
    }

    public void PlayIdle()
    {
        animator.Play("idle");
    }
    public void PlayAlert1()
    {
        animator.Play("alert1");
    }
    public void PlayAlert2()
    {
        animator.Play("alert2");
    }
    public void PlayAlert3()
    {
        animator.Play("alert3");
    }
}
