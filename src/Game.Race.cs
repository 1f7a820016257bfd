/*
 * Runs a race from setup to results and handles the track and crew server calls around it.
 * StartGame clears the previous run and then either returns to the main menu (mode 0) or builds
 * the active track, plays an intro pan and finally drops the physics torso. LoadTrackFromCode
 * fills the ActiveTrack fields and record table from a server reply and then starts a load with
 * mode -1. At the finish, Complete reads those same fields to rank the run, pay rewards and merge
 * the time into the local record table. TrackPushToCloud uploads the visible slot's track and
 * stores the returned share code, and CrewCheck refreshes crew membership only once
 * TimeSinceLastCrewButton has reached 60.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class Game : MonoBehaviour
{
	/// <summary>
	/// Any nonzero mode starts a race on ActiveTrackData. Callers that need the race running must
	/// wait for this coroutine, because the torso becomes dynamic only at its end, after the intro
	/// and both tutorial popups.
	/// </summary>
	public IEnumerator StartGame(int mode)
	{
		// The ticker is restarted on every call, including the return to menu with mode 0, so one runs.
		StopCoroutine("Tick");
		StartCoroutine("Tick");
		// Characters from the previous run are destroyed before CharParams is replaced with a
		// single fresh slot, so only index 0, the player, exists afterwards.
		if (CharParams != null)
		{
			for (int i = 0; i < CharParams.Length; i++)
			{
				DestroyCharacter(i);
			}
		}
		CharParams = new CharParam[1];
		for (int i = 0; i < CharParams.Length; i++)
		{
			CharParams[i] = new CharParam();
		}
		IsGameOver = false;
		WatchingCharacterVideo = false;
		GetComponent<Camera>().orthographicSize = 2;
		TouchedYet = false;
		// The music change depends on mode and Menus.LastMode. Going from a race to the menu
		// restarts menu music, fading it up to 0.7 while songs fade out; going from the menu to a
		// race fades menu music out quickly and starts a random song; race to race keeps the
		// current song.
		if (!Menus.MuteMusic)
		{
			if (mode == 0 && Menus.LastMode != 0)
			{
				MusicSource.Stop();
				MusicSource.Play();
				StartCoroutine(Game.Menu.FadeAudio(MusicSource, 0.7f, 1f));
				StartCoroutine(Game.Menu.FadeAudio(SongsSource, 0, 1f));
			}
			else if (mode != 0 && Menus.LastMode == 0)
			{
				StartCoroutine(Game.Menu.FadeAudio(MusicSource, 0, 0.1f));
				SongsSource.clip = Songs[UnityEngine.Random.Range(0, Songs.Length)];
				SongsSource.Play();
			}
		}
		// Objects from the previous track build and its clouds are destroyed here; only the race
		// path rebuilds them, through BuildTrackFromSave and GenerateClouds.
		if (BuildTrackCreatedObjects != null)
		{
			for (int i = 0; i < BuildTrackCreatedObjects.Count; i++)
			{
				Destroy(BuildTrackCreatedObjects[i].Obj);
			}
		}
		if (Clouds != null)
		{
			for (int i = 0; i < Clouds.Length; i++)
			{
				if (Clouds[i])
				{
					Destroy(Clouds[i]);
				}
			}
		}
		IntroMenu.SetActive(false);
		GameOverMenu.SetActive(false);
		PauseMenu.SetActive(false);
		InGameMenu.SetActive(false);
		InGameWorldMenu.SetActive(false);
		InGameBoxMenu.SetActive(false);
		InGamePause.SetActive(true);
		// The torso is hidden, has its collider disabled and is made kinematic, so nothing can
		// fall or collide until the drop at the end of the race path.
		Torso.gameObject.SetActive(false);
		Torso.GetComponent<Collider>().enabled = false;
		Torso.isKinematic = true;
		Hammer.gameObject.SetActive(false);
		FinishIndicatorMenu.SetActive(false);
		if (mode == 0)
		{
			TrackReplay = false;
			TrackRestart = false;
			MainMenu.SetActive(true);
			TickerMenu.SetActive(true);
			InGameMenu.SetActive(false);
			InGameWorldMenu.SetActive(false);
			ReturnToMain();
			Vector2 menuSkyOffset = SkyMat.mainTextureOffset;
			menuSkyOffset.x = 0;
			SkyMat.mainTextureOffset = menuSkyOffset;
			// Returning from track testing (LastMode -2), unless it was the tutorial, opens the
			// slot screen instead of the main menu.
			if (Menus.LastMode == -2 && !TutorialPlaythrough)
			{
				MainMenu.SetActive(false);
				ShowSlots();
				ShowSlotsInfo();
			}
			TutorialPlaythrough = false;
			// The flag is saved before the login menu opens, so the prompt appears only once even
			// if it is abandoned; tutorial step 7 runs after the login menu closes.
			if (!Saver.GetBoolean("EnteredPlayerName"))
			{
				Saver.Set("EnteredPlayerName", true);
				Saver.Save();
				Game.Menu.Login();
				while (Menus.LoginMenu.activeSelf)
				{
					yield return null;
				}
				Tutorial(7);
			}
			yield break;
		}
		MainMenu.SetActive(false);
		TickerMenu.SetActive(false);
		PlayMenu.SetActive(false);
		BuildTrackFromSave(ActiveTrackData);
		GenerateClouds();
		Vector2 skyOffset = SkyMat.mainTextureOffset;
		// Races get a random horizontal sky offset, but the tutorial resets it to 0 so it always
		// looks the same.
		skyOffset.x = UnityEngine.Random.value;
		SkyMat.mainTextureOffset = skyOffset;
		if (TutorialPlaythrough)
		{
			skyOffset = SkyMat.mainTextureOffset;
			skyOffset.x = 0;
			SkyMat.mainTextureOffset = skyOffset;
		}
		Intro = true;
		Dropped = false;
		transform.eulerAngles = Vector3.zero;
		Torso.gameObject.SetActive(true);
		Torso.MovePosition(new Vector3(TrackStartPos.x, TrackStartPos.y, Torso.position.z));
		Torso.angularVelocity = Vector3.zero;
		Torso.velocity = Vector2.zero;
		Hammer.gameObject.SetActive(true);
		Hammer.MovePosition(new Vector3(TrackStartPos.x, TrackStartPos.y, Hammer.position.z));
		// The character is built from the saved choice and flag, parented to the torso and copied
		// onto the placeholder transform. Scaling both upper-leg joints to zero hides the legs
		// along with everything below them.
		GenerateCharacter(0, Saver.GetInt("YourCharacter"), Saver.Get("flag_Draw"), 0);
		CharParams[0].Character.transform.SetParent(Torso.transform);
		CharParams[0].Character.transform.position = PlaceholderCharacter.position;
		CharParams[0].Character.transform.rotation = PlaceholderCharacter.rotation;
		CharParams[0].Character.transform.localScale = PlaceholderCharacter.localScale;
		CharParams[0].Character.transform.Find("Root_jnt/Hips_jnt/UpperLeg_Left_jnt").transform.localScale = Vector3.zero;
		CharParams[0].Character.transform.Find("Root_jnt/Hips_jnt/UpperLeg_Right_jnt").transform.localScale = Vector3.zero;
		FinishIndicatorMenu.SetActive(true);
		// The added Gran component drives the character's animator, with the right hand aimed at
		// HandPosition and the gaze on the hammer.
		GranScript = CharParams[0].Character.AddComponent<Gran>();
		GranScript.animator = CharParams[0].Character.GetComponent<Animator>();
		GranScript.rightHandObj = HandPosition;
		GranScript.lookObj = Hammer.transform;
		// Replays, restarts and track testing skip the intro panel and camera pan.
		if (!(TrackReplay || Menus.GameMode == -2 || TrackRestart))
		{
			IntroMenu.SetActive(true);
			IntroTrackName.text = ActiveTrackName;
			IntroTrackCreatorName.text = "<size='11'>" + Loc.L("By").ToUpper() + "</size> " + ActiveTrackCreatorName;
			for (int i = 0; i < ActiveTrackRecordNames.Length; i++)
			{
				// A record time of zero marks an empty slot, which is shown as a dash with no
				// time.
				if (ActiveTrackRecordTimes[i] == 0)
				{
					IntroTrackRecordNames[i].text = "-";
					IntroTrackRecordTimes[i].text = string.Empty;
				}
				else
				{
					IntroTrackRecordNames[i].text = ActiveTrackRecordNames[i];
					IntroTrackRecordTimes[i].text = SecondsToBreakdown(ActiveTrackRecordTimes[i]);
				}
			}
			// Progress grows by deltaTime/5 each frame, so the start-to-end pan lasts about five
			// seconds, eased at both ends by SmoothStep.
			for (float progress = 0; progress < 1f; progress += Time.deltaTime / 5)
			{
				Vector3 previousPosition = transform.position;
				transform.position = Vector3.Lerp(new Vector3(TrackStartPos.x, TrackStartPos.y, transform.position.z), new Vector3(TrackEndPos.x, TrackEndPos.y, transform.position.z), Mathf.SmoothStep(0, 1f, progress));
				Vector3 movement = transform.position - previousPosition;
				CloudHolder.Translate(-movement, Space.Self);
				yield return null;
			}
			// This waits for the fade to 0.5 over one second, then starts the fade back without
			// waiting.
			yield return StartCoroutine(Game.Menu.Fade(0.5f, 1f));
			StartCoroutine(Game.Menu.Fade(0, 1f));
		}
		MatchTime = 0;
		Activity = 0;
		InGameMenu.SetActive(true);
		if (TutorialPlaythrough)
		{
			InGamePause.SetActive(false);
		}
		if (Menus.GameMode != -2)
		{
			InGameBoxMenu.SetActive(true);
		}
		InGameWorldMenu.SetActive(true);
		IntroMenu.SetActive(false);
		Intro = false;
		// The camera snaps back to the start after the pan so the race begins there.
		transform.position = new Vector3(TrackStartPos.x, TrackStartPos.y, transform.position.z);
		// After a one-second pause and a physics step, tutorial steps 3 and 4 each block until
		// their popup is closed.
		yield return new WaitForSeconds(1);
		yield return new WaitForFixedUpdate();
		Tutorial(3);
		while (Menus.PopupMenu.activeSelf)
		{
			yield return null;
		}
		Tutorial(4);
		while (Menus.PopupMenu.activeSelf)
		{
			yield return null;
		}
		// Only now is the torso given collision and gravity, and Dropped marks the race as begun.
		Torso.GetComponent<Collider>().enabled = true;
		Torso.isKinematic = false;
		OutOfBoundsing = false;
		Dropped = true;
	}

	/// <summary>
	/// The record arrays are reset to three empty entries before the request. Closing the loading
	/// menu cancels the wait and disposes the request.
	/// </summary>
	public IEnumerator LoadTrackFromCode(string Code)
	{
		Game.Menu.LoadingExit(Loc.L("Finding match"));
		ActiveTrackRecordNames = new string[3];
		ActiveTrackRecordTimes = new float[3];
		WWWForm form = new WWWForm();
		form.AddField("DeviceID", Settings.DeviceID);
		form.AddField("TrackInviteCode", Code);
		WWW request = new WWW("http://games.example/System/" + App.SystemName + "/TrackRetrieve.php", form);
		while (!request.isDone)
		{
			if (!Menus.LoadingMenu.activeSelf)
			{
				request.Dispose();
				yield break;
			}
			yield return null;
		}
		Menus.LoadingMenu.SetActive(false);
		if (string.IsNullOrEmpty(request.error))
		{
			print(request.text);
			// The reply is colon-separated: status, id, track data, name, creator, invite code,
			// then three "time,name" records. Status "-1" shows a no-code popup; any other status,
			// or fewer than eight parts, does nothing more.
			string[] parts = Regex.Split(request.text, ":");
			if (parts[0] == "-1")
			{
				Game.Menu.Popup(Loc.L("NoCode"));
			}
			else if (parts.Length >= 8 && parts[0] == "1")
			{
				ActiveTrackID = int.Parse(parts[1]);
				ActiveTrackData = parts[2];
				ActiveTrackName = Menus.NUnEscapeURL(parts[3]);
				ActiveTrackCreatorName = Menus.NUnEscapeURL(parts[4]);
				ActiveTrackInviteCode = parts[5];
				for (int i = 0; i < 3; i++)
				{
					string[] record = Regex.Split(parts[6 + i], ",");
					// 999999999 marks an empty record and is stored as time zero. Other times are
					// in hundredths, so 1234 becomes 12.34 seconds.
					if (record[0] == "999999999")
					{
						ActiveTrackRecordTimes[i] = 0;
						ActiveTrackRecordNames[i] = string.Empty;
					}
					else
					{
						ActiveTrackRecordTimes[i] = int.Parse(record[0]) * 0.01f;
						ActiveTrackRecordNames[i] = Menus.NUnEscapeURL(record[1]);
					}
				}
				// A code of "0" skips the social achievement; the track then loads with mode -1.
				if (Code != "0")
				{
					Game.Menu.Achievement("social", 100);
				}
				StartCoroutine(Game.Menu.LoadGame(-1));
			}
		}
		else
		{
			Game.Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater"));
		}
	}

	public IEnumerator Complete()
	{
		// GameEnded makes the rest run once per race even if the finish is triggered repeatedly.
		if (Menus.GameEnded)
		{
			yield break;
		}
		Menus.GameEnded = true;
		Torso.isKinematic = true;
		InGameMenu.SetActive(false);
		InGameWorldMenu.SetActive(false);
		PauseMenu.SetActive(false);
		// A tutorial finish waits for any popup and returns to the menu, with no results or
		// rewards.
		if (TutorialPlaythrough)
		{
			while (Menus.PopupMenu.activeSelf)
			{
				yield return null;
			}
			StartCoroutine(Game.Menu.LoadGame(0));
			yield break;
		}
		// Mode -2 is track testing: finishing marks the slot as cleared and goes straight back to
		// the menu, or does nothing more when a load is already under way.
		if (Menus.GameMode == -2 && !Menus.LoadingGame)
		{
			Saver.Set("TrackCleared" + VisibleSlot.ToString(), true);
			Saver.Save();
			StartCoroutine(Game.Menu.LoadGame(0));
		}
		else if (Menus.GameMode != -2)
		{
			GameOverTimesTrackName.text = ActiveTrackName;
			GameOverTimesTrackCode.text = Loc.L("Share Code") + ": " + ActiveTrackInviteCode;
			// Rank is the first record slot that is empty or slower than MatchTime, and 3 means
			// off the podium. For example, records 10, 12 and empty with MatchTime 11 give rank 1.
			int rank = 3;
			for (int i = 0; i < 3; i++)
			{
				if (ActiveTrackRecordTimes[i] == 0 || MatchTime < ActiveTrackRecordTimes[i])
				{
					rank = i;
					break;
				}
			}
			GameOverYourRank = rank;
			if (rank == 0)
			{
				GameOverResult.text = Loc.L("1st Place");
			}
			if (rank == 1)
			{
				GameOverResult.text = Loc.L("2nd Place");
			}
			if (rank == 2)
			{
				GameOverResult.text = Loc.L("3rd Place");
			}
			if (rank == 3)
			{
				GameOverResult.text = Loc.L("FINISHED");
			}
			// This finds the player's own existing entry by name; if there is none, rank 3 and
			// time 0 remain.
			int previousRank = 3;
			float previousTime = 0;
			for (int i = 0; i < 3; i++)
			{
				if (ActiveTrackRecordNames[i] == Menus.PlayerName)
				{
					previousTime = ActiveTrackRecordTimes[i];
					previousRank = i;
					break;
				}
			}
			// Four rows are shown, with the player inserted at rank and later records shifted down
			// one. With rank 1 the rows are record 0, player, record 1, record 2.
			int shift = 0;
			for (int i = 0; i < 4; i++)
			{
				if (i == rank)
				{
					shift = 1;
					GameOverTimes[i].text = SecondsToBreakdown(MatchTime);
					GameOverTimesNames[i].text = Menus.PlayerName;
				}
				else
				{
					GameOverTimes[i].text = SecondsToBreakdown(ActiveTrackRecordTimes[i - shift]);
					GameOverTimesNames[i].text = ActiveTrackRecordNames[i - shift];
				}
			}
			Game.Menu.Achievement("complete", 100);
			GameOverMenu.SetActive(true);
			GameOverMedalInfo.SetActive(false);
			GameOverBonusMenu.SetActive(false);
			// This replaces the place text chosen above with the localized PlaceN key.
			GameOverResult.text = Loc.L("Place" + (GameOverYourRank + 1).ToString()).ToUpper();
			GameOverPayoutBoxDetails.SetActive(true);
			// Each reward has three pieces: base, crew bonus and character bonus. For example,
			// Activity 7 with ActivityScalar 1.5 gives ceil(10.5) = 11, and CharacterBonus 1.2
			// adds ceil(11 × 0.2) = 3.
			int[] currencyPieces = new int[3];
			int[] careerPieces = new int[3];
			int[] weeklyPieces = new int[3];
			currencyPieces[0] = (int)Mathf.Ceil(Activity * Menus.Tune("ActivityScalar"));
			careerPieces[0] = 1;
			weeklyPieces[0] = 1;
			if (Saver.GetInt("CrewID") != 0)
			{
				currencyPieces[1] = 1;
			}
			// The character bonus's excess applies only to the activity share, never to the crew bonus
			// in piece 1.
			currencyPieces[2] = (int)Mathf.Ceil(currencyPieces[0] * 1f * (CharacterBonus() - 1));
			// Without a crew, weekly pieces are zeroed and the medal info panel is shown.
			if (Saver.GetInt("CrewID") == 0)
			{
				GameOverMedalInfo.SetActive(true);
				for (int i = 0; i < weeklyPieces.Length; i++)
				{
					weeklyPieces[i] = 0;
				}
			}
			GameOverCurrencyEarned = 0;
			GameOverCareerEarned = 0;
			GameOverWeeklyEarned = 0;
			for (int i = 0; i < currencyPieces.Length; i++)
			{
				GameOverCurrencyEarned += currencyPieces[i];
				if (currencyPieces[i] == 0)
				{
					GameOverPayoutCurrencyPieces[i].text = "-";
				}
				else
				{
					GameOverPayoutCurrencyPieces[i].text = currencyPieces[i].ToString();
				}
				GameOverCareerEarned += careerPieces[i];
				if (careerPieces[i] == 0)
				{
					GameOverPayoutCareerPieces[i].text = "-";
				}
				else
				{
					GameOverPayoutCareerPieces[i].text = careerPieces[i].ToString();
				}
				GameOverWeeklyEarned += weeklyPieces[i];
				if (weeklyPieces[i] == 0)
				{
					GameOverPayoutWeeklyPieces[i].text = "-";
				}
				else
				{
					GameOverPayoutWeeklyPieces[i].text = weeklyPieces[i].ToString();
				}
			}
			// Doubler doubles only the currency total, after the pieces are shown, so those pieces
			// then add up to half of it.
			if (Saver.GetBoolean("Doubler"))
			{
				GameOverCurrencyEarned = GameOverCurrencyEarned * 2;
			}
			GameOverPayoutCurrency.text = GameOverCurrencyEarned.ToString();
			GameOverPayoutCareer.text = GameOverCareerEarned.ToString();
			GameOverPayoutWeekly.text = GameOverWeeklyEarned.ToString();
			// The bonus labels show twice each total; nothing extra is granted here.
			GameOverPayoutBonusCurrency.text = (GameOverCurrencyEarned * 2).ToString();
			GameOverPayoutBonusCareer.text = (GameOverCareerEarned * 2).ToString();
			GameOverPayoutBonusWeekly.text = (GameOverWeeklyEarned * 2).ToString();
			AddWeekly(GameOverWeeklyEarned);
			AddCareer(GameOverCareerEarned);
			AddCurrency(GameOverCurrencyEarned);
			bool isRecord = false;
			// A run counts as a record when it beats the player's previous rank or previous time.
			if (rank < previousRank || MatchTime < previousTime)
			{
				Game.Menu.Achievement("champion", 100);
				isRecord = true;
			}
			// The time is sent floored in hundredths. It is sent as 0 when the run is not a
			// record, or when it would reach the 999999999 empty sentinel.
			int reportTime = (int)Mathf.Floor(MatchTime * 100);
			if (reportTime >= 999999999 || !isRecord)
			{
				reportTime = 0;
			}
			CrewReport(GameOverWeeklyEarned, GameOverCareerEarned, reportTime);
			shift = 0;
			// The old records are copied first because the shift below overwrites entries it still
			// needs to read.
			float[] oldTimes = new float[3];
			string[] oldNames = new string[3];
			for (int i = 0; i < 3; i++)
			{
				oldTimes[i] = ActiveTrackRecordTimes[i];
				oldNames[i] = ActiveTrackRecordNames[i];
			}
			// Rank 3 leaves the table unchanged, and an equal rank only updates the time. A better
			// rank inserts the player and shifts entries down through previousRank. For example,
			// previousRank 2 with rank 0 gives new, old 0, old 1, dropping the player's old entry.
			if (rank == 3)
			{
			}
			else if (rank == previousRank)
			{
				ActiveTrackRecordTimes[previousRank] = MatchTime;
			}
			else if (rank < previousRank)
			{
				for (int i = 0; i < 3; i++)
				{
					if (i == rank)
					{
						shift = 1;
						ActiveTrackRecordTimes[i] = MatchTime;
						ActiveTrackRecordNames[i] = Menus.PlayerName;
					}
					else if (i <= previousRank)
					{
						ActiveTrackRecordTimes[i] = oldTimes[i - shift];
						ActiveTrackRecordNames[i] = oldNames[i - shift];
					}
				}
			}
			// The random-finish score counts only tracks that were not loaded by code.
			if (!TrackFromCode)
			{
				Menus.Score("randomFinishes");
			}
			// Fresh random tracks open the rating menu; replays and code-loaded tracks go straight
			// to the payout menu.
			if (!TrackReplay && !TrackFromCode)
			{
				GameOverPayoutMenu.SetActive(false);
				GameOverRateMenu.SetActive(true);
			}
			else
			{
				GameOverPayoutMenu.SetActive(true);
				GameOverRateMenu.SetActive(false);
			}
		}
	}

	public IEnumerator TrackPushToCloud()
	{
		// The form carries the visible slot's data and escaped name, the escaped player name and
		// the app version, plus a double hash over the device id, player name, track name and
		// track data, joined by fixed strings.
		Game.Menu.LoadingDark(Loc.L("Uploading"));
		WWWForm form = new WWWForm();
		form.AddField("DeviceID", Settings.DeviceID);
		form.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName));
		form.AddField("TrackData", Saver.Get("TrackData" + VisibleSlot.ToString()));
		form.AddField("TrackName", Menus.NEscapeURL(Saver.Get("TrackName" + VisibleSlot.ToString())));
		form.AddField("AppVersion", Application.version);
		form.AddField("scra", Menus.Hash(Menus.Hash("HASH_SALT_1" + Settings.DeviceID + "HASH_SALT_2" + Menus.NEscapeURL(Menus.PlayerName) + "HASH_SALT_3" + Menus.NEscapeURL(Saver.Get("TrackName" + VisibleSlot.ToString()))) + "HASH_SALT_4" + Saver.Get("TrackData" + VisibleSlot.ToString())));
		WWW request = new WWW("http://games.example/System/" + App.SystemName + "/TrackReport.php", form);
		yield return request;
		bool failed = false;
		if (string.IsNullOrEmpty(request.error))
		{
			string[] parts = Regex.Split(request.text, ":");
			// A reply of "1:code" stores the code for the visible slot; an error or any other
			// reply shows the try-later popup.
			if (parts.Length >= 2 && parts[0] == "1")
			{
				Game.Menu.Achievement("creative", 100);
				Saver.Set("TrackCode" + VisibleSlot.ToString(), parts[1]);
				Saver.Save();
			}
			else
			{
				failed = true;
			}
		}
		else
		{
			failed = true;
		}
		if (failed)
		{
			Game.Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater"));
		}
		// The loading menu is hidden and slot info refreshed whether the upload succeeded or not.
		Menus.LoadingMenu.SetActive(false);
		ShowSlotsInfo();
	}

	public IEnumerator CrewCheck()
	{
		// Unless TimeSinceLastCrewButton has reached 60, this only hides the crew row; the counter
		// is reset before the request.
		CrewRow.SetActive(false);
		if (TimeSinceLastCrewButton >= 60)
		{
			TimeSinceLastCrewButton = 0;
			CrewLoadingWheel.SetActive(true);
			CrewOutMenu.SetActive(false);
			CrewInMenu.SetActive(false);
			WWWForm form = new WWWForm();
			form.AddField("DeviceID", Settings.DeviceID);
			WWW request = new WWW("http://games.example/System/" + App.SystemName + "/CrewCheck.php", form);
			yield return request;
			if (string.IsNullOrEmpty(request.error))
			{
				if (CrewDebug)
				{
					print(request.text.Split(':')[0]);
				}
				string[] parts = Regex.Split(request.text, ":");
				if (parts.Length < 2)
				{
					CrewFormatError("01");
				}
				else
				{
					// With at least two parts, the second is stored as Secret before the status is
					// checked. Status "0" and "00" give errors A1 and A2.
					Saver.Set("Secret", parts[1]);
					if (parts[0] == "0")
					{
						CrewFormatError("A1");
					}
					else if (parts[0] == "00")
					{
						CrewFormatError("A2");
					}
					else if (parts[0] == "-1")
					{
						// "-1" means the player is in no crew, so local crew state, the chat lists
						// and the chat position are cleared.
						CrewChatPlayers = null;
						CrewChatMessages = null;
						CrewChatLastMessageID = 0;
						Saver.Set("CrewID", 0);
						Saver.Set("CrewMembers", 0);
						Saver.Set("Secret", parts[1]);
						Saver.Save();
						// Once local crew state is cleared, CrewUnfilled is started.
						StartCoroutine(CrewUnfilled());
					}
					else if (parts[0] == "1" && ParseYourCrew(parts[1]))
					{
						// For status "1" with a crew that parses, the third field replaces Secret
						// before InCrew is called.
						Saver.Set("Secret", parts[2]);
						InCrew();
					}
					else
					{
						CrewFormatError("1");
					}
				}
			}
			else
			{
				// A network error is reported through CrewConnectionError rather than the format
				// errors above.
				CrewConnectionError();
			}
		}
	}
}
