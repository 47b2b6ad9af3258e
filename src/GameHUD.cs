/*
 * Drives the in-game HUD: a progress label and an array of heart animations that play Idle when
 * reset and Dying when a life is lost.
 */
using UnityEngine;
using UnityEngine.UI;
using CloudQuiz;

public class GameHUD : MonoBehaviour 
{
    public Text panelIndicatorText;
    public Animation[] hearts;

    /// <summary>
    /// Shows the current panel against the question count, clamped so the label never exceeds the
    /// total. A null player blanks the label.
    /// </summary>
    public void UpdateHUD(EpisodePlayer player, Episode episode)
    {
        if (player == null)
        {
            panelIndicatorText.text = string.Empty;
            return;
        }

        panelIndicatorText.text = string.Format("{0}/{1}", Mathf.Min(player.currentPanel + 1, episode.Questions.Length), episode.Questions.Length);
    }

    public void UpdateHUD(EpisodePlayer player)
    {
        if (player == null)
        {
            panelIndicatorText.text = string.Empty;
            return;
        }

        // With curQuestion 5 and maxQuestions 5, this shows 5/5 rather than 6/5.
        panelIndicatorText.text = string.Format("{0}/{1}", Mathf.Min(player.curQuestion + 1, player.maxQuestions), player.maxQuestions);
    }

    public void Reset()
    {
        hearts.Map(item => item.Play("Idle"));
    }

    /// <summary>
    /// Out-of-range indexes are ignored, so a negative remaining-heart count passed in by
    /// QuizGameV2 does nothing.
    /// </summary>
    public void KillHeart(int index)
    {
        if (index < 0 || index >= hearts.Length) return;
        hearts[index].Play("Dying");
    }
}
