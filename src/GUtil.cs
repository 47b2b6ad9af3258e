/*
 * Holds app-wide static state: a SQLite-backed DataService that records which episodes were
 * played, and sound, music and language settings stored in PlayerPrefs. Init must run before
 * anything touches PersistentDataService or the episode methods, because persistentDS stays null
 * until then; it also loads the sound flags, which otherwise keep their true defaults. It also
 * provides UI scaling and image-resolution helpers.
 */
using UnityEngine;
using System;

public static class GUtil 
{
	static bool _initialized = false;
	static DataService persistentDS;
	
	public static DataService PersistentDataService 
	{
		get { return persistentDS; }
	}
	
	/// <summary>
	/// Safe to call repeatedly: only the first call opens the database and reads preferences.
	/// </summary>
	public static void Init()
	{
		if (_initialized)
			return;
		_initialized = true;
		
		persistentDS = new DataService("db.db");
		// A missing key defaults to 1, so sound and music start enabled.
		_sound_on = PlayerPrefs.GetInt("_sound_on", 1) == 1;
		_music_on = PlayerPrefs.GetInt("_music_on", 1) == 1;
	}
	
	private static bool _sound_on = true;
	public static bool SoundOn
	{
		get
		{
			return _sound_on;
		}
		set
		{
			_sound_on = value;
			PlayerPrefs.SetInt("_sound_on", _sound_on ? 1 : 0);
		}
	}
	
	private static bool _music_on = true;
	public static bool MusicOn
	{
		get
		{
			return _music_on;
		}
		set
		{
			_music_on = value;
			PlayerPrefs.SetInt("_music_on", _music_on ? 1 : 0);
		}
	}
	
	public static bool WasEpisodePlayed(string epid)
	{
		var count = persistentDS.Conn.Table<SavedEpisode>().Count(x=> x.episode_id == epid);
		return (count > 0);
	}
	
	/// <summary>
	/// Passing false deletes every row for the id. Passing true inserts a row only when none
	/// exists, so repeated calls never add duplicates.
	/// </summary>
	public static void SetEpisodePlayed(string epid, bool played)
	{
		if (!played)
		{
			persistentDS.Conn.Execute("DELETE FROM save_episodes WHERE episode_id=?", epid);
			return;
		}
		
		if (persistentDS.Conn.Table<SavedEpisode>().Count(x=> x.episode_id == epid) < 1)
			persistentDS.Conn.Insert(new SavedEpisode
			                         {
					episode_id = epid
			});
	}
	
	/// <summary>
	/// Counts saved rows, which is one per distinct episode id marked as played.
	/// </summary>
	public static int EpisodesPlayed
	{
		get
		{
			return persistentDS.Conn.Table<SavedEpisode>().Count();
		}
	}
	
	public static void PlayTest(MonoBehaviour mb)
	{
	}

    /// <summary>
    /// A stored choice wins. Otherwise the system language maps to pt, es or fr, with en for
    /// anything else, and that result is saved so later system-language changes are ignored.
    /// </summary>
    public static string GetLang()
    {
        string lang = PlayerPrefs.GetString("lang", string.Empty);
        if (lang == string.Empty)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Portuguese:
                    lang = "pt";
                    break;
                case SystemLanguage.Spanish:
                    lang = "es";
                    break;
                case SystemLanguage.French:
                    lang = "fr";
                    break;
                default:
                    lang = "en";
                    break;
            }
            PlayerPrefs.SetString("lang", lang);
            PlayerPrefs.Save();
        }
        
        return lang;
    }

    public static void SetLang(string lang)
    {
        PlayerPrefs.SetString("lang", lang);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the inverse of width relative to 420: a width of 840 gives 0.5 on each axis, and a
    /// width of 0 returns Vector3.one instead of dividing by zero.
    /// </summary>
    public static Vector3 GetScale(int width)
    {
        float val = width / 420f;

        if (val == 0) return Vector3.one;

        return new Vector3(1/val, 1/val, 1/val);
    }

    /// <summary>
    /// On screens narrower than 1080 pixels, .png and .jpg paths get _low inserted before the
    /// four-character extension, so bg.png becomes bg_low.png. Other paths are returned unchanged.
    /// </summary>
    public static string GetRightImageResURL(string path)
    {
        if (Screen.width >= 1080)
            return path;

        if (!(path.EndsWith(".png") || path.EndsWith(".jpg")))
            return path;

        return path.Substring(0, path.Length - 4) + "_low" + path.Substring(path.Length - 4);
    }
}
