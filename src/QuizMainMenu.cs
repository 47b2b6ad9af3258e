/*
 * Main menu that starts the CloudQuiz client and hands off to episode selection. Awake wires the
 * client callbacks, initializes GUtil and connects. A failed connection shows the no-internet
 * object, bumps its counter and immediately retries. Once the client is ready, pending assets are
 * saved and, after a second, the forward button appears and BtPlay moves to SelectEpisodeMenu.
 * Music stops while an ad interstitial is displayed and resumes when it closes.
 */
using UnityEngine;
using System.Collections;


public class QuizMainMenu : Yielder 
{
    public static QuizMainMenu instance;
    public SoundBank soundBank;
    public GameObject fwdButton;
    public GameObject loadingEpisodesObject;
    public GameObject noInternetObject;
    public UnityEngine.UI.Text noInternetCounter;
    private int noInternetCount;

    public string CQUIZVERSION = "4";
    public string contentAddress = "https://content.example/episodes";

    void Awake()
    {
        instance = this;
        
        noInternetObject.SetActive(false);
        Debug.Log("START");
        fwdButton.SetActive(false);

        // The client invokes LieFi.Show through this callback.
        CloudQuiz.Client.OnLieFi = LieFi.Show;
        
		CloudQuiz.Client.OnConnect += (sender, args) =>
        {
			if (!args.Success)
            {
                Debug.LogError("CONNECTION ERROR :(");
                // Each failure triggers another Connect, so the counter shows how many attempts
                // have failed.
                RetryConnection();
                
                noInternetObject.SetActive(true);

                noInternetCount++;
                noInternetCounter.text = noInternetCount.ToString();

                return;
			}
            Debug.Log("CONNECTED!");
            noInternetObject.SetActive(false);
		};
		
		CloudQuiz.Client.OnReady += (sender, args) =>
		{
			CloudQuiz.Client.SavePendingAssetsToSQL();
			// The coroutine is started by name, so renaming ReadyCoRoutine breaks this call.
			StartCoroutine("ReadyCoRoutine");
		};
		
		// Must come before RetryConnection, because Connect receives GUtil.PersistentDataService,
		// which is null until Init runs.
		GUtil.Init();
		RetryConnection();

        // Closing and dismissing share one handler that resumes main music only if music is
        // enabled and not already playing.
        ChartboostSDK.Chartboost.didCloseInterstitial +=ChartboostDidClose;
        ChartboostSDK.Chartboost.didDismissInterstitial +=ChartboostDidClose;
        ChartboostSDK.Chartboost.didDisplayInterstitial +=ChartboostDidDisplay;
	}

	public void RetryConnection()
	{
		CloudQuiz.Client.Connect("YOUR_APP_ID",
			contentAddress,
			CQUIZVERSION,
			GUtil.PersistentDataService);
	}

    /// <summary>
    /// Static handlers reach the menu through instance, so they rely on Awake having run.
    /// </summary>
    public static void ChartboostDidDisplay(ChartboostSDK.CBLocation location)
    {
        instance.soundBank.StopMusic();
    }

    public static void ChartboostDidClose(ChartboostSDK.CBLocation location)
    {
        if (GUtil.MusicOn)
        {
            Debug.Log("PLAY MUS");
            if (!instance.soundBank.IsPlayingMusic)
            {
                instance.soundBank.PlayMusic("main");
            }
        }
    }
	
	IEnumerator ReadyCoRoutine()
	{
        yield return new WaitForSeconds(1f);
        fwdButton.SetActive(true);
        loadingEpisodesObject.SetActive(false);

		if (GUtil.MusicOn)
		{
			Debug.Log("PLAY MUS");
			if (!soundBank.IsPlayingMusic)
			{
				soundBank.PlayMusic("main");
			}
		}

		BtPlay();
	}

	void Update()
	{
	}

	void OnEnable()
	{
		if (GUtil.MusicOn)
		{
			soundBank.PlayMusic("main");
		}
	}
    
	/// <summary>
	/// Blocks PlayRoutine from running again for the one second after it starts.
	/// </summary>
	bool canPl = true;
	public void BtPlay()
	{
		StartCoroutine(PlayRoutine());
	}

    public void Show()
    {
        gameObject.SetActive(true);
        GetComponent<CanvasGroup>().alpha = 1f;
        if (GUtil.MusicOn)
        {
            Debug.Log("PLAY MUS");
            if (!soundBank.IsPlayingMusic)
            {
                soundBank.PlayMusic("main");
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

	/// <summary>
	/// Fades this menu out over 0.5 s while the episode menu is shown, then re-allows play after
	/// one second and deactivates this menu.
	/// </summary>
	IEnumerator PlayRoutine()
	{
		if (!canPl)
			yield break;
		
		canPl = false;

        CanvasGroup cg = GetComponent<CanvasGroup>();
        LeanTween.value(gameObject, 1f, 0f, .5f)
            .setOnUpdate((float val) =>
                {
                    cg.alpha = val;
                });
        SelectEpisodeMenu.instance.Show();

        yield return new WaitForSeconds(1f);

        canPl = true;

        Hide();
        yield return new WaitForSeconds(.1f);
        GetComponent<CanvasGroup>().alpha = 1f;
    }
}
