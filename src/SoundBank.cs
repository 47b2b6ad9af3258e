/*
 * Plays named sound effects and music through AudioSource arrays set in the inspector. The first
 * lookup copies the clip arrays into name-to-clip dictionaries, so later edits to those arrays are
 * not seen. Effects rotate across the effect sources, while music uses only the first music
 * source.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System;

public class SoundBank : MonoBehaviour {
	[Serializable]
	public struct NamedAudioClip {
		public string Name;
		public AudioClip Clip;
	}
	
	public AudioSource[] effectsSource;
	public AudioSource[] musicSource;

	public NamedAudioClip[] effects;
	public NamedAudioClip[] musics;

	int curEfx;
	Dictionary<string, AudioClip> _efxDict;
	Dictionary<string, AudioClip> _musDict;

    Dictionary<string,AudioClip> efxDict
    {
        get
        {
            // This is built on first access only. A repeated Name makes Add throw.
            if (_efxDict == null)
            {
                _efxDict = new Dictionary<string,AudioClip>();
                for (int i=0; i<effects.Length; i++)
                {
                    _efxDict.Add(effects[i].Name, effects[i].Clip);
                }
            }
            return _efxDict;
        }
    }
    Dictionary<string,AudioClip> musDict
    {
        get
        {
            if (_musDict == null)
            {
                _musDict = new Dictionary<string,AudioClip>();
                for (int i=0; i<musics.Length; i++)
                {
                    _musDict.Add(musics[i].Name, musics[i].Clip);
                }
            }
            return _musDict;
        }
    }
    

	void Start () {
	
	}
	
	void Update () {
	
	}

    public void PlayEffect(string name)
    {
        // The index moves forward before the clip plays. With three sources, the calls use indices
        // 1, 2, 0, 1 and so on.
        curEfx++;
        if (curEfx >= effectsSource.Length) curEfx = 0;

        var src = effectsSource[curEfx];
        // An unknown name makes the dictionary indexer throw. The null check only skips entries
        // whose Clip was left empty.
        var clip = efxDict[name];
        if (clip != null)
        {
            src.clip = clip;
            src.Play();
        }
    }

    /// <summary>
    /// Play a random effect between the given names, get a name at random first and play that
    /// </summary>
    public void PlayRandomEffect(params string[] names)
    {
        names.Shuffle();
        PlayEffect(names[0]);
    }
	
	public void PlayMusic(string name)
	{		
		var clip = musDict[name];
		if (clip != null)
		{
			// Setting the clip replaces whatever track the first music source was playing.
			musicSource[0].clip = clip;
            musicSource[0].Play();
		}
	}
	
	public bool IsPlayingMusic
	{
        get{ return musicSource[0].isPlaying; }
	}
	public void StopMusic()
	{
		musicSource[0].Stop();
	}

    public void StopEffects()
    {
        effectsSource.Map(source => source.Stop());
    }
}
