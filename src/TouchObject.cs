/// <summary>
/// Serializable with public fields, so it can be stored as a field's serialized value.
/// </summary>
[System.Serializable]
public class TouchObject {
	public int TouchID;
	public bool IsOverObject;

	public TouchObject(int T, bool I) {
		TouchID = T;
		IsOverObject = I;
	}
}
