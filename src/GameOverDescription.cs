/*
 * Game-over image and text for one language, chosen by lang in EpisodeBundle.GetGameOverForLang.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using CloudQuiz;

[Serializable]
public class GameOverDescription
{
    public string lang;
    public Image image;
    public string text;
}
