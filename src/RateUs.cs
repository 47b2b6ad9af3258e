/*
 * Shows a rate-the-app button only when the user has not rated yet and has played at least one
 * episode.
 */
using UnityEngine;

public class RateUs : MonoBehaviour
{
    public GameObject button;

	// Use this for initialization
	void Start () 
	{
        // EpisodesPlayed reads GUtil's database, so GUtil.Init must have run before this Start.
        if (PlayerPrefs.GetInt("rated_us", 0) == 1 || GUtil.EpisodesPlayed < 1)
        {
            button.SetActive(false);
        }
        else
        {
            button.SetActive(true);
        }
	}

    public void RefreshButton()
    {
        if (PlayerPrefs.GetInt("rated_us", 0) == 1 || GUtil.EpisodesPlayed < 1)
        {
            button.SetActive(false);
        }
        else
        {
            button.SetActive(true);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Opens the store page for this app's bundle identifier, records rated_us as 1 so the button
    /// stays hidden from then on, and hides it now.
    /// </summary>
    public void BtClick()
    {
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
        PlayerPrefs.SetInt("rated_us", 1);

        button.SetActive(false);
    }
}
