/*
 * Episode selection screen. Show resets and activates the screen, then SlowShow tears down old
 * items over several frames and builds one item per CloudQuiz.Client.LightEpisodes entry from a
 * hidden template, numbering them from 1. SlowShow then shows the played/total count, may raise a
 * feedback prompt, fades the list in and requests a client update 15 seconds later. Resuming the
 * app also requests an update, and client updates re-dispatch translations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectEpisodeMenu : Yielder
{
    public EpisodeScreenItem epItemPrefab;
    public RectTransform epItemParent;
    public CanvasGroup canvasGroupAnimator;
    public FeedbackScreenItem feedbacker;

    public Text episodeCountText;

    List<EpisodeScreenItem> episodeScreens;

    public RateUs rateUs;

    public SoundBank soundBank;

    public static SelectEpisodeMenu instance;

    void Awake()
    {
        instance = this;
        episodeScreens = new List<EpisodeScreenItem>();

        // The template stays hidden so it does not appear as an item. Clones are activated one by
        // one.
        epItemPrefab.gameObject.SetActive(false);

        CloudQuiz.Client.OnUpdated += (sender, args) =>
        {
            EasyTranslationReplace.Dispatch();
        };
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause");
        // pauseStatus is true when pausing and false on resume. Only resume triggers an update.
        if (pauseStatus) return;
        CloudQuiz.Client.TryUpdate();
    }

    public void Show()
    {
        canvasGroupAnimator.alpha = 0f;

        CloudQuiz.Client.SavePendingAssetsToSQL();

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        gameObject.SetActive(true);
        GetComponent<CanvasGroup>().alpha = 1;
        StartCoroutine(SlowShow());

        if (GUtil.MusicOn)
        {
            Debug.Log("PLAY MUS");
            if (!soundBank.IsPlayingMusic)
            {
                soundBank.PlayMusic("main");
            }
        }

        // GetInt returns 0 for a missing key, so the prompt appears until sent_feedback0 is set to
        // 1. SetAsLastSibling draws it above its siblings.
        if (PlayerPrefs.GetInt("sent_feedback0") != 1)
        {
            feedbacker.gameObject.SetActive(true);
            feedbacker.GetComponent<RectTransform>().SetAsLastSibling();
        }
    }

    IEnumerator SlowShow()
    {
        // Clear old episadezes
        yield return null;
        canvasGroupAnimator.alpha = 0f;
        // Yields between each Clear and Destroy, spreading teardown across frames.
        foreach (var episodeScreen in episodeScreens)
        {
            episodeScreen.Clear();
            yield return null;
            Destroy(episodeScreen.gameObject);
        }
        episodeScreens.Clear();

        // Create new episadezes
        var eps = CloudQuiz.Client.LightEpisodes;
        int i = 0;
        Debug.Log("should create pepesodes");
        foreach (var epInfo in eps)
        {
            var go = Instantiate(epItemPrefab.gameObject,
                epItemPrefab.transform.position,
                epItemPrefab.transform.rotation);

            go.SetActive(true);
            var ps = go.GetComponent<EpisodeScreenItem>();

            go.transform.SetParent(epItemParent);
            // SetParent keeps world scale by default, so local scale is reset to keep clones the
            // same size as the template.
            go.transform.localScale = Vector3.one;

            ps.Setup(epInfo);
            ps.textIndex.text = (i+1).ToString();

            episodeScreens.Add(ps);

            ++i;
        }

        int watched = GUtil.EpisodesPlayed;
        // For example, 2 played of 7 listed shows 2/7. watched counts every saved played row, not
        // only listed episodes.
        episodeCountText.text = string.Format("{0}/{1}", watched, eps.Length);

        if (PlayerPrefs.GetInt("sent_feedback0") != 1)
        {
            feedbacker.gameObject.SetActive(true);
            feedbacker.GetComponent<RectTransform>().SetAsLastSibling();
        }

        rateUs.RefreshButton();
        yield return new WaitForSeconds(0.25f);
        LeanTween.alphaCanvas(canvasGroupAnimator, 1f, 0.5f);

        // Runs only if the menu stays active for 15 seconds, since deactivating the object stops
        // its coroutines.
        yield return new WaitForSeconds(15);
        CloudQuiz.Client.TryUpdate();
    }

    /// <summary>
    /// Clears items without destroying them. The next SlowShow destroys and rebuilds them.
    /// </summary>
    public void Hide()
    {
        foreach (var episodeScreen in episodeScreens)
        {
            episodeScreen.Clear();
        }
        canvasGroupAnimator.alpha = 0f;
        gameObject.SetActive(false);
    }

    public void BtSettings()
    {
        SettingsMenu.instance.Show();
        Hide();
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
