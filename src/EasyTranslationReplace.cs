/*
 * Sets the attached UI Text to a translation for the current language, trying a server string
 * under ServerSideKey first and then the Items list from the inspector. Each enabled instance
 * subscribes to one shared static event, so a single Dispatch call refreshes them all. Each
 * instance also refreshes once on enable and, if RunOnUpdate is set, on random frames.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EasyTranslationReplace : MonoBehaviour
{
    [Serializable]
    public struct KV
    {
        public string Key;
        public string Val;
    }

    public KV[] Items;

    public bool RunOnUpdate = false;

    public string ServerSideKey = string.Empty;

    private string lastLang = string.Empty;

    public static event EventHandler OnLangUpdate;

    public static void Dispatch()
    {
        if (OnLangUpdate != null)
        {
            OnLangUpdate(null, EventArgs.Empty);
        }
    }

    private void OnEnable()
    {
        // Refreshing before subscribing applies the current language at once, even if no Dispatch
        // ever follows.
        OnLangUpdateEvt(null, EventArgs.Empty);
        OnLangUpdate += OnLangUpdateEvt;
    }

    private void OnDisable()
    {
        OnLangUpdate -= OnLangUpdateEvt;
    }

    public void OnLangUpdateEvt(object sender, EventArgs e)
    {
        string txt = string.Empty;
        string lang = GUtil.GetLang();

        if (!string.IsNullOrEmpty(ServerSideKey))
        {
            string serverText = CloudQuiz.Client.GetText(ServerSideKey, lang, string.Empty);

            // An empty server string counts as no translation, so the local Items list is tried
            // instead.
            if (serverText.Length > 0)
            {
                GetComponent<Text>().text = serverText;
                return;
            }
        }

        // The callback overwrites txt on every match rather than stopping at the first, so a later
        // entry for the same language replaces an earlier one.
        Items.Map(item =>
        {
            if (item.Key == lang)
            {
                txt = item.Val;
            }
        });

        // When no entry matches, the existing text is left untouched rather than blanked.
        if (txt == string.Empty)
        {
            return;
        }

        GetComponent<Text>().text = txt;
    }

    private void Update()
    {
        // Random.value lies in 0..1, so this refreshes on about one frame in five when RunOnUpdate
        // is on.
        if (RunOnUpdate && UnityEngine.Random.value > 0.8f)
        {
            OnLangUpdateEvt(null, EventArgs.Empty);
        }
    }
}
