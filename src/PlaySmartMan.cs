/*
 * Toggles a list of GameObjects together.
 */
using UnityEngine;

public class PlaySmartMan : Yielder
{
	public GameObject[] ControlList;

	public void Run(bool hide)
	{
        foreach (var go in ControlList)
		{
			// hide true deactivates every entry, false activates them.
			go.SetActive(!hide);
		}
	}
}
