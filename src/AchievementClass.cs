/// <summary>
/// An achievement: title, description, short key the game reports under, platform ID, points and index.
/// </summary>
[System.Serializable]
public class AchievementClass {
	public string Title;
	public string Description;
	public string Key;
	public string ID;
	public int Points;
	public int Index;
	public bool Hidden;

	public AchievementClass (string T, string D, string K, string I, int P, int N, bool H) {
		Title = T;
		Description = D;
		Key = K;
		ID = I;
		Points = P;
		Index = N;
		Hidden = H;
	}
}
