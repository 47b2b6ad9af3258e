/*
 * Runs one quiz episode as a single static-instance screen. LoadEpisode must precede NewGame,
 * which activates the screen and starts New. New builds an EpisodePlayer from the episode and the
 * EpisodeBundle under the scroll item. Input handlers act only in specific Animator states
 * (IdleStory, IdleQuestion, IdleResponse), so the flow moves story panel → question setup →
 * AnswerSelect → BtGoAnswer → BtResponse and back to story, or to game over once hearts reach
 * zero. Every answer panel is read in the pt language.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CloudQuiz;
using System.Linq;
using System.Text;
using System;

public class QuizGameV2 : Yielder 
{
    /// <summary>
    /// Set in Awake. All static entry points go through it.
    /// </summary>
    public static QuizGameV2 instance;
    private RectTransform rt;

    public const int MAX_LIFE = 3;

    Episode episode;
    public RectTransform scrollItemTransform;
    public RectTransform scrollerRT;
    public GameHUD hud;
    public GameObject goButtonPrefab;
    EpisodePlayer player;

    Animator _animator;
    /// <summary>
    /// Fetched lazily, so it works even before Awake has cached anything.
    /// </summary>
    public Animator animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }


    public QuizAnswerButtonV2[] answerButtons;
    public GameObject answerGoButton;

    public Image questionImage;
    public Text questionText;
    
    public Image responseImage;
    public Text responseText;

    public Image gameOverImage;
    public Text gameOverText;

    void Awake()
    {
        instance = this;
        rt = GetComponent<RectTransform>();
        // The screen stays hidden from startup until NewGame activates it.
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Throws when no instance has run Awake.
    /// </summary>
    static void CheckEx()
    {
        if (instance == null)
            throw new NullReferenceException();
    }

    #region Assets

    public static void LoadEpisode(Episode ep)
    {
        CheckEx();
        instance.episode = ep;
    }

    public static void UnloadEpisode()
    {
        CheckEx();
        instance.episode = null;
    }

    #endregion

    #region Game Logic

    /// <summary>
    /// Activates the object before StartCoroutine, because coroutines cannot start on an inactive
    /// GameObject. hud.Reset returns every heart to Idle.
    /// </summary>
    public static void NewGame()
    {
        CheckEx();
        if (instance.episode == null)
        {
            throw new NullReferenceException("Episode is not loaded");
        }

        instance.rt.anchoredPosition = Vector2.zero;
        instance.gameObject.SetActive(true);
        instance.StartCoroutine(instance.New());
        instance.hud.Reset();
    }

    public static void BtStoryForward()
    {
        // Returns silently until New has created the player, which happens one frame plus 0.05 s
        // after NewGame.
        if (instance == null || instance.episode == null || instance.player == null)
            return;

        Debug.Log(":)");

        instance.StoryForward();
        
    }

    /// <summary>
    /// Taps during transitions are ignored because it only acts in IdleStory. When there is no next
    /// panel, the episode exits. A story panel is shown at currentPanel + 1 before the index
    /// advances. A question panel plays StoryToQuestion and fills the question UI.
    /// </summary>
    public void StoryForward()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdleStory"))
        {
            var panel = player.NextPanel;
            if (panel == null)
            {
                Debug.Log("ENDED!");
                BtGameOverExit();
                return;
            }

            if (panel.Kind == EpisodeBundlePanel.PanelKind.Story)
            {
                player.bundle.ShowPanel(player.currentPanel + 1);
                player.currentPanel++;
                AnimateCurrentPanel();
            }
            else
            {
                Debug.Log("SETUP A QUESTION!");
                animator.Play("StoryToQuestion");
                // Resets the selection and hides the confirm button, so BtGoAnswer refuses until
                // an answer is picked.
                player.currentAnswerIndex = -1;
                answerGoButton.SetActive(false);

                var qPanel = panel.GetPanelForLang("pt");
                // Shows only as many buttons as there are answers: with 4 buttons and 3 answers,
                // the fourth is hidden.
                for (int i = 0; i < answerButtons.Length; ++i)
                    answerButtons[i].gameObject.SetActive(i < qPanel.Answers.Length);
                for (int i = 0; i < qPanel.Answers.Length && i < answerButtons.Length; ++i)
                {
                    answerButtons[i].answerText.text = qPanel.Answers[i].Text;
                }
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < qPanel.Texts.Length; ++i)
                {
                    sb.Append(qPanel.Texts[i]);
                    sb.Append(" ");
                }
                questionText.text = sb.ToString();
                questionImage.overrideSprite = panel.QuestionImage.sprite;
                
                // currentPanel now points at the question panel, which BtGoAnswer reads.
                player.currentPanel++;

            }

        }
    }


    public static void BtAnswerSelect(int index)
    {
        if (instance == null || instance.episode == null || instance.player == null)
            return;

        instance.AnswerSelect(index);
    }

    /// <summary>
    /// Hides every element of the current panel, then fades each one in over 0.5 s in order,
    /// starting at 0.9 s and staggered by 0.5 s (0.9, 1.4, 1.9 …). Each tween receives its
    /// CanvasGroup as the update parameter.
    /// </summary>
    public void AnimateCurrentPanel()
    {
        Debug.Log("AnimateCurrentPanel");
        var pBundle = player.CurPanel;
        if (pBundle == null || pBundle.animationElemOrder == null || pBundle.animationElemOrder.Length == 0)
            return;

        //clear
        for (int i = 0; i < pBundle.animationElemOrder.Length; ++i)
        {
            pBundle.animationElemOrder[i].alpha = 0;
        }

        //reveal
        float f = 0.9f;
        for (int i = 0; i < pBundle.animationElemOrder.Length; ++i)
        {
            LeanTween.value(pBundle.animationElemOrder[i].gameObject, 0f, 1f, .5f)
                .setOnUpdateObject((float val, object obj) =>
                {
                    var cg = obj as CanvasGroup;
                    cg.alpha = val;
                })
                .setDelay(f)
                .setOnUpdateParam(pBundle.animationElemOrder[i]);
            f += .5f;
        }
    }

    /// <summary>
    /// Clears every outline, then highlights only the chosen one and enables the confirm button.
    /// </summary>
    public void AnswerSelect(int index)
    {
        answerButtons.Map(item => item.HideOutline());
        player.currentAnswerIndex = index;
        answerButtons[index].ShowOutline();
        answerGoButton.SetActive(true);

        
    }

    /// <summary>
    /// Needs IdleQuestion and a chosen answer. It counts the question, shows the answer's reaction
    /// image and text, and removes hearts by points: 0 or more costs none, -1 to -40 costs one, and
    /// below -40 costs two.
    /// </summary>
    public void BtGoAnswer()
    {
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("IdleQuestion"))
        {
            return;
        }
        if (player.currentAnswerIndex < 0)
            return;

        player.curQuestion++;

        var epPanel = player.bundle.panels[player.currentPanel];
        var ansPanel = epPanel.GetPanelForLang("pt");

        Debug.Log(player.currentAnswerIndex);
        responseImage.overrideSprite = ansPanel.Answers[player.currentAnswerIndex].ReactionImage.sprite;
        responseText.text = ansPanel.Answers[player.currentAnswerIndex].AfterText;
        int pts = ansPanel.Answers[player.currentAnswerIndex].Points;
        int ps2hearts = 0;
        if (pts < 0)
        {
            ps2hearts = 1;
            if (pts < -40)
            {
                ps2hearts++;
            }
        }

        // The heart index killed is the remaining count after each decrement: from 3 hearts, a -50
        // answer kills index 2, then index 1.
        while (ps2hearts > 0)
        {
            player.currentHearts--;
            ps2hearts--;
            hud.KillHeart(player.currentHearts);
        }

        animator.Play("QuestionToResponse");
    }

    /// <summary>
    /// Unloads the episode, which makes the guards and Update stop acting. It then destroys the
    /// bundle's root, returns to the main menu and hides this screen.
    /// </summary>
    public void BtGameOverExit()
    {
        UnloadEpisode();
        GameObject.Destroy(player.rootGameObject);
        QuizMainMenu.instance.Show();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Needs IdleResponse. With no hearts left, it shows the bundle's pt game-over panel instead of
    /// continuing.
    /// </summary>
    public void BtResponse()
    {
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("IdleResponse"))
        {
            return;
        }

        if (player.currentHearts <= 0)
        {
            var gameOverPanel = player.bundle.GetGameOverForLang("pt");
            gameOverImage.overrideSprite = gameOverPanel.image.sprite;
            gameOverText.text = gameOverPanel.text;
            animator.Play("GameOver");
            return;
        }

        var panel = player.NextPanel;
        if (panel == null)
        {
            Debug.Log("ENDED 2!");
            BtGameOverExit();
            return;
        }

        // Only a story panel advances currentPanel here. Other kinds are left for StoryForward
        // once the animator reaches IdleStory.
        if (panel.Kind == EpisodeBundlePanel.PanelKind.Story)
        {
            player.bundle.ShowPanel(player.currentPanel + 1);
            player.currentPanel++;
        }

        animator.Play("ResponseToStory");
        AnimateCurrentPanel();

    }

    #endregion

    /// <summary>
    /// Waits a frame and then 0.05 s after playing Start before building the player. It then binds
    /// the EpisodeBundle found under the scroll item, resets the scroller offset and animates the
    /// first panel.
    /// </summary>
    public IEnumerator New()
    {
        yield return null;
        animator.Play("Start");
        yield return new WaitForSeconds(.05f);
        player = EpisodePlayer.FromEpisode(episode);
        player.bundle = scrollItemTransform.GetComponentInChildren<EpisodeBundle>();
        player.rootGameObject = player.bundle.gameObject;
        scrollerRT.offsetMin = Vector2.zero;
        AnimateCurrentPanel();
    }

    /// <summary>
    /// Each frame, refreshes the HUD and copies the bundle's height onto the scroll item, so the
    /// scroll area follows the content size.
    /// </summary>
    public void Update()
    {
        if (episode == null || player == null)
            return;

        hud.UpdateHUD(player);

        var sizeDelta = scrollItemTransform.sizeDelta;
        sizeDelta.y = player.bundle.rectTransform.sizeDelta.y;
        scrollItemTransform.sizeDelta = sizeDelta;
    }
}
