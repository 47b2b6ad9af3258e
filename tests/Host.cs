using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.Json.Nodes;

/// <summary>Runs the host program as a player does: commands in, printed lines out.</summary>
public sealed class Host : IDisposable
{
    static readonly Lazy<string> downloaded = new(() => Download(Content()));
    static readonly Lazy<string> bare = new(() => Download(BareContent()));

    static string Download(string content)
    {
        var data = NewFolder();
        using (var h = new Host(data, "--content", content)) { h.WaitFor("Download"); h.Do("tap Download 1"); h.WaitFor("Play"); h.Do("wait 1"); }
        return data;
    }

    /// <summary>The content with episode 1's first question, reactions and ends stripped of pictures.</summary>
    static string BareContent()
    {
        var content = Content();
        var file = Path.Combine(content, "cquiz/out/YOUR_APP_ID/4/ep_1.json");
        var ep = JsonNode.Parse(File.ReadAllText(file));
        var q = ep["questions"][0];
        foreach (var list in q["assets"].AsObject().Concat(ep["game_over"].AsObject()).Concat(ep["victory"].AsObject()))
            list.Value.AsArray().RemoveAll(a => (string)a["type"] == "image");
        foreach (var answers in q["answers"].AsObject())
            foreach (var a in answers.Value.AsArray()) a.AsObject().Remove("reaction_asset");
        File.WriteAllText(file, ep.ToJsonString());
        return content;
    }

    readonly Process process;
    readonly BlockingCollection<string> lines = new();
    int marks;
    public readonly string Data;
    public readonly List<string> Log = new();

    public Host(string data = null, params string[] args)
    {
        Data = data ?? NewFolder();
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--data", Data }.Concat(args)) start.ArgumentList.Add(a);
        process = Process.Start(start);
        process.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    public static string NewFolder() => Directory.CreateTempSubdirectory("quizhost-").FullName;

    /// <summary>A copy of a data folder where episode 1 is downloaded.</summary>
    public static string WithEpisode() => Copy(downloaded.Value);

    /// <summary>A copy of a data folder where the picture-less episode 1 of BareContent is downloaded.</summary>
    public static string WithBareEpisode() => Copy(bare.Value);

    /// <summary>A copy of the stand-in server's content.</summary>
    public static string Content() => Copy(Path.Combine(AppContext.BaseDirectory, "content"));

    /// <summary>The catalogue file in a copy of the content.</summary>
    public static string ProjectInfo(string content) => Path.Combine(content, "cquiz/out/YOUR_APP_ID/4/project_info.json");

    static string Copy(string from)
    {
        var to = NewFolder();
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(f, target);
        }
        return to;
    }

    /// <summary>Runs the commands; returns what was printed meanwhile.</summary>
    public List<string> Do(params string[] commands)
    {
        var mark = "[host] mark " + ++marks;
        foreach (var c in commands.Append(mark.Substring(7))) process.StandardInput.WriteLine(c);
        var output = new List<string>();
        while (lines.TryTake(out var line, TimeSpan.FromSeconds(90)) && line != mark) output.Add(line);
        Log.AddRange(output);
        return output;
    }

    /// <summary>What the screen shows after the commands, one "path: what" line per object.</summary>
    public List<string> Show(params string[] commands) =>
        Do(commands.Append("show").ToArray()).Where(l => l.StartsWith("[show] ")).Select(l => l[7..]).ToList();

    /// <summary>Shows the screen until an object whose path ends with the name shows the text.</summary>
    public List<string> WaitFor(string name, string text = "", int seconds = 30)
    {
        var shown = Show();
        for (int i = 0; i < seconds * 3 && Line(shown, name, text) == null; i++) shown = Show("wait 0.33");
        return shown;
    }

    public static string Line(List<string> shown, string name, string text = "") =>
        shown.FirstOrDefault(l => l.Split(": ")[0].EndsWith(name) && l.Contains(text));

    /// <summary>Taps the visible answer whose text holds the words.</summary>
    public void Answer(string words)
    {
        var answers = Show().Where(l => l.Contains("Answer/AnswerText")).ToList();
        Do("tap Answer " + (answers.FindIndex(l => l.Contains(words)) + 1));
    }

    /// <summary>Starts episode 1 and goes on to its first question.</summary>
    public static Host AtQuestion(string data = null)
    {
        var h = new Host(data ?? WithEpisode());
        h.WaitFor("Play");
        h.Do("tap Play 1");
        h.WaitFor("StoryForward");
        h.Do("tap StoryForward");
        h.WaitFor("Game", "state IdleQuestion");
        return h;
    }

    public void Dispose()
    {
        try { process.StandardInput.WriteLine("quit"); process.WaitForExit(10000); }
        finally { if (!process.HasExited) process.Kill(true); }
    }
}
