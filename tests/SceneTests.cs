/*
 * Starts the host program offline, drives scene objects with send and wait commands, and checks
 * the printed sound, particle and show lines. Each test owns its process through Host, and all
 * timings are measured in the host's waited seconds.
 */
using System.Text.RegularExpressions;
using static Host;

// The helpers that the scene holds, reached through the host's frame loop and send command.
public class H01_VictoryGameOverReceiver
{
    [Fact]
    public void PlaysSoundsOnlyWithSoundOnAndBurstsFourTimes()
    {
        using var h = new Host(null, "--offline");
        h.Do("send VictoryReceiver PlaySoundEffect victory");
        Assert.Contains(h.Log, l => l.StartsWith("[sound] play victory"));
        // After BtSwitchSFX turns effects off, game_over prints nothing. The burst fires twice
        // within 0.7 seconds and four times by 2.3.
        h.Do("send SettingsMenu BtSwitchSFX", "send VictoryReceiver PlaySoundEffect game_over");
        Assert.DoesNotContain(h.Log, l => l.StartsWith("[sound] play game_over"));
        var bursts = h.Do("send VictoryReceiver PlayPS", "wait 0.7").Count(l => l == "[particles] VictoryReceiver 50");
        Assert.Equal(2, bursts);
        Assert.Equal(4, bursts + h.Do("wait 1.6").Count(l => l == "[particles] VictoryReceiver 50"));
    }
}

public class H02_TopQuestionShower
{
    [Fact]
    public void ShowsTheBannerThenFadesItAndRestarts()
    {
        using var h = new Host(null, "--offline");
        Assert.Contains("\"Answer before the time runs out!\"", Line(h.Show("send TopQuestion ShowTextTemp", "wait 0.2"), "TopQuestionText"));
        // After a restart the banner is still shown 3 seconds in, fading by 5.5 and gone by 6.5.
        Assert.NotNull(Line(h.Show("wait 4", "send TopQuestion ShowTextTemp", "wait 3"), "TopQuestionText"));
        Assert.Contains("alpha", Line(h.Show("wait 2.5"), "TopQuestionText"));
        Assert.Null(Line(h.Show("wait 1"), "TopQuestionText"));
    }
}

public class H03_PopupAlert
{
    [Fact]
    public void ShowsHidesAndDeactivates()
    {
        using var h = new Host(null, "--offline");
        var shown = h.Show("send Popup Show Saved!");
        Assert.NotNull(Line(shown, "PopupText", "Saved!"));
        Assert.NotNull(Line(shown, "Popup", "state PopupStart"));
        Assert.NotNull(Line(h.Show("send Popup Hide"), "Popup", "state PopupClose"));
        Assert.Null(Line(h.Show("send Popup SetInactive"), "PopupText"));
    }
}

public class H04_EventRouter
{
    [Fact]
    public void TheFirstEndpointWithTheKeyGetsTheEvent()
    {
        using var h = new Host(null, "--offline");
        // celebrate reaches VictoryReceiver's particles, an unknown key does nothing, and banner
        // shows the top question text.
        var shown = h.Show("send Router TriggerEvent celebrate", "send Router TriggerEvent nothing");
        Assert.Contains("[particles] VictoryReceiver 50", h.Log);
        Assert.Null(Line(shown, "TopQuestionText"));
        Assert.NotNull(Line(h.Show("send Router TriggerEvent banner"), "TopQuestionText"));
    }
}

public class H05_H09_PulseAndFps
{
    [Fact]
    public void PulsesBetweenMinAndMaxAndShowsFrameTimes()
    {
        using var h = new Host(null, "--offline");
        // Twelve samples are taken a quarter second apart, and a line without alpha counts as 1.
        // Alpha must stay within 0.49 to 0.91, dipping below 0.6 and rising above 0.8.
        var alphas = Enumerable.Range(0, 12).Select(_ => Line(h.Show("wait 0.25"), "PulseText"))
            .Select(l => l.Contains("alpha") ? float.Parse(l.Split("alpha ")[1]) : 1f).ToList();
        Assert.True(alphas.Min() >= 0.49f && alphas.Min() < 0.6f && alphas.Max() <= 0.91f && alphas.Max() > 0.8f);
        Assert.Matches(new Regex(@"FPS: text ""\d+\.\d ms \(\d+ fps\)"""), Line(h.Show(), "FPS"));
    }
}
