/*
 * Shows a smoothed frame time and frame rate in a UI Text every frame, using an exponential moving
 * average of Time.deltaTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    public Text label;

    float deltaTime = 0.0f;

    void Update()
    {
        // Each frame moves the average 10% toward the new frame time, so 0.020 becomes 0.021 after
        // a 0.030 frame. Because it starts at zero, early readings overstate fps until the average
        // settles.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        label.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    }
}
