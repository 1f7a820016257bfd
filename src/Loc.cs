/*
 * Looks up texts for menus and popups in one fixed table. Some keys are already the display text
 * and map to themselves, such as "1st Place"; others differ, such as "Crew code", which shows
 * "Clan code". L("NotEnough") gives "Not enough diamonds", while L("Tutorial10") gives
 * "Tutorial10" unchanged.
 */
using System.Collections.Generic;

/// <summary>
/// English texts by key; a key without a text comes back as itself.
/// </summary>
public static class Loc {

	/// <summary>
	/// Uses the default ordinal comparer, so keys are case sensitive: "FINISHED" and "Finished" are
	/// different keys, and "Place4" is the one that gives "Finished".
	/// </summary>
	static Dictionary<string, string> Texts = new Dictionary<string, string> {
		{"Tutorial0", "Piece placed! Add more pieces from the objects menu, then press back to save your course."},
		{"Tutorial1", "This is your course. Drag to look around and pinch to zoom. The arrows point to the start and the finish."},
		{"Tutorial2", "Piece selected. Drag it to move it, turn two fingers to rotate it and pinch to resize it."},
		{"Tutorial3", "Move the joystick to swing your hammer. Hook it on the course and pull yourself up."},
		{"Tutorial4", "Climb from the start to the finish as fast as you can!"},
		{"Tutorial5", "Keep going! Push the hammer against the ground to lift yourself."},
		{"Tutorial6", "Almost there! Swing over the top to reach the finish."},
		{"Tutorial7", "Welcome! Play courses made by other players, or build your own and share its code."},
		{"Tutorial8", "Join or create a clan. Clans earn bonus diamonds and compete on the weekly boards."},
		{"Tutorial9", "Unlock characters with diamonds. Each character you own adds 5% to the diamonds you earn."},
		{"Character0", "Climber"},
		{"Character1", "Hiker"},
		{"Character2", "Miner"},
		{"Character3", "Knight"},
		{"Character4", "Robot"},
		{"Character5", "Golden"},
		{"Place1", "1st Place"},
		{"Place2", "2nd Place"},
		{"Place3", "3rd Place"},
		{"Place4", "Finished"},
		{"1st Place", "1st Place"},
		{"2nd Place", "2nd Place"},
		{"3rd Place", "3rd Place"},
		{"FINISHED", "FINISHED"},
		{"By", "By"},
		{"Course", "Course"},
		{"Crew code", "Clan code"},
		{"Error", "Error"},
		{"TryLater", "Try again later"},
		{"Finding match", "Finding a course..."},
		{"Uploading", "Uploading..."},
		{"Leave", "Leave"},
		{"Left Handed", "Left Handed"},
		{"Right Handed", "Right Handed"},
		{"Lord", "Lord"},
		{"MY FRIEND CODE", "MY FRIEND CODE"},
		{"NoCode", "Nothing found for that code"},
		{"NotEnough", "Not enough diamonds"},
		{"GetMoreNow", "Get more now?"},
		{"NotEnoughCoins", "Not enough diamonds"},
		{"Share Code", "Share Code"},
		{"Not Yet Uploaded", "Not Yet Uploaded"},
		{"Sorry", "Sorry"},
		{"SomeoneTookYourCrew", "that clan just filled up"},
		{"UnlockSure", "Are you sure?"},
		{"You must play and beat your track in order to upload", "You must play and beat your course in order to upload it"},
		{"StoreUnavailable", "The store is not available right now"},
		{"PurchaseFailed", "Purchase failed"}
	};

	public static string L (string Key) {
		string Text;
		// A null key throws ArgumentNullException from TryGetValue instead of coming back.
		return Texts.TryGetValue(Key, out Text) ? Text : Key;
	}
}
