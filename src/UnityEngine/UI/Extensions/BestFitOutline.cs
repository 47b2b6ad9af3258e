/*
 * Draws an outline by appending four copies of the text's vertices, offset diagonally by
 * effectDistance, so the mesh ends with five times the original vertices. When the Text uses best
 * fit, the offset shrinks in proportion to the font size best fit chose.
 */
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions 
{	
	[AddComponentMenu("UI/Effects/Extensions/BestFit Outline")]
	public class BestFitOutline : Shadow
	{
	
		protected BestFitOutline()
		{}
		
		public override void ModifyMesh(Mesh mesh)
		{
			// An inactive effect leaves the mesh untouched.
			if (!this.IsActive())
				return;
			
			var oldVerts = new List<UIVertex>();
			using (VertexHelper vh = new VertexHelper(mesh))
				vh.GetUIVertexStream(oldVerts);
			
			Text text = GetComponent<Text>();
			float maxFontSize = 1;
			// For example, a best-fit size of 19 with a maximum of 41 gives 19/40 = 0.475, so a
			// distance of (1,1) becomes (0.475,0.475); without best fit the scale stays 1.
			if (text && text.resizeTextForBestFit)
				maxFontSize = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);
			
			int start = 0;
			int end = oldVerts.Count;
			base.ApplyShadowZeroAlloc(oldVerts, effectColor, start, oldVerts.Count, effectDistance.x * maxFontSize, effectDistance.y * maxFontSize);
			
			// Each pass works on the block the previous pass appended, because the list grows
			// after every call.
			start = end;
			end = oldVerts.Count;
			ApplyShadowZeroAlloc(oldVerts, effectColor, start, oldVerts.Count, effectDistance.x * maxFontSize, -effectDistance.y * maxFontSize);
			
			start = end;
			end = oldVerts.Count;
			ApplyShadowZeroAlloc(oldVerts, effectColor, start, oldVerts.Count, -effectDistance.x * maxFontSize, effectDistance.y * maxFontSize);

			start = end;
			end = oldVerts.Count;
			ApplyShadowZeroAlloc(oldVerts, effectColor, start, oldVerts.Count, -effectDistance.x * maxFontSize, -effectDistance.y * maxFontSize);
			
			// A fresh helper turns the grown triangle stream back into mesh data, replacing the
			// mesh contents.
			using (VertexHelper vh = new VertexHelper())
			{
				vh.AddUIVertexTriangleStream(oldVerts);
				vh.FillMesh(mesh);
			}
		}
	}
}
