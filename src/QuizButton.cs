/*
 * A selectable answer button that remembers the EpisodeAnswer it was set up with, shows the answer
 * text and toggles a checkmark image.
 */
using UnityEngine;
using UnityEngine.UI;
using CloudQuiz;

public class QuizButton : MonoBehaviour 
{
	private EpisodeAnswer _answer;
	public EpisodeAnswer answer { get { return _answer; } }
	public Image checkedImage;
	public Text text;
	
	[HideInInspector]
	public int answerIndex;
	
	[HideInInspector]
	public int orderIndex;
	
	void Awake()
	{
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Select()
	{
		checkedImage.gameObject.SetActive(true);
	}
	
	public void Deselect()
	{
		checkedImage.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Stores the answer and its index and shows its text. orderIndex is not set here.
	/// </summary>
	public void Setup(int index, EpisodeAnswer answer)
	{
		_answer = answer;
		answerIndex = index;
		text.text = answer.Text;
		Debug.Log(answer.Text);
	}

    /// <summary>
    /// Clears the label and checkmark but keeps the stored answer and indexes.
    /// </summary>
    public void Reset()
    {
        text.text = string.Empty;
        checkedImage.gameObject.SetActive(false);
    }
}
