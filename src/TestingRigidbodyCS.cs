/*
 * Finds Sphere1 at start, spins it -90 degrees about the forward axis over one second, then
 * repeatedly tweens it toward (2, 0, 7).
 */
using UnityEngine;

public class TestingRigidbodyCS : MonoBehaviour
{
    private GameObject ball1;

    // Use this for initialization
    void Start()
    {
        ball1 = GameObject.Find("Sphere1");
        LeanTween.rotateAround(ball1, Vector3.forward, -90, 1f);
        LeanTween.move(ball1, new Vector3(2, 0, 7), 1f).setDelay(1f).setRepeat(-1);

    }

    // Update is called once per frame
    void Update()
    {

    }
}
