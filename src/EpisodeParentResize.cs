/*
 * Every 29th frame, sets this rect's height to the largest Height among the ScreenItem components
 * on it or below it, plus a 50-unit margin. With no items the size is left unchanged.
 */
using UnityEngine;

public class EpisodeParentResize : MonoBehaviour
{
    private RectTransform rt;

	void Awake ()
    {
        rt = GetComponent<RectTransform>();
    }

    void Start ()
    {
        
    }

    void Update ()
    {
        if(Time.frameCount % 29 == 0)
        {
            var screenItems = this.rt.GetComponentsInChildren<ScreenItem>();

            if(screenItems.Length < 1)
            {
                return;
            }

            // Only the tallest reach matters, since Height reports each item's bottom extent.
            var lastItem = screenItems[0];

            for(int i=1; i<screenItems.Length; i++)
            {
                if(screenItems[i].Height > lastItem.Height)
                {
                    lastItem = screenItems[i];
                }
            }
            

            // Example: items reporting 300 and 820 give a height of 870.
            var px = rt.sizeDelta;
            px.y = lastItem.Height + 50;

            rt.sizeDelta = px;
        }

    }
}
