/*
 * Holds one episode's sequence of story and quiz panels plus game-over descriptions for each
 * language. Setup resets and hides every panel. It gives each story panel a forward button in an
 * extra strip at its bottom and adds that button to the panel's fade order. It then shows only the
 * first panel and pins this object's rect in place. Afterwards, Update keeps this rect's height
 * equal to the visible panel's height, and ShowPanel switches which single panel is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EpisodeBundle : MonoBehaviour
{
    public EpisodeBundlePanel[] panels;

    public GameOverDescription[] gameOver;

    private RectTransform _rectTransform;

    /// <summary>
    /// Height added to each story panel and given to its forward button.
    /// </summary>
    const float spacing = 120f;

    public RectTransform rectTransform
	{
        get
        {
            if(_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
	}

    void Start ()
    {
        
    }

	void Update ()
    {
        // Each active panel overwrites the height, so with one panel visible (as Setup and
        // ShowPanel leave it) this copies that panel's height every frame.
        panels.Map(panel =>
        {
            if(!panel.gameObject.activeSelf)
            {
                return;
            }            

            var p = rectTransform.sizeDelta;
            p.y = panel.rectTransform.sizeDelta.y;
            rectTransform.sizeDelta = p;
        });
    }

    /// <summary>
    /// With no entries this returns a new empty description, and a single entry is returned
    /// whatever its language. Otherwise it returns the first entry whose lang matches, or entry 0
    /// when none does. For example, entries en then pt with lang "fr" return en.
    /// </summary>
    public GameOverDescription GetGameOverForLang(string lang)
    {
        var ret = new GameOverDescription();

        if(gameOver == null || gameOver.Length < 1)
        {
            return ret;
        }

        if(gameOver.Length == 1)
        {
            ret = gameOver[0];
            return ret;
        }

        for (int i=0; i<gameOver.Length; i++)
        {
            if(gameOver[i].lang == lang)
            {
                ret = gameOver[i];
                return ret;
            }
        }

        ret = gameOver[0];
        return ret;

    }

    public void Setup()
    {
        if(QuizGameV2.instance == null)
        {
            return;
        }

        GameObject prefab = QuizGameV2.instance.goButtonPrefab;
        
        panels.Map(item =>
        {
            item.Reset();
            item.gameObject.SetActive(false);

            // Only story panels get a forward button; quiz panels are left as they are.
            if(item.Kind == EpisodeBundlePanel.PanelKind.Story)
            {
                var go = GameObject.Instantiate(prefab);

                var vect = item.rectTransform.sizeDelta;
                // The panel grows by spacing so the button's strip does not cover existing
                // content.
                vect.y += spacing;
                item.rectTransform.sizeDelta = vect;

                var rt = go.GetComponent<RectTransform>();
                rt.SetParent(item.rectTransform);

                // The anchors sit on the panel's bottom edge and offsetMax.y is spacing, so the
                // button spans the bottom strip just added, 120 units tall.
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = new Vector2(1.0f, 0.0f);

                rt.offsetMin = Vector2.zero;
                Vector2 os = rt.offsetMax;
                os.y = spacing;
                rt.offsetMax = os;

                rt.localScale = Vector3.one;

                var bt = go.GetComponent<Button>();

                bt.onClick.AddListener(() =>
                {
                    QuizGameV2.BtStoryForward();
                });

                // The button's CanvasGroup goes at the end of animationElemOrder, after the
                // panel's own elements.
                var ar = new List<CanvasGroup>(item.animationElemOrder);
                ar.Add(go.GetComponent<CanvasGroup>());

                item.animationElemOrder = ar.ToArray();
            }            
        });

        // panels must not be empty here; the first panel is the starting view.
        panels[0].gameObject.SetActive(true);


        var rt2 = rectTransform;
        rt2.offsetMin = Vector2.zero;
        rt2.offsetMax = new Vector2(0f, 600f);

        rt2.setLocalPositionZ(0f);
        rt2.localScale = Vector3.one;
        rt2.anchoredPosition = Vector2.zero;
    }

    public void ShowPanel(int panelIndex)
    {
        panels.Map(item =>
        {
            item.Reset();
            item.gameObject.SetActive(false);
        });

        // panelIndex must be a valid index into panels; after the reset, only this panel is
        // active.
        panels[panelIndex].gameObject.SetActive(true);
    }

}
