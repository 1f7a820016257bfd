/// <summary>
/// Store listing metadata: the genres and the languages of the listing texts.
/// </summary>
public class Metadata {
	public enum Genre { Games, Action, Adventure, Arcade, Casual, Puzzle }
	public enum Language { English, Chinese, French, German, Italian, Japanese, Korean, Russian, Spanish }
}
