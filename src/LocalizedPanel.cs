/*
 * One language's texts and answers of a bundle panel.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class LocalizedPanel
{
	public string Lang;
	public string[] Texts;
	public LocalizedAnswer[] Answers;
}

[Serializable]
public class LocalizedAnswer
{
	public string Text;
	public string AfterText;
	public int Points;
	public Image ReactionImage;
}
