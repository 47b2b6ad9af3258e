// The host: plays the engine's part. It starts the content server stand-in, sets the host values,
// builds the main scene, then runs frames in real time and takes commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// --data and --content each consume the next argument, so either one given last with no value
    /// throws. Unknown arguments are ignored. With --offline, no ContentServer is created or
    /// started, and only a port number is taken for the address.
    /// </summary>
    public static void Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "quizgame-data");
        string content = Path.Combine(AppContext.BaseDirectory, "content");
        bool offline = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--content") content = args[++i];
            else if (args[i] == "--offline") offline = true;
        }

        string address = offline ? "http://127.0.0.1:" + Stubs.ContentServer.FreePort() : new Stubs.ContentServer(content).Start();
        // These host values must be set before Build, which sizes the canvas from Screen.
        // Screen.height is left as it is.
        Directory.CreateDirectory(data);
        Application.persistentDataPath = Path.GetFullPath(data);
        Application.dataPath = AppContext.BaseDirectory.TrimEnd('/');
        Screen.width = 720;
        Application.systemLanguage = SystemLanguage.English;
        Console.WriteLine("[host] content at " + address + ", data in " + Application.persistentDataPath);

        MainScene.Build(address, address + "/api/v1/feedback");
        Run();
        Environment.Exit(0);
    }

    /// <summary>
    /// A background thread queues stdin lines and adds "quit" at end of input, so a piped script
    /// ends the run. The commands are quit, wait seconds, show, tap name [n], type name text and
    /// send name method [arg]. Unknown commands are echoed and ignored.
    /// </summary>
    static void Run()
    {
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (true)
        {
            string cmd;
            // Commands are taken only once any pending wait has run out. After "wait 1.5", frames
            // keep running while later commands stay queued.
            while (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out cmd))
            {
                // The limit of three keeps the rest of the line whole. For example, "type Name
                // hello world" yields "type", "Name" and "hello world".
                var parts = cmd.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                Console.WriteLine("[host] " + cmd.Trim());
                if (parts[0] == "quit") return;
                // Invariant culture makes "0.5" parse the same in any locale. A missing number
                // throws.
                if (parts[0] == "wait") waitUntil = clock.Elapsed.TotalSeconds + double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                else if (parts[0] == "show") Show();
                else if (parts[0] == "tap") Tap(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 1);
                else if (parts[0] == "type") Find(parts[1]).GetComponent<InputField>().text = parts.Length > 2 ? parts[2] : string.Empty;
                else if (parts[0] == "send") Send(parts[1], parts.Length > 2 ? parts[2] : string.Empty);
            }
            double now = clock.Elapsed.TotalSeconds;
            // Each frame gets the real time since the previous step, including the time spent
            // running commands.
            Engine.Step((float)(now - last));
            last = now;
            Thread.Sleep(30);
        }
    }

    static GameObject Find(string name)
    {
        // Among objects with the same name, active ones come first. First throws when no object
        // has the name.
        return Engine.Objects.Where(go => go.name == name).OrderBy(go => go.activeInHierarchy ? 0 : 1).First();
    }

    static void Send(string name, string rest)
    {
        // Splits once: "Method arg with spaces" sends Method with the string "arg with spaces",
        // and a single word sends with no argument.
        var parts = rest.Split(' ', 2);
        if (parts.Length > 1) Find(name).SendMessage(parts[0], parts[1]);
        else Find(name).SendMessage(parts[0]);
    }

    /// <summary>How much of an object shows through the canvas groups above it; 0 when it is inactive.</summary>
    static float Alpha(GameObject go)
    {
        if (!go.activeInHierarchy) return 0;
        float alpha = 1;
        // Multiplies the alpha of every CanvasGroup from the object up to the root. For example, a
        // parent at 0.5 over a child at 1 gives 0.5.
        for (var t = go.transform; t != null; t = t.parent)
        {
            var cg = t.GetComponent<CanvasGroup>();
            if (cg != null) alpha *= cg.alpha;
        }
        return alpha;
    }

    static void Tap(string name, int n)
    {
        // n counts from 1 over visible, button-bearing objects, in Engine.Objects order. n = 0
        // skips nothing and so acts like 1.
        var button = Engine.Objects.Where(go => go.name == name && Alpha(go) > 0.001f)
            .Select(go => go.GetComponent<Button>()).Where(b => b != null).Skip(n - 1).FirstOrDefault();
        if (button == null) Console.WriteLine("[host] no visible button " + name);
        else button.onClick.Invoke();
    }

    static string PathOf(GameObject go)
    {
        // Stops below the root, so paths omit the canvas. For example, an answer prints as
        // Game/Question/Answer.
        return go.transform.parent == null || go.transform.parent.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    static void Show()
    {
        // The roots are copied to an array before the walk.
        foreach (var root in Engine.Objects.Where(go => go.transform.parent == null).ToArray()) Show(root.transform);
    }

    static void Show(Transform t)
    {
        var go = t.gameObject;
        float alpha = Alpha(go);
        // A child's alpha can never exceed its parent's, so pruning here skips only invisible
        // subtrees.
        if (alpha <= 0.001f) return;
        string what = null;
        var text = go.GetComponent<Text>();
        var input = go.GetComponent<InputField>();
        var raw = go.GetComponent<RawImage>();
        var animator = go.GetComponent<Animator>();
        var animation = go.GetComponent<Animation>();
        var layout = go.GetComponent<LayoutElement>();
        var rect = t is RectTransform ? ((RectTransform)t).rect : new Rect();
        // Text wins over an input field, which wins over a picture. A picture is listed only when
        // it has a texture, with its size scaled by localScale.
        if (text != null) what = string.Format("text \"{0}\" {1:0}x{2:0}", text.text.Replace("\n", "\\n"), rect.width, rect.height);
        else if (input != null) what = "input \"" + input.text + "\"";
        else if (raw != null && raw.texture) what = string.Format("picture {0:0}x{1:0}", rect.width * t.localScale.x, rect.height * t.localScale.y);
        if (animator != null && animator.currentState != string.Empty) what = (what == null ? "" : what + " ") + "state " + animator.currentState;
        if (animation != null && animation.currentClip != null) what = (what == null ? "" : what + " ") + "animation " + animation.currentClip;
        if (layout != null) what = (what == null ? "" : what + " ") + "height " + layout.minHeight.ToString("0");
        // Nothing is printed when there is nothing to describe, but the children are still walked.
        // Alpha is shown only when below 0.999.
        if (what != null) Console.WriteLine("[show] " + PathOf(go) + ": " + what + (alpha < 0.999f ? " alpha " + alpha.ToString("0.00") : ""));
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i));
    }
}
