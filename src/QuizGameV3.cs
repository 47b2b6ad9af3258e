/*
 * Runs one quiz episode on a single scene object, driven by UI buttons and an Animator whose idle
 * states gate each button. NewGame starts the New coroutine, which builds the EpisodePlayer and
 * lays out the first story panel from the question's assets. StoryForward turns the panel into a
 * question with shuffled answers and a countdown clock. BtGoAnswer scores the chosen answer
 * against the hearts, and BtResponse then leads to game over, victory or the next panel. Textures
 * made at runtime are pushed onto clearTextureStack and destroyed whenever a panel is cleared.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CloudQuiz;
using ChartboostSDK;
using UnityEngine.UI;

public class QuizGameV3 : Yielder {

    /// <summary>
    /// Static handle set in Awake; the static Bt* methods and LoadEpisode reach the object through
    /// it, and CheckEx throws while it is null.
    /// </summary>
    public static QuizGameV3 instance;
    private RectTransform rt;

    public const int MAX_LIFE = 2;

    /// <summary>
    /// Seconds the question clock starts from; Update also divides by it to pick the alert
    /// thresholds.
    /// </summary>
    public float clockStartTime = 30f;

    /// <summary>
    /// Current response image, kept alive until the next answer pushes it onto clearTextureStack
    /// for destruction.
    /// </summary>
    [SerializeField]
    private Texture2D lastResponseTexture;

    private Episode episode;

    public GameObject adsLoader;

    public SoundBank soundBank;

    public AudioSource timeUpAudioSource;

    public GameObject questionBt;

    public GameObject questionPowers;

    public GameObject qbomb;

    public GameObject qstopwatch;

    public ParticleSystem clockPs;

    public GameObject[] bombParticles;

    public RectTransform scrollItemTransform;

    public RectTransform scrollerRT;

    public GameHUD hud;

    public Text titleText;

    public GameObject questionGoButton;

    /// <summary>
    /// Maps button position to answer index and is shuffled for each question. After a shuffle to
    /// {2,0,1}, button 0 shows answer 2 and button 1 shows answer 0; AnswerSelect and BtBomb both
    /// translate through it.
    /// </summary>
    private int[] realIds = new int[] {0,1,2};

    private EpisodePlayer player;

    /// <summary>
    /// Clones and audio clips made for the current panel; ClearUpPanelAndThings destroys every one
    /// of them.
    /// </summary>
    private List<UnityEngine.Object> currentPanelObjects;

    /// <summary>
    /// Canvas groups faded in one after another by AnimateCurrentPanel, in layout order.
    /// </summary>
    private List<CanvasGroup> currentPanelAnimatables;

    /// <summary>
    /// Clip to play at the moment a given canvas group starts fading in.
    /// </summary>
    private Dictionary<CanvasGroup,AudioClip> currentPanelAudioClips;

    /// <summary>
    /// Audio clip waiting to be paired with the next image laid out in SetupPanelAndThings.
    /// </summary>
    private AudioClip lastAnimatableAudioClip;

    /// <summary>
    /// Textures created at runtime for images on screen, destroyed together by ClearTextureStack.
    /// </summary>
    private Stack<Texture2D> clearTextureStack = new Stack<Texture2D>();

    /// <summary>
    /// Phase of play; StoryForward branches on it and Update only runs the clock in Question.
    /// </summary>
    public enum State {
        Story = 0,
        Question,
        Response,
        Victory,
        GameOver
    }

    /// <summary>
    /// Starts hidden; NewGame activates the object again.
    /// </summary>
    void Awake() {
        instance = this;
        rt = GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }

    private static void CheckEx() {
        if(instance == null) {
            throw new NullReferenceException();
        }
    }

    /// <summary>
    /// Must be called before NewGame, which throws while no episode is loaded.
    /// </summary>
    public static void LoadEpisode(Episode ep) {
        CheckEx();
        instance.episode = ep;
    }

    public static void UnloadEpisode() {
        CheckEx();

    }

    Animator _animator;
    /// <summary>
    /// Looked up on first use and cached after that.
    /// </summary>
    public Animator animator {
        get {
            if(_animator == null) {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    public QuizAnswerButtonV2[] answerButtons;
    public GameObject answerGoButton;
    public RawImage questionImage;
    public Text questionText;
    public RawImage responseImage;
    public Text responseText;
    public RawImage gameOverImage;
    public Text gameOverText;
    public Text gameOverTitleText;
    public ImageHodor imageTemplate;
    public TextHodor textTemplate;

    public CircleClockController clockController;
    public Text clockText;
    float clockTime;
    int lastClockState;

    /// <summary>
    /// Recreates the stack if it is null, then destroys every queued texture, emptying it.
    /// </summary>
    void ClearTextureStack() {
        if(clearTextureStack == null) {
            clearTextureStack = new Stack<Texture2D>();
        }

        while(clearTextureStack.Count > 0) {
            Destroy(clearTextureStack.Pop());
        }
    }

    /// <summary>
    /// Same destruction as ClearTextureStack, but it waits one frame first.
    /// </summary>
    IEnumerator ClearTextureStackRoutine() {
        yield return null;
        while(clearTextureStack.Count > 0) {
            Destroy(clearTextureStack.Pop());
        }

        yield return null;
    }

    /// <summary>
    /// Resets the one-use power-ups, puts the panel back at the origin and shows it, then starts
    /// New; player only exists once that coroutine has run, so the button handlers ignore input
    /// until then.
    /// </summary>
    public static void NewGame() {
        CheckEx();

        if(instance.episode == null) {
            throw new NullReferenceException("Episode is not loaded");
        }

        instance.ClearTextureStack();

        instance.btBombed = false;
        instance.btFrozen = false;

        instance.rt.anchoredPosition = Vector2.zero;
        instance.gameObject.SetActive(true);
        instance.StartCoroutine(instance.New());
        instance.qbomb.SetActive(true);
        instance.qstopwatch.SetActive(true);
        instance.btBombAnimator.Play("idle");
        instance.btFreezeAnimator.Play("idle");
        instance.hud.Reset();
    }

    #region Buttons
    /// <summary>
    /// Static button entry point; does nothing until an episode is loaded and New has created the
    /// player.
    /// </summary>
    public static void BtStoryForward() {
        if(instance == null || instance.episode == null || instance.player == null) return;
        Debug.Log(":)");
        instance.StoryForward();
        if(GUtil.SoundOn) {
            instance.soundBank.PlayEffect("click");
        }
    }

    /// <summary>
    /// Acts only while the animator is in IdleStory. In Response it moves to the next panel; in
    /// Story it turns the current panel into its question.
    /// </summary>
    public void StoryForward() {
        Debug.Log("StoryForward");
        
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("IdleStory")) {
            
            if(state == State.Response) {
                // Panel index doubles as question index, so this advances both.
                player.currentPanel++;
                StartCoroutine(SetupPanelAndThings(true));
            } else if(state == State.Story) {

                if(GUtil.SoundOn) {
                    instance.soundBank.StopEffects();
                    instance.soundBank.PlayEffect("click");
                }

                Debug.Log("SETUP A QUESTION!");
                answerButtons.Map(button => button.gameObject.SetActive(true));
                animator.Play("StoryToQuestion");
                // Minus one marks that no answer is picked yet; BtGoAnswer refuses until
                // AnswerSelect sets it.
                player.currentAnswerIndex = -1;
                answerGoButton.SetActive(false);

                // GlobalState = State.Story, faz lógica da pergunta
                questionPowers.SetActive(true);
                questionBt.SetActive(false);

                // Setup da pergunta...

                var curQuestion = episode.Questions[player.currentPanel];

                // Answers are read in the current language, so the language must not change
                // between this setup and scoring.
                var answers = curQuestion.Answers[GUtil.GetLang()];
                realIds.Shuffle();
                // The bound is the shorter of answers and buttons, while realIds indexes the
                // answers in shuffled order.
                for(int i = 0; i < answers.Length && i < answerButtons.Length; i++) {
                    answerButtons[i].answerText.text = answers[realIds[i]].Asset.Value;
                }

                questionText.text = GetQuestionText();
                var qimg = GetQuestionImage();
                questionImage.texture = qimg;
                clearTextureStack.Push(qimg);
                questionImage.SetNativeSize();
                // GetQuestionImage returns null when no image asset is found, so scaling is
                // skipped then.
                if(questionImage.texture != null)
                    questionImage.transform.localScale = GUtil.GetScale(questionImage.texture.width);

                // The clock restarts at full time and alert stage 0 for each question.
                clockTime = clockStartTime;
                lastClockState = 0;
                clockController.PlayIdle();

                state = State.Question;
                // Delayed calls repeat the idle clock and grey out power-ups already used this
                // game once the transition has begun.
                Yield(0.05f, () => {
                    clockController.PlayIdle();
                });

                Yield(0.25f, () => {
                    if(btBombed) {
                        btBombAnimator.Play("disabled");
                    }

                    if(btFrozen) {
                        btFreezeAnimator.Play("disabled");
                    }
                });

            }
        }
    }

    /// <summary>
    /// Static entry for an answer button; it also swaps the power-up bar back for the question
    /// button.
    /// </summary>
    public static void BtAnswerSelect(int index) {
        if(instance == null || instance.episode == null || instance.player == null) return;
        instance.AnswerSelect(index);

        if(GUtil.SoundOn) {
            instance.soundBank.PlayEffect("click");
        }

        instance.questionPowers.SetActive(false);
        instance.questionBt.SetActive(true);
    }

    State state = State.Story;

    /// <summary>
    /// Resets the scroller offset now and again at 0.3 and 0.5 seconds. Each canvas group is then
    /// faded from 0 to 1 over 0.5 seconds, staggered: with three groups the fades start at 0.9, 1.4
    /// and 1.9 seconds.
    /// </summary>
    public void AnimateCurrentPanel() {
        scrollerRT.offsetMin = Vector2.zero;

        Yield(0.3f, () => {
            scrollerRT.offsetMin = Vector2.zero;
        });

        Yield(0.5f, () => {
            Debug.Log(scrollerRT.offsetMin);
            scrollerRT.offsetMin = Vector2.zero;
        });

        if(currentPanelAnimatables == null || currentPanelAnimatables.Count == 0) {
            return;
        }

        for(int i = 0; i < currentPanelAnimatables.Count; i++) {
            // Everything is hidden first, so nothing shows before its own delay.
            currentPanelAnimatables[i].alpha = 0;
        }

        var delay = 0.9f;
        for(int i = 0; i < currentPanelAnimatables.Count; i++) {
            LeanTween.value(currentPanelAnimatables[i].gameObject, 0f, 1f, 0.5f)
                .setOnUpdateObject((float val, object obj) => {
                    var c = obj as CanvasGroup;
                    c.alpha = val;
                }).setDelay(delay).setOnUpdateParam(currentPanelAnimatables[i]);

            // A paired clip plays on the first effects source at the same delay as its group's
            // fade, and only when sound is on.
            if(currentPanelAudioClips.ContainsKey(currentPanelAnimatables[i]) && GUtil.SoundOn) {
                var clip = currentPanelAudioClips[currentPanelAnimatables[i]];
                Yield(delay, () => {
                    soundBank.effectsSource[0].clip = clip;
                    soundBank.effectsSource[0].Play();
                    Debug.Log("PLAYED DYNAMIC EFFECT");
                });
            }

            delay += 0.5f;
        }
        
    }

    /// <summary>
    /// index arrives as a button position; the stored currentAnswerIndex is the real answer index,
    /// while the outline goes on the pressed button. With realIds {2,0,1}, pressing button 1 stores
    /// answer 0.
    /// </summary>
    public void AnswerSelect(int index) {
        int indexWithoutRandom = index;
        index = realIds[index];
        answerButtons.Map(item => item.HideOutline());
        player.currentAnswerIndex = index;

        answerButtons[indexWithoutRandom].ShowOutline();
        answerGoButton.SetActive(true);

        if(GUtil.SoundOn) {
            soundBank.PlayEffect("click");
        }
    }
    #endregion

    /// <summary>
    /// Ignored unless the animator is idle on the question and an answer has been chosen.
    /// </summary>
    public void BtGoAnswer() {
        if(!animator.GetCurrentAnimatorStateInfo(0).IsName("IdleQuestion"))
            return;
        if(player.currentAnswerIndex < 0)
            return;

        soundBank.StopEffects();
        timeUpAudioSource.Stop();

        Debug.Log(player.currentAnswerIndex);

        // The previous response texture is queued for destruction before it is replaced.
        if(lastResponseTexture != null) {
            clearTextureStack.Push(lastResponseTexture);
        }

        lastResponseTexture = GetResponseTexture();
        responseImage.texture = lastResponseTexture;
        responseImage.SetNativeSize();
        if(responseImage.texture != null)
            responseImage.transform.localScale = GUtil.GetScale(responseImage.texture.width); 

        responseText.text = GetResponseText();

        // Points above 0 cost nothing; 0 down to -40 costs one heart; below -40 costs two. For
        // example -50 gives dmg 2, while -40 or 0 give 1.
        var npoints = GetResponsePoints();
        int dmg = 0;
        if(npoints <= 0) {
            dmg = 1;
            if(npoints < -40) {
                dmg++;
            }

            if(GUtil.SoundOn) {
                soundBank.PlayEffect("error");
            }
        } else {
            if(GUtil.SoundOn) {
                soundBank.PlayEffect("success");
            }
        }

        // Each lost heart passes the new count to the HUD: from 2 hearts with dmg 2 it calls
        // KillHeart(1), then KillHeart(0).
        while(dmg > 0) {
            player.currentHearts--;
            dmg--;
            hud.KillHeart(player.currentHearts);
        }

        animator.Play("QuestionToResponse");

        state = State.Response;
    }

    public void BtGameOverExit() {
        StartCoroutine(GameOverExit());
    }

    /// <summary>
    /// Spreads the exit over several frames: shows the ads loader, shows the episode menu, requests
    /// a Chartboost interstitial, clears the panel, then hides the loader. Deactivating this object
    /// stops its coroutines, so it has to be the last step.
    /// </summary>
    IEnumerator GameOverExit() {
        if(GUtil.SoundOn) {
            soundBank.PlayEffect("click");
        }

        yield return null;
        adsLoader.SetActive(true);

        yield return null;
        QuizGameV3.UnloadEpisode();
        yield return new WaitForSeconds(0.1f);
        yield return null;
        SelectEpisodeMenu.instance.Show();

        yield return null;
        Chartboost.showInterstitial(CBLocation.GameOver);
        yield return new WaitForSeconds(0.1f);
        yield return null;

        ClearUpPanelAndThings();

        yield return null;

        adsLoader.SetActive(false);
        
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only while idle on the response screen. No hearts left leads to game over; the last
    /// question leads to victory and marks the episode played; otherwise the next story panel is
    /// built.
    /// </summary>
    public void BtResponse() {
        if(!animator.GetCurrentAnimatorStateInfo(0).IsName("IdleResponse"))
            return;

        soundBank.StopEffects();
        timeUpAudioSource.Stop();

        if(GUtil.SoundOn) {
            soundBank.PlayEffect("click");
        }
        

        if(player.currentHearts <= 0) {
            var gotx = GetGameOverTexture();
            gameOverImage.texture = gotx;
            clearTextureStack.Push(gotx);
            gameOverImage.SetNativeSize();
            if(gameOverImage.texture != null)
                gameOverImage.transform.localScale = GUtil.GetScale(gameOverImage.texture.width);
            gameOverText.text = GetGameOverText();
            gameOverTitleText.text = Client.GetText("GAME OVER", GUtil.GetLang(), "GAME OVER");
            animator.Play("GameOver");
            if(GUtil.SoundOn) {
                soundBank.PlayEffect("game_over");
            }
            return;
        }

        // With 5 questions, panel 4 gives 4 + 1 >= 5, so answering the last question ends in
        // victory.
        if(player.currentPanel + 1 >= episode.Questions.Length) {
            Debug.Log("ENDED!");

            var vtx = GetVictoryTexture();
            gameOverImage.texture = vtx;
            clearTextureStack.Push(vtx);
            gameOverImage.SetNativeSize();
            if(gameOverImage.texture != null)
                gameOverImage.transform.localScale = GUtil.GetScale(gameOverImage.texture.width);
            gameOverText.text = GetVictoryText();
            gameOverTitleText.text = Client.CurrentProjectInfo.GetDictKey(GUtil.GetLang(), "SUCESSO");
            animator.Play("Victory");
            GUtil.SetEpisodePlayed(episode.Id, true);
            return;
        }

        // Panel advances before the rebuild because SetupPanelAndThings reads player.currentPanel.
        player.currentPanel++;
        animator.Play("ResponseToStory");
        scrollerRT.offsetMin = Vector2.zero;
        
        StartCoroutine(SetupPanelAndThings(true));
    }

    // ITEMS
    private bool btBombed = false;
    /// <summary>
    /// btBombed above allows one bomb per game; NewGame clears it.
    /// </summary>
    public Animator btBombAnimator;

    /// <summary>
    /// Hides the first button, in display order, whose real answer scores 0 or less and bursts 15
    /// particles there. The break limits it to one wrong answer per use.
    /// </summary>
    public void BtBomb() {
        if(btBombed) {
            return;
        }

        btBombed = true;

        for(int i = 0; i < answerButtons.Length; i++) {
            int realIndex = realIds[i];
            if(episode.Questions[player.currentPanel].Answers[GUtil.GetLang()][realIndex].Points <= 0) {
                answerButtons[i].gameObject.SetActive(false);
                bombParticles[i].SetActive(true);
                bombParticles[i].GetComponent<ParticleSystem>().Emit(15);
                break;
            }
        }

        // Recorded on the player, apart from the local btBombed flag.
        player.usedBomb = true;

        btBombAnimator.Play("disabled");

        if(GUtil.SoundOn) {
            soundBank.PlayEffect("item_bomb");
        }
    }

    /// <summary>
    /// One extra-time use per game; NewGame clears it.
    /// </summary>
    private bool btFrozen = false;
    public Animator btFreezeAnimator;

    /// <summary>
    /// Adds 60 seconds to the running clock, so 4.2 becomes 64.2. lastClockState is left as it is,
    /// so alert stages already passed do not fire again.
    /// </summary>
    public void BtExtraTime() {
        if(btFrozen) {
            return;
        }

        btFrozen = true;
        btFreezeAnimator.Play("disabled");
        timeUpAudioSource.Stop();

        clockTime += 60;

        clockPs.Emit(8);

        clockController.PlayIdle();

        if(GUtil.SoundOn) {
            soundBank.PlayEffect("item_moretime");
        }
    }

    /// <summary>
    /// Waits one frame and 0.05 seconds after the Start animation before building the player, then
    /// lays out the first panel and sets the localized title.
    /// </summary>
    public IEnumerator New() {
        adsLoader.SetActive(false);
        yield return null;
        animator.Play("Start");
        yield return new WaitForSeconds(0.05f);
        player = EpisodePlayer.FromEpisode(episode);
        
        scrollerRT.offsetMin = Vector2.zero;

        StartCoroutine(SetupPanelAndThings(true));
        titleText.text = episode.Name[GUtil.GetLang()];
    }

    /// <summary>
    /// Takes the last text asset in the question, unless one marked IsKey appears first, which ends
    /// the search. For assets [text A, text B(IsKey), text C] it returns B.
    /// </summary>
    public string GetQuestionText() {
        var curPanel = player.currentPanel;
        var question = episode.Questions[curPanel];
        var qAssets = question.Assets[GUtil.GetLang()];
        var txt = string.Empty;
        for(int i = 0; i < qAssets.Length; i++) {
            if(qAssets[i].Type != "text") continue;
            txt = qAssets[i].Value;
            if(qAssets[i].IsKey) {
                break;
            }
        }
        return txt;
    }

    /// <summary>
    /// Same selection rule as GetQuestionText, for images. It reads the file at the asset's HDPath
    /// into a new texture that LoadImage resizes from the 2x2 placeholder; the caller must destroy
    /// it.
    /// </summary>
    public Texture2D GetQuestionImage() {
        var curPanel = player.currentPanel;
        var question = episode.Questions[curPanel];
        var qAssets = question.Assets[GUtil.GetLang()];
        var url = string.Empty;
        for(int i = 0; i < qAssets.Length; i++) {
            if(qAssets[i].Type != "image") continue;
            url = qAssets[i].Value;
            if(qAssets[i].IsKey) {
                break;
            }
        }
        // No image asset means no texture, and the caller checks for that.
        if(url.Length < 1) return null;
        var assetRef = Client.GetAssetRefByURL(url);
        if(assetRef == null) return null;

        var bytes = File.ReadAllBytes(assetRef.HDPath);
        var tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        return tex;
    }

    /// <summary>
    /// currentAnswerIndex is already the real answer index, so no realIds lookup is needed here.
    /// </summary>
    public string GetResponseText() {
        var curPanel = player.currentPanel;
        var question = episode.Questions[curPanel];
        return question.Answers[GUtil.GetLang()][player.currentAnswerIndex].ReactionText;
    }

    /// <summary>
    /// Returns null when the chosen answer has no reaction asset or the asset cannot be resolved;
    /// otherwise it returns a new texture the caller must destroy.
    /// </summary>
    public Texture2D GetResponseTexture() {
        var curPanel = player.currentPanel;
        var question = episode.Questions[curPanel];
        var reactionAsset = question.Answers[GUtil.GetLang()][player.currentAnswerIndex].ReactionAsset;
        if(reactionAsset == null) return null;
        var assetRef = Client.GetAssetRefByURL(reactionAsset.Value);
        if(assetRef == null) return null;

        var bytes = File.ReadAllBytes(assetRef.HDPath);
        var tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        return tex;
    }

    /// <summary>
    /// Localized game-over image, loaded like GetQuestionImage, or null when missing.
    /// </summary>
    public Texture2D GetGameOverTexture() {
        var ga = episode.GetGameOverTextureAsset(GUtil.GetLang());
        if(ga == null) return null;
        var assetRef = Client.GetAssetRefByURL(ga.Value);
        if(assetRef == null) return null;
        var bytes = File.ReadAllBytes(assetRef.HDPath);
        var tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        return tex;
    }

    /// <summary>
    /// Localized victory image, or null when missing.
    /// </summary>
    public Texture2D GetVictoryTexture() {
        var ga = episode.GetVictoryTextureAsset(GUtil.GetLang());
        if(ga == null) return null;
        var assetRef = Client.GetAssetRefByURL(ga.Value);
        if(assetRef == null) return null;
        var bytes = File.ReadAllBytes(assetRef.HDPath);
        var tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        return tex;
    }

    /// <summary>
    /// The text getters return null when the episode has no asset for the current language.
    /// </summary>
    public string GetGameOverText() {
        var ga = episode.GetGameOverTextAsset(GUtil.GetLang());
        if(ga == null) return null;
        return ga.Value;
    }

    public string GetTimeoutText() {
        var ga = episode.GetTimeoutTextAsset(GUtil.GetLang());
        if(ga == null) return null;
        return ga.Value;
    }

    public string GetVictoryText() {
        var ga = episode.GetVictoryTextAsset(GUtil.GetLang());
        if(ga == null) return null;
        return ga.Value;
    }

    /// <summary>
    /// Sign and size of this value decide the heart damage in BtGoAnswer.
    /// </summary>
    public int GetResponsePoints() {
        var curPanel = player.currentPanel;
        var question = episode.Questions[curPanel];
        return question.Answers[GUtil.GetLang()][player.currentAnswerIndex].Points;
    }

    /// <summary>
    /// Creates the lists on first use, then destroys the panel's clones, clips and queued textures
    /// and forces a garbage collection. It also drops any unpaired audio clip.
    /// </summary>
    public void ClearUpPanelAndThings() {
        if(currentPanelObjects == null) {
            currentPanelObjects = new List<UnityEngine.Object>();
        }

        if(currentPanelAnimatables == null) {
            currentPanelAnimatables = new List<CanvasGroup>();
        }

        if(currentPanelAudioClips == null) {
            currentPanelAudioClips = new Dictionary<CanvasGroup, AudioClip>();
        }

        currentPanelAnimatables.Clear();
        currentPanelAudioClips.Clear();
        lastAnimatableAudioClip = null;

        foreach(var o in currentPanelObjects) {
            Destroy(o);
        }

        currentPanelObjects.Clear();

        ClearTextureStack();

        System.GC.Collect();
    }

    /// <summary>
    /// Lays the question's assets out top to bottom, with pY counting the height used so far.
    /// Images keep their aspect ratio at the clone's width, texts get a fixed height per scale
    /// step, and an audio asset is paired with the next image. The Go button is added last, so it
    /// fades in after the content.
    /// </summary>
    public IEnumerator SetupPanelAndThings(bool animateCurPanel) {
        ClearUpPanelAndThings();

        var offsetMax = scrollItemTransform.offsetMax;
        offsetMax.y = 0;
        scrollItemTransform.offsetMax = offsetMax;

        // Destroy takes effect at the end of the frame, so waiting one frame clears out the old
        // clones before new ones are laid out.
        yield return null;

        var curPanel = player.currentPanel;
        var question = episode.Questions[curPanel];
        var qAssets = question.Assets[GUtil.GetLang()];
        float pY = 0f;
        for(int i = 0; i < qAssets.Length; i++) {
            if(qAssets[i].Type == "image") {
                var assetRef = Client.GetAssetRefByURL(qAssets[i].Value);
                if(assetRef != null) {
                    var bytesImg = File.ReadAllBytes(assetRef.HDPath);
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(bytesImg);

                    float tX = tex.width;
                    float tY = tex.height;

                    var nImg = Instantiate(imageTemplate.gameObject, 
                        imageTemplate.transform.position, imageTemplate.transform.rotation);
                    nImg.SetActive(true);
                    nImg.transform.SetParent(imageTemplate.transform.parent);
                    nImg.transform.localScale = Vector3.one;
                    var nImgRT = nImg.GetComponent<RectTransform>();

                    var nImgRT_aP = nImgRT.anchoredPosition;
                    // Y is negated because each item is placed downward from the top by the height
                    // used so far plus its own offset.
                    nImgRT_aP.y = (pY + qAssets[i].Offset.Y) * -1;
                    nImgRT.anchoredPosition = nImgRT_aP;

                    var off_min = nImgRT.offsetMin;
                    off_min.x = qAssets[i].Offset.Left;
                    nImgRT.offsetMin = off_min;

                    var off_max = nImgRT.offsetMax;
                    // offsetMax.x is measured from the right edge, so the right margin is stored
                    // as a negative value.
                    off_max.x = qAssets[i].Offset.Right * -1;
                    nImgRT.offsetMax = off_max;

                    var nImgRT_szd = nImgRT.sizeDelta;
                    // Height follows the clone's width: at width 600, a 1200x800 texture gives
                    // scale 0.5 and height 400.
                    float scale = (nImgRT.rect.width / tX);
                    nImgRT_szd.y = (scale * tY);
                    nImgRT.sizeDelta = nImgRT_szd;

                    pY += qAssets[i].Offset.Y + nImgRT_szd.y;

                    var hodor = nImg.GetComponent<ImageHodor>();

                    // Texture is owned by the stack and destroyed on the next clear.
                    clearTextureStack.Push(tex);
                    hodor.image.texture = tex;
                    currentPanelObjects.Add(nImg);
                    currentPanelAnimatables.Add(hodor.cg);

                    // A clip read earlier now plays when this image fades in; a text asset in
                    // between does not take it.
                    if(lastAnimatableAudioClip != null) {
                        currentPanelAudioClips.Add(hodor.cg, lastAnimatableAudioClip);
                        lastAnimatableAudioClip = null;
                    }
                }
            } else if(qAssets[i].Type == "audio") {
                var assetRef = Client.GetAssetRefByURL(qAssets[i].Value);
                if(assetRef != null) {
                    // Loads the local file through WWW and waits inside the coroutine until it is
                    // done.
                    var www = new WWW("file://" + assetRef.HDPath);
                    yield return www;
                    Debug.Log(www.error);
                    Debug.Log(www.bytes.Length);
                    // The file is decoded as a WAV clip.
                    var aclip = www.GetAudioClip(false, false, AudioType.WAV);
                    www.Dispose();

                    // A second audio asset before any image replaces the first one as the clip
                    // waiting to be paired.
                    lastAnimatableAudioClip = aclip;
                    currentPanelObjects.Add(aclip);
                }
            } else if(qAssets[i].Type == "text") {
                var nTxt = Instantiate(textTemplate.gameObject, 
                    textTemplate.transform.position, textTemplate.transform.rotation);

                nTxt.SetActive(true);
                nTxt.transform.SetParent(textTemplate.transform.parent);
                nTxt.transform.localScale = Vector3.one;
                var nTextRT = nTxt.GetComponent<RectTransform>();

                var nTextRT_aP = nTextRT.anchoredPosition;
                nTextRT_aP.y = (pY + qAssets[i].Offset.Y) * -1;
                nTextRT.anchoredPosition = nTextRT_aP;


                var off_min = nTextRT.offsetMin;
                off_min.x = qAssets[i].Offset.Left;
                nTextRT.offsetMin = off_min;

                var off_max = nTextRT.offsetMax;
                off_max.x = qAssets[i].Offset.Right * -1;
                nTextRT.offsetMax = off_max;

                var nTextRT_szd = nTextRT.sizeDelta;
                // Height is 30 per scale step plus 30, so a scale of 2 gives 90.
                nTextRT_szd.y = (qAssets[i].TextboxHeightScale * 30) + 30;
                nTextRT.sizeDelta = nTextRT_szd;

                pY += qAssets[i].Offset.Y + nTextRT_szd.y;

                var text = nTxt.GetComponent<TextHodor>();
                text.text.text = qAssets[i].Value;

                currentPanelObjects.Add(nTxt);
                currentPanelAnimatables.Add(text.cg);
            }
        }

        var szd = scrollItemTransform.sizeDelta;
        // Content height is everything laid out plus 75 of bottom margin.
        szd.y = pY + 75;
        scrollItemTransform.sizeDelta = szd;

        offsetMax = scrollItemTransform.offsetMax;
        offsetMax.y = 0;
        scrollItemTransform.offsetMax = offsetMax;

        currentPanelAnimatables.Add(questionGoButton.GetComponent<CanvasGroup>());

        // State returns to Story only after the layout is done, so StoryForward sees the correct
        // phase.
        state = State.Story;

        if(animateCurPanel) {
            AnimateCurrentPanel();
        }
    }


    /// <summary>
    /// Refreshes the HUD every frame. The clock runs only in Question and only while time remains.
    /// </summary>
    public void Update() {
        if(episode == null || player == null) return;
        hud.UpdateHUD(player, episode);

        if(state == State.Question && clockTime > 0) {
            clockTime -= Time.deltaTime;
            clockText.text = string.Format("{0}", Mathf.Ceil(clockTime));
            // Each alert fires once, in order, tracked by lastClockState. With 30 seconds they
            // fire below 22.5, 15 and 7.5 seconds, then below 5 seconds with the time-up sound and
            // the fullscreen clock.
            var perc = clockTime / clockStartTime;
            if(perc < 0.75f && lastClockState == 0) {
                clockController.PlayAlert1();
                lastClockState = 1;
            }

            if(perc < 0.50f && lastClockState == 1) {
                clockController.PlayAlert2();
                lastClockState = 2;
            }

            if(perc < 0.25f && lastClockState == 2) {
                clockController.PlayAlert2();
                lastClockState = 3;
            }

            if(clockTime < 5.0f && lastClockState == 3) {
                clockController.PlayAlert3();
                lastClockState = 4;

                if(GUtil.SoundOn) {
                    timeUpAudioSource.Play();
                }
                FullscreenClock.Show();
            }


            // Timeout is game over: every heart is removed one by one through the HUD, and the
            // state change stops the clock.
            if(clockTime <= 0) {
                soundBank.StopEffects();
                timeUpAudioSource.Stop();
                clockController.PlayIdle();

                var gotx = GetGameOverTexture();
                gameOverImage.texture = gotx;
                clearTextureStack.Push(gotx);
                gameOverImage.SetNativeSize();
                if(gameOverImage.texture != null)
                    gameOverImage.transform.localScale = GUtil.GetScale(gameOverImage.texture.width);
                gameOverText.text = GetTimeoutText();
                gameOverTitleText.text = "GAME OVER";

                animator.Play("GameOver");

                // lower hearts...
                int dmg = player.currentHearts;

                while(dmg > 0) {
                    player.currentHearts--;
                    dmg--;
                    hud.KillHeart(player.currentHearts);
                }
                state = State.GameOver;

                if(GUtil.SoundOn) {
                    instance.soundBank.PlayEffect("game_over");
                }
            }
        }
    }
}
