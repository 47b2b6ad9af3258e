// The main scene, as the engine would load it: every screen and helper the game uses, with its fields
// set and each button on its handler. It is built under an inactive root, then woken in one go.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static class MainScene
{
    /// <summary>
    /// Creates a GameObject that always carries a RectTransform, parents it, then adds each listed
    /// component type in the order given. Every builder in this class goes through it, so the whole
    /// tree hangs under the canvas.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Makes an object holding one component of type T and returns that component, so callers can
    /// set its fields at once. The cast cannot fail, because the object was just given a T.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component { return (T)Make(name, parent, typeof(T)).GetComponent(typeof(T)); }

    static Text Label(string name, Transform parent, string text)
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// The label Text goes on the button's own object, with the object's name as its text, not on a
    /// child. The handler is named by a string, so it must match a method name on the target's
    /// class. With a null target no persistent listener is added, which lets the caller wire the
    /// click itself, as the story forward button does. The GameObject is returned because the
    /// fields that receive it hold GameObjects.
    /// </summary>
    static GameObject Btn(string name, Transform parent, Component target, string method)
    {
        var b = Add<Button>(name, parent);
        b.gameObject.AddComponent<Text>().text = name;
        if (target != null) b.onClick.AddPersistentListener(target, method);
        return b.gameObject;
    }

    static RectTransform Rt(Component c) { return (RectTransform)c.transform; }
    static RectTransform Rt(GameObject go) { return (RectTransform)go.transform; }

    /// <summary>
    /// Stretches the anchors over the whole parent and zeroes the size delta, so the object covers
    /// its parent exactly. It returns the same object so calls can be chained.
    /// </summary>
    static GameObject Fill(GameObject go)
    {
        var rt = Rt(go);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return go;
    }

    /// <summary>
    /// Makes a full-width strip anchored to the parent's top with the pivot at top centre, so the
    /// height grows downward. For example, Stretch(list, 600) gives a strip as wide as the scroll
    /// view and 600 units tall, hanging from its top edge.
    /// </summary>
    static void Stretch(Component c, float height)
    {
        var rt = Rt(c);
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(1, 1);
        rt.pivot = new Vector2(0.5f, 1);
        rt.sizeDelta = new Vector2(0, height);
    }

    /// <summary>
    /// Pairs the words by position with the fixed order pt, en, es, fr. Words("Ajustes",
    /// "Settings", "Ajustes", "Réglages") maps en to "Settings". Fewer than four words makes
    /// words[i] throw, and any extra words are ignored.
    /// </summary>
    static EasyTranslationReplace.KV[] Words(params string[] words)
    {
        var langs = new[] { "pt", "en", "es", "fr" };
        return langs.Select((lang, i) => new EasyTranslationReplace.KV { Key = lang, Val = words[i] }).ToArray();
    }

    /// <summary>
    /// Reads the arguments as pairs, storing the first of each pair as the key and the second as
    /// its value in the controller's next map. The i + 1 &lt; Length test drops an odd trailing
    /// name. For example, Controller("PopupStart", "PopupIdle") gives one entry.
    /// </summary>
    static RuntimeAnimatorController Controller(params string[] pairs)
    {
        var c = new RuntimeAnimatorController();
        for (int i = 0; i + 1 < pairs.Length; i += 2) c.next[pairs[i]] = pairs[i + 1];
        return c;
    }

    /// <summary>
    /// A null controller is allowed here, as the power buttons and the clock dial pass.
    /// </summary>
    static Animator Anim(GameObject go, RuntimeAnimatorController c)
    {
        var a = go.AddComponent<Animator>();
        a.runtimeAnimatorController = c;
        return a;
    }

    /// <summary>
    /// Screen.width and Screen.height are read here for the canvas size, so the host must set them
    /// before calling Build. The content address goes only to the main menu, and the feedback
    /// address goes only to the feedback form.
    /// </summary>
    public static GameObject Build(string contentAddress, string feedbackAddress)
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.SetActive(false);
        Rt(canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        var root = canvas.transform;

        var sounds = Add<SoundBank>("SoundBank", root);
        // Two effect sources and one music source are made, each as a child of the SoundBank
        // object.
        sounds.effectsSource = new[] { Add<AudioSource>("Effects1", sounds.transform), Add<AudioSource>("Effects2", sounds.transform) };
        sounds.musicSource = new[] { Add<AudioSource>("Music", sounds.transform) };
        // Each effect clip is a new AudioClip whose name equals its key, so a clip's name always
        // matches the name it is stored under.
        sounds.effects = new[] { "click", "success", "error", "game_over", "victory", "item_bomb", "item_moretime", "button_play" }
            .Select(n => new SoundBank.NamedAudioClip { Name = n, Clip = new AudioClip { name = n } }).ToArray();
        sounds.musics = new[] { new SoundBank.NamedAudioClip { Name = "main", Clip = new AudioClip { name = "main" } } };

        Add<StartFlurry>("Analytics", root).androidKey = "ANDROID_KEY";

        // Loading screen.
        var main = Fill(Make("MainMenu", root, typeof(CanvasGroup))).AddComponent<QuizMainMenu>();
        main.contentAddress = contentAddress;
        main.soundBank = sounds;
        // The no-internet counter is a child of the no-internet object, so it shows and hides with
        // it.
        main.loadingEpisodesObject = Label("Loading", main.transform, "Loading...").gameObject;
        // The forward button calls BtPlay on the main menu component.
        main.fwdButton = Btn("Forward", main.transform, main, "BtPlay");
        main.noInternetObject = Label("NoInternet", main.transform, "No internet connection").gameObject;
        main.noInternetCounter = Label("NoInternetCounter", main.noInternetObject.transform, "0");

        // Episode list.
        var menuGo = Fill(Make("EpisodeMenu", root, typeof(CanvasGroup)));
        // The episode menu starts fully transparent. The settings menu, LieFi and the fullscreen
        // clock are set to alpha 0 the same way.
        menuGo.GetComponent<CanvasGroup>().alpha = 0;
        var menu = menuGo.AddComponent<SelectEpisodeMenu>();
        menu.soundBank = sounds;
        // The title has no server key, only the four local translations.
        Label("EpisodesTitle", menu.transform, "Episodes").gameObject.AddComponent<EasyTranslationReplace>().Items = Words("Episódios", "Episodes", "Episodios", "Épisodes");
        menu.episodeCountText = Label("Count", menu.transform, string.Empty);
        Btn("Settings", menu.transform, menu, "BtSettings");
        menu.rateUs = Add<RateUs>("RateUs", menu.transform);
        // The rate button is a child of RateUs and calls RateUs's own BtClick.
        menu.rateUs.button = Btn("Rate", menu.rateUs.transform, menu.rateUs, "BtClick");
        var scroll = Add<ScrollRect>("Scroll", menu.transform);
        var hint = Label("ScrollHint", scroll.transform, "Scroll for more").gameObject;
        hint.AddComponent<CanvasGroup>();
        // The hint has its own CanvasGroup, and its FadeWhenScrolling watches the same ScrollRect
        // that parents it.
        hint.AddComponent<FadeWhenScrolling>().scrollRect = scroll;
        // The list is the scroll view's child. It carries a CanvasGroup and EpisodeParentResize,
        // and both its CanvasGroup and its RectTransform are handed to the menu.
        var list = Make("List", scroll.transform, typeof(CanvasGroup), typeof(EpisodeParentResize));
        Stretch(list.transform, 600);
        menu.canvasGroupAnimator = list.GetComponent<CanvasGroup>();
        menu.epItemParent = Rt(list.transform);
        // The template item is built inside the list itself and is left inactive by EpisodeItem.
        menu.epItemPrefab = EpisodeItem(list.transform, sounds);
        // The feedback form also sits inside the list, hidden.
        menu.feedbacker = Feedback(list.transform, sounds, feedbackAddress);

        Settings(root, sounds);
        Game(root, sounds);

        // LieFi and the fullscreen clock are overlays that start at alpha 0, each with its text as
        // a child.
        var lieFi = Add<LieFi>("LieFi", root);
        lieFi.cg = lieFi.gameObject.AddComponent<CanvasGroup>();
        lieFi.cg.alpha = 0;
        Label("LieFiText", lieFi.transform, "Your connection is unstable");
        var clock = Add<FullscreenClock>("FullscreenClock", root);
        clock.cg = clock.gameObject.AddComponent<CanvasGroup>();
        clock.cg.alpha = 0;
        Label("FullscreenClockText", clock.transform, "Hurry up!");

        // The helpers are added last. Activating the canvas afterwards wakes the whole tree at
        // once.
        Helpers(root, sounds);
        canvas.SetActive(true);
        return canvas;
    }

    /// <summary>
    /// The item is deactivated before it is filled in. Its 515 height is set both as the strip
    /// height and as the LayoutElement's minHeight, so the rect and the layout start out equal. The
    /// host's show command prints that minHeight as "height".
    /// </summary>
    static EpisodeScreenItem EpisodeItem(Transform parent, SoundBank sounds)
    {
        var go = Make("EpisodeItem", parent, typeof(CanvasGroup), typeof(LayoutElement));
        go.SetActive(false);
        Stretch(go.transform, 515);
        var item = go.AddComponent<EpisodeScreenItem>();
        item.soundBank = sounds;
        item.thisLayoutElement = go.GetComponent<LayoutElement>();
        item.thisLayoutElement.minHeight = 515;
        var t = go.transform;
        item.textIndex = Label("Index", t, string.Empty);
        item.textTitle = Label("Title", t, string.Empty);
        item.textShortDescription = Label("ShortDescription", t, string.Empty);
        // Both description texts get a CanvasGroup of their own.
        item.textShortDescription.gameObject.AddComponent<CanvasGroup>();
        item.textFullDescription = Label("FullDescription", t, string.Empty);
        item.textFullDescription.gameObject.AddComponent<CanvasGroup>();
        item.textKeepReading = Label("KeepReading", t, "Keep reading");
        item.imagePreview = Add<RawImage>("Cover", t);
        item.goPlayed = Label("Played", t, "Played").gameObject;
        // Every button here calls a method on the item itself, such as BtExpand, BtMinimize,
        // BtPlay, BtDownload and BtDelete.
        item.readMore = Btn("ReadMore", t, item, "BtExpand");
        item.readLess = Btn("ReadLess", t, item, "BtMinimize");
        // Downloading is a plain container, and its text is the child below.
        item.downloadingGo = Make("Downloading", t);
        item.downloadingText = Label("DownloadingText", item.downloadingGo.transform, string.Empty);
        item.playGo = Btn("Play", t, item, "BtPlay");
        item.downloadGo = Btn("Download", t, item, "BtDownload");
        item.deleteGo = Btn("Delete", t, item, "BtDelete");
        // The coming-soon block starts hidden, and its title and date texts are its children.
        item.comingSoon = Make("ComingSoon", t);
        item.comingSoon.SetActive(false);
        item.comingSoonText = Label("ComingSoonText", item.comingSoon.transform, "Coming soon");
        item.comingSoonDate = Label("ComingSoonDate", item.comingSoon.transform, string.Empty);
        return item;
    }

    /// <summary>
    /// The form is a 400-tall strip whose root is its own RectTransform. It has three input fields,
    /// plus two buttons that call its Submit and LegacySendEmail.
    /// </summary>
    static FeedbackScreenItem Feedback(Transform parent, SoundBank sounds, string feedbackAddress)
    {
        var form = Add<FeedbackScreenItem>("Feedback", parent);
        Stretch(form, 400);
        form.feedbackAddress = feedbackAddress;
        form.sb = sounds;
        form.root = Rt(form);
        form.if_name = Add<InputField>("Name", form.transform);
        form.if_age = Add<InputField>("Age", form.transform);
        form.if_body = Add<InputField>("Message", form.transform);
        form.submit_bt = Btn("Submit", form.transform, form, "Submit");
        // The Email button is not kept in any field; it is reached only through its click handler.
        Btn("Email", form.transform, form, "LegacySendEmail");
        // Hidden until the list shows it to a player who has sent none.
        form.gameObject.SetActive(false);
        return form;
    }

    /// <summary>
    /// The settings screen is built in place, and nothing keeps a reference to it except through
    /// its own object.
    /// </summary>
    static void Settings(Transform root, SoundBank sounds)
    {
        var go = Fill(Make("SettingsMenu", root, typeof(CanvasGroup)));
        go.GetComponent<CanvasGroup>().alpha = 0;
        var settings = go.AddComponent<SettingsMenu>();
        var t = go.transform;
        settings.soundBank = sounds;
        // The title carries both a ServerSideKey and local translations in pt, en, es, fr order.
        var title = Label("SettingsTitle", t, "Settings").gameObject.AddComponent<EasyTranslationReplace>();
        title.ServerSideKey = "SETTINGS";
        title.Items = Words("Ajustes", "Settings", "Ajustes", "Réglages");
        Btn("Music", t, settings, "BtSwitchMusic");
        // The Music and Sound buttons are separate objects from their checkers. Each checker gets
        // a checkmark label child as its privilege object.
        settings.checker_music = Add<SettingsChecker>("MusicCheck", t);
        settings.checker_music.privilege = Label("MusicCheckMark", settings.checker_music.transform, "✓").gameObject;
        Btn("Sound", t, settings, "BtSwitchSFX");
        settings.checker_sfx = Add<SettingsChecker>("SoundCheck", t);
        settings.checker_sfx.privilege = Label("SoundCheckMark", settings.checker_sfx.transform, "✓").gameObject;
        // One selector is made per language, named by the upper-cased code, such as LangPT with
        // its label DimPT. Each has its own Button that calls that selector's BtClick.
        settings.languageSelectors = new[] { "pt", "en", "es", "fr" }.Select(lang =>
        {
            var sel = Add<SettingsLanguageSelector>("Lang" + lang.ToUpperInvariant(), t);
            sel.Language = lang;
            sel.gameObject.AddComponent<Button>().onClick.AddPersistentListener(sel, "BtClick");
            sel.privilege = Label("Dim" + lang.ToUpperInvariant(), sel.transform, "(not chosen)").gameObject;
            return sel;
        }).ToArray();
        // Maps each language code to its own flag label object, for example "pt" to FlagPT.
        var flags = Add<EasyTranslationObject>("Flags", t);
        flags.Items = new[] { "pt", "en", "es", "fr" }.Select(lang => new EasyTranslationObject.KV {
            Key = lang, Val = Label("Flag" + lang.ToUpperInvariant(), flags.transform, lang.ToUpperInvariant()).gameObject }).ToArray();
        settings.playSmartCredits = Add<PlaySmartMan>("CreditsControl", t);
        // The credits label is a child of the settings screen, not of CreditsControl, and it
        // reaches CreditsControl only through its ControlList.
        settings.playSmartCredits.ControlList = new[] { Label("Credits", t, "Made by the quiz team").gameObject };
        Btn("Back", t, settings, "BtBack");
    }

    /// <summary>
    /// All four panels fill the Game object. The panels map ties animator state names to the panel
    /// they show: story serves three states, response two, and GameOver and Victory share the end
    /// panel.
    /// </summary>
    static void Game(Transform root, SoundBank sounds)
    {
        var go = Fill(Make("Game", root));
        var game = go.AddComponent<QuizGameV3>();
        var t = go.transform;
        var story = Fill(Make("Story", t, typeof(CanvasGroup))).GetComponent<CanvasGroup>();
        var question = Fill(Make("Question", t, typeof(CanvasGroup))).GetComponent<CanvasGroup>();
        var response = Fill(Make("Response", t, typeof(CanvasGroup))).GetComponent<CanvasGroup>();
        var over = Fill(Make("GameOver", t, typeof(CanvasGroup))).GetComponent<CanvasGroup>();
        var panels = new Dictionary<string, CanvasGroup> {
            { "Start", story }, { "IdleStory", story }, { "ResponseToStory", story }, { "StoryToQuestion", question },
            { "IdleQuestion", question }, { "QuestionToResponse", response }, { "IdleResponse", response }, { "GameOver", over }, { "Victory", over } };
        // Gives four transitions: Start goes to IdleStory, StoryToQuestion to IdleQuestion,
        // QuestionToResponse to IdleResponse, and ResponseToStory to IdleStory.
        var controller = Controller("Start", "IdleStory", "StoryToQuestion", "IdleQuestion", "QuestionToResponse", "IdleResponse", "ResponseToStory", "IdleStory");
        // Entering a mapped state sets its panel's alpha to 1 and every other panel's to 0. For
        // example, entering QuestionToResponse shows response and hides story, question and the
        // end panel. A state missing from the map leaves every alpha unchanged. The repeated
        // panels in Values just get the same value twice.
        controller.enter = state =>
        {
            CanvasGroup shown;
            if (!panels.TryGetValue(state, out shown)) return;
            foreach (var p in panels.Values) p.alpha = p == shown ? 1 : 0;
        };
        // The Animator is added only after the enter callback is set on its controller.
        Anim(go, controller);

        game.soundBank = sounds;
        game.titleText = Label("GameTitle", t, string.Empty);
        game.hud = Add<GameHUD>("HUD", t);
        game.hud.panelIndicatorText = Label("PanelIndicator", game.hud.transform, string.Empty);
        // The HUD gets two heart Animations, Heart1 and Heart2.
        game.hud.hearts = new[] { Add<Animation>("Heart1", game.hud.transform), Add<Animation>("Heart2", game.hud.transform) };
        game.adsLoader = Label("AdsLoader", t, "Loading ad...").gameObject;
        game.timeUpAudioSource = Add<AudioSource>("TimeUp", t);
        // The time-up sound lives on its own AudioSource, outside the SoundBank.
        game.timeUpAudioSource.clip = new AudioClip { name = "time_up" };

        // The story panel: pictures and texts are copied from the templates into the scroll item.
        game.scrollerRT = Rt(Fill(Make("Scroller", story.transform, typeof(ScrollRect))));
        // The scroll item is a zero-height strip at the top of the scroller, and the templates are
        // its children.
        game.scrollItemTransform = Rt(Make("ScrollItem", game.scrollerRT));
        Stretch(game.scrollItemTransform, 0);
        game.imageTemplate = Add<ImageHodor>("StoryPicture", game.scrollItemTransform);
        game.imageTemplate.image = game.imageTemplate.gameObject.AddComponent<RawImage>();
        game.imageTemplate.cg = game.imageTemplate.gameObject.AddComponent<CanvasGroup>();
        game.textTemplate = Add<TextHodor>("StoryText", game.scrollItemTransform);
        game.textTemplate.text = game.textTemplate.gameObject.AddComponent<Text>();
        game.textTemplate.cg = game.textTemplate.gameObject.AddComponent<CanvasGroup>();
        game.textTemplate.rt = Rt(game.textTemplate);
        // Both templates become 100-tall strips and are deactivated, so only what is copied from
        // them shows.
        foreach (var template in new Component[] { game.imageTemplate, game.textTemplate })
        {
            Stretch(template, 100);
            template.gameObject.SetActive(false);
        }
        // Passing a null target adds no persistent listener. The click is then wired at runtime to
        // the static QuizGameV3.BtStoryForward, and the button starts invisible through its own
        // CanvasGroup.
        game.questionGoButton = Btn("StoryForward", story.transform, null, null);
        game.questionGoButton.AddComponent<CanvasGroup>().alpha = 0;
        game.questionGoButton.GetComponent<Button>().onClick.AddListener(QuizGameV3.BtStoryForward);

        // The question panel.
        game.questionText = Label("QuestionText", question.transform, string.Empty);
        game.questionImage = Add<RawImage>("QuestionPicture", question.transform);
        // All three answers share the name "Answer" and differ only in index, 0 to 2. The host's
        // "tap Answer 2" picks the second visible one.
        game.answerButtons = Enumerable.Range(0, 3).Select(i =>
        {
            var answer = Add<QuizAnswerButtonV2>("Answer", question.transform);
            answer.index = i;
            answer.gameObject.AddComponent<Button>().onClick.AddPersistentListener(answer, "Clicked");
            answer.answerText = Label("AnswerText", answer.transform, string.Empty);
            answer.outlineAnim = Add<Animation>("Outline", answer.transform);
            return answer;
        }).ToArray();
        // The confirm button sits inside ConfirmArea, and that container is what the game holds as
        // questionBt.
        game.questionBt = Make("ConfirmArea", question.transform);
        game.answerGoButton = Btn("Confirm", game.questionBt.transform, game, "BtGoAnswer");
        game.questionPowers = Make("Powers", question.transform);
        game.qbomb = Btn("Bomb", game.questionPowers.transform, game, "BtBomb");
        // The bomb and stopwatch buttons get Animators with no controller.
        game.btBombAnimator = Anim(game.qbomb, null);
        game.qstopwatch = Btn("Stopwatch", game.questionPowers.transform, game, "BtExtraTime");
        game.btFreezeAnimator = Anim(game.qstopwatch, null);
        // Range(1, 3) yields 1, 2 and 3, giving BombBurst1 to BombBurst3, all inactive.
        game.bombParticles = Enumerable.Range(1, 3).Select(i =>
        {
            var burst = Add<ParticleSystem>("BombBurst" + i, question.transform).gameObject;
            burst.SetActive(false);
            return burst;
        }).ToArray();
        // The dial has one circle, a pointer and an Animator with no controller. The clock text
        // and its particle burst are children of the dial.
        var dial = Add<CircleClockController>("Clock", question.transform);
        dial.circles = new[] { Add<UICircle>("ClockCircle", dial.transform) };
        dial.pointer = Rt(Make("ClockPointer", dial.transform));
        dial.animator = Anim(dial.gameObject, null);
        game.clockController = dial;
        game.clockText = Label("ClockText", dial.transform, string.Empty);
        game.clockPs = Add<ParticleSystem>("ClockBurst", dial.transform);

        // Reaction and end panels.
        game.responseImage = Add<RawImage>("ReactionPicture", response.transform);
        game.responseText = Label("ReactionText", response.transform, string.Empty);
        // Continue calls BtResponse on the game, and the end panel's Exit calls BtGameOverExit.
        Btn("Continue", response.transform, game, "BtResponse");
        game.gameOverImage = Add<RawImage>("EndPicture", over.transform);
        game.gameOverTitleText = Label("EndTitle", over.transform, string.Empty);
        game.gameOverText = Label("EndText", over.transform, string.Empty);
        Btn("Exit", over.transform, game, "BtGameOverExit");
    }

    static void Helpers(Transform root, SoundBank sounds)
    {
        var t = Make("Helpers", root).transform;
        // The receiver's particle system is on its own object.
        var receiver = Add<VictoryGameOverReceiver>("VictoryReceiver", t);
        receiver.soundBank = sounds;
        receiver.psys = receiver.gameObject.AddComponent<ParticleSystem>();

        var banner = Add<TopQuestionShower>("TopQuestion", t);
        // The banner's CanvasGroup is on a child object and starts at alpha 0.
        banner.questionCanvasGroup = Add<CanvasGroup>("TopQuestionBanner", banner.transform);
        banner.questionCanvasGroup.alpha = 0;
        Label("TopQuestionText", banner.questionCanvasGroup.transform, "Answer before the time runs out!");

        var popup = Add<PopupAlert>("Popup", t);
        popup.txt = Label("PopupText", popup.transform, string.Empty);
        // The popup gets a one-transition controller, PopupStart to PopupIdle, then is
        // deactivated.
        Anim(popup.gameObject, Controller("PopupStart", "PopupIdle"));
        popup.gameObject.SetActive(false);

        var router = Add<EventRouter>("Router", t);
        // The key "celebrate" is listed twice, once for the receiver's PlayPS and once for the
        // banner's ShowTextTemp. "banner" is listed once, for ShowTextTemp only.
        router.Endpoints = new[] {
            new EventRouter.EventRouterChild { Key = "celebrate", TargetObject = receiver.gameObject, FunctionName = "PlayPS" },
            new EventRouter.EventRouterChild { Key = "celebrate", TargetObject = banner.gameObject, FunctionName = "ShowTextTemp" },
            new EventRouter.EventRouterChild { Key = "banner", TargetObject = banner.gameObject, FunctionName = "ShowTextTemp" } };

        var pulse = Add<CanvasGroupFader>("Pulse", t);
        pulse.Target = pulse.gameObject.AddComponent<CanvasGroup>();
        Label("PulseText", pulse.transform, "Tap to play");

        var height = Add<ControlHeight>("HeightControl", t);
        // The anchor is a separate helper object placed 300 units up.
        height.anchor = Rt(Make("HeightAnchor", t));
        height.anchor.anchoredPosition = new Vector2(0, 300);

        Add<Rotate>("Spinner", t).Speed = 90;
        var fps = Add<FPSDisplay>("FPS", t);
        fps.label = fps.gameObject.AddComponent<Text>();

        var tooltip = Add<BoundTooltipItem>("Tooltip", t);
        tooltip.ToolTipOffset = new Vector3(10, 20, 0);
        Label("TooltipText", tooltip.transform, string.Empty);

        // The accordion is made with its layout, fitter and toggle group, and no field refers to
        // it.
        Make("Accordion", t, typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup), typeof(Accordion));
        var outlined = Label("OutlinedTitle", t, "Quiz");
        // Best fit is switched on before the outline component is added to the same label.
        outlined.resizeTextForBestFit = true;
        outlined.gameObject.AddComponent<BestFitOutline>();
    }
}
