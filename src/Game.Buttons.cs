/*
 * Turns a UI button press into action in the game's menus and saved state: it toggles menu panels,
 * starts coroutines, changes values stored through Saver and posts track ratings to a server.
 * ButtonWasPressed picks a branch by menu prefix through Menu.Begins, then by the exact Name, and
 * reads numeric suffixes through Menu.Trim. FlashPiece blinks the track piece selected in the
 * builder through the shared FlashingHolder and FlashingMeshes fields, which the delete button
 * also reads. CrewTickLoop calls CrewTick once a second for as long as the coroutine runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public partial class Game : MonoBehaviour
{
	public virtual void ButtonWasPressed (string Name)
	{
		// The prefix tests are ordered from general to specific: each top-level branch catches one
		// menu family, and nested Menu.Begins calls narrow it further. A button matches only the
		// first branch whose prefix it passes.
		if (Menu.Begins("Crew")) {
			// This is a separate if, not part of the else-if chain below it, so after CrewBack
			// runs the chain is still checked.
			if (Name == "CrewBack") {
				TickerMenu.SetActive(true);
				CrewMenu.SetActive(false);
				MainMenu.SetActive(true);
			}
			if (Menu.Begins("CrewOut")) {
				// Menu.Trim supplies the tab number that follows the prefix. The same pattern is
				// used for CrewInTab, SlotsSlot, CharacterButton and ShopIAP.
				if (Menu.Begins("CrewOutTab")) ChangeNotInCrewCategory(Menu.Trim());
			} else if (Menu.Begins("CrewJoin")) {
				if (Name == "CrewJoinSearchCancel") SearchCrewCancel();
				else if (Name == "CrewJoinSearchButton") StartCoroutine(SearchCrew());
			} else if (Menu.Begins("CrewCreate")) {
				if (Name == "CrewCreateIcon") CrewChooseIconMenu.SetActive(true);
				else if (Name == "CrewCreateButton") StartCoroutine(CreateCrew());
			} else if (Menu.Begins("CrewIn")) {
				if (Menu.Begins("CrewInTab")) ChangeInCrewCategory(Menu.Trim());
			} else if (Menu.Begins("CrewMine")) {
				if (Name == "CrewMineLeave") CrewLeaveButtonEvent();
				else if (Name == "CrewMineKick") CrewKickMenu.SetActive(true);
				else if (Name == "CrewMineMotto") {
					// The motto editor is filled from YourCrew before it is shown, so it opens
					// with the crew's current privacy and motto rather than whatever was last
					// typed.
					CrewMottoMenu.SetActive(true);
					CrewMottoPrivacy.isOn = YourCrew.IsPrivate;
					CrewMottoSubmitBox.text = YourCrew.Motto;
				} else if (Name == "CrewMineInviteEmail") {
					var emailSubject = "Join my clan in " + App.Name;
					// The invite code comes from the value stored under CrewInviteCode. The text,
					// tweet and share branches below build the same invite message in their own
					// way.
					var emailBody = "Join my clan in " + App.Name + " with invite code " + Saver.Get("CrewInviteCode") + ". It's free!\n";
					emailBody += Menus.GenerateAllLinks();
					Menus.SendEmail(emailSubject, emailBody);
				} else if (Name == "CrewMineInviteText") Menus.SendText("Join my clan in " + App.Name + " with invite code " + Saver.Get("CrewInviteCode") + ". It's free! http://evbebex.example/" + App.EvbebexURL + "/");
				else if (Name == "CrewMineInviteTweet") Menu.ShareTwitter("Join my clan in " + App.Name + " with invite code " + Saver.Get("CrewInviteCode") + ". It's free! http://evbebex.example/" + App.EvbebexURL + "/");
				else if (Name == "CrewMineInviteShare") Menu.ShareFacebook("http://evbebex.example/" + App.EvbebexURL + "/");
			} else if (Name == "CrewChatSend") {
				// Only an empty string or a single space is rejected; other whitespace-only input
				// is still sent.
				if (CrewChatInput.text == "" || CrewChatInput.text == " ") return;
				StartCoroutine(CrewChatSubmit()); // send Crew Message
			} else if (Name == "CrewMottoSubmit") StartCoroutine(CrewMottoSubmitExecute());
		} else if (Menu.Begins("Main")) {
			if (Name == "MainBuild") {
				BuildMenu.SetActive(true);
				MainMenu.SetActive(false);
			} else if (Name == "MainPlay") ShowPlay();
			else if (Name == "MainShop") {
				MainMenu.SetActive(false);
				ShowShop();
			} else if (Name == "MainSettings") ShowSettings();
			else if (Name == "MainTeam") {
				CrewMenu.SetActive(true);
				MainMenu.SetActive(false);
				TickerMenu.SetActive(false);
				StartCoroutine(CrewCheck());
				Tutorial(8);
			} else if (Name == "MainUpgrade") {
				CharacterMenu.SetActive(true);
				ShowCharacter(Saver.GetInt("YourCharacter"));
				MainMenu.SetActive(false);
			}
		} else if (Menu.Begins("Settings")) {
			if (Name == "SettingsBack") {
				SettingsMenu.SetActive(false);
				ReturnToMain();
			} else if (Name == "SettingsLeftHanded") ToggleLeftHanded();
			else if (Name == "SettingsHelp") Application.OpenURL("http://evbebex.example/" + App.EvbebexURL + "/support/");
		} else if (Menu.Begins("Play")) {
			if (Name == "PlayBack") {
				PlayMenu.SetActive(false);
				MainMenu.SetActive(true);
			} else if (Name == "PlayRandom") {
				// LoadTrackFromCode fetches the track and starts the race: a code of "0" asks for a
				// random track, the typed code for a specific shared one. TrackFromCode records which.
				StartCoroutine(LoadTrackFromCode("0"));
				// StartCoroutine runs LoadTrackFromCode up to its first yield before returning.
				// Any code in it before that yield still sees the previous TrackFromCode value.
				TrackFromCode = false;
			} else if (Name == "PlayCode") {
				StartCoroutine(LoadTrackFromCode(PlayCodeInput.text));
				TrackFromCode = true;
			}
		} else if (Menu.Begins("GameOver")) {
			if (Name == "GameOverRateApprove") {
				// The three rating branches differ only in the Rating field: 1 for approve, 2 for
				// disapprove, 3 for report. The WWW request is started and never awaited, so the
				// payout panel replaces the rating panel at once, whatever the response.
				var Form = new WWWForm();
				Form.AddField("DeviceID",Settings.DeviceID);
				Form.AddField("TrackID",ActiveTrackID.ToString());
				Form.AddField("Rating","1");
				new WWW("http://evbebex.example/System/" + App.SystemName + "/TrackEvaluate.php",Form);
				GameOverPayoutMenu.SetActive(true);
				GameOverRateMenu.SetActive(false);
			} else if (Name == "GameOverRateDisapprove") {
				var Form = new WWWForm();
				Form.AddField("DeviceID",Settings.DeviceID);
				Form.AddField("TrackID",ActiveTrackID.ToString());
				Form.AddField("Rating","2");
				new WWW("http://evbebex.example/System/" + App.SystemName + "/TrackEvaluate.php",Form);
				GameOverPayoutMenu.SetActive(true);
				GameOverRateMenu.SetActive(false);
			} else if (Name == "GameOverRateReport") {
				var Form = new WWWForm();
				Form.AddField("DeviceID",Settings.DeviceID);
				Form.AddField("TrackID",ActiveTrackID.ToString());
				Form.AddField("Rating","3");
				new WWW("http://evbebex.example/System/" + App.SystemName + "/TrackEvaluate.php",Form);
				GameOverPayoutMenu.SetActive(true);
				GameOverRateMenu.SetActive(false);
			} else if (Name == "GameOverRetry") {
				GameOverMenu.SetActive(false);
				// Retry sets both TrackRestart and TrackReplay before loading. PauseRestart sets
				// only TrackRestart.
				TrackRestart = true;
				TrackReplay = true;
				StartCoroutine(Menu.LoadGame(-1));
			} else if (Name == "GameOverExit") StartCoroutine(Menu.LoadGame(0));
			else if (Name == "GameOverBonusVideo") Menu.RunVideo();
			else if (Name == "GameOverBonusExit") {
			}
		} else if (Menu.Begins("Build")) {
			if (Name == "BuildFace") {
				ShowDrawFace();
				BuildMenu.SetActive(false);
				TickerMenu.SetActive(false);
			} else if (Name == "BuildTrack") {
				ShowSlots();
				BuildMenu.SetActive(false);
			} else if (Name == "BuildBack") {
				BuildMenu.SetActive(false);
				MainMenu.SetActive(true);
			}
		} else if (Menu.Begins("Slots")) {
			if (Menu.Begins("SlotsSlot")) {
				var index = Menu.Trim();
				// Slot 0 is always usable; any other slot needs its stored Slot flag. For example,
				// if Menu.Trim yields 3 and Slot3 is unset, the player is charged SlotCosts[3]
				// through EnoughGold. Slot3 is then stored and the slot list is redrawn, but the
				// slot does not open yet.
				if (index == 0 || Saver.GetBoolean("Slot" + index)) {
					VisibleSlot = Menu.Trim();
					// A slot with no saved TrackData opens straight into the builder; a slot with
					// a track shows its info panel.
					if (Saver.Get("TrackData" + VisibleSlot) == "") {
						ShowBuildTrack(VisibleSlot);
						TickerMenu.SetActive(false);
						SlotsMenu.SetActive(false);
					} else ShowSlotsInfo();
				} else if (EnoughGold(SlotCosts[index])) {
					Saver.Set("Slot" + index,true);
					Saver.Save();
					ShowSlots();
				}
			} else if (Name == "SlotsInfoEditName") {
				CheckTrackReportInput();
				TrackReportInput.Select();
			} else if (Name == "SlotsBack") {
				BuildMenu.SetActive(true);
				SlotsMenu.SetActive(false);
			} else if (Name == "SlotsInfoDelete") Menu.Popup(Loc.L("UnlockSure"),DeleteSlot);
			else if (Name == "SlotsInfoPlay") {
				// Each SlotsInfo action stores the name typed in TrackReportInput before it acts,
				// so the name is kept however the player leaves the info view.
				Saver.Set("TrackName" + VisibleSlot,TrackReportInput.text);
				Saver.Save();
				SlotsMenu.SetActive(false);
				ActiveTrackData = Saver.Get("TrackData" + VisibleSlot);
				StartCoroutine(Menu.LoadGame(-2));
			} else if (Name == "SlotsInfoEdit") {
				Saver.Set("TrackName" + VisibleSlot,TrackReportInput.text);
				Saver.Save();
				ShowBuildTrack(VisibleSlot);
				TickerMenu.SetActive(false);
				SlotsMenu.SetActive(false);
			}
			else if (Name == "SlotsInfoUpload") {
				Saver.Set("TrackName" + VisibleSlot,TrackReportInput.text);
				Saver.Save();
				// Upload needs the slot's TrackCleared flag. Without it only a popup is shown.
				if (Saver.GetBoolean("TrackCleared" + VisibleSlot)) StartCoroutine(TrackPushToCloud());
				else Menu.Popup(Loc.L("You must play and beat your track in order to upload"));
			}
			else if (Name == "SlotsInfoBack") {
				Saver.Set("TrackName" + VisibleSlot,TrackReportInput.text);
				Saver.Save();
				ShowSlots();
			}
		} else if (Menu.Begins("Track")) {
			if (Name == "TrackFlashingConfirm") {
				Tutorial(0);
				StopFlashingPiece();
			} else if (Name == "TrackFlashingDelete") {
				for (int i = 0; i < BuildTrackCreatedObjects.Count; i++) {
					// The piece to delete is the created object that is the current
					// FlashingHolder. The loop breaks after RemoveAt because the indices after i
					// have shifted.
					if (FlashingMeshes != null && FlashingMeshes[0] && BuildTrackCreatedObjects[i].Obj == FlashingHolder.gameObject) {
						Destroy(BuildTrackCreatedObjects[i].Obj);
						BuildTrackCreatedObjects.RemoveAt(i);
						StopFlashingPiece();
						TrackObject.interactable = true;
						break;
					}
				}
			} else if (Name == "TrackObject") ShowTrackObjects();
			else if (Name == "TrackObjectsBack") TrackObjectsMenu.SetActive(false);
			else if (Name == "TrackBack") {
				var Start = new Vector2();
				var End = new Vector2();
				for (int i = 0; i < BuildTrackCreatedObjects.Count; i++) {
					// If several objects sit on one layer, the last one found wins. A missing
					// start or end stays at the zero vector.
					if (BuildTrackCreatedObjects[i].Obj.layer == 12) Start = new Vector2(BuildTrackCreatedObjects[i].Obj.transform.position.x,BuildTrackCreatedObjects[i].Obj.transform.position.y);
					else if (BuildTrackCreatedObjects[i].Obj.layer == 13) End = new Vector2(BuildTrackCreatedObjects[i].Obj.transform.position.x,BuildTrackCreatedObjects[i].Obj.transform.position.y);
				}
				// The start and end must be at least 5 units apart. For example, (0,0) and (3,4)
				// gives exactly 5 and saves; (0,0) and (3,3) gives about 4.24 and shows the popup.
				// With neither present, the distance is 0.
				if (Vector2.Distance(Start,End) >= 5) {
					SaveTrackData();
					ExitTrackBuild();
					ShowSlots();
					ShowSlotsInfo();
				} else Menu.Popup("Start and end positions are too close together");
			} else if (Menu.Begins("TrackObjectsTab")) ShowTrackObjects();
		} else if (Menu.Begins("Draw")) {
			if (Name == "DrawBack") {
				BuildMenu.SetActive(true);
				TickerMenu.SetActive(true);
			}
		} else if (Menu.Begins("Character")) {
			if (Name == "CharacterBack") {
				ReturnToMain();
				CharacterMenu.SetActive(false);
			} else if (Name == "CharacterUnlock") {
				// EnoughGold decides whether the purchase goes ahead. On success the unlock is
				// stored under C plus the character index, and the character view is refreshed.
				if (EnoughGold(CharacterCosts[VisibleCharacter])) {
					Saver.Set("C" + VisibleCharacter,true);
					Saver.Save();
					ShowCharacter(VisibleCharacter);
				}
			} else if (Menu.Begins("CharacterButton")) ShowCharacter(Menu.Trim());
		} else if (Menu.Begins("Shop")) {
			if (Name == "ShopVideo") {
			} else if (Name == "ShopDoubler") Menu.Purchase("doubler");
			else if (Menu.Begins("ShopIAP")) Menu.Purchase("diamonds" + Menu.Trim());
			else if (Name == "ShopRestore") Menu.Restore();
			else if (Name == "ShopBack") {
				ShopMenu.SetActive(false);
				ReturnToMain();
			}
		} else if (Menu.Begins("InGame")) {
			if (Name == "InGamePause") {
				PauseMenu.SetActive(true);
				// A timeScale of 0 freezes time-scaled updates while paused; the Pause branch
				// below restores it.
				Time.timeScale = 0;
			}
		} else if (Menu.Begins("Pause")) {
			// This runs for any Pause-prefixed button before the name check, so Resume, Restart
			// and Quit all unfreeze time.
			Time.timeScale = 1;
			if (Name == "PauseResume") PauseMenu.SetActive(false);
			else if (Name == "PauseRestart") {
				TrackRestart = true;
				StartCoroutine(Menu.LoadGame(Menus.GameMode));
			} else if (Name == "PauseQuit") {
				PauseMenu.SetActive(false);
				StartCoroutine(Menu.LoadGame(0));
			}
		} else if (Menu.Begins("Profile")) {
			if (Name == "ProfileBack") ProfileMenu.SetActive(false);
			else if (Name == "ProfileLeaderboards") Menu.ShowLeaderboards();
			else if (Name == "ProfileAchievements") Menu.ShowAchievements();
			else if (Name == "ProfileMusic") Saver.Set("MuteMusic",!Saver.GetBoolean("MuteMusic"));
			else if (Name == "ProfileSound") Saver.Set("MuteSound",!Saver.GetBoolean("MuteSound"));
			else if (Name == "ProfileName") Menu.Login();
			else if (Name == "ProfileHelp") Application.OpenURL("http://evbebex.example/" + App.EvbebexURL + "/support/");
			else if (Name == "ProfileMoreFootballShowdown2015") Menu.MoreLink("More0");
			else if (Name == "ProfileMoreBasketballShowdown2015") Menu.MoreLink("More1");
			else if (Name == "ProfileMoreSoccerShowdown2015") Menu.MoreLink("More2");
			else if (Name == "ProfileMoreShootingShowdown2") Menu.MoreLink("More3");
			else if (Name == "ProfileMoreCivCrafter") Menu.MoreLink("More4");
			else if (Name == "ProfileMoreCivMiner") Menu.MoreLink("More5");
			else if (Name == "ProfileMoreGuncrafter") Menu.MoreLink("More6");
			else if (Name == "ProfileMoreMonsterCrafter") Menu.MoreLink("More7");
			else if (Name == "ProfileMoreFootballClicker") Menu.MoreLink("More8");
			else if (Name == "ProfileMoreSoccerClicker") Menu.MoreLink("More9");
			else if (Name == "ProfileMoreBasketballClicker") Menu.MoreLink("More10");
		}
	}

	public IEnumerator FlashPiece (GameObject Obj)
	{
		Tutorial(2);
		TrackFlashingPanel.SetActive(true);
		TrackUnselectedPanel.SetActive(false);
		FlashingHolder = Obj;
		// A piece on layer 12 or 13 (the layers TrackBack reads as start and end) cannot be
		// deleted, and only its own renderer blinks.
		if (Obj.layer == 12 || Obj.layer == 13) {
			TrackDelete.interactable = false;
			FlashingMeshes = new MeshRenderer[1];
			FlashingMeshes[0] = Obj.GetComponent<MeshRenderer>();
		} else {
			TrackDelete.interactable = true;
			// For other pieces, the first child without a Collider is taken as the visible part.
			// Its renderer and those of its direct children are flashed together.
			foreach (Transform Child in Obj.transform) {
				if (!Child.GetComponent<Collider>()) {
					FlashingMeshes = new MeshRenderer[Child.childCount + 1];
					FlashingMeshes[0] = Child.gameObject.GetComponent<MeshRenderer>();
					for (int i = 0; i < Child.transform.childCount; i++) FlashingMeshes[i + 1] = Child.GetChild(i).gameObject.GetComponent<MeshRenderer>();
					break;
				}
			}
		}
		TrackObjectDelete.interactable = true;
		TrackObjectRotate.interactable = true;
		// Each cycle hides the meshes for 0.1 s and shows them for 0.2 s. The loop ends once
		// FlashingMeshes is null or its first renderer has been destroyed, which a destroyed Unity
		// object reports as false.
		while (FlashingMeshes != null && FlashingMeshes[0]) {
			for (int i = 0; i < FlashingMeshes.Length; i++) FlashingMeshes[i].enabled = false;
			yield return new WaitForSeconds(0.1f);
			// This is checked again after the wait, so renderers of a piece deleted mid-blink are
			// not touched.
			if (FlashingMeshes == null || !FlashingMeshes[0]) break;
			for (int i = 0; i < FlashingMeshes.Length; i++) FlashingMeshes[i].enabled = true;
			yield return new WaitForSeconds(0.2f);
		}
	}

	public IEnumerator CrewTickLoop ()
	{
		// The loop never exits by itself. It ends only when the coroutine is stopped or when Unity
		// stops it because this object is deactivated or destroyed.
		while (true) {
			CrewTick();
			yield return new WaitForSeconds(1);
		}
	}
}
