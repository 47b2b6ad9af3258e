/*
 * A feedback form in the screen list. Submit builds a Feedback record from the name, age and
 * message fields plus app version, language, device and OS, then posts it as JSON to
 * feedbackAddress. The submit button stays hidden until the request finishes. On success the form
 * plays a sound, sets a PlayerPrefs flag and clears the message. KeyboardStarted lifts the form
 * above the on-screen keyboard and KeyboardEnded puts it back. LegacySendEmail opens a prefilled
 * mail link instead of posting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Text;
using System;
using UnityEngine.UI;

public class FeedbackScreenItem : ScreenItem
{
    RectTransform rt;

    public InputField if_name;
    public InputField if_age;
    public InputField if_body;
    public GameObject submit_bt;
    public SoundBank sb;
    public string feedbackAddress = "https://cloud.quizgame.example/api/v1/feedback";

    public RectTransform root;
    Vector2 rootPos;
    /// <summary>
    /// rootPos is captured only when the keyboard first opens, so every later open lifts from the
    /// original position and every close restores it.
    /// </summary>
    bool gotRoot = false;

    void Start()
    {
        rt = this.GetComponent<RectTransform>();
    }

    public override float Height
    {
        get
        {
            if (this.rt == null)
            {
                return 0f;
            }

            return Mathf.Abs(this.rt.anchoredPosition.y) + this.rt.sizeDelta.y;
        }
    }

    string escapeURL(string url)
    {
        // EscapeURL turns spaces into '+', so they are rewritten to %20 for the mailto subject and
        // body.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    // send email
    public void LegacySendEmail()
    {
        string email = "mystory@quizgame.example";

        Dictionary<string, string> descriptions = new Dictionary<string, string>();
        descriptions.Add("pt", "Descreva seu pior encontro...");
        descriptions.Add("en", "Describe your worst date ever...");
        descriptions.Add("es", "Describe tu peor cita..");
        descriptions.Add("fr", "Décrivez votre pire rencard...");
        // Looking up a language other than pt, en, es or fr throws KeyNotFoundException.
        string description = descriptions[GUtil.GetLang()];

        Dictionary<string, string> titles = new Dictionary<string, string>();
        titles.Add("pt", "Meu pior encontro");
        titles.Add("en", "My worst date");
        titles.Add("es", "Mi peor cita");
        titles.Add("fr", "Mon pire rencard");
        string title = titles[GUtil.GetLang()];

        string subject = escapeURL("[C] " + title);
        // Eight line breaks leave space for the user's text above the line of version and device
        // details.
        string body = escapeURL(description + "\n\n\n\n\n\n\n\n" + string.Format("V {0} | Lang: {1} ({2}) | D {3} | OS {4}",
            Application.version, GUtil.GetLang(), Application.systemLanguage, SystemInfo.deviceModel, SystemInfo.operatingSystem
            ));

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    public void Submit()
    {
        // An empty message is ignored without any feedback to the user; name and age may be blank.
        if(string.IsNullOrEmpty(if_body.text)) {
            return;
        }

        sb.PlayEffect("click");

        Feedback fb = new Feedback();
        fb.email = "noreply@quizgame.example";
        fb.name = this.if_name.text;
        fb.title = "My worst date ever";
        // Name and age are joined with a space on the From line, followed by the message and the
        // app and device details.
        fb.body = string.Format("From: {0} {1}\n\nMessage:\n{2}\n\nVersion: {3}; Lang: {4}; Device: {5}; OS: {6}",
            fb.name, this.if_age.text, this.if_body.text, Application.version, GUtil.GetLang(), SystemInfo.deviceModel, SystemInfo.operatingSystem);

        StartCoroutine(Sendmail(fb));
    }

    IEnumerator Sendmail(object data)
    {
        // Hiding the button prevents a second post while this one is in flight; both the failure
        // and success paths show it again.
        this.submit_bt.SetActive(false);

        // The runtime type is Feedback, so the JSON holds its email, name, title and body fields.
        string json = JsonUtility.ToJson(data);
        Debug.Log(json);

        UnityWebRequest wr = new UnityWebRequest(feedbackAddress, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(json);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(bodyRaw);
        uploadHandler.contentType = "application/json;charset=UTF-8";
        wr.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
        wr.SetRequestHeader("X-API-KEY", "YOUR_API_KEY");
        wr.uploadHandler = uploadHandler;

        yield return wr.Send();

        Debug.Log(wr.error);
        Debug.Log(wr.responseCode);
        Debug.Log(wr.isDone);
        Debug.Log(wr.uploadedBytes);

        // Transport errors and any HTTP status of 400 or above count as failure. The message text
        // is kept so the user can send again.
        if (wr.isError || wr.responseCode >= 400)
        {
            wr.Dispose();
            this.submit_bt.SetActive(true);
            yield break;
        }
        wr.Dispose();

        // sent_feedback0 records that feedback has been sent at least once.
        PlayerPrefs.SetInt("sent_feedback0", 1);
        this.sb.PlayEffect("success");
        this.submit_bt.SetActive(true);
        this.if_body.text = string.Empty;
    }

    public void KeyboardStarted(float lift)
    {
        if (!gotRoot)
        {
            rootPos = root.anchoredPosition;
            gotRoot = true;
        }

        StartCoroutine(ArrangePos(lift));
    }

    public void KeyboardEnded()
    {
        sb.PlayEffect("click");
        root.anchoredPosition = rootPos;
    }

    IEnumerator ArrangePos(float lift)
    {
        // Waits one frame so the keyboard's area is read after it has opened.
        yield return null;

        sb.PlayEffect("click");

        Rect keyboardArea = TouchScreenKeyboard.area;

        root.anchoredPosition = new Vector2(rootPos.x, rootPos.y + keyboardArea.max.y);

        // When the platform reports a keyboard top below 1, the caller's lift value is used
        // instead.
        if (keyboardArea.max.y < 1)
        {
            root.anchoredPosition = new Vector2(rootPos.x, rootPos.y + lift);
        }
    }
}

/// <summary>
/// Public fields on a Serializable class are what JsonUtility writes, and their names become the
/// posted JSON keys.
/// </summary>
[Serializable]
public class Feedback
{
    public string email;
    public string name;
    public string title;
    public string body;
}
