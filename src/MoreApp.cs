/// <summary>
/// Another app of the maker: short name and its IDs in each store.
/// </summary>
[System.Serializable]
public class MoreApp {
	public string Name;
	public string AppleID;
	public string GoogleID;
	public string AmazonID;
	public string WindowsID;
	public string WindowsPhoneID;

	public MoreApp (string N, string A, string G, string Am, string W, string WP) {
		Name = N;
		AppleID = A;
		GoogleID = G;
		AmazonID = Am;
		WindowsID = W;
		WindowsPhoneID = WP;
	}
}
