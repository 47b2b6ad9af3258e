/*
 * A plain episode definition, as EpisodeUtils reads it from JSON or from a bundle.
 */
public struct EpisodeDef
{
	public EpisodeQuestion[] Questions;
}

public struct EpisodeQuestion
{
	public string Text;
	public EpisodeAnswer[] Answers;
}

public struct EpisodeAnswer
{
	public string Text;
	public string AfterText;
	public int Points;
}
