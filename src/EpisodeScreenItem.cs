/*
 * A list entry for one episode in the selection menu. Setup fills in the title and descriptions in
 * the current language and loads the cover. It then shows coming-soon, play/delete or download
 * controls according to the episode's downloader. Cover bytes are kept in a static cache by
 * episode id, so a later Setup of the same episode decodes the cover without waiting. The
 * download, delete and play buttons start coroutines that poll the downloader and swap the visible
 * controls when it finishes. Clear stops those coroutines and frees the cover texture. Expand and
 * minimize tween the row height and swap the short and full descriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using CloudQuiz;
using UnityEngine.SceneManagement;
using System.Runtime.Remoting;

public class EpisodeScreenItem : ScreenItem
{
    /// <summary>
    /// Maps an episode Id to its encoded cover bytes. It is shared by all items and created on the
    /// first Setup.
    /// </summary>
    private static Dictionary<string, byte[]> episodeCoverCache = null;

    private RectTransform rt;

    public LayoutElement thisLayoutElement;

    public Text textIndex;
    public Text textTitle;
    public Text textShortDescription;
    public Text textFullDescription;

    public Text textKeepReading;

    public RawImage imagePreview;

    public GameObject goPlayed;

    public GameObject readMore, readLess;
    
    private string workingEpisodeId;
    private CloudQuiz.Episode workingEpisode;
    private EpisodeInfo workingEpisodeInfo;

    public GameObject downloadingGo;
    public Text downloadingText;

    public GameObject playGo;
    public GameObject downloadGo;
    public GameObject deleteGo;

    public GameObject comingSoon;
    public Text comingSoonText;
    public Text comingSoonDate;

    public SoundBank soundBank;

    /// <summary>
    /// Blocks a second expand or minimize until the current height tween completes.
    /// </summary>
    private bool canInteract = true;

    private Texture2D heroTex;

    private EpisodeDownloader downloader;
    /// <summary>
    /// Set by Clear and checked by the polling coroutines so they exit at their next check.
    /// </summary>
    private bool killRoutines = false;
    /// <summary>
    /// Static, so only one item at a time runs the progress loop in WaitForImages; other items wait
    /// until it is released.
    /// </summary>
    private static bool imgLock;

    /// <summary>
    /// Guards PlayRoutine so repeated taps during its 1-second wait do not start the episode twice.
    /// </summary>
    private bool canPl = true;

    void Start()
    {
        rt = this.GetComponent<RectTransform>();
        this.readLess.SetActive(false);
        this.textFullDescription.gameObject.SetActive(false);
    }

    public override float Height
    {
        get
        {
            if(this.rt == null)
            {
                return 0f;
            }

            // Reports the item's bottom extent: an item at y -1200 with height 515 gives 1715,
            // which EpisodeParentResize uses to size the list.
            return Mathf.Abs(this.rt.anchoredPosition.y) + this.rt.sizeDelta.y;
        }
    }

    void Update()
    {
    }

    public void Clear()
    {
        this.killRoutines = true;
        
        // The downloader's coroutines were also started on this item, so they stop here as well.
        base.StopAllCoroutines();
        // A stopped WaitForImages would otherwise leave imgLock held and block every other item's
        // download loop.
        imgLock = false;
        Destroy(heroTex);
    }
    
    public void Setup(EpisodeInfo episode)
    {
        // The row stays hidden while its fields and buttons are set; both return paths restore
        // alpha to 1.
        this.GetComponent<CanvasGroup>().alpha = 0f;

        Debug.Log("Setting up episode " + episode.Id + " (info)");

        this.killRoutines = false;
        this.canInteract = true;

        this.downloadingText.text = string.Empty;

        this.textTitle.text = episode.Name[GUtil.GetLang()];

        this.workingEpisodeId = episode.Id;
        this.workingEpisodeInfo = episode;

        // The downloader is looked up by episode id and its Init runs as a coroutine on this item,
        // so Clear stops it too.
        downloader = Client.GetDownloader(this.workingEpisodeInfo.Id);
        StartCoroutine(downloader.Init(Client.DownloaderParent));

        if(episodeCoverCache == null)
        {
            episodeCoverCache = new Dictionary<string, byte[]>();
        }

        // A cache hit decodes the stored bytes at once. A miss starts polling for the cover file,
        // and WaitForCoverDownload then adds the bytes to the cache.
        if(episodeCoverCache.ContainsKey(this.workingEpisodeInfo.Id))
        {
            byte[] coverBytes = episodeCoverCache[this.workingEpisodeInfo.Id];

            // LoadImage replaces the 2x2 size with the image's own dimensions.
            this.heroTex = new Texture2D(2, 2);
            this.heroTex.LoadImage(coverBytes);

            this.imagePreview.texture = this.heroTex;
            this.imagePreview.SetAllDirty();
            this.imagePreview.SetNativeSize();

            imagePreview.transform.localScale = GUtil.GetScale(heroTex.width);
        }
        else
        {
            StartCoroutine("WaitForCoverDownload");
        }

        this.textTitle.text = episode.Name[GUtil.GetLang()];
        this.textShortDescription.text = episode.ShortDescription[GUtil.GetLang()];
        this.textFullDescription.text = episode.Description[GUtil.GetLang()];

        if(GUtil.WasEpisodePlayed(episode.Id))
        {
            this.goPlayed.SetActive(true);
        }
        else
        {
            this.goPlayed.SetActive(false);
        }

        if (episode.ComingSoon == true) {
            comingSoon.SetActive(true);
            this.playGo.SetActive(false);
            this.downloadGo.SetActive(false);
            this.downloadingGo.SetActive(false);
            this.deleteGo.SetActive(false);

            // Year 1 is the DateTime minimum, so a default release date shows no date.
            if (episode.StaticReleaseDate.Year > 1) {
                // Systems not set to English get day/month/year, English month/day/year: day 5,
                // month 3 shows 5/3/… or 3/5/….
                if (Application.systemLanguage != SystemLanguage.English) {
                    comingSoonDate.text = episode.StaticReleaseDate.Day.ToString() + "/" + episode.StaticReleaseDate.Month.ToString() + "/" + episode.StaticReleaseDate.Year.ToString();
                } else {
                    comingSoonDate.text = episode.StaticReleaseDate.Month.ToString() + "/" + episode.StaticReleaseDate.Day.ToString() + "/" + episode.StaticReleaseDate.Year.ToString();
                }
            }
            else
            {
                Debug.Log(episode.StaticReleaseDate.Year);
                comingSoonDate.text = string.Empty;
            }

            this.GetComponent<CanvasGroup>().alpha = 1f;
            return;
        } 

        // A downloaded copy whose version is no longer valid is deleted before the state check
        // below.
        if (this.downloader.IsDownloaded && !this.downloader.IsVersionValid) {
            Debug.Log("invalid version of episode");
            Debug.Log(this.workingEpisodeInfo.Name);
            this.downloader.DeleteEpisodeFiles();
        } 

        if (this.downloader.IsDownloaded) {
            this.playGo.SetActive(true);
            this.downloadGo.SetActive(false);
            this.downloadingGo.SetActive(false);
            // BtPlay needs workingEpisode. It is set here for existing downloads and by
            // WaitForImages for new ones.
            this.workingEpisode = this.downloader.LoadedEpisode;
            this.deleteGo.SetActive(true);
        } else {
            this.playGo.SetActive(false);
            this.downloadGo.SetActive(true);
            this.downloadingGo.SetActive(false);
            this.deleteGo.SetActive(false);
        }

        this.GetComponent<CanvasGroup>().alpha = 1f;
    }

    /// <summary>
    /// Polls every 0.5 s until the current language's cover asset exists and reports downloaded.
    /// killRoutines is checked only after an asset ref has been found.
    /// </summary>
    private IEnumerator WaitForCoverDownload()
    {
        bool downloaded = false;

        Asset coverAsset = null;
        AssetRef aref = null;

        while(downloaded == false)
        {
            yield return new WaitForSeconds(0.5f);

            coverAsset = this.workingEpisodeInfo.Cover[GUtil.GetLang()];

            if(coverAsset == null)
            {
                continue;
            }

            aref = Client.GetAssetRefByURL(coverAsset.Value);

            if(aref == null)
            {
                continue;
            }
            
            downloaded = aref.IsDownloaded;

            if(killRoutines == true)
            {
                yield break;
            }
        }

        if(aref == null)
        {
            yield break;
        }

        // Reads the cover from its local HDPath. The same bytes are decoded for display and stored
        // in the cache.
        byte[] bytes = File.ReadAllBytes(aref.HDPath);
        
        this.heroTex = new Texture2D(2, 2);
        this.heroTex.LoadImage(bytes);        

        this.imagePreview.texture = this.heroTex;        
        this.imagePreview.SetAllDirty();
        this.imagePreview.SetNativeSize();
        imagePreview.transform.localScale = GUtil.GetScale(heroTex.width);

        episodeCoverCache.Add(this.workingEpisodeInfo.Id, bytes);
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Waits for the shared imgLock and takes it. Every 0.5 s it shows download progress until the
    /// episode's images are complete, then releases the lock and shows play and delete.
    /// </summary>
    private IEnumerator WaitForImages()
    {
        while (imgLock)
        {
            yield return new WaitForSeconds(0.25f);

            if (this.killRoutines == true)
            {
                yield break;
            }
        }
        imgLock = true;

        float imagesDownloaded = 0f;

        print("Ep " + workingEpisodeId + " dlded: " + imagesDownloaded);

        while (imagesDownloaded < 1f)
        {
            // The loaded episode may not exist yet, so it is read again from the downloader on
            // each pass.
            if (workingEpisode == null)
            {
                workingEpisode = downloader.LoadedEpisode;
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                // Downloaded is treated as a fraction: 0.437 shows as 44%.
                float downloadedPercent = Mathf.Round(downloader.Downloaded * 100);
                this.downloadingText.text = downloadedPercent + "%";

                // The loop ends when ImagesDownloadedPct reaches 1. This is a separate measure
                // from the percentage shown.
                imagesDownloaded = workingEpisode.ImagesDownloadedPct;

                yield return new WaitForSeconds(0.5f);

                print("Ep " + workingEpisodeId + " dlded: " + imagesDownloaded);
            }

            // Exiting here leaves imgLock set; Clear is what releases it.
            if (this.killRoutines == true)
            {
                yield break;
            }
        }

        imgLock = false;
        this.downloadingText.text = string.Empty;
        this.downloadingGo.SetActive(false);
        this.playGo.SetActive(true);
        this.deleteGo.SetActive(true);

        yield return new WaitForSeconds(0.1f);
    }

    public void BtPlay()
    {
        StartCoroutine(PlayRoutine());

        if (GUtil.SoundOn)
        {
            this.soundBank.PlayEffect("click");
        }
    }

    public void BtDownload()
    {
        // Every action button hides while the progress indicator shows, until WaitForImages brings
        // back play and delete.
        playGo.SetActive(false);
        this.downloadGo.SetActive(false);
        deleteGo.SetActive(false);
        downloadingGo.SetActive(true);

        // The download itself and the progress watcher run as two separate coroutines on this
        // item.
        StartCoroutine(downloader.Start(Client.DownloaderParent));

        StartCoroutine("WaitForImages");
    }

    public void BtDelete()
    {
        playGo.SetActive(false);
        downloadGo.SetActive(false);
        deleteGo.SetActive(false);
        downloadingGo.SetActive(true);

        // Deletion can continue in the background, so WaitForDelete polls IsDeleting every 0.1 s
        // before offering the download button again.
        downloader.DeleteEpisodeFiles();

        StartCoroutine(WaitForDelete());
    }

    private IEnumerator WaitForDelete()
    {
        while(downloader.IsDeleting)
        {
            yield return new WaitForSeconds(0.1f);
        }

        downloadGo.SetActive(true);
        downloadingGo.SetActive(false);
        playGo.SetActive(false);
    }

    public void BtExpand()
    {
        // Fades out the short text while the row grows from 515 to 690 over 0.25 s. It then swaps
        // in the full text and fades it in over 0.4 s. Input is allowed again when the first fade
        // ends.
        if (!canInteract) return;
        canInteract = false;

        var cg = this.textFullDescription.GetComponent<CanvasGroup>();
        var cg2 = this.textShortDescription.GetComponent<CanvasGroup>();
        LeanTween.value(this.gameObject, 1, 0, 0.25f)
            .setOnUpdate((val) =>
            {
                cg2.alpha = val;
            })
            .setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() =>
            {
                canInteract = true;
            });
            

        LeanTween.value(this.gameObject, 515, 690, 0.25f)
            .setOnUpdate((val) =>
            {
                this.thisLayoutElement.minHeight = val;    
            })
            .setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() => 
            {
                this.textShortDescription.gameObject.SetActive(false);
                // The short text's alpha goes back to 1 so it is visible when BtMinimize
                // re-enables it.
                this.textShortDescription.GetComponent<CanvasGroup>().alpha = 1;
                this.textFullDescription.GetComponent<CanvasGroup>().alpha = 0;
                this.textFullDescription.gameObject.SetActive(true);
                LeanTween.value(this.gameObject, 0, 1, 0.4f)
                    .setOnUpdate((val2) =>
                    {
                        cg.alpha = val2;
                    })
                    .setEase(LeanTweenType.easeOutBack);
            });

        this.readMore.SetActive(false);
        this.readLess.SetActive(true);

        if (GUtil.SoundOn)
        {
            this.soundBank.PlayEffect("click");
        }
    }

    public void BtMinimize()
    {
        if (!canInteract) return;
        canInteract = false;

        // The texts swap at once while the height eases back from 690 to 515 over 1 s; input stays
        // blocked until that tween completes.
        this.textShortDescription.gameObject.SetActive(true);
        this.textFullDescription.gameObject.SetActive(false);

        LeanTween.value(this.gameObject, 690, 515, 1f)
            .setOnUpdate((val) =>
            {
                this.thisLayoutElement.minHeight = val;
            })
            .setEase(LeanTweenType.easeOutElastic)
            .setOnComplete(() =>
            {
                canInteract = true;
            });

        this.readMore.SetActive(true);
        this.readLess.SetActive(false);

        if (GUtil.SoundOn)
        {
            this.soundBank.PlayEffect("click");
        }
    }

    private IEnumerator PlayRoutine()
    {
        // canPl stays false through the 1 s wait, so taps during that time are ignored.
        if (!canPl) yield break;
        canPl = false;

        this.soundBank.StopMusic();
        if (GUtil.SoundOn) soundBank.PlayEffect("button_play");
        
        // Starts the episode held in workingEpisode, which Setup or WaitForImages set.
        QuizGameV3.LoadEpisode(this.workingEpisode);
        QuizGameV3.NewGame();

        yield return new WaitForSeconds(1f);
        canPl = true;
        // The menu hides only after the 1 s delay.
        SelectEpisodeMenu.instance.Hide();

        yield return new WaitForSeconds(0.1f);
    }

}
