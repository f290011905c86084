public enum ScoreDataSource
{
	Facebook,
}
