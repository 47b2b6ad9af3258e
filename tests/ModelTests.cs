/*
 * Checks how the quiz model types turn JSON into projects, episodes, questions and asset
 * references, how their dictionary and asset lookups fall back, and how media downloads, language
 * choice, image URLs and played-episode records behave. J lets the JSON be written with single
 * quotes. U gives each test fresh URLs, so files under persistentDataPath from other tests do not
 * match. Touch writes a one-byte file under a URL's MD5 name to count as a download. WithLang sets
 * the stored language and then restores it. The "engine" collection keeps xunit from running these
 * tests alongside others in that collection, since they share PlayerPrefs, Application and Screen
 * state.
 */
using CloudQuiz;
using SimpleJSON;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ModelTests
{
    /// <summary>
    /// Every apostrophe becomes a double quote, so a value can never hold a literal apostrophe.
    /// </summary>
    static JSONNode J(string s) => JSON.Parse(s.Replace('\'', '"'));
    /// <summary>
    /// A dashless GUID makes the URL's MD5 file name practically never already present on disk.
    /// </summary>
    static string U() => "http://h/" + Guid.NewGuid().ToString("N");
    static void Touch(string url) => File.WriteAllBytes(Path.Combine(Application.persistentDataPath, CloudQuiz.MD5.Sum(url)), new byte[] { 1 });

    /// <summary>
    /// An empty old value counts as none and is deleted rather than stored. systemLanguage is
    /// always reset to English, so a test that changes it inside f leaves no trace.
    /// </summary>
    static T WithLang<T>(string lang, Func<T> f)
    {
        string old = PlayerPrefs.GetString("lang", "");
        try { if (lang == null) PlayerPrefs.DeleteKey("lang"); else GUtil.SetLang(lang); return f(); }
        finally { if (old == "") PlayerPrefs.DeleteKey("lang"); else GUtil.SetLang(old); Application.systemLanguage = SystemLanguage.English; }
    }

    [Fact]
    public void ProjectInfoParsesAndLooksUpKeyThenLanguage()
    {
        // ProjectInfo's dictionary is keyed by word, then language. An unknown language or an
        // unknown key returns the key itself, so fr and PLAY give PLAY.
        var p = ProjectInfo.FromJSON(J("{'id':'p1','version':'3','episodes':[{'id':'e1'}],'dictionary':{'PLAY':{'pt':'Jogar','en':'Play'}}}"));
        Assert.Equal("p1", p.Id); Assert.Equal("3", p.Version); Assert.Equal("e1", p.Episodes.Single().Id);
        Assert.Equal("Play", p.GetDictKey("en", "PLAY"));
        Assert.Equal("PLAY", p.GetDictKey("fr", "PLAY"));
        Assert.Equal("NOPE", p.GetDictKey("pt", "NOPE"));
    }

    [Fact]
    public void ProjectParsesAndLooksUpLanguageThenKey()
    {
        // Project nests the other way, language then word, with the same fallback to the key.
        var p = Project.FromJSON(J("{'id':'p1','episodes':[{'id':'e1'}],'dictionary':{'pt':{'PLAY':'Jogar'},'en':{'PLAY':'Play'}}}"));
        Assert.Equal("e1", p.Episodes.Single().Id);
        Assert.Equal("Jogar", p.GetDictKey("pt", "PLAY"));
        Assert.Equal("PLAY", p.GetDictKey("fr", "PLAY"));
        Assert.Equal("NOPE", p.GetDictKey("en", "NOPE"));
    }

    [Fact]
    public void EpisodeInfoReadsTextsCoversAndComingSoonDate()
    {
        // Without coming_soon the fixed date is ignored and StaticReleaseDate stays default. fr
        // has no cover entry, yet it gets the pt cover cp.png.
        var e = EpisodeInfo.FromJSON(J("{'id':'e1','version':'2','name':{'pt':'N'},'description':{'pt':'D'},'short_description':{'pt':'S'},'fixed_release_date':'2017-05-20','cover':{'pt':{'type':'image','value':'cp.png'},'en':{'type':'image','value':'ce.png'}}}"));
        Assert.Equal(("e1", "2", "N", "D", "S", false), (e.Id, e.Version, e.Name["pt"], e.Description["pt"], e.ShortDescription["pt"], e.ComingSoon));
        Assert.Equal(default, e.StaticReleaseDate);
        Assert.Equal("ce.png", e.GetCoverAsset("en").Value);
        Assert.Equal("cp.png", e.GetCoverAsset("fr").Value);
        var c = EpisodeInfo.FromJSON(J("{'id':'e2','coming_soon':true,'fixed_release_date':'2017-05-20','cover':{'pt':{'type':'image','value':'c.png'}}}"));
        Assert.True(c.ComingSoon); Assert.Equal(new DateTime(2017, 5, 20), c.StaticReleaseDate); Assert.Equal("c.png", c.GetCoverAsset("pt").Value);
        // A date missing its day leaves StaticReleaseDate default instead of failing, and an
        // episode without any cover gives null.
        var n = EpisodeInfo.FromJSON(J("{'id':'e3','coming_soon':true,'fixed_release_date':'2017-05'}"));
        Assert.Equal(default, n.StaticReleaseDate); Assert.Null(n.GetCoverAsset("pt"));
    }

    /// <summary>
    /// Builds a one-question episode that puts each media URL in its own slot: the key question
    /// image with an offset, the question audio, the reaction image, the game-over image and the
    /// victory image. pt game_over holds two texts so that first and last can be told apart.
    /// </summary>
    static Episode Ep(string q, string s, string r, string go, string v) => Episode.FromJSON(J(
        "{'id':'e1','name':{'pt':'N'},'questions':[{'assets':{'pt':[{'type':'image','value':'" + q + "','is_key':true,'offset':{'left':1,'y':2}},{'type':'text','value':'T'},{'type':'audio','value':'" + s + "'}]}," +
        "'answers':{'pt':[{'asset':{'type':'text','value':'A1'},'points':-50,'reaction_text':'RT','reaction_asset':{'type':'image','value':'" + r + "'}}]}}]," +
        "'game_over':{'pt':[{'type':'text','value':'GA'},{'type':'image','value':'" + go + "'},{'type':'text','value':'GB'}],'en':[{'type':'text','value':'GX'}]}," +
        "'victory':{'pt':[{'type':'image','value':'" + v + "'},{'type':'text','value':'V'}]},'cover':{'pt':{'type':'image','value':'c.png'}}}"));

    [Fact]
    public void EpisodeParsesAndPicksEndAssetsByLanguage()
    {
        var e = Ep("q.png", "s.wav", "r.png", "go.png", "v.png");
        var q = e.Questions.Single();
        Assert.Equal(3, q.Assets["pt"].Length); Assert.True(q.Assets["pt"][0].IsKey); Assert.Equal(2f, q.Assets["pt"][0].Offset.Y);
        var a = q.Answers["pt"].Single();
        Assert.Equal(("A1", -50, "RT", "r.png"), (a.Asset.Value, a.Points, a.ReactionText, a.ReactionAsset.Value));
        // en has its own list without an image, so the texture is null rather than taken from pt.
        // The game-over text is the first text (GA), and the timeout text is the last (GB). en's
        // single text GX serves as its timeout text.
        Assert.Equal("go.png", e.GetGameOverTextureAsset("pt").Value);
        Assert.Null(e.GetGameOverTextureAsset("en"));
        Assert.Equal("GA", e.GetGameOverTextAsset("fr").Value);
        Assert.Equal("GB", e.GetTimeoutTextAsset("pt").Value);
        Assert.Equal("GX", e.GetTimeoutTextAsset("en").Value);
        Assert.Equal("v.png", e.GetVictoryTextureAsset("fr").Value);
        Assert.Equal("V", e.GetVictoryTextAsset("pt").Value);
        Assert.Equal("c.png", e.GetCoverAsset("en").Value);
        // A question with no content is dropped. An episode with no media counts as fully
        // downloaded, 1.
        var c = Episode.FromJSON(J("{'id':'e2','coming_soon':true,'fixed_release_date':'2018-01-02','questions':[{}]}"));
        Assert.Empty(c.Questions); Assert.Equal(new DateTime(2018, 1, 2), c.StaticReleaseDate);
        Assert.Null(c.GetGameOverTextAsset("pt")); Assert.Null(c.GetVictoryTextureAsset("pt")); Assert.Null(c.GetCoverAsset("pt"));
        Assert.Equal(1f, c.ImagesDownloadedPct);
    }

    [Fact]
    public void ImagesDownloadedPctIsShareOfMediaOnDisk()
    {
        string[] u = { U(), U(), U(), U(), U() };
        var e = Ep(u[0], u[1], u[2], u[3], u[4]);
        Assert.Equal(0f, e.ImagesDownloadedPct);
        Touch(u[1]); Touch(u[3]);
        // The five URLs are the question image, question audio, reaction image, game-over image
        // and victory image. Two on disk gives 2/5 = 0.4, which shows the cover and text assets
        // are not among the counted media.
        Assert.Equal(0.4f, e.ImagesDownloadedPct, 4);
        // This episode lists only an answer image, whose file already exists from the Touch above,
        // and no reaction asset.
        var noReaction = Episode.FromJSON(J("{'questions':[{'answers':{'pt':[{'asset':{'type':'image','value':'" + u[1] + "'}}]}}]}"));
        Assert.Equal(1f, noReaction.ImagesDownloadedPct);
    }

    [Fact]
    public void AssetRefSavesFindsAndDeletesByUrlHash()
    {
        string url = U();
        var r = new AssetRef { WebPath = url, WebPathMD5 = CloudQuiz.MD5.Sum(url) };
        Assert.False(AssetRef.IsDownloadedByURL(url)); Assert.False(r.IsDownloaded);
        // Save writes to persistentDataPath under WebPathMD5, which IsDownloadedByURL finds again
        // by hashing the URL. After DeleteByUrl neither HDPath nor the URL lookup finds the file.
        r.Save(new byte[] { 1, 2, 3 });
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, r.WebPathMD5)));
        Assert.True(r.IsDownloaded); Assert.True(AssetRef.IsDownloadedByURL(url));
        AssetRef.DeleteByUrl(url);
        Assert.False(File.Exists(r.HDPath)); Assert.False(AssetRef.IsDownloadedByURL(url));
    }

    /// <summary>
    /// The expected value is the MD5 of "abc" written as 32 lowercase hex digits.
    /// </summary>
    [Fact]
    public void Md5SumIsLowercaseHex() => Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CloudQuiz.MD5.Sum("abc"));

    [Fact]
    public void AssetRefRoundTripsAndContainerSkipsEmptyHash()
    {
        var r = AssetRef.FromJSON(new AssetRef { WebPathMD5 = "h1", WebPath = "u1" }.ToJSON());
        Assert.Equal(("h1", "u1"), (r.WebPathMD5, r.WebPath));
        // The container keys refs by hash and drops refs whose hash is empty or missing, so of the
        // three only u1 remains.
        var c = AssetRefContainer.FromJSON(J("{'refs':[{'web_path_md5':'h1','web_path':'u1'},{'web_path_md5':'','web_path':'u2'},{'web_path':'u3'}]}"));
        Assert.Equal("u1", c.Refs.Single().Value.WebPath); Assert.Equal("h1", c.Refs.Single().Key);
    }

    [Fact]
    public void GetLangPrefersStoredThenSystemLanguageAndStoresIt()
    {
        // A stored language wins over the system language.
        Assert.Equal("es", WithLang("es", () => { Application.systemLanguage = SystemLanguage.French; return GUtil.GetLang(); }));
        // With nothing stored, Portuguese, Spanish and French map to their codes and German to en.
        // The result is also written to PlayerPrefs, so each case expects the code twice, e.g.
        // "pt" + "pt" = "ptpt".
        foreach (var (sys, code) in new[] { (SystemLanguage.Portuguese, "pt"), (SystemLanguage.Spanish, "es"), (SystemLanguage.French, "fr"), (SystemLanguage.German, "en") })
            Assert.Equal(code + code, WithLang(null, () => { Application.systemLanguage = sys; return GUtil.GetLang() + PlayerPrefs.GetString("lang"); }));
    }

    [Fact]
    public void ImageUrlGetsLowSuffixUnder1080AndScaleIs420OverWidth()
    {
        try
        {
            // At the restored width of 720, image URLs get _low before the extension and other
            // files are left alone. At 1080 the plain URL is used.
            Assert.Equal(new[] { "a/b_low.png", "a/c_low.jpg", "a/d.wav" }, new[] { "a/b.png", "a/c.jpg", "a/d.wav" }.Select(GUtil.GetRightImageResURL));
            Screen.width = 1080;
            Assert.Equal("a/b.png", GUtil.GetRightImageResURL("a/b.png"));
        }
        finally { Screen.width = 720; }
        // Scale is 420 over the width: 420/840 = 0.5. A width of 0 gives one instead of dividing
        // by zero.
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), GUtil.GetScale(840));
        Assert.Equal(Vector3.one, GUtil.GetScale(0));
    }

    [Fact]
    public void PlayedEpisodesAreRecordedOnceAndRemoved()
    {
        GUtil.Init();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "db.db")));
        string id = Guid.NewGuid().ToString("N");
        // The count is compared with its own earlier value because db.db persists between tests.
        // Marking the same id played twice counts once, and clearing it restores the count.
        int before = GUtil.EpisodesPlayed;
        Assert.False(GUtil.WasEpisodePlayed(id));
        GUtil.SetEpisodePlayed(id, true); GUtil.SetEpisodePlayed(id, true);
        Assert.True(GUtil.WasEpisodePlayed(id)); Assert.Equal(before + 1, GUtil.EpisodesPlayed);
        GUtil.SetEpisodePlayed(id, false);
        Assert.False(GUtil.WasEpisodePlayed(id)); Assert.Equal(before, GUtil.EpisodesPlayed);
    }

    [Fact]
    public void EpisodeUtilsReadsJsonQuestionsAndAnswers()
    {
        // EpisodeUtils reads a flatter format in which each question has text and answers carry
        // text, after_text and points.
        var q = EpisodeUtils.FromJSON(J("{'questions':[{'text':'Q1','answers':[{'text':'A','after_text':'AA','points':5},{'text':'B','after_text':'BB','points':-50}]}]}")).Questions.Single();
        Assert.Equal("Q1", q.Text);
        Assert.Equal(new[] { ("A", "AA", 5), ("B", "BB", -50) }, q.Answers.Select(a => (a.Text, a.AfterText, a.Points)));
    }

    /// <summary>
    /// The second text is what the test expects as the question, and the answer and reaction texts
    /// are derived from it so the language can be told apart.
    /// </summary>
    static LocalizedPanel LP(string lang, string q, int pts) => new LocalizedPanel { Lang = lang, Texts = new[] { "story", q }, Answers = new[] { new LocalizedAnswer { Text = q + "a", AfterText = q + "r", Points = pts } } };

    [Fact]
    public void EpisodeUtilsReadsBundleInChosenLanguageSkippingEmptyPanels()
    {
        var b = new GameObject("b").AddComponent<EpisodeBundle>();
        EpisodeBundlePanel P(params LocalizedPanel[] d) { var p = new GameObject("p").AddComponent<EpisodeBundlePanel>(); p.panelData = d; return p; }
        b.panels = new[] { P(LP("pt", "Qpt", 1), LP("en", "Qen", 2)), P(null), P(), P(LP("pt", "Q2pt", 3), LP("en", "Q2en", -4)) };
        // Panels with null or no language data are skipped, so four panels yield two questions,
        // both in the language WithLang set.
        var qs = WithLang("en", () => EpisodeUtils.FromBundle(b).Questions);
        Assert.Equal(new[] { "Qen", "Q2en" }, qs.Select(q => q.Text));
        Assert.Equal(new[] { ("Q2ena", "Q2enr", -4) }, qs[1].Answers.Select(a => (a.Text, a.AfterText, a.Points)));
    }
}
