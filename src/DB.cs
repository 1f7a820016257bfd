/// <summary>
/// A tiny saved counter: Tick counts one more race start, Fix writes the count to disk.
/// </summary>
public static class DB {

	public static void Tick () {
		Saver.SetInt("Ticks", Saver.GetInt("Ticks") + 1);
	}

	public static void Fix () {
		Saver.Save();
	}
}
