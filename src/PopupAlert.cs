/*
 * A popup that sets its message and plays an opening animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupAlert : MonoBehaviour
{
    public Text txt;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Show(string message)
    {
        txt.text = message;
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("PopupStart");
    }

    /// <summary>
    /// Only starts the close crossfade (0.2 s) and leaves the object active. SetInactive is the
    /// separate step that deactivates it.
    /// </summary>
    public void Hide()
    {
        GetComponent<Animator>().CrossFade("PopupClose", 0.2f);
    }

    public void SetInactive()
    {
        gameObject.SetActive(false);
    }
}
