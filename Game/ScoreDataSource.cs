/// <summary>
/// Names where scores come from; Facebook is the only value.
/// </summary>
public enum ScoreDataSource
{
	Facebook,
}
