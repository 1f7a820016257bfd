/// <summary>
/// Built-in courses in the TrackData format: "type,x*100,y*100,rotation*10,scale*100" entries split by ';'.
/// </summary>
public static class Level {

	// The menu backdrop: start (-1) at (-6, 0), finish (-2) at (6, 8), and one piece of each type 0 to 5.
	public static string Level2 = "-1,-600,0,0,100;-2,600,800,0,100;0,-400,-200,0,100;1,-150,100,150,100;2,100,300,-200,120;3,300,500,0,100;4,450,200,450,80;5,0,-300,0,150";
}
