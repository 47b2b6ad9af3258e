/*
 * Drives the episode bundle and the quiz game components through the stepped test engine. Each
 * test resets the engine, builds a scene graph with the shared Go/Add helpers, then calls
 * Engine.Step to advance frames. Bundle builds one panel per character of a kinds string, each
 * with two languages of data, and Game builds a QuizGameV2 wired to every object it uses. The play
 * test then loads an empty episode, starts a new game and steers it with the forward buttons that
 * Setup adds, the static BtAnswerSelect, and the instance BtGoAnswer and BtResponse methods.
 * Membership in the "engine" collection makes xUnit run these tests one at a time with the shared
 * EngineFixture.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HelperTests;

[Collection("engine")]
public class BundleTests
{
	/// <summary>
	/// xUnit builds a new instance for every [Fact], so this reset runs before each test; without
	/// it, objects and statics left in the shared engine by one test would leak into the next.
	/// </summary>
	public BundleTests() { Engine.Reset(); }

	/// <summary>
	/// Each frame is 0.3 s, so Run(2) gives 0.6 s of game time for animations and coroutines to
	/// finish.
	/// </summary>
	static void Run(int n) { for (int i = 0; i < n; i++) Engine.Step(0.3f); }
	/// <summary>
	/// The sprite is named after the image, so later assertions can tell which image was copied by
	/// sprite name, e.g. "ptr-10".
	/// </summary>
	static Image Img(string s) { var i = Add<Image>(s); i.sprite = new Sprite { name = s }; return i; }
	/// <summary>
	/// Clicks the panel's last animated element. After Setup with a game present, that element is
	/// the forward button appended to story panels (L1 checks this).
	/// </summary>
	static void Fwd(EpisodeBundlePanel p) => p.animationElemOrder[^1].GetComponent<Button>().onClick.Invoke();
	/// <summary>
	/// Answers are worth 5, -10 and -50 points. Every answer string embeds the language and the
	/// points: for "pt" and -10 they are "pt-10", "ptR-10" and a reaction sprite "ptr-10".
	/// </summary>
	static LocalizedPanel Loc(string l, int i) => new LocalizedPanel { Lang = l, Texts = new[] { l + "Q" + i, "?" },
		Answers = new[] { 5, -10, -50 }.Select(p => new LocalizedAnswer { Text = l + p, AfterText = l + "R" + p, Points = p, ReactionImage = Img(l + "r" + p) }).ToArray() };

	static EpisodeBundle Bundle(Transform parent, string kinds)
	{
		var b = Add<EpisodeBundle>("Bundle", parent);
		// The position and scale are deliberately non-default so that L1 can see Setup under a
		// game put them back to zero and one.
		b.rectTransform.anchoredPosition3D = new Vector3(5, 7, 3); b.transform.localScale = new Vector3(2, 2, 2);
		b.panels = kinds.Select((k, i) =>
		{
			var p = Add<EpisodeBundlePanel>("P" + i, b.transform);
			// Only 'Q' makes a quiz panel; any other character makes a story panel.
			p.Kind = k == 'Q' ? EpisodeBundlePanel.PanelKind.Quiz : EpisodeBundlePanel.PanelKind.Story;
			p.rectTransform.sizeDelta = new Vector2(0, 400);
			// Each panel starts 400 tall with a single CanvasGroup as its only animated element.
			p.animationElemOrder = new[] { Add<CanvasGroup>("Pic", p.transform) };
			p.QuestionImage = Img("q" + i);
			p.panelData = new[] { Loc("en", i), Loc("pt", i) };
			return p;
		}).ToArray();
		// Game-over data for both languages. L2 expects the "pt" entry to be shown, matching the
		// "pt" panel texts it checks.
		b.gameOver = new[] { "en", "pt" }.Select(l => new GameOverDescription { lang = l, image = Img("go" + l), text = "End" + l }).ToArray();
		return b;
	}

	static QuizGameV2 Game()
	{
		// The controller's next table names the idle state that each transition state settles
		// into, so after Start or ResponseToStory the game rests in IdleStory.
		var (t, c) = (Go("Game").transform, new RuntimeAnimatorController());
		c.next["Start"] = c.next["ResponseToStory"] = "IdleStory";
		c.next["StoryToQuestion"] = "IdleQuestion"; c.next["QuestionToResponse"] = "IdleResponse";
		t.gameObject.AddComponent<Animator>().runtimeAnimatorController = c;
		var g = t.gameObject.AddComponent<QuizGameV2>();
		g.goButtonPrefab = Go("Forward", null, typeof(Button), typeof(CanvasGroup));
		g.scrollerRT = Go("Scroller", t).GetComponent<RectTransform>();
		g.scrollItemTransform = Go("Item", g.scrollerRT).GetComponent<RectTransform>();
		g.hud = Add<GameHUD>("HUD", t);
		g.hud.panelIndicatorText = Add<Text>("Indicator", t);
		// Two hearts. In L2 one -10 answer turns H2 to Dying, and a -50 answer turns both.
		g.hud.hearts = new[] { Add<Animation>("H1", t), Add<Animation>("H2", t) };
		g.answerButtons = new[] { 0, 1, 2 }.Select(i => Add<QuizAnswerButtonV2>("A" + i, t)).ToArray();
		foreach (var a in g.answerButtons) (a.answerText, a.outlineAnim) = (Add<Text>("AT", a.transform), Add<Animation>("O", a.transform));
		g.answerGoButton = Go("Confirm", t);
		g.questionImage = Add<Image>("QI", t); g.responseImage = Add<Image>("RI", t); g.gameOverImage = Add<Image>("GI", t);
		g.questionText = Add<Text>("QT", t); g.responseText = Add<Text>("RT", t); g.gameOverText = Add<Text>("GT", t);
		return g;
	}

	[Fact]
	public void L1_SetupAddsForwardButtonsOnlyWithQuizGame()
	{
		// With no static game instance, Setup must leave panels and bundle untouched, which the
		// next two asserts check.
		QuizGameV2.instance = null;
		var b = Bundle(Go("Root").transform, "SQS");
		b.Setup();
		Assert.All(b.panels, p => Assert.True(p.gameObject.activeSelf && p.transform.childCount == 1 && p.rectTransform.sizeDelta.y == 400));
		Assert.Equal(new Vector3(2, 2, 2), b.transform.localScale);
		Game();
		Add<EpisodeSceneTest>("SceneTest").bundles = new[] { b };
		// With a game present, one step lets EpisodeSceneTest handle its bundles. Afterwards only
		// the first panel is active.
		Engine.Step(0.1f);
		Assert.Equal(new[] { true, false, false }, b.panels.Select(p => p.gameObject.activeSelf));
		foreach (var p in b.panels)
		{
			bool story = p.Kind == EpisodeBundlePanel.PanelKind.Story;
			// Story panels grow from 400 to 520, the extra 120 being the forward button's height,
			// and gain the button's CanvasGroup as a second element. Quiz panels keep 400 and one
			// element.
			Assert.Equal((story ? 520 : 400, story ? 2 : 1), (p.rectTransform.sizeDelta.y, p.animationElemOrder.Length));
			if (!story) continue;
			var bt = p.transform.GetChild(1).GetComponent<RectTransform>();
			Assert.Same(bt.GetComponent<CanvasGroup>(), p.animationElemOrder[1]);
			Assert.True(bt.GetComponent<Button>());
			// The button stretches along the panel's bottom edge: anchors (0,0) to (1,0), bottom
			// offset 0, height 120, unit scale.
			Assert.Equal((Vector2.zero, new Vector2(1, 0), 0f, 120f, Vector3.one), (bt.anchorMin, bt.anchorMax, bt.offsetMin.y, bt.rect.height, bt.localScale));
		}
		// Setup has undone the width, position and scale that Bundle set.
		Assert.Equal((0f, Vector3.zero, Vector3.one), (b.rectTransform.sizeDelta.x, b.rectTransform.anchoredPosition3D, b.transform.localScale));
	}

	[Fact]
	public void L2_QuizGameV2PlaysBundleToTheEndOrGameOver()
	{
		var g = Game();
		// The menu sits under an inactive parent, so that Show() does not wake it (Awake connects).
		var hold = Go("Hold");
		hold.SetActive(false);
		var menu = Add<CanvasGroup>("Menu", hold.transform);
		menu.gameObject.SetActive(false);
		menu.alpha = 0;
		var sb = menu.gameObject.AddComponent<SoundBank>();
		sb.musicSource = new[] { menu.gameObject.AddComponent<AudioSource>() };
		sb.musics = new[] { new SoundBank.NamedAudioClip { Name = "main", Clip = new AudioClip() } };
		(QuizMainMenu.instance = menu.gameObject.AddComponent<QuizMainMenu>()).soundBank = sb;
		// hud reads the indicator text, st tests the animator's current state, and hearts lists
		// each heart's current clip.
		Func<string> hud = () => g.hud.panelIndicatorText.text;
		Func<string, bool> st = s => g.animator.GetCurrentAnimatorStateInfo(0).IsName(s);
		Func<string[]> hearts = () => g.hud.hearts.Select(h => h.currentClip).ToArray();
		EpisodeBundle b = null;
		// Builds the bundle under the scroll item, runs Setup, loads an empty episode and starts a
		// game. Run(2) lets the first panel begin to appear.
		Action<string> play = kinds =>
		{
			b = Bundle(g.scrollItemTransform, kinds);
			b.Setup();
			QuizGameV2.LoadEpisode(new CloudQuiz.Episode());
			QuizGameV2.NewGame();
			Run(2);
		};
		play("SSQS");
		// Right after start the first picture is still at alpha 0. Ten more frames (3 s) bring
		// every animated element of the panel to 1.
		Assert.Equal(0f, b.panels[0].animationElemOrder[0].alpha);
		Run(10);
		Assert.True(st("IdleStory"));
		Assert.All(b.panels[0].animationElemOrder, cg => Assert.Equal(1f, cg.alpha));
		// The scroll item takes the 520 height of the first story panel.
		Assert.Equal(("1/1", 520f), (hud(), g.scrollItemTransform.sizeDelta.y));
		Fwd(b.panels[0]);
		Assert.Equal(new[] { false, true, false, false }, b.panels.Select(p => p.gameObject.activeSelf));
		Fwd(b.panels[1]);
		// Panel 2 is the quiz. Its "pt" texts "ptQ2" and "?" are each followed by a space in the
		// question text.
		Assert.Equal("ptQ2 ? ", g.questionText.text);
		Assert.Equal(new[] { "pt5", "pt-10", "pt-50" }, g.answerButtons.Select(a => a.answerText.text));
		Assert.Same(b.panels[2].QuestionImage.sprite, g.questionImage.overrideSprite);
		// Confirm stays hidden until an answer is selected.
		Assert.False(g.answerGoButton.activeSelf);
		Run(2);
		// Index 1 is the -10 answer. Its outline turns Active and the others stay Idle.
		QuizGameV2.BtAnswerSelect(1);
		Assert.Equal(new[] { "Idle", "Active", "Idle" }, g.answerButtons.Select(a => a.outlineAnim.currentClip));
		Assert.True(g.answerGoButton.activeSelf);
		g.BtGoAnswer();
		Assert.Equal(("ptR-10", "ptr-10"), (g.responseText.text, g.responseImage.overrideSprite.name));
		// The -10 answer costs one heart, so H2 plays Dying.
		Assert.Equal(new[] { "Idle", "Dying" }, hearts());
		Run(2);
		g.BtResponse();
		Assert.True(b.panels[3].gameObject.activeSelf && !b.panels[2].gameObject.activeSelf);
		Run(2);
		Fwd(b.panels[3]);
		// b is compared with Unity's overloaded equality, so it equals null once the bundle has
		// been destroyed at the end of the last panel. The game object is deactivated too.
		Assert.True(b == null && !g.gameObject.activeSelf);
		// The main menu comes back visible, and music plays only if GUtil.MusicOn is set.
		Assert.Equal((true, 1f, GUtil.MusicOn), (menu.gameObject.activeSelf, menu.alpha, sb.IsPlayingMusic));

		play("SQ");
		// Every language keeps only two answers, so the third answer button must be hidden.
		foreach (var d in b.panels[1].panelData) d.Answers = d.Answers.Take(2).ToArray();
		Run(1);
		Fwd(b.panels[0]);
		Assert.Equal(new[] { true, true, false }, g.answerButtons.Select(a => a.gameObject.activeSelf));
		Run(2);
		// Answer 0 is worth +5. Responding to the final quiz panel ends the bundle without a game
		// over.
		QuizGameV2.BtAnswerSelect(0); g.BtGoAnswer();
		Run(2);
		g.BtResponse();
		Assert.True(b == null && !g.gameObject.activeSelf);

		play("SQSQ");
		Run(1);
		Fwd(b.panels[0]);
		Run(2);
		Assert.Equal("1/2", hud());
		// The -50 answer empties both hearts, so BtResponse leads to GameOver with the "pt"
		// game-over image and text.
		QuizGameV2.BtAnswerSelect(2); g.BtGoAnswer();
		Assert.Equal(new[] { "Dying", "Dying" }, hearts());
		Run(2);
		Assert.Equal("2/2", hud());
		g.BtResponse();
		Assert.Equal(("gopt", "Endpt"), (g.gameOverImage.overrideSprite.name, g.gameOverText.text));
		Assert.True(st("GameOver"));
	}

	[Fact]
	public void L5_QuizButtonShowsAnswerAndCheckMark()
	{
		var q = Add<QuizButton>("QB");
		q.text = Add<Text>("T", q.transform);
		q.checkedImage = Add<Image>("Check", q.transform);
		var check = q.checkedImage.gameObject;
		check.SetActive(false);
		// Setup stores the index and the answer and copies the answer's text into the label.
		q.Setup(2, new EpisodeAnswer { Text = "Yes", Points = 3 });
		Assert.Equal(("Yes", 2, 3), (q.text.text, q.answerIndex, q.answer.Points));
		q.Select(); Assert.True(check.activeSelf);
		q.Deselect(); Assert.False(check.activeSelf);
		// Reset after a Select clears the label and hides the check mark.
		q.Select(); q.Reset();
		Assert.Equal(("", false), (q.text.text, check.activeSelf));
	}

	[Fact]
	public void L6_SphereTurnsThenMovesRepeatedly()
	{
		// The rig is added to a separate object. The assertions only follow the object named
		// Sphere1.
		var s = new GameObject("Sphere1").transform;
		new GameObject("Rig").AddComponent<TestingRigidbodyCS>();
		Engine.Step(0.5f); Engine.Step(0.5f);
		// After 1 s the sphere is turned -45° about z and has not moved. After 1.5 s it is at
		// -90°.
		Assert.True(Near(s.localRotation, -45) && s.position == Vector3.zero);
		Engine.Step(0.5f);
		Assert.True(Near(s.localRotation, -90));
		// Each later 0.5 s step moves the sphere to z 3.5, then 7, then back, with x = z·2/7, i.e.
		// 1 and 2. The angle stays at -90°.
		foreach (var z in new[] { 3.5f, 7f, 3.5f, 7f })
		{
			Engine.Step(0.5f);
			Assert.Equal(new Vector3(z * 2 / 7, 0, z), s.position);
		}
		Assert.True(Near(s.localRotation, -90));
	}

	[Fact]
	public void L7_LoadPepesodeLogsFailureAndEndsOnAReachableAddress()
	{
		// A local content server serves the test content folder. The bad URL uses a free port, so
		// nothing answers there.
		using var server = new Stubs.ContentServer(Path.Combine(AppContext.BaseDirectory, "content"));
		string good = server.Start() + "/media/ep2/cover.png", bad = "http://127.0.0.1:" + Stubs.ContentServer.FreePort() + "/x";
		var (old, sw) = (Console.Out, new StringWriter());
		Console.SetOut(sw);
		try
		{
			foreach (var url in new[] { good, bad })
			{
				Add<Yielder>("Host").StartCoroutine(Load(url));
				// Polls up to 500 times with 10 ms sleeps (about 5 s) until the load prints its
				// end line or an exception shows. Each pass also steps the engine so the coroutine
				// can advance.
				for (int n = 0; n < 500 && !sw.ToString().Contains("ended " + url) && !sw.ToString().Contains("Exception"); n++) { Thread.Sleep(10); Engine.Step(0.01f); }
			}
		}
		finally { Console.SetOut(old); }
		var lines = sw.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToList();
		// The good load ends without printing. The bad one prints a failure line, a non-empty
		// detail line other than the URL, then the URL, then its end line.
		Assert.Equal(new[] { "ended " + good, "could not load pepesode" }, lines.Take(2));
		Assert.True(lines[2] != "" && lines[2] != bad);
		Assert.Equal(new[] { bad, "ended " + bad }, lines.Skip(3).Take(2));
	}

	static System.Collections.IEnumerator Load(string url)
	{
		yield return TestFunctions.LoadPepesode(url, null);
		Console.WriteLine("ended " + url);
	}
}
