/*
 * A single tooltip object in the scene. Awake records it as the shared instance, takes a child
 * Text when none is assigned, and hides it. ShowTooltip places it at the given position plus
 * ToolTipOffset and activates it, and HideTooltip deactivates it.
 */
using UnityEngine;

// Attach this to an Empty gameobject that is in the scene
namespace UnityEngine.UI.Extensions 
{	
	[AddComponentMenu("UI/Extensions/Bound Tooltip/Tooltip Item")]
	public class BoundTooltipItem : MonoBehaviour 
	{
		/// If you don't have or don't wish to create an object just for the
		/// tooltip to reference, we can use a RectTransform instead...this will
		/// update the text of the object through the script, rather than the editor
		public Text TooltipText;
		public Vector3 ToolTipOffset;
		
		/// <summary>
		/// This reads activeSelf, so an inactive parent still reports true.
		/// </summary>
		public bool IsActive { get { return this.gameObject.activeSelf; } }
		
		private static BoundTooltipItem instance;		
		public static BoundTooltipItem Instance
		{
			get 
			{
				// Falls back to a scene search when no instance has woken yet.
				if (instance == null)
					instance = GameObject.FindObjectOfType(typeof(BoundTooltipItem)) as BoundTooltipItem;
				return instance;
			}
		}


		private void Awake()
		{
			instance = this;
			if (!TooltipText)
				TooltipText = GetComponentInChildren<Text>();
			
			// We don't need to see this until the script tells it to
			HideTooltip();
		}

		public void ShowTooltip(string text, Vector3 pos)
		{
			// Unchanged text is not reassigned.
			if (TooltipText.text != text)
				TooltipText.text = text;

			transform.position = pos + ToolTipOffset;
			this.gameObject.SetActive(true);
		}
		
		public void HideTooltip()
		{
			this.gameObject.SetActive(false);
		}
	}
}
