/*
 * A settings screen that other screens reach through a static instance. Show resets its position
 * and opacity, then rebuilds the music, sound and language check marks from the GUtil settings.
 * The toggle buttons flip a GUtil flag and its check mark together, so the next Show stays in step
 * with them. Show always calls Run(true) on the credits object, then calls Run(false) only when
 * the remote text "#CFG_SHOW_CRDS#" equals "1".
 */
using UnityEngine;

public class SettingsMenu : Yielder {

	public SettingsLanguageSelector[] languageSelectors;
	public SoundBank soundBank;
	public SettingsChecker checker_music;
	public SettingsChecker checker_sfx;
	public PlaySmartMan playSmartCredits;

	public static SettingsMenu instance;

	void Awake() {
		// The last SettingsMenu to wake replaces this static reference.
		instance = this;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void BtBack () {
		SelectEpisodeMenu.instance.Show();
		Hide();
	}

	public void BtSwitchMusic () {
		// When music comes back on, it restarts from the "main" track.
		if(GUtil.MusicOn) {
			checker_music.UncheckPrivilege();
			soundBank.StopMusic();
			GUtil.MusicOn = false;
		}
		else {
			checker_music.CheckPrivilege();
			soundBank.PlayMusic("main");
			GUtil.MusicOn = true;
		}
	}

	public void BtSwitchSFX() {
		if(GUtil.SoundOn) {
			checker_sfx.UncheckPrivilege();
			GUtil.SoundOn = false;
		}
		else {
			checker_sfx.CheckPrivilege();
			GUtil.SoundOn = true;
		}
	}

	public void HighlightLangs() {
		Debug.Log("HighlightLangs");
		var lang = GUtil.GetLang();
		Debug.Log(lang);

		// Only selectors whose Language equals the stored language are checked; the rest are
		// unchecked.
		languageSelectors.Map(item=>{
			if(item.Language == lang) { 
				item.CheckPrivilege();
				Debug.Log("a privilege was checked");
			}
			else {
				item.UncheckPrivilege();
			}
		});
	}

	public void BtSetLanguage(string lang) {
		Debug.Log("CONSEOLE");
		// The language is stored before HighlightLangs runs, so the highlight reads the new value.
		GUtil.SetLang(lang);
		HighlightLangs();

		//update text
		EasyTranslationReplace.Dispatch();
	}

	public void Show() {
		playSmartCredits.Run(true);
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		gameObject.SetActive(true);
		GetComponent<CanvasGroup>().alpha = 1f;

		if(GUtil.MusicOn) {
			checker_music.CheckPrivilege();
		}
		else {
			checker_music.UncheckPrivilege();
		}

		if(GUtil.SoundOn) {
			checker_sfx.CheckPrivilege();
		}
		else {
			checker_sfx.UncheckPrivilege();
		}

		HighlightLangs();

		//showing credits?
		var showCredits = CloudQuiz.Client.GetText("#CFG_SHOW_CRDS#", "pt", "0");
		if(showCredits == "1") {
			playSmartCredits.Run(false);
		}
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
