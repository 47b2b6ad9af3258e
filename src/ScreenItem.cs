/*
 * Base for list entries whose Height, 0 by default, reports their bottom extent so
 * EpisodeParentResize can size the list.
 */
using UnityEngine;

public abstract class ScreenItem : Yielder
{
    public virtual float Height
    {
        get
        {
            return 0f;
        }
    }
}
