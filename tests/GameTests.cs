/*
 * Checks each player-facing feature end to end through Host, imported statically. A Host starts
 * the program on a data folder, optionally with flags such as "--offline" or "--content". Do sends
 * commands like "tap", "wait", "type" and "send". Show does the same and returns the visible-scene
 * lines, and WaitFor polls for a matching line. Line picks the line containing a name and optional
 * text, or null. Log collects output, which tests search for sound, server, ad and analytics
 * entries. Content, ProjectInfo, WithEpisode, WithBareEpisode, NewFolder and AtQuestion prepare
 * the data and content the scenarios start from.
 */
using System.Text.Json.Nodes;
using SQLite;
using static Host;

// One test a job of the game, run through the host program as a player runs it.
public class G01_StartUp
{
    [Fact]
    public void CopiesTheDatabaseConnectsAndOpensTheList()
    {
        string data;
        using (var h = new Host())
        {
            data = h.Data;
            h.WaitFor("Cover");
            var shown = h.Show("wait 1");
            Assert.NotNull(Line(shown, "Count", "0/3"));
            Assert.Contains("Database written", h.Log);
            Assert.Contains(h.Log, l => l.StartsWith("LOADED ") && l.Contains("/4/project_info.json"));
            Assert.Contains("[sound] play main on Music", h.Log);
            Assert.Null(Line(shown, "Loading"));
        }
        using (var db = new SQLiteConnection(Path.Combine(data, "db.db")))
            Assert.Equal(3, db.ExecuteScalar<int>("select count(*) from asset_refs"));
        using (var again = new Host(data))
        {
            again.WaitFor("Count", "0/3");
            Assert.DoesNotContain("Database written", again.Log);
            Assert.Contains("project_info md5 is the same. skipping download...", again.Log);
        }
        var content = Content();
        var info = ProjectInfo(content);
        // Points the second episode's cover at the first's file, so two episodes share one media
        // path. The list must still show all three.
        File.WriteAllText(info, File.ReadAllText(info).Replace("media/ep2/cover.png", "media/ep1/cover.png"));
        using (var shared = new Host(null, "--content", content))
            Assert.NotNull(Line(shared.WaitFor("Count", "0/3"), "Count", "0/3"));
    }
}

public class G02_NoConnection
{
    /// <summary>
    /// Parses the number between the first pair of quotes, e.g. a counter line with text "3" gives
    /// 3.
    /// </summary>
    static int Counter(List<string> shown) => int.Parse(Line(shown, "NoInternetCounter").Split('"')[1]);

    [Fact]
    public void RetriesOfflineOpensTheKeptCatalogueAndShowsLieFi()
    {
        using (var h = new Host(null, "--offline"))
        {
            int first = Counter(h.WaitFor("NoInternetCounter"));
            // Offline with no data, the counter keeps rising while the app retries.
            Assert.True(Counter(h.Show("wait 1")) > first);
        }
        using (var h = new Host(WithEpisode(), "--offline"))
            Assert.NotNull(Line(h.WaitFor("/Title", "The First Date"), "Title", "The First Date"));
        var content = Content();
        // With a low-resolution cover missing from the server, the list shows the
        // unstable-connection text.
        File.Delete(Path.Combine(content, "media/ep2/cover_low.png"));
        using (var h = new Host(null, "--content", content))
            Assert.NotNull(Line(h.WaitFor("LieFiText"), "LieFiText", "unstable"));
    }
}

public class G03_EpisodeList
{
    [Fact]
    public void ShowsEveryEpisodeAndRefreshesAChangedCatalogue()
    {
        var content = Content();
        using var h = new Host(null, "--content", content);
        h.WaitFor("Cover");
        var shown = h.Show("wait 1");
        Assert.NotNull(Line(shown, "Count", "0/3"));
        // Three covers at 420×300, indexes 1 to 3, the three titles and short descriptions. Only
        // two items offer Download.
        Assert.Equal(3, shown.Count(l => l.Contains("/Cover: picture 420x300")));
        Assert.Equal(new[] { "1", "2", "3" }, shown.Where(l => l.Contains("/Index:")).Select(l => l.Split('"')[1]));
        Assert.Equal(new[] { "The First Date", "At the Movies", "The Trip" }, shown.Where(l => l.Contains("/Title:")).Select(l => l.Split('"')[1]));
        Assert.Contains(shown, l => l.Contains("ShortDescription: text \"Ana goes to dinner with Pedro.\""));
        Assert.DoesNotContain(shown, l => l.Contains("FullDescription"));
        Assert.Equal(2, shown.Count(l => l.Contains("/Download: text \"Download\"")));
        Assert.NotNull(Line(shown, "ComingSoonDate", "3/15/2027"));
        Assert.NotNull(Line(shown, "Feedback/Message"));
        var info = ProjectInfo(content);
        // The edit renames the Settings label and appends a fourth episode copied from the third
        // with id 4.
        var catalogue = JsonNode.Parse(File.ReadAllText(info).Replace("\"en\":\"Settings\"", "\"en\":\"Options\""));
        // DeepClone is needed because a JsonNode can have only one parent, and adding the same
        // node a second time would throw.
        var fourth = catalogue["episodes"][2].DeepClone();
        fourth["id"] = "4";
        catalogue["episodes"].AsArray().Add(fourth);
        File.WriteAllText(info, catalogue.ToJsonString());
        // Within the 15 s wait the app notices the changed catalogue. The new label and the count
        // 0/4 show the refresh took effect.
        h.Do("wait 15");
        Assert.NotNull(Line(h.WaitFor("/Title", "The First Date", 5), "Count"));
        Assert.Contains("project info updated!", h.Log);
        Assert.NotNull(Line(h.Show("tap Settings", "wait 0.5"), "SettingsTitle", "Options"));
        Assert.NotNull(Line(h.Show("tap Back", "wait 1.5"), "Count", "0/4"));
    }
}

public class G04_ReadMore
{
    [Fact]
    public void ExpandsAndShrinksAnItem()
    {
        using var h = new Host();
        h.WaitFor("ReadMore");
        var shown = h.Show("tap ReadMore 1", "wait 1");
        // An item expands from 515 to 690 tall and shows the full description in place of the
        // short one. ReadLess brings all three back to 515.
        Assert.Contains(shown, l => l.Contains("EpisodeItem(Clone): height 690"));
        Assert.NotNull(Line(shown, "FullDescription", "Ana finally accepted"));
        Assert.Null(Line(shown, "ShortDescription", "Ana goes"));
        shown = h.Show("tap ReadLess 1", "wait 1.5");
        Assert.Equal(3, shown.Count(l => l.Contains("EpisodeItem(Clone): height 515")));
        Assert.NotNull(Line(shown, "ShortDescription", "Ana goes"));
        Assert.Null(Line(shown, "FullDescription"));
    }
}

public class G05_Download
{
    /// <summary>
    /// Media is stored in the data folder under the MD5 of its web path.
    /// </summary>
    static string File1(string data) => Path.Combine(data, CloudQuiz.MD5.Sum("media/ep1/q1_story1.png"));

    [Fact]
    public void DownloadsMediaAndDropsAnOutdatedEpisode()
    {
        string data;
        using (var h = new Host())
        {
            data = h.Data;
            h.WaitFor("Download");
            h.Do("tap Download 1");
            // Download shows a percentage while running, then Play and Delete, leaving one other
            // item with Download.
            Assert.NotNull(Line(h.WaitFor("DownloadingText", "%", 10), "DownloadingText"));
            var shown = h.WaitFor("Play");
            Assert.NotNull(Line(shown, "Delete"));
            Assert.Single(shown, l => l.Contains("/Download: text \"Download\""));
        }
        var png = File.ReadAllBytes(File1(data));
        // Bytes 16–19 of a PNG hold the image width, big-endian, so this checks the low byte of
        // the stored picture's width.
        Assert.Equal(32, png[19]);
        using (var db = new SQLiteConnection(Path.Combine(data, "db.db")))
            Assert.Equal(1, db.ExecuteScalar<int>("select count(*) from asset_refs where web_path = ?", "media/ep1/q1_story1.png"));
        var content = Content();
        var info = ProjectInfo(content);
        // Raising the catalogue version makes the downloaded episode outdated. On restart it
        // offers Download again, and its files are gone after 1 s.
        File.WriteAllText(info, File.ReadAllText(info).Replace("\"version\":\"1\"", "\"version\":\"2\""));
        using (var h = new Host(data, "--content", content))
        {
            Assert.Equal(2, h.WaitFor("/Title").Count(l => l.Contains("/Download: text \"Download\"")));
            h.Do("wait 1");
            Assert.False(File.Exists(File1(data)));
        }
    }
}

public class G06_Delete
{
    [Fact]
    public void DeletesTheEpisodeFiles()
    {
        using var h = new Host(WithEpisode());
        h.WaitFor("Delete");
        // Delete brings back the Download button, removes the media file and drops the episode's
        // key from playerprefs.
        var shown = h.Show("tap Delete 1", "wait 1");
        Assert.Equal(2, shown.Count(l => l.Contains("/Download: text \"Download\"")));
        Assert.Null(Line(shown, "Play"));
        Assert.False(File.Exists(Path.Combine(h.Data, CloudQuiz.MD5.Sum("media/ep1/q1_story1.png"))));
        Assert.DoesNotContain("episode_1\"", File.ReadAllText(Path.Combine(h.Data, "playerprefs.json")));
    }
}

public class G07_Play
{
    [Fact]
    public void OpensTheGameWithTheFirstStoryPanel()
    {
        using var h = new Host(WithEpisode());
        h.WaitFor("Play");
        // Right after Play the menu music stops. Story pictures are still appearing, so the early
        // snapshot has fewer of them than the settled one.
        var early = h.Show("tap Play 1", "wait 1.2");
        Assert.Contains("[sound] stop main on Music", h.Log);
        var shown = h.WaitFor("StoryForward");
        Assert.True(early.Count(l => l.Contains("StoryPicture(Clone)")) < shown.Count(l => l.Contains("StoryPicture(Clone)")));
        // Three story pictures are 720×540, filling the 720 px screen width set by EngineFixture.
        // The episode list's Count is gone.
        Assert.Equal(3, shown.Count(l => l.Contains("StoryPicture(Clone): picture 720x540")));
        Assert.NotNull(Line(shown, "StoryText(Clone)", "Pedro arrives at the restaurant with flowers.\" 720x90"));
        Assert.NotNull(Line(shown, "GameTitle", "The First Date"));
        Assert.NotNull(Line(shown, "PanelIndicator", "1/2"));
        Assert.Equal(2, shown.Count(l => l.Contains("Heart") && l.Contains("animation Idle")));
        Assert.Null(Line(shown, "Count"));
        // The episode's sound is played from its MD5-named file on the Effects1 source.
        Assert.Contains("[sound] play " + CloudQuiz.MD5.Sum("media/ep1/q1.wav") + " on Effects1", h.Log);
    }
}

public class G08_Question
{
    [Fact]
    public void ShowsTheQuestionAnswersClockAndPowers()
    {
        using var h = AtQuestion();
        var shown = h.Show();
        Assert.NotNull(Line(shown, "QuestionText", "What should Ana say?"));
        Assert.NotNull(Line(shown, "QuestionPicture", "picture 420x315"));
        // Answers are sorted because the shuffle order on screen is not fixed.
        var answers = shown.Where(l => l.Contains("AnswerText")).Select(l => l.Split('"')[1]).OrderBy(a => a);
        Assert.Equal(new[] { "I'm allergic to flowers!", "They're lovely, thank you!", "You're late." }, answers);
        // The clock counts down from at most 30. After 8 s more it switches to alert1.
        Assert.True(int.Parse(Line(shown, "ClockText").Split('"')[1]) <= 30);
        Assert.NotNull(Line(shown, "Bomb"));
        Assert.NotNull(Line(shown, "Stopwatch"));
        Assert.NotNull(Line(h.Show("wait 8"), "Clock", "state alert1"));
        using var bare = AtQuestion(WithBareEpisode());
        shown = bare.Show("wait 1");
        Assert.NotNull(Line(shown, "QuestionText", "What should Ana say?"));
        // An episode without pictures shows the question with no picture.
        Assert.Null(Line(shown, "QuestionPicture"));
        Assert.True(int.Parse(Line(shown, "ClockText").Split('"')[1]) < 30);
    }
}

public class G09_Answer
{
    [Fact]
    public void SelectsConfirmsAndCostsHearts()
    {
        using var h = AtQuestion();
        h.Answer("You're late.");
        var shown = h.Show();
        // Selecting an answer outlines exactly one button and reveals Confirm.
        Assert.Single(shown, l => l.Contains("Outline: animation Active"));
        Assert.NotNull(Line(shown, "Confirm"));
        shown = h.Show("tap Confirm", "wait 1");
        Assert.NotNull(Line(shown, "ReactionText", "Pedro looks embarrassed."));
        Assert.NotNull(Line(shown, "ReactionPicture", "picture"));
        // The wrong answer shows its reaction, kills the second heart and plays the error sound.
        Assert.NotNull(Line(shown, "Heart1", "animation Idle"));
        Assert.NotNull(Line(shown, "Heart2", "animation Dying"));
        Assert.Contains(h.Log, l => l.StartsWith("[sound] play error"));
    }
}

public class G10_Continue
{
    [Fact]
    public void GoesOnToTheNextPanelGameOverOrVictory()
    {
        using (var h = AtQuestion())
        {
            h.Answer("allergic");
            // The allergic answer empties both hearts, so Continue leads to GameOver with its end
            // text and picture.
            var shown = h.Show("tap Confirm", "wait 1", "tap Continue", "wait 0.5");
            Assert.NotNull(Line(shown, "Game", "state GameOver"));
            Assert.NotNull(Line(shown, "EndTitle", "GAME OVER"));
            Assert.NotNull(Line(shown, "EndText", "Pedro went home alone."));
            Assert.NotNull(Line(shown, "EndPicture", "picture"));
        }
        // The using block is the foreach body, so one host is started and disposed for each of the
        // two data folders.
        foreach (var data in new[] { WithEpisode(), WithBareEpisode() })
        using (var h = AtQuestion(data))
        {
            h.Answer("lovely");
            // The good answer goes on to panel 2. Its story must be passed before the final
            // question, whose answer gives Victory.
            var shown = h.Show("tap Confirm", "wait 1", "tap Continue", "wait 3");
            Assert.NotNull(Line(shown, "PanelIndicator", "2/2"));
            Assert.NotNull(Line(shown, "StoryText(Clone)", "The waiter brings the menu."));
            h.WaitFor("StoryForward");
            h.Do("tap StoryForward");
            h.WaitFor("Game", "state IdleQuestion");
            h.Answer("same dish");
            shown = h.Show("tap Confirm", "wait 1", "tap Continue", "wait 0.5");
            Assert.NotNull(Line(shown, "Game", "state Victory"));
            Assert.NotNull(Line(shown, "EndTitle", "SUCCESS"));
            Assert.NotNull(Line(shown, "EndText", "Pedro asks for a second date!"));
            h.Do("tap Exit");
            // After Exit the list counts the episode as played (1/3) and marks exactly one item
            // Played.
            shown = h.WaitFor("Played");
            Assert.NotNull(Line(shown, "Count", "1/3"));
            Assert.Single(shown, l => l.Contains("/Played: text \"Played\""));
        }
        using (var h = AtQuestion(WithBareEpisode()))
        {
            h.Answer("allergic");
            var shown = h.Show("tap Confirm", "wait 1");
            // The bare episode shows reaction and ending texts without pictures. One answer
            // empties both hearts.
            Assert.NotNull(Line(shown, "ReactionText", "Ana sneezes all night."));
            Assert.Null(Line(shown, "ReactionPicture"));
            Assert.Equal(2, shown.Count(l => l.Contains("Heart") && l.Contains("animation Dying")));
            shown = h.Show("tap Continue", "wait 0.5");
            Assert.NotNull(Line(shown, "EndText", "Pedro went home alone."));
            Assert.Null(Line(shown, "EndPicture"));
        }
    }
}

public class G11_Powers
{
    [Fact]
    public void BombAndStopwatchWorkOncePerGame()
    {
        using var h = AtQuestion();
        // Each power is tapped twice, yet only one burst of each is logged, so every power works
        // once per game.
        var shown = h.Show("tap Bomb", "tap Bomb", "tap Stopwatch", "tap Stopwatch", "wait 0.5");
        Assert.Single(h.Log, l => l.StartsWith("[particles] BombBurst") && l.Contains(" 15"));
        Assert.Single(h.Log, l => l == "[particles] ClockBurst 8");
        var answers = shown.Where(l => l.Contains("AnswerText")).ToList();
        // The bomb leaves two answers, one of them the good one. The stopwatch lifts the clock
        // above 80.
        Assert.Equal(2, answers.Count);
        Assert.Contains(answers, l => l.Contains("lovely"));
        Assert.True(int.Parse(Line(shown, "ClockText").Split('"')[1]) > 80);
        Assert.NotNull(Line(shown, "Bomb", "state disabled"));
        Assert.NotNull(Line(shown, "Stopwatch", "state disabled"));
    }
}

public class G12_TimeOut
{
    [Fact]
    public void EndsTheGameWhenTheClockRunsOut()
    {
        // bare is created before h's 30.5 s of waits and is shown only afterwards, by which time
        // its clock has also run out.
        using var bare = AtQuestion(WithBareEpisode());
        using var h = AtQuestion();
        var shown = h.Show("wait 26.5");
        Assert.NotNull(Line(shown, "FullscreenClockText"));
        // At 26.5 s the full-screen clock and alert3 show and the time-up sound plays. Four
        // seconds later the game is over and both hearts are dying.
        Assert.NotNull(Line(shown, "Clock", "state alert3"));
        Assert.Contains("[sound] play time_up on TimeUp", h.Log);
        shown = h.Show("wait 4");
        Assert.NotNull(Line(shown, "Game", "state GameOver"));
        Assert.NotNull(Line(shown, "EndText", "Ana took too long to answer."));
        Assert.Equal(2, shown.Count(l => l.Contains("Heart") && l.Contains("animation Dying")));
        shown = bare.Show();
        Assert.NotNull(Line(shown, "EndText", "Ana took too long to answer."));
        Assert.Null(Line(shown, "EndPicture"));
    }
}

public class G13_Leave
{
    [Fact]
    public void ExitShowsAnAdAndGoesBackToTheList()
    {
        using var h = AtQuestion();
        h.Answer("allergic");
        h.Do("tap Confirm", "wait 1", "tap Continue", "wait 0.5");
        var shown = h.Show("tap Exit", "wait 2");
        Assert.NotNull(Line(shown, "Count"));
        Assert.Null(Line(shown, "GameTitle"));
        // IndexOf with a start index searches only from the ad line onward, so the music stop
        // found must follow the ad.
        int ad = h.Log.FindIndex(l => l.StartsWith("[ad] interstitial shown")), stop = h.Log.IndexOf("[sound] stop main on Music", ad);
        // Music restarts only after the ad has closed.
        Assert.True(ad > 0 && stop > ad && h.Log.IndexOf("[sound] play main on Music", stop) > h.Log.FindIndex(l => l.StartsWith("[ad] interstitial closed")));
    }
}

public class G14_Settings
{
    [Fact]
    public void SwitchesSoundMusicAndLanguageAndKeepsThem()
    {
        // Both hosts share this folder, so the second checks that the settings were kept.
        var data = NewFolder();
        using (var h = new Host(data))
        {
            h.WaitFor("Settings");
            var shown = h.Show("tap Settings", "wait 0.5");
            Assert.NotNull(Line(shown, "MusicCheckMark"));
            Assert.NotNull(Line(shown, "SoundCheckMark"));
            // A Dim mark covers each unselected language. English starts selected, so only DimFR
            // shows.
            Assert.Null(Line(shown, "DimEN"));
            Assert.NotNull(Line(shown, "DimFR"));
            Assert.NotNull(Line(shown, "Credits"));
            // Turning music off stops the menu music. Switching to French changes titles and list
            // texts and swaps the flag.
            shown = h.Show("tap Music", "tap Sound", "tap LangFR");
            Assert.Contains("[sound] stop main on Music", h.Log);
            Assert.Null(Line(shown, "MusicCheckMark"));
            Assert.Null(Line(shown, "SoundCheckMark"));
            Assert.Null(Line(shown, "DimFR"));
            Assert.NotNull(Line(shown, "DimEN"));
            Assert.NotNull(Line(shown, "SettingsTitle", "Paramètres"));
            Assert.NotNull(Line(shown, "FlagFR"));
            Assert.Null(Line(shown, "FlagEN"));
            shown = h.Show("tap Back", "wait 1.5");
            Assert.NotNull(Line(shown, "EpisodesTitle", "Épisodes"));
            Assert.NotNull(Line(shown, "/Title", "Le Premier Rendez-vous"));
        }
        using (var h = new Host(data))
        {
            h.WaitFor("Settings");
            var shown = h.Show("tap Settings", "wait 0.5");
            Assert.Null(Line(shown, "MusicCheckMark"));
            Assert.Null(Line(shown, "SoundCheckMark"));
            Assert.Null(Line(shown, "DimFR"));
            // The kept music-off setting means the restarted menu never plays music.
            Assert.DoesNotContain("[sound] play main on Music", h.Log);
        }
    }
}

public class G15_Feedback
{
    [Fact]
    public void PostsTheFormAndOpensTheEmailVariant()
    {
        string data;
        using (var h = new Host())
        {
            data = h.Data;
            h.WaitFor("Submit");
            // Submitting an empty form posts nothing.
            h.Do("tap Submit", "wait 0.5");
            Assert.DoesNotContain(h.Log, l => l.StartsWith("[server]"));
            h.Do("type Name Ana", "type Age 30", "type Message Loved it", "tap Submit", "wait 1");
            // A filled form produces exactly one server post carrying the name, age, message,
            // version, language and device.
            var post = h.Log.Single(l => l.StartsWith("[server] feedback X-API-KEY=YOUR_API_KEY "));
            Assert.Contains("From: Ana 30", post);
            Assert.Contains("Loved it", post);
            Assert.Contains("Version: 1.0; Lang: en; Device: ", post);
            Assert.Contains(h.Log, l => l.StartsWith("[sound] play success"));
            var shown = h.Show();
            Assert.NotNull(Line(shown, "Message", "input \"\""));
            Assert.NotNull(Line(shown, "Submit"));
            // After a successful post the message field is emptied and the sent flag is saved. The
            // next start on the same data hides the form.
            Assert.Contains("\"sent_feedback0\":\"i:1\"", File.ReadAllText(Path.Combine(h.Data, "playerprefs.json")));
            h.Do("tap Email");
            Assert.Contains("[open] mailto:mystory@quizgame.example?subject=%5BC%5D%20My%20worst%20date&body=Describe%20your%20worst%20date%20ever...", h.Log.Last());
        }
        using (var h = new Host(data))
            Assert.Null(Line(h.WaitFor("Count", "0/3"), "Submit"));
        using (var h = new Host(WithEpisode(), "--offline"))
        {
            h.WaitFor("Submit");
            // Offline, the post fails: no success sound plays and Submit stays available.
            h.Do("type Message Hello", "tap Submit", "wait 1");
            Assert.DoesNotContain(h.Log, l => l.Contains("play success"));
            Assert.NotNull(Line(h.Show(), "Submit"));
        }
    }
}

public class G16_RateUs
{
    [Fact]
    public void ShowsOnceAnEpisodeWasPlayedAndHidesForGood()
    {
        using (var h = new Host())
            Assert.Null(Line(h.WaitFor("Count"), "Rate"));
        var data = NewFolder();
        // Inserting a save row into a copy of the bundled database makes episode 1 count as
        // played.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "assets/db.db"), Path.Combine(data, "db.db"));
        using (var db = new SQLiteConnection(Path.Combine(data, "db.db")))
            db.Execute("insert into save_episodes (episode_id) values (?)", "1");
        using (var h = new Host(data))
        {
            Assert.NotNull(Line(h.WaitFor("Rate"), "Rate"));
            // Tapping Rate opens the store page and hides the prompt, and it stays hidden on the
            // next start.
            Assert.Null(Line(h.Show("tap Rate"), "Rate"));
            Assert.Contains("[open] http://play.google.com/store/apps/details?id=com.example.quizgame", h.Log);
        }
        using (var h = new Host(data))
            Assert.Null(Line(h.WaitFor("Count", "1/3"), "Rate"));
    }
}

public class G17_Analytics
{
    [Fact]
    public void StartsTheSessionWhenTheSceneLoads()
    {
        using var h = new Host(null, "--offline");
        h.Do();
        // The analytics session start is the second log line even when offline.
        Assert.Equal("[analytics] session started with key ANDROID_KEY", h.Log[1]);
    }
}

public class G18_Resume
{
    [Fact]
    public void ChecksTheCatalogueWhenTheAppComesBack()
    {
        var content = Content();
        using var h = new Host(null, "--content", content);
        h.WaitFor("Count");
        // Resuming with an unchanged catalogue finds no update.
        h.Do("send EpisodeMenu OnApplicationPause false", "wait 1");
        Assert.DoesNotContain("new update available!", h.Log);
        var info = ProjectInfo(content);
        // An appended space changes the file's md5 without changing its content.
        File.AppendAllText(info, " ");
        // Pausing does not check for updates; only the following resume does, and it reloads the
        // catalogue.
        h.Do("send EpisodeMenu OnApplicationPause true", "wait 1");
        Assert.DoesNotContain("new update available!", h.Log);
        h.Do("send EpisodeMenu OnApplicationPause false", "wait 1");
        Assert.Contains("project info updated!", h.Log);
    }
}
