/*
 * An answer button that reports its index when clicked and shows or hides an outline through the
 * Active and Idle animation clips.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuizAnswerButtonV2 : MonoBehaviour 
{
    public Animation outlineAnim;
    public Text answerText;


    /// <summary>
    /// The value passed to the static QuizGameV3.BtAnswerSelect on click. It must match the
    /// answer's position in the question.
    /// </summary>
    public int index;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Clicked()
    {
        QuizGameV3.BtAnswerSelect(index);
    }

    public void ShowOutline()
    {
        outlineAnim.Play("Active");
    }

    public void HideOutline()
    {
        outlineAnim.Play("Idle");
    }
}
