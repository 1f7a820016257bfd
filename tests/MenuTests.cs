/*
 * Each test starts from a fresh scene on an empty data folder, which GameTest builds. It drives
 * the menus through typed commands, then checks what is shown, what Saver stored, and what was
 * recorded: opened links, store attempts and reported scores. Most tests call Login first to get
 * past the name prompt and tutorial 7. Calling Load on EngineHost.DataPath again rebuilds the
 * scene on the same saved values, which checks that they persist across a restart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The menus around the courses, driven by the player's typed commands.
public class MenuTests : GameTest
{
	/// <summary>
	/// Product ids are the bundle id, a dot and a suffix such as "diamonds1". Adding one to
	/// StoreStandIn.Paid lets the next purchase of that product go through.
	/// </summary>
	static string Store => App.BundleID + ".";
	/// <summary>
	/// Compared with EndsWith, so only the tail of the help link is checked.
	/// </summary>
	static string Help => "/" + App.EvbebexURL + "/support/";
	const string Play = "https://play.google.com/store/apps/details?id=";

	// The main menu; the first run asks the name (an empty one is refused), then tutorial 7; the name is kept.
	[Fact]
	public void FirstStartAsksNameThenTutorial()
	{
		Assert.True(Shown("MainMenu"));
		Assert.True(Shown("LoginMenu"));
		// "!?" keeps no allowed characters, so the name is empty and must be refused.
		Run("type LoginInput !?");
		Run("press LoginDone");
		Run("frames 5");
		// The refusal keeps the login open and raises no popup.
		Assert.True(Shown("LoginMenu"));
		Assert.False(Shown("PopupMenu"));
		// With " Al!ce 9 ", the '!' is dropped and the outer spaces are trimmed while the inner
		// one stays, giving "Alce 9".
		Run("type LoginInput  Al!ce 9 ");
		Run("press LoginDone");
		Run("frames 5");
		Assert.False(Shown("LoginMenu"));
		Assert.Equal(Loc.L("Tutorial7"), Answer());
		Assert.Equal("Alce 9", Menus.PlayerName);
		// The name is stored as a saved value, not only in the static that Load resets.
		Assert.Equal("Alce 9", Saver.Get("PlayerName"));
	}

	// Saved values survive a new start of the app on the same device: no name asked, handedness kept.
	[Fact]
	public void SavedValuesSurviveNewStart()
	{
		Login("Bob");
		Run("press MainSettings");
		Run("press SettingsLeftHanded");
		// Read before the restart so the code can be compared after it.
		string code = Text("SettingsFriendCode");
		// Load resets the statics, so the name and handedness checked below can only come from
		// saved data.
		Load(EngineHost.DataPath);
		Assert.True(Shown("MainMenu"));
		Assert.False(Shown("LoginMenu"));
		Assert.False(Shown("PopupMenu"));
		Assert.Equal("Bob", Menus.PlayerName);
		Run("press MainSettings");
		Assert.Equal("LEFT HANDED", Text("SettingsLeftHanded"));
		Assert.Equal(code, Text("SettingsFriendCode"));
	}

	// The handedness label and, in play, the joystick side; the friend code; the help link.
	[Fact]
	public void SettingsHandednessFriendCodeHelp()
	{
		Login();
		Run("press MainSettings");
		Assert.Equal("RIGHT HANDED", Text("SettingsLeftHanded"));
		// The friend code is eight uppercase hex digits.
		Assert.Matches("^MY FRIEND CODE: [0-9A-F]{8}$", Text("SettingsFriendCode"));
		Run("press SettingsLeftHanded");
		Assert.Equal("LEFT HANDED", Text("SettingsLeftHanded"));
		Run("press SettingsHelp");
		// Assert.Single also proves that exactly one link was opened.
		Assert.EndsWith(Help, Assert.Single(Application.OpenedURLs));
		Run("press SettingsBack");
		Run("press MainBuild");
		Run("press BuildTrack");
		Run("press SlotsSlot0");
		// Closes a popup if one appears; the returned text is not needed.
		Answer();
		Run("press TrackBack");
		Run("press SlotsInfoPlay");
		Run("frames 60");
		Assert.True(Shown("InGameMenu"));
		Assert.True(Shown("JoystickLeft"));
		Assert.False(Shown("JoystickRight"));
		// The pointer sits under the left joystick, the side chosen for left-handed play.
		Assert.Equal("JoystickLeft", Game.InGameJoystickPointer.transform.parent.name);
		Run("press InGamePause");
		Run("press PauseQuit");
		Run("frames 40");
		// After the quit and 40 frames, the mode is back to 0, the menu value.
		Assert.Equal(0, Menus.GameMode);
	}

	// Owned or cost, unlock refused without diamonds (the popup leads to the shop), then bought, saved, bonus shown.
	[Fact]
	public void CharactersUnlockWithDiamonds()
	{
		Login();
		Run("press MainUpgrade");
		Assert.Equal(Loc.L("Tutorial9"), Answer());
		// Character 0 is owned, so it shows no cost.
		Assert.False(Shown("CharacterCost0"));
		Assert.False(Shown("CharacterUnlock"));
		Assert.Equal("300", Text("CharacterCostValue2"));
		Assert.Equal("+0%", Text("CharacterRecoveryValue"));
		Run("press CharacterButton2");
		Assert.True(Shown("CharacterUnlock"));
		Assert.Equal("300", Text("CharacterUnlockVideoCounter"));
		Run("press CharacterUnlock");
		// Answer(true) accepts the offer, which switches to the shop.
		Assert.Equal("Not enough diamonds. Get more now?", Answer(true));
		Assert.True(Shown("ShopMenu"));
		Assert.False(Shown("CharacterMenu"));
		Assert.False(Saver.GetBoolean("C2"));
		// Pack 1 gives 600, so after the 300 unlock, 600 - 300 = 300 remains.
		StoreStandIn.Paid.Add(Store + "diamonds1");
		Run("press ShopIAP1");
		Run("press ShopBack");
		Run("press MainUpgrade");
		Run("press CharacterButton2");
		Run("press CharacterUnlock");
		// No popup means the unlock went through.
		Assert.Null(Answer());
		Assert.True(Saver.GetBoolean("C2"));
		Assert.Equal(300, Saver.GetInt("Currency"));
		Assert.Equal("300", Text("TickerCurrency"));
		// Unlocking a character also selects it.
		Assert.Equal(2, Saver.GetInt("YourCharacter"));
		Assert.False(Shown("CharacterUnlock"));
		Assert.False(Shown("CharacterCost2"));
		Assert.Equal("+5%", Text("CharacterRecoveryValue"));
	}

	// A finger stroke in the drawing is saved, comes back the same from its string, and paints the face after a new start.
	[Fact]
	public void FaceDrawnSavedAndWorn()
	{
		Login();
		Run("press MainBuild");
		Run("press BuildFace");
		Assert.True(Shown("DrawMenu"));
		Run("drag 540 260 740 460");
		Run("touch 300 300 Began");
		Run("touch 300 300 Ended");
		Run("press DrawDone");
		Assert.False(Shown("DrawMenu"));
		Assert.True(Shown("BuildMenu") && Shown("TickerMenu"));
		string face = Saver.Get("flag_Draw");
		// The saved face starts with 2525, ends with 7474, and has whole groups of four digits
		// between.
		Assert.Matches("^2525(\\d{4})+7474$", face);
		Game.nDraw.LoadDraw(face);
		// Loading the string and writing it back must give the same string.
		Assert.Equal(face, Game.nDraw.CurDrawString());
		Load(EngineHost.DataPath);
		Run("press MainUpgrade");
		var tex = (Texture2D)Game.CharParams[0].Face.GetComponent<Renderer>().sharedMaterial.mainTexture;
		// Points on the diagonal, (16,16), (32,32) and (47,47), must be dark, while the corners
		// (5,58) and (58,5) off it stay white.
		foreach (int p in new[] { 16, 32, 47 }) Assert.True(tex.GetPixel(p, p).r < 0.2f);
		Assert.Equal(Color.white, tex.GetPixel(5, 58));
		Assert.Equal(Color.white, tex.GetPixel(58, 5));
	}

	// Prices and amounts; unpaid stays unpaid; a paid pack adds the tuned diamonds and reports them; restore; the reward rows.
	[Fact]
	public void ShopPurchasesRestoreAndRewards()
	{
		Login();
		Run("press MainShop");
		string[] prices = { "$1.99", "$4.99", "$9.99", "$19.99", "$49.99" }, amounts = { "+200", "+600", "+2500", "+8000", "+20000" };
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal(prices[i], Text("ShopPrice" + i));
			Assert.Equal(amounts[i], Text("ShopIAP" + i + "Value"));
		}
		Assert.Equal("$4.99", Text("ShopDoublerPrice"));
		Run("press ShopIAP0");
		Run("frames 1");
		// The product is not in Paid, so the purchase is declined; one frame lets the result
		// arrive.
		Assert.Equal("Purchase failed (PaymentDeclined)", Answer());
		Assert.Equal(0, Saver.GetInt("Currency"));
		StoreStandIn.Paid.Add(Store + "diamonds0");
		Run("press ShopIAP0");
		Run("frames 1");
		Assert.Null(Answer());
		Assert.Equal(200, Saver.GetInt("Currency"));
		Assert.Equal("200", Text("TickerCurrency"));
		// The new diamond total is also reported to the leaderboard.
		Assert.Equal(200, Social.ReportedScores["YOUR_LEADERBOARD_ID_TOTAL_DIAMONDS"]);
		StoreStandIn.Paid.Add(Store + "doubler");
		Run("press ShopRestore");
		Run("frames 1");
		Assert.True(Saver.GetBoolean("Doubler"));
		Assert.False(Find<Button>("ShopDoubler").interactable);
		Assert.False(Shown("ShopRestore"));
		// Restoring grants the doubler but adds no diamonds.
		Assert.Equal(200, Saver.GetInt("Currency"));
		// Only the two ShopIAP0 presses are recorded, the declined one then the paid one; the
		// restore added no attempt.
		Assert.Equal(new[] { Store + "diamonds0", Store + "diamonds0" }, StoreStandIn.Attempts);
		// Run fails on pressing an inactive object, so the loop can press the Twitter row only
		// after an earlier row has revealed it.
		Assert.False(Shown("StoreRowTwitter"));
		foreach (string row in new[] { "StoreRowRate", "StoreRowFacebook", "StoreRowTwitter" })
		{
			Run("press " + row);
			Assert.False(Shown(row));
		}
		Assert.Equal(Play + App.BundleID, Application.OpenedURLs[0]);
		Assert.StartsWith("https://facebook.com/", Application.OpenedURLs[1]);
		Assert.StartsWith("https://twitter.com/", Application.OpenedURLs[2]);
		// The three rewards add 60 in total to the 200.
		Assert.Equal(260, Saver.GetInt("Currency"));
		Assert.Equal(260, Social.ReportedScores["YOUR_LEADERBOARD_ID_TOTAL_DIAMONDS"]);
		Load(EngineHost.DataPath);
		Run("press MainShop");
		// The rows stay hidden after a restart, so their claims were saved.
		Assert.DoesNotContain(new[] { "StoreRowRate", "StoreRowFacebook", "StoreRowTwitter" }, Shown);
	}

	// The profile's game-services screens, sound toggles, name, help and more-apps links.
	[Fact]
	public void ProfileButtons()
	{
		Login();
		Run("press MainProfile");
		Assert.True(Shown("ProfileMenu"));
		// Run returns the player's output, which ends by naming the screen shown.
		Assert.EndsWith("| showed Leaderboard screen", Run("press ProfileLeaderboards"));
		Assert.EndsWith("| showed Achievements screen", Run("press ProfileAchievements"));
		Run("press ProfileMusic");
		Run("press ProfileSound");
		Assert.True(Game.MusicSource.mute && Game.SongsSource.mute && Game.TapSource.mute && Game.BackgroundTapSource.mute);
		Run("press ProfileMusic");
		Assert.False(Game.MusicSource.mute || Game.SongsSource.mute);
		// Music is back on, but taps stay muted because sound is still off.
		Assert.True(Game.TapSource.mute);
		Run("press ProfileName");
		// The name field opens filled with the current name.
		Assert.Equal("Alice", Find<InputField>("LoginInput").text);
		Run("type LoginInput Carol");
		Run("press LoginDone");
		Assert.False(Shown("LoginMenu"));
		Assert.Equal("Carol", Saver.Get("PlayerName"));
		Run("press ProfileHelp");
		// The first and the last more-apps button (More0 and More10).
		var more = EngineHost.Objects.Where(o => o.name.StartsWith("ProfileMore")).ToList();
		Run("press " + more[0].name);
		// Index 10 requires at least eleven more-apps buttons.
		Run("press " + more[10].name);
		Assert.EndsWith(Help, Application.OpenedURLs[0]);
		// Links are recorded in press order: help first, then the two store pages.
		Assert.Equal(new[] { Play + App.MoreApps[0].GoogleID, Play + App.MoreApps[10].GoogleID }, Application.OpenedURLs.Skip(1));
		Run("press ProfileBack");
		Assert.False(Shown("ProfileMenu"));
		Assert.True(Shown("MainMenu"));
	}
}
