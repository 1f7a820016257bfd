/// <summary>
/// A leaderboard: display title, short key the game reports under, platform ID and two flags.
/// </summary>
[System.Serializable]
public class LeaderboardClass {
	public string Title;
	public string Key;
	public string ID;
	public bool Flag1;
	public bool Flag2;

	public LeaderboardClass (string T, string K, string I, bool F1, bool F2) {
		Title = T;
		Key = K;
		ID = I;
		Flag1 = F1;
		Flag2 = F2;
	}
}
