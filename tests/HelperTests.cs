/*
 * Provides the scene-building helpers Go, Add and Near, which the other test files import
 * statically, and tests small UI, animation and sound components in the stepped engine. Each test
 * resets the engine, creates objects, sets fields directly, steps frames and checks the result.
 * The two feedback-form tests use a local content server or SendMessage to drive the form.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

[Collection("engine")]
public class HelperTests
{
	public HelperTests() { Engine.Reset(); }

	internal static GameObject Go(string n, Transform p = null, params Type[] c)
	{
		// Every object gets a RectTransform so UI layout works on it. A null parent leaves it at
		// the root.
		var go = new GameObject(n, typeof(RectTransform));
		go.transform.SetParent(p);
		foreach (var t in c) go.AddComponent(t);
		return go;
	}
	/// <summary>
	/// Adds T on a new object and returns that component.
	/// </summary>
	internal static T Add<T>(string n, Transform p = null) where T : Component => (T)Go(n, p, typeof(T)).GetComponent(typeof(T));
	/// <summary>
	/// True when q is within 0.1° of a rotation of z degrees about the z axis.
	/// </summary>
	internal static bool Near(Quaternion q, float z) => Quaternion.Angle(q, Quaternion.Euler(0, 0, z)) < 0.1f;

	[Fact]
	public void H6_AlphaFollowsScrollZeroAtOrUnder005()
	{
		var cg = Add<CanvasGroup>("Hint");
		var f = cg.gameObject.AddComponent<FadeWhenScrolling>();
		f.scrollRect = Add<ScrollRect>("Scroll");
		// Alpha equals the scroll position, except that 0.05 or below gives 0: 0.6 → 0.6, 0.05 →
		// 0, 0.06 → 0.06.
		foreach (var (pos, alpha) in new[] { (0.6f, 0.6f), (0.05f, 0f), (0.06f, 0.06f) })
		{
			f.scrollRect.verticalNormalizedPosition = pos;
			Engine.Step(0.1f);
			Assert.Equal(alpha, cg.alpha, 4);
		}
	}

	[Fact]
	public void H7_HeightIsDistanceToAnchor()
	{
		var parent = Go("Parent").GetComponent<RectTransform>();
		parent.sizeDelta = new Vector2(200, 1000);
		var rt = Go("Height", parent).GetComponent<RectTransform>();
		rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
		var h = rt.gameObject.AddComponent<ControlHeight>();
		h.anchor = Go("Anchor", parent).GetComponent<RectTransform>();
		h.anchor.anchoredPosition = new Vector2(0, 300);
		Engine.Step(0.1f);
		// The anchor at y 300 gives a height of 300. Moving the object to y 50 and the anchor to
		// -100 gives 50 − (−100) = 150.
		Assert.Equal(300f, rt.rect.height, 3);
		rt.anchoredPosition = new Vector2(0, 50);
		h.anchor.anchoredPosition = new Vector2(0, -100);
		Engine.Step(0.1f);
		Assert.Equal(150f, rt.rect.height, 3);
	}

	[Fact]
	public void H8_RotatesSpeedDegreesPerSecondAboutZ()
	{
		var r = Add<Rotate>("Spinner");
		r.Speed = 90;
		Engine.Step(0.5f);
		// 90 °/s for 0.5 s gives 45°, and another 0.5 s gives 90°.
		Assert.True(Near(r.transform.localRotation, 45));
		Engine.Step(0.5f);
		Assert.True(Near(r.transform.localRotation, 90));
	}

	[Fact]
	public void H10_TooltipHiddenOnWakeShownAtOffsetThenHidden()
	{
		var go = Go("Tooltip");
		go.SetActive(false);
		var tip = go.AddComponent<BoundTooltipItem>();
		tip.ToolTipOffset = new Vector3(10, 20, 0);
		var label = Add<Text>("TooltipText", go.transform);
		go.SetActive(true);
		// Activating the object wakes it: it hides itself again, finds the child label and
		// registers itself as the static Instance.
		Assert.True(!go.activeSelf && tip.TooltipText == label && BoundTooltipItem.Instance == tip);
		tip.ShowTooltip("Hi", new Vector3(1, 2, 3));
		// The tooltip is placed at the point plus the offset: (1,2,3) + (10,20,0) = (11,22,3).
		Assert.Equal((true, "Hi", new Vector3(11, 22, 3)), (go.activeSelf, label.text, go.transform.position));
		tip.HideTooltip();
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void H11_BestFitOutlineAddsFourScaledCopiesOriginalLast()
	{
		var text = Add<Text>("Title");
		text.resizeTextForBestFit = true; text.resizeTextMaxSize = 41;
		text.cachedTextGenerator.fontSizeUsedForBestFit = 19;
		var o = text.gameObject.AddComponent<BestFitOutline>();
		o.effectDistance = new Vector2(2, 4);
		o.effectColor = new Color(1, 0, 0, 1);
		var v = new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(0, 10, 0) };
		Func<Mesh> run = () =>
		{
			var m = new Mesh { vertices = (Vector3[])v.Clone(), colors = new[] { Color.white, Color.white, Color.white }, triangles = new[] { 0, 1, 2 } };
			o.ModifyMesh(m);
			return m;
		};
		var m = run();
		// Three vertices become 15: four outline copies, then the original last.
		Assert.Equal(15, m.vertices.Length);
		var off = new[] { (1, 1), (1, -1), (-1, 1), (-1, -1), (0, 0) };
		for (int k = 0; k < 15; k++)
		{
			// With best fit at size 19 of 41, the distance (2,4) shrinks to (0.95,1.9). The copies
			// use the red effect colour (green 0), and the original keeps white.
			Assert.Equal(v[k % 3] + new Vector3(off[k / 3].Item1 * 0.95f, off[k / 3].Item2 * 1.9f, 0), m.vertices[k]);
			Assert.Equal(k < 12 ? 0f : 1f, m.colors[k].g);
		}
		text.resizeTextForBestFit = false;
		// Without best fit the full (2,4) distance is used. Once disabled, the mesh is left as it
		// was.
		Assert.Equal(new Vector3(2, 4, 0), run().vertices[0]);
		o.enabled = false;
		Assert.Equal(v, run().vertices);
	}

	[Fact]
	public void H13_ClockFillsCirclesTurnsPointerAndSwitchesStates()
	{
		var dial = Add<CircleClockController>("Clock");
		dial.circles = new[] { Add<UICircle>("C1", dial.transform), Add<UICircle>("C2", dial.transform) };
		dial.pointer = Go("Pointer", dial.transform).GetComponent<RectTransform>();
		dial.animator = dial.gameObject.AddComponent<Animator>();
		dial.AdjustPointer(0.257f);
		// 0.257 gives a fillPercent of 25 (not 26), and the pointer turns to 105.0118 − 360 ×
		// 0.257 degrees.
		Assert.All(dial.circles, c => Assert.Equal(25, c.fillPercent));
		Assert.True(Near(dial.pointer.localRotation, 105.0118f - 360 * 0.257f));
		foreach (var (play, state) in new (Action, string)[] { (dial.PlayAlert1, "alert1"), (dial.PlayAlert2, "alert2"), (dial.PlayAlert3, "alert3"), (dial.PlayIdle, "idle") })
		{
			play();
			Assert.True(dial.animator.GetCurrentAnimatorStateInfo(0).IsName(state), state);
		}
	}

	static SoundBank Bank(params string[] effects)
	{
		var sb = Add<SoundBank>("Sounds");
		sb.effectsSource = new[] { Add<AudioSource>("E1", sb.transform), Add<AudioSource>("E2", sb.transform) };
		sb.musicSource = new[] { Add<AudioSource>("M", sb.transform) };
		sb.effects = effects.Select(n => new SoundBank.NamedAudioClip { Name = n, Clip = new AudioClip { name = n } }).ToArray();
		sb.musics = new[] { new SoundBank.NamedAudioClip { Name = "main", Clip = new AudioClip { name = "main" } } };
		return sb;
	}

	[Fact]
	public void H14_SoundBankRotatesEffectsAndPlaysMusic()
	{
		var sb = Bank("a", "b");
		sb.PlayEffect("a");
		sb.PlayEffect("b");
		// After playing a then b, the two sources hold b and a, so the second effect did not
		// replace the first.
		Assert.Equal(("b", "a"), (sb.effectsSource[0].clip.name, sb.effectsSource[1].clip.name));
		sb.effectsSource[1].clip = null;
		sb.PlayRandomEffect("b", "a");
		// With source 1's clip cleared, the random play gives it one of the named clips.
		Assert.Contains(sb.effectsSource[1].clip.name, new[] { "a", "b" });
		sb.StopEffects();
		Assert.False(sb.effectsSource[0].isPlaying || sb.effectsSource[1].isPlaying);
		sb.PlayMusic("main");
		Assert.True(sb.IsPlayingMusic);
		sb.StopMusic();
		Assert.False(sb.IsPlayingMusic);
	}

	[Fact]
	public void G3_ListHeightFollowsTheTallestVisibleItem()
	{
		var list = Go("List", null, typeof(EpisodeParentResize)).GetComponent<RectTransform>();
		foreach (var (y, h, on) in new[] { (-10f, 515f, true), (-20f, 690f, true), (0f, 2000f, false) })
		{
			var rt = (RectTransform)Add<FeedbackScreenItem>("Item", list).transform;
			(rt.anchoredPosition, rt.sizeDelta) = (new Vector2(0, y), new Vector2(0, h));
			// The third item is inactive, so its 2000 height must be ignored.
			rt.gameObject.SetActive(on);
		}
		// Thirty frames let the list height settle at 760.
		for (int i = 0; i < 30; i++) Engine.Step(0.03f);
		Assert.Equal(760f, list.sizeDelta.y);
	}

	[Fact]
	public void G15_KeyboardLiftsTheFormAndItsEndPutsItBack()
	{
		var form = Add<FeedbackScreenItem>("Feedback");
		form.sb = Bank("click");
		form.root = (RectTransform)form.transform;
		form.root.anchoredPosition = new Vector2(0, -100);
		form.SendMessage("KeyboardStarted", 300f);
		Engine.Step(0.03f);
		// A 300 px keyboard lifts the form from -100 to 200. KeyboardEnded restores -100 without
		// waiting for a frame.
		Assert.Equal(200f, form.root.anchoredPosition.y);
		form.SendMessage("KeyboardEnded");
		Assert.Equal(-100f, form.root.anchoredPosition.y);
	}

	[Fact]
	public void G15_AFormTheServerRejectsIsKeptAndNotMarkedSent()
	{
		using var server = new Stubs.ContentServer(Path.Combine(AppContext.BaseDirectory, "content"));
		var form = Add<FeedbackScreenItem>("Feedback");
		form.sb = Bank("click", "success");
		// The server has no such path, so the post is rejected.
		form.feedbackAddress = server.Start() + "/api/v1/missing";
		(form.if_name, form.if_age, form.if_body, form.submit_bt) = (Add<InputField>("Name"), Add<InputField>("Age"), Add<InputField>("Message"), Go("Submit"));
		form.if_body.text = "Hello";
		form.Submit();
		// Polls up to about 5 s until the submit button is shown again.
		for (int n = 0; n < 500 && !form.submit_bt.activeSelf; n++) { Thread.Sleep(10); Engine.Step(0.01f); }
		// After the rejection the form keeps its text and the sent flag stays 0.
		Assert.Equal((true, "Hello", 0), (form.submit_bt.activeSelf, form.if_body.text, PlayerPrefs.GetInt("sent_feedback0")));
	}
}
