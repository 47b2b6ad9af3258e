/*
 * EpisodePlayer tracks one play-through of an episode: the current panel index, hearts, one-time
 * power-up flags and question counters, read against the episode's EpisodeBundle. EpisodeUtils
 * builds an EpisodeDef of questions with scored answers, either from a JSON node or from a
 * bundle's panels in the current language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class EpisodePlayer
{
    private CloudQuiz.Episode ep;

    public int currentPanel;

    public int currentHearts;

    public bool usedBomb;

    public bool usedExtraTime;

    public int curQuestion;

    /// <summary>
    /// -1 means no answer has been chosen yet.
    /// </summary>
    public int currentAnswerIndex = -1;

    public GameObject rootGameObject;

    public EpisodeBundle bundle;

    /// <summary>
    /// -1 marks the quiz-panel count as not yet computed.
    /// </summary>
    private int _maxQuestions = -1;

    /// <summary>
    /// A new play starts on panel 0 with 2 hearts and both power-ups unused. bundle is left unset
    /// and must be assigned before maxQuestions, NextPanel or CurPanel are read.
    /// </summary>
    public static EpisodePlayer FromEpisode (CloudQuiz.Episode ep)
	{
        return new EpisodePlayer()
        {
            ep = ep,
            currentPanel = 0,
            usedBomb = false,
            usedExtraTime = false,
            currentHearts = 2
        };
    }

    /// <summary>
    /// Counts the quiz panels on the first read and caches the result, so later changes to bundle
    /// are not reflected.
    /// </summary>
    public int maxQuestions {
        get
        {
            if(_maxQuestions == -1)
            {
                _maxQuestions = 0;

                for (int i=0; i<bundle.panels.Length; i++)
                {
                    var panel = bundle.panels[i];

                    if(panel.Kind == EpisodeBundlePanel.PanelKind.Quiz)
                    {
                        _maxQuestions++;
                    }
                }
            }

            return _maxQuestions;
        }
    }

    public CloudQuiz.Episode Parent
	{
        get
        {
            return this.ep;
        }
	}

    public EpisodeBundlePanel NextPanel
	{
        get
        {
            // Null when currentPanel is the last index; for example, with 5 panels and
            // currentPanel 4 there is no next panel.
            if (this.bundle.panels.Length <= this.currentPanel + 1)
			{
				return null;
			}
			return this.bundle.panels[this.currentPanel + 1];
        }
	}

    public EpisodeBundlePanel CurPanel
	{
		get
		{
			// Null once currentPanel has moved past the last panel.
			if (this.bundle.panels.Length <= this.currentPanel)
			{
				return null;
			}

			return this.bundle.panels [this.currentPanel];
		}
	}
}

public static class EpisodeUtils
{
    /// <summary>
    /// Expects a "questions" array whose items have "text" and an "answers" array of objects with
    /// "text", "after_text" and integer "points". Only Questions is filled.
    /// </summary>
    public static EpisodeDef FromJSON(JSONNode rootnode)
    {
        EpisodeDef ret;
        JSONArray questions = rootnode["questions"].AsArray;
        ret.Questions = new EpisodeQuestion[questions.Count];
        for (int i = 0; i < questions.Count; i++)
        {
            ret.Questions[i].Text = questions[i]["text"].Value;
            JSONArray answers = questions[i]["answers"].AsArray;
            ret.Questions[i].Answers = new EpisodeAnswer[answers.Count];
            for (int j = 0; j < answers.Count; j++)
            {
                ret.Questions[i].Answers[j].Text = answers[j]["text"].Value;
                ret.Questions[i].Answers[j].AfterText = answers[j]["after_text"].Value;
                ret.Questions[i].Answers[j].Points = answers[j]["points"].AsInt;
            }
        }

        return ret;
    }

    public static EpisodeDef FromBundle(EpisodeBundle bundle)
    {
        var ret = new EpisodeDef();

        if(bundle == null || bundle.panels == null)
        {
            return ret;
        }
        
        var l = new List<EpisodeQuestion>();

        for(int i=0; i<bundle.panels.Length; i++)
        {
            var panel = bundle.panels[i];

            // Panels with no language data are skipped, so question positions follow only the
            // panels that carry content.
            if(panel.panelData == null || panel.panelData.Length < 1)
            {
                continue;
            }

            var pd = panel.GetPanelForLang(GUtil.GetLang());

            var q = new EpisodeQuestion();
            // The question text is the last entry of the panel's Texts.
            q.Text = pd.Texts.Last();
            q.Answers = new EpisodeAnswer[pd.Answers.Length];
            
            for (int j=0; j<pd.Answers.Length; j++)
            {
                q.Answers[j].Text = pd.Answers[j].Text;
                q.Answers[j].AfterText = pd.Answers[j].AfterText;
                q.Answers[j].Points = pd.Answers[j].Points;
            }

            l.Add(q);
        }

        ret.Questions = l.ToArray();

        return ret;
    }
}
