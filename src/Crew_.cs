/// <summary>
/// Crew values read at race setup: the world-record track's ID and the book count.
/// </summary>
public static class Crew_ {
	public static int WorldRecordID;
	public static int Book;
}
