/*
 * Checks the course feature through the game harness: unlocking and opening slots, touch editing
 * in the builder, the save format, slot info actions, uploading, playing by share code or at
 * random, finishing with payout and records, and the error popups. Tap and Drag turn builder world
 * coordinates into screen touches through Px. Until waits on game state in steps of 10 frames, and
 * OpenSlot, Upload and PlayByCode chain the menu steps. Course data is a ';'-list of pieces, each
 * "type,x*100,y*100,angle*10,scale*100", where type -1 is the start and -2 the finish.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Course slots, the builder, slot info and upload, playing a course and finishing it.
public class CourseTests : GameTest
{
	// A course whose finish lies 4 below its start: the racer drops onto it.
	const string DropCourse = "-1,0,400,0,100;-2,0,0,0,100";

	/// <summary>
	/// Rounds to the nearest integer, as the save format stores whole numbers.
	/// </summary>
	static int R(float f) => (int)Math.Round(f);

	/// <summary>
	/// Parses "m:ss.hh" into seconds using the invariant culture, so '.' is always the decimal
	/// mark. For example, "1:15.46" gives 75.46.
	/// </summary>
	static double Secs(string t) => int.Parse(t.Split(':')[0]) * 60 + double.Parse(t.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);

	// Screen point of a world point in the builder (orthographic size 7 at the origin on 1280x720).
	static string Px(float x, float y) => (640 + x * 360 / 7f) + " " + (360 + y * 360 / 7f);

	void Tap(float x, float y)
	{
		// A touch that begins and ends at one point selects whatever piece lies under it.
		Run("touch " + Px(x, y) + " Began");
		Run("touch " + Px(x, y) + " Ended");
	}

	/// <summary>
	/// Both ends are world points, converted through Px, and the drag is sent as one harness
	/// command.
	/// </summary>
	void Drag(float x1, float y1, float x2, float y2) => Run("drag " + Px(x1, y1) + " " + Px(x2, y2));

	// Runs frames until the condition holds (at most max frames), then asserts it.
	void Until(Func<bool> done, int max = 1500)
	{
		// Checks run every 10 frames, so max is a frame budget. Until(..., 60) runs at most six
		// batches of 10 frames before the final assert.
		for (int i = 0; i < max && !done(); i += 10) Run("frames 10");
		Assert.True(done());
	}

	// Closes the tutorial popups until the racer drops.
	void Drop() => Until(() => { Answer(); return Game.Dropped; });

	// The course reloads without its intro: the racer drops again at the start within 2 s.
	void Restarted()
	{
		// The wait first needs the reset to clear Dropped and then the new drop, and the racer
		// must not be left on the pause screen.
		Until(() => !Game.Dropped, 60);
		Assert.False(Shown("PauseMenu"));
		Until(() => Game.Dropped, 120);
		Assert.False(Game.Intro);
		// The racer drops back at the start's height, not where the restart found it.
		Assert.InRange(Game.Torso.position.y, -2, 0.5f);
	}

	void OpenSlot(int slot)
	{
		// A slot with no data opens the builder, and a slot with saved data opens its info screen.
		Run("press MainBuild");
		Run("press BuildTrack");
		Run("press SlotsSlot" + slot);
	}

	// Uploads a course from slot 0 through the game's own upload; returns its share code.
	string Upload(string data, string name)
	{
		// Slot 0 is filled directly, skipping the build. TrackPushToCloud is sent as a message, so
		// the play-and-beat check of the SlotsInfoUpload button does not apply.
		Saver.Set("TrackData0", data);
		Saver.Set("TrackName0", name);
		Run("send TrackPushToCloud");
		string code = Saver.Get("TrackCode0");
		Assert.Equal(8, code.Length);
		return code;
	}

	void PlayByCode(string code)
	{
		Run("press MainPlay");
		Run("type PlayCodeInput " + code);
		Run("press PlayCode");
		// A course loaded by code stops on its intro screen.
		Until(() => Shown("IntroMenu"));
	}

	// Five slots listed, a locked slot offers the shop, diamonds unlock it, a pressed slot opens by its number.
	[Fact]
	public void SlotsListUnlockAndOpen()
	{
		Login();
		Run("press MainBuild");
		Run("press BuildTrack");
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal("Course " + (i + 1), Text("SlotsName" + i));
			// Only the first slot starts unlocked.
			Assert.Equal(i > 0, Shown("SlotsLock" + i));
		}
		// Slot 2 costs 12 diamonds, and with none the popup's yes answer opens the shop.
		Assert.Equal("12", Text("SlotsUnlockCost2"));
		Run("press SlotsSlot2");
		Assert.Equal("Not enough diamonds. Get more now?", Answer(true));
		Assert.True(Shown("ShopMenu"));
		Assert.False(Shown("SlotsMenu"));
		Run("press ShopBack");
		// Twenty diamonds less the 12-diamond unlock leaves 8, while the total-diamonds board
		// records the 20 gained.
		Game.AddCurrency(20);
		Run("press MainBuild");
		Run("press BuildTrack");
		// On an affordable locked slot, the first press unlocks it without a popup and the second
		// press opens it. Slot 1 stays locked.
		Run("press SlotsSlot2");
		Assert.False(Shown("PopupMenu"));
		Assert.Equal(8, Saver.GetInt("Currency"));
		Assert.Equal("8", Find<Text>("TickerCurrency").text);
		Assert.Equal(20, Social.ReportedScores["YOUR_LEADERBOARD_ID_TOTAL_DIAMONDS"]);
		Assert.False(Shown("SlotsLock2"));
		Assert.True(Shown("SlotsLock1"));
		Run("press SlotsSlot2");
		Assert.Equal(2, Game.VisibleSlot);
		Assert.True(Shown("TrackMenu"));
		Assert.False(Shown("SlotsMenu"));
	}

	// Add a piece, select it by a tap (it flashes), drag, two-finger rotate and scale, delete, confirm; pan and pinch.
	[Fact]
	public void BuilderEditsPiecesAndCamera()
	{
		Login();
		OpenSlot(0);
		Answer();
		Run("press TrackObject");
		Assert.True(Shown("TrackObjectsMenu"));
		// Icon 0 adds a third piece after the start and finish, and it is selected and flashing at
		// once.
		Run("press TrackObjectsIcon0");
		Answer();
		Assert.Equal(3, Game.BuildTrackCreatedObjects.Count);
		GameObject piece = Game.BuildTrackCreatedObjects[2].Obj;
		Assert.Equal(piece, Game.FlashingHolder);
		Run("press TrackFlashingConfirm");
		Answer();
		Assert.Null(Game.FlashingHolder);
		Assert.False(Shown("TrackFlashingPanel"));

		Tap(0, 0);
		Assert.Equal(piece, Game.FlashingHolder);
		Assert.True(Shown("TrackFlashingPanel"));
		var mesh = Game.FlashingMeshes[0];
		// The mesh is sampled every 2 frames over 40 frames and must be seen both on and off.
		var seen = Enumerable.Range(0, 20).Select(_ => { Run("frames 2"); return mesh.enabled; }).ToList();
		Assert.Contains(true, seen);
		Assert.Contains(false, seen);

		Drag(0, 0, 2, 1);
		Assert.InRange(piece.transform.position.x, 1.7f, 2);
		Assert.InRange(piece.transform.position.y, 0.8f, 1);
		// After a drag, the piece's stored Pos follows its object's x and y.
		Assert.Equal((Vector2)piece.transform.position, Game.BuildTrackCreatedObjects[2].Pos);

		string a = Px(1, 1), b = Px(3, 1);
		// Two fingers 2 units apart spread to about 5.66 (4 by 4 diagonal) and turn, so the piece
		// rotates and grows with equal x and y scale.
		Run("touch " + a + " Began " + b + " Began");
		Run("touch " + Px(1, 0) + " Moved " + Px(3, 2) + " Moved");
		Run("touch " + Px(0, -1) + " Moved " + Px(4, 3) + " Moved");
		Run("touch " + Px(0, -1) + " Ended " + Px(4, 3) + " Ended");
		Assert.NotEqual(0, piece.transform.eulerAngles.z, 1);
		Assert.True(piece.transform.localScale.x > 1);
		Assert.Equal(piece.transform.localScale.x, piece.transform.localScale.y);

		Run("press TrackFlashingDelete");
		Run("frames 1");
		// The deleted piece compares false through Unity's destroyed-object check.
		Assert.False(piece);
		Assert.Equal(2, Game.BuildTrackCreatedObjects.Count);
		Assert.Null(Game.FlashingHolder);

		// The start can be selected but not deleted; confirm lets it go.
		Tap(-6, 4);
		Assert.Equal(12, Game.FlashingHolder.layer);
		Assert.False(Find<Button>("TrackFlashingDelete").interactable);
		Run("press TrackFlashingConfirm");
		Assert.False(Shown("TrackFlashingPanel"));
		Assert.True(Game.FlashingMeshes == null);

		// Panning right takes the finish off screen: its arrow shows.
		Assert.False(Shown("FinishIndicator"));
		float x = Game.transform.position.x;
		// A 900-pixel drag across empty space is 17.5 units at 360/7 pixels per unit. The camera
		// must move more than 9 units left within 30 frames.
		Run("drag 300 200 1200 200");
		Run("frames 30");
		Assert.True(Game.transform.position.x < x - 9);
		Assert.True(Shown("FinishIndicator"));
		Assert.Null(Game.FlashingHolder);
		var cam = Game.GetComponent<Camera>();
		Run("touch 540 360 Began 740 360 Began");
		Run("touch 440 360 Moved 840 360 Moved");
		Run("touch 440 360 Ended 840 360 Ended");
		// The fingers spread from 200 to 400 pixels apart, taking 4 off the size per 300 pixels: 7
		// - 200/300*4 is about 4.33.
		Assert.Equal(7 - 200 / 300f * 4, cam.orthographicSize, 2);
		Run("touch 440 360 Began 840 360 Began");
		Run("touch 40 360 Moved 1240 360 Moved");
		// A further 800-pixel spread would take the size below 2, so it stops at 2.
		Assert.Equal(2, cam.orthographicSize);
	}

	// Save rules and the save format: too close gives the popup and no save; apart saves, reopening loads the same pieces.
	[Fact]
	public void BuilderSavesAndReloadsTheSamePieces()
	{
		Login();
		OpenSlot(0);
		Answer();
		// The finish is selected at (6,4) and dragged to (-3,4), which leaves it 3 units from the
		// start at (-6,4).
		Tap(6, 4);
		Answer();
		Drag(6, 4, -3, 4);
		Run("press TrackBack");
		Assert.Equal("Start and end positions are too close together", Answer());
		// A rejected save writes nothing and keeps the builder open.
		Assert.Equal("", Saver.Get("TrackData0"));
		Assert.True(Shown("TrackMenu"));

		Drag(-3, 4, 0, -3);
		Run("press TrackFlashingConfirm");
		Answer();
		Run("press TrackObject");
		Run("press TrackObjectsIcon2");
		Answer();
		// The new piece from icon 2 is still selected, and a turning two-finger spread rotates and
		// scales it.
		Run("touch " + Px(-1, 0) + " Began " + Px(1, 0) + " Began");
		Run("touch " + Px(-1, -0.5f) + " Moved " + Px(1, 0.5f) + " Moved");
		Run("touch " + Px(-2, -1) + " Moved " + Px(2, 1) + " Moved");
		Run("touch " + Px(-2, -1) + " Ended " + Px(2, 1) + " Ended");
		// The snapshot records each piece's type, position, z angle and scale in list order, to
		// compare with the saved string and the reload.
		var before = Game.BuildTrackCreatedObjects.Select(o => (o.Type, o.Obj.transform.position, o.Obj.transform.eulerAngles.z, o.Obj.transform.localScale)).ToList();
		Assert.NotEqual(0, before[2].z, 1);
		Assert.NotEqual(1, before[2].localScale.x, 2);
		Run("press TrackBack");
		Assert.False(Shown("PopupMenu"));
		Assert.True(Shown("SlotsInfoMenu"));
		string data = Saver.Get("TrackData0");
		Assert.StartsWith("-1,-600,400,0,100;-2,", data);
		// Each piece saves x and y in hundredths, angle in tenths of a degree and scale in
		// hundredths, all rounded. For example, the unrotated start at (-6,4) with scale 1 saves
		// as "-1,-600,400,0,100".
		Assert.Equal(string.Join(";", before.Select(p => string.Join(",", p.Type, R(p.position.x * 100), R(p.position.y * 100), R(p.z * 10), R(p.localScale.x * 100)))), data);
		// An unnamed course takes the player's name plus "s Course", and the default player here
		// is Alice.
		Assert.Equal("Alices Course", Saver.Get("TrackName0"));

		Run("press SlotsInfoEdit");
		Assert.True(Shown("TrackMenu"));
		var after = Game.BuildTrackCreatedObjects;
		// The reloaded pieces must match within the save's rounding. The y scale equals x because
		// only one scale is stored.
		Assert.Equal(before.Count, after.Count);
		for (int i = 0; i < before.Count; i++)
		{
			Assert.Equal(before[i].Type, after[i].Type);
			Assert.Equal(before[i].position.x, after[i].Obj.transform.position.x, 2);
			Assert.Equal(before[i].position.y, after[i].Obj.transform.position.y, 2);
			Assert.Equal(before[i].z, after[i].Obj.transform.eulerAngles.z, 1);
			Assert.Equal(before[i].localScale.x, after[i].Obj.transform.localScale.x, 2);
			Assert.Equal(before[i].localScale.x, after[i].Obj.transform.localScale.y, 2);
		}
		Run("press TrackBack");
		// Leaving without changes writes back the identical string.
		Assert.Equal(data, Saver.Get("TrackData0"));
	}

	// Rename, delete asked by a popup, test play clears the course, upload gives a code another device plays.
	[Fact]
	public void SlotInfoRenameTestUploadDelete()
	{
		Login();
		// With data in slot 0, the slot opens on its info screen.
		Saver.Set("TrackData0", DropCourse);
		OpenSlot(0);
		Assert.True(Shown("SlotsInfoMenu"));
		Assert.Equal("SHARE CODE: Not Yet Uploaded", Text("SlotsInfoCode"));
		// The name field filters out "!".
		Run("type SlotsInfoName My Hill!");
		Assert.Equal("My Hill", Find<InputField>("SlotsInfoName").text);
		Run("press SlotsInfoBack");
		Assert.Equal("My Hill", Text("SlotsName0"));
		Run("press SlotsSlot0");
		Run("press SlotsInfoUpload");
		// Upload is refused until the course has been beaten.
		Assert.Equal("You must play and beat your course in order to upload it", Answer());
		Assert.Equal("My Hill", Saver.Get("TrackName0"));

		Run("press SlotsInfoPlay");
		Drop();
		Assert.Equal(-2, Menus.GameMode);
		// Finishing the test play returns to slot info, with the slot marked cleared and upload
		// approved.
		Until(() => Shown("SlotsInfoMenu"));
		Assert.True(Saver.GetBoolean("TrackCleared0"));
		Assert.True(Shown("SlotsInfoUploadApproved"));
		// The upload also reports the creative achievement, which is the last line of Run's
		// output.
		Assert.EndsWith("| reported achievement YOUR_ACHIEVEMENT_ID_CREATIVE 100", Run("press SlotsInfoUpload"));
		string code = Saver.Get("TrackCode0");
		Assert.Equal("SHARE CODE: " + code, Text("SlotsInfoCode"));
		Assert.Equal(8, code.Length);
		// Once uploaded, the name can no longer be edited.
		Assert.False(Find<InputField>("SlotsInfoName").interactable);

		Run("press SlotsInfoDelete");
		Assert.Equal("Are you sure?", Answer(false));
		// Declining the popup keeps the code and data.
		Assert.Equal(code, Saver.Get("TrackCode0"));
		Run("press SlotsInfoDelete");
		Answer(true);
		Assert.Equal("", Saver.Get("TrackData0"));
		Assert.Equal("", Saver.Get("TrackCode0"));
		Assert.Equal("Course 1", Text("SlotsName0"));

		// A new device still plays the course by code, with its name and creator, after the slot
		// was cleared locally.
		Load(NewDevice());
		Login("Bob");
		PlayByCode(code);
		Assert.Equal("My Hill", Text("IntroTrackName"));
		Assert.EndsWith("BY</size> Alice", Text("IntroTrackCreatorName"));
	}

	// At random, the intro with its record board, the drop, the hammer on the joystick, the timer, pause, out of bounds.
	[Fact]
	public void PlayAtRandom()
	{
		Login();
		// A flat course whose finish is 15 units to the right, far enough that the run goes on
		// while the test checks play.
		Upload("-1,0,0,0,100;2,0,-150,0,100;-2,1500,0,0,100", "Flat");
		Run("press MainPlay");
		Run("press PlayRandom");
		Until(() => Shown("IntroMenu"));
		Assert.Equal("Flat", Text("IntroTrackName"));
		// The course has no records yet, so the board shows a dash.
		Assert.Equal("-", Text("IntroTrackRecordNames0"));
		Drop();
		Assert.False(Game.Torso.isKinematic);
		Assert.True(Shown("InGameMenu"));

		// A touch at the joystick's right side swings the hammer more than 0.7 to the torso's
		// right, and moving it left swings it to the left side.
		Run("touch 1230 150 Began");
		Run("frames 30");
		Assert.True(Game.Hammer.position.x - Game.Torso.position.x > 0.7f);
		Run("touch 1030 150 Moved");
		Run("frames 30");
		Assert.True(Game.Hammer.position.x - Game.Torso.position.x < -0.7f);
		Run("touch 1030 150 Ended");
		// InGameTimes3 is the running timer, and under a minute in it starts "0:0".
		string t = Text("InGameTimes3");
		Run("frames 60");
		Assert.NotEqual(t, Text("InGameTimes3"));
		Assert.StartsWith("0:0", Text("InGameTimes3"));

		Run("press InGamePause");
		Assert.True(Shown("PauseMenu"));
		t = Text("InGameTimes3");
		// While paused, even a pushed velocity moves nothing, and the timer stands still.
		Game.Torso.velocity = new Vector3(0, 1, 0);
		var at = Game.Torso.position;
		Run("frames 60");
		Assert.Equal((t, at), (Text("InGameTimes3"), Game.Torso.position));
		Run("press PauseResume");
		Assert.False(Shown("PauseMenu"));
		Run("press InGamePause");
		Run("press PauseRestart");
		Restarted();

		// Putting the torso 25 below the build limit counts as out of bounds and restarts the
		// course just as the pause menu's restart does.
		Game.Torso.position = new Vector3(0, -Game.BuildLimit - 25, 0);
		Restarted();
		Run("press InGamePause");
		Run("press PauseQuit");
		Until(() => Shown("MainMenu"), 100);
	}

	// Finish straight below the start by share code: place, payout, board, time reported; retry, exit, video; what each path reports.
	[Fact]
	public void FinishPaysAndRecords()
	{
		Login();
		string code = Upload(DropCourse, "Drop");
		Load(NewDevice());
		Login("Bob");
		PlayByCode(code);
		(Game.ActiveTrackRecordNames, Game.ActiveTrackRecordTimes) = (new[] { "Ann", "Bob", "Cy" }, new[] { 100f, 200, 300 });
		Drop();
		Run("touch 1130 150 Began");
		Until(() => Shown("GameOverMenu"));
		Run("touch 1130 150 Ended");
		Assert.Equal(new[] { "Bob", "Ann", "Cy" }, Game.ActiveTrackRecordNames);
		Assert.Equal("1ST PLACE", Text("GameOverResult"));
		Assert.Equal("Bob", Text("GameOverTimesNames0"));
		Assert.StartsWith("0:0", Text("GameOverTimes0"));
		int pay = int.Parse(Text("GameOverPayoutCurrency"));
		Assert.True(pay > 0);
		Assert.Equal(pay, Saver.GetInt("Currency"));
		Assert.Equal(pay.ToString(), Text("TickerCurrency"));
		Assert.Equal("-", Text("GameOverPayoutCurrencyPieces2"));
		Assert.Equal("1", Text("TickerCareer"));
		Assert.True(Shown("GameOverPayoutMenu"));
		// A course played by code goes straight to the payout. Cy's random play below asks for a
		// rating first.
		Assert.False(Shown("GameOverRateMenu"));
		foreach (var id in new[] { "COMPLETE", "SOCIAL", "CHAMPION" }) Assert.Equal(100, Social.ReportedProgress["YOUR_ACHIEVEMENT_ID_" + id]);
		// A finish by code does not count toward random finishes.
		Assert.False(Social.ReportedScores.ContainsKey("YOUR_LEADERBOARD_ID_RANDOM_FINISHES"));

		// The bonus video doubles the payout, so currency goes from pay to 2*pay.
		Run("press GameOverBonusVideo");
		Run("frames 1");
		Assert.Equal(2 * pay, Saver.GetInt("Currency"));
		// Retry skips the intro and starts the racer from rest.
		Run("press GameOverRetry");
		Assert.False(Shown("GameOverMenu"));
		Until(() => Shown("InGameMenu"), 100);
		Assert.False(Shown("IntroMenu"));
		Assert.Equal(Vector3.zero, Game.Torso.velocity);
		Until(() => Shown("GameOverMenu"));
		Assert.Equal("-", Text("GameOverPayoutCurrencyPieces0"));
		double best = Secs(Text("GameOverTimes0"));
		Run("press GameOverExit");
		Until(() => Shown("MainMenu"), 100);
		PlayByCode(code);
		Assert.Equal("Bob", Text("IntroTrackRecordNames0"));
		// The board keeps Bob's best time to the hundredth.
		Assert.Equal(best, Secs(Text("IntroTrackRecordTimes0")), 0.011);
		// Reloading Bob's device shows 2*pay and a career of 2, so the retry's finish counted but
		// paid nothing more.
		Load(EngineHost.DataPath);
		Assert.Equal((2 * pay + "", "2"), (Text("TickerCurrency"), Text("TickerCareer")));

		Load(NewDevice());
		Login("Cy");
		Run("press MainPlay");
		Run("press PlayRandom");
		Drop();
		Until(() => Shown("GameOverMenu"));
		Assert.True(Shown("GameOverRateMenu"));
		Assert.False(Shown("GameOverPayoutMenu"));
		Run("press GameOverRateApprove");
		Assert.True(Shown("GameOverPayoutMenu"));
		// Cy's random finish sets the random-finish board to 1 and reports completion, but not the
		// social achievement.
		Assert.Equal(1, Social.ReportedScores["YOUR_LEADERBOARD_ID_RANDOM_FINISHES"]);
		Assert.Equal(100, Social.ReportedProgress["YOUR_ACHIEVEMENT_ID_COMPLETE"]);
		Assert.False(Social.ReportedProgress.ContainsKey("YOUR_ACHIEVEMENT_ID_SOCIAL"));
	}

	// SecondsToBreakdown gives minutes, two-digit seconds and rounded hundredths.
	[Fact]
	public void SecondsToBreakdown()
	{
		// 75.456 s is 1 minute and 15.456 s, rounded to 15.46. 12.996 rounds up to a whole
		// "0:13.00".
		Assert.Equal("1:15.46", Game.SecondsToBreakdown(75.456f));
		Assert.Equal("0:05.05", Game.SecondsToBreakdown(5.05f));
		Assert.Equal("10:00.00", Game.SecondsToBreakdown(600));
		Assert.Equal("0:13.00", Game.SecondsToBreakdown(12.996f));
	}

	// Error paths: an unknown share code, then the server gone: an upload and the clan screen end in an error popup
	// (the clan screen's replaces its tutorial popup).
	[Fact]
	public void UnknownCodeAndServerDown()
	{
		Login();
		Run("press MainPlay");
		Run("type PlayCodeInput ZZZZ9999");
		Run("press PlayCode");
		Assert.Equal("Nothing found for that code", Answer());
		Assert.True(Shown("PlayMenu"));
		Assert.False(Shown("IntroMenu"));
		Run("press PlayBack");
		// With the server stopped, the upload fails with a popup and leaves no share code.
		Server.Stop();
		Saver.Set("TrackData0", DropCourse);
		Run("send TrackPushToCloud");
		Assert.Equal("Error. Try again later", Answer());
		Assert.Equal("", Saver.Get("TrackCode0"));
		Run("press MainTeam");
		// The clan screen's error text ends with a period, unlike the upload's, and the screen
		// does not open.
		Assert.Equal("Error. Try again later.", Answer());
		Assert.False(Shown("CrewOutMenu"));
	}
}
