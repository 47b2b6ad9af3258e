/*
 * Describes one story or quiz panel of an episode: its image, balloons, content for each language
 * and the CanvasGroups in their animation order. EpisodeBundle resets and toggles these panels and
 * reads their rect heights. GetPanelForLang picks the content for a language with the same
 * fallback rules as the bundle's game-over lookup.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpisodeBundlePanel : MonoBehaviour
{
    public enum PanelKind
    {
        Story,
        Quiz
    }

    public PanelKind Kind;

    public Image QuestionImage;

    public Balloon[] balloons;

    public LocalizedPanel[] panelData;

    /// <summary>
    /// EpisodeBundle.Setup appends a forward button's CanvasGroup here for story panels, so the
    /// array can grow after the inspector sets it.
    /// </summary>
    public CanvasGroup[] animationElemOrder;

    private RectTransform _rectTransform;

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
        
    }

    public void Reset ()
    {
        rectTransform.offsetMax = rectTransform.offsetMax.Multiply(0f, 1f);
        rectTransform.offsetMin = rectTransform.offsetMin.Multiply(0f, 1f);
    }

    /// <summary>
    /// With no data this returns an empty LocalizedPanel, and a single entry is used for every
    /// language. Otherwise it returns the first entry whose Lang matches, or entry 0 when none
    /// does.
    /// </summary>
    public LocalizedPanel GetPanelForLang(string lang)
    {
        var ret = new LocalizedPanel();

        if(panelData == null || panelData.Length < 1)
        {
            return ret;
        }

        if(panelData.Length == 1)
        {
            ret = panelData[0];
            return ret;
        }

        for(int i=0; i<panelData.Length; i++)
        {
            if(panelData[i].Lang == lang)
            {
                ret = panelData[i];
                return ret;
            }
        }

        ret = panelData[0];
        return ret;
    }

}
