/*
 * Coroutines that post to the crew server and grant one-time store rewards. Chat and motto submits
 * sign their WWWForm fields with nested hashes under scra, and a chat reply supplies the next
 * saved Secret that later chat signatures hash in. ShowBoardsSubmit redraws cached boards or
 * fetches and merges fresh crew lists for ShowBoards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

public partial class Game : MonoBehaviour {

	/// <summary>
	/// Shows the loading wheel and stops the chat refresh, by its string name, so it cannot run
	/// while this send is in flight.
	/// </summary>
	public IEnumerator CrewChatSubmit() {
		CrewLoadingWheel.SetActive(true);
		CrewChatMenu.SetActive(false);
		CrewInMenu.SetActive(false);
		StopCoroutine("ChatRefresh");
		WWWForm form = new WWWForm();
		form.AddField("DeviceID",
		              Settings.DeviceID);
		form.AddField("CrewID",
		              Saver.GetInt("CrewID").ToString());
		form.AddField("PlayerName",
		              Menus.NEscapeURL(Menus.PlayerName));
		form.AddField("Message",
		              Menus.NEscapeURL(CrewChatInput.text));
		form.AddField("Secret",
		              Saver.Get("Secret"));
		form.AddField("LastMID",
		              CrewChatLastMessageID.ToString());
		// The hash covers the escaped name and message exactly as sent, plus device id, secret and
		// crew id; changing a salt or the concatenation order changes the signature.
		string signature = Menus.Hash(
			Menus.Hash(Settings.DeviceID + "SALT_1" +
			           Menus.NEscapeURL(Menus.PlayerName)) +
			"SALT_2" +
			Menus.Hash(Saver.Get("Secret") + "SALT_3" +
			           Menus.NEscapeURL(CrewChatInput.text) +
			           "SALT_4" + Saver.GetInt("CrewID")));
		form.AddField("scra", signature);
		WWW request = new WWW(
			"https://evbebex.com/System/" + App.SystemName +
			"/SendMessage.php",
			form);
		yield return request;
		if (String.IsNullOrEmpty(request.error)) {
			// Success is "1:id:messages:secret"; a "-1:secret" reply still carries a fresh secret,
			// so it is saved although the send failed.
			string[] parts = Regex.Split(request.text, ":");
			int messageID = 0;
			if (parts.Length == 4 &&
			    parts[0] == "1" &&
			    Int32.TryParse(parts[1],
			                   out messageID)) {
				CrewChatLastMessageID = messageID;
				CrewShowMessages(parts[2]);
				CrewChatInput.text = string.Empty;
				Saver.Set("Secret", parts[3]);
				Saver.Save();
			} else if (parts.Length == 2 &&
			           parts[0] == "-1") {
				Menu.Popup(Loc.L("Error") + " 481");
				Saver.Set("Secret", parts[1]);
				Saver.Save();
			} else {
				Menu.Popup(Loc.L("Error") + " 482");
			}
		} else {
			Menu.Popup(Loc.L("Error") + " 483");
		}
		// Every outcome, network errors included, restores the chat menus and hides the wheel.
		CrewChatMenu.SetActive(true);
		CrewInMenu.SetActive(true);
		CrewLoadingWheel.SetActive(false);
	}

	public IEnumerator ShowBoardsSubmit(int List) {
		CrewLoadingWheel.SetActive(true);
		CrewInMenu.SetActive(false);
		CrewBoardsMenu.SetActive(false);
		CrewChatMenu.SetActive(false);
		// A normalizedPosition y of 1 is the top of a Unity ScrollRect.
		if (CrewBoardsScroll) {
			float top = 1.0f;
			Vector2 scrollPosition = CrewBoardsScroll.normalizedPosition;
			scrollPosition.y = top;
			CrewBoardsScroll.normalizedPosition = scrollPosition;
		}
		BoardToShow = List;
		int i;
		// List 0 asks for ten rows with reward headers, any other value fifteen without them; a
		// fetch happens only once the counter reaches 60, which resets it, otherwise the stored
		// message and rank are redrawn.
		if (List == 0) {
			CrewBoardsRowsRequested = 10;
			i = 0;
			while (i < CrewBoardsRewardHeaders.Length) {
				CrewBoardsRewardHeaders[i].SetActive(true);
				i++;
			}
			if (LastConquestBoardUpdate >= 60) {
				LastConquestBoardUpdate = 0;
			} else {
				ShowBoards(LastConquestMessage,
				           LastConquestRank);
				yield break;
			}
		} else {
			CrewBoardsRowsRequested = 15;
			i = 0;
			while (i < CrewBoardsRewardHeaders.Length) {
				CrewBoardsRewardHeaders[i].SetActive(false);
				i++;
			}
			if (LastCareerBoardUpdate >= 60) {
				LastCareerBoardUpdate = 0;
			} else {
				ShowBoards(LastCareerMessage,
				           LastCareerRank);
				yield break;
			}
		}
		print(Menus.PlayerName);
		WWWForm form = new WWWForm();
		form.AddField("DeviceID",
		              Settings.DeviceID);
		form.AddField("IsCareer", List);
		form.AddField("Num",
		              CrewBoardsRowsRequested.ToString());
		WWW request = new WWW(
			"https://evbebex.com/System/" + App.SystemName +
			"/CrewBoards.php",
			form);
		yield return request;
		if (String.IsNullOrEmpty(request.error)) {
			if (CrewDebug) {
				print(request.text);
			}
			string[] parts = Regex.Split(request.text,
			                             "`");
			// The condition parses both lists, leaving ParsedUnfilledCrew holding the second, so
			// the first is parsed again before copying; the third part is parsed as the rank
			// argument.
			if (parts.Length == 5 &&
			    ParseUnfilled(parts[0]) &&
			    ParseUnfilled(parts[1])) {
				List<Crew> crews = new List<Crew>();
				ParseUnfilled(parts[0]);
				i = 0;
				while (i <
				       ParsedUnfilledCrew.Count) {
					crews.Add(ParsedUnfilledCrew[i]);
					i++;
				}
				// Example: first list A, B and second list X, Y, Z give A, B, Y, X, Z.
				ParseUnfilled(parts[1]);
				i = 0;
				while (i <
				       ParsedUnfilledCrew.Count) {
					// The second list is appended with its first two entries swapped, when it has two.
					if (i == 0 && ParsedUnfilledCrew.Count > 1) {
						crews.Add(ParsedUnfilledCrew[1]);
					} else if (i ==
					           1) {
						crews.Add(ParsedUnfilledCrew[0]);
					} else {
						crews.Add(ParsedUnfilledCrew[i]);
					}
					i++;
				}
				ShowBoards(crews,
				           int.Parse(parts[2]));
			} else {
				CrewFormatError("7");
			}
		} else {
			CrewConnectionError();
		}
	}

	/// <summary>
	/// Privacy is 1 when the toggle is on; YourCrew.IsPrivate changes before any reply arrives.
	/// </summary>
	public IEnumerator CrewMottoSubmitStart() {
		WWWForm form = new WWWForm();
		int privacy = 0;
		if (CrewMottoPrivacy.isOn) {
			privacy = 1;
		}
		string motto = Menus.NEscapeURL(CrewMottoSubmitBox.text);
		string signature = Menus.Hash(
			Menus.Hash("SALT_5" + Settings.DeviceID +
			           "SALT_6") +
			"SALT_7" + Menus.Hash(motto + "SALT_8" + privacy.ToString()));
		form.AddField("DeviceID",
		              Settings.DeviceID);
		form.AddField("CrewID",
		              Saver.GetInt("CrewID").ToString());
		form.AddField("CrewPrivacy", privacy.ToString());
		form.AddField("CrewMotto", motto);
		form.AddField("scra", signature);
		YourCrew.IsPrivate = CrewMottoPrivacy.isOn;
		WWW request = new WWW(
			"https://evbebex.com/System/" + App.SystemName +
			"/CrewMottoP.php",
			form);
		yield return request;
		if (CrewDebug) {
			print(request.text);
		}
		// The menu closes and the local motto updates whatever the reply says.
		CrewMottoMenu.SetActive(false);
		YourCrew.Motto = CrewMottoSubmitBox.text;
		CrewMineShowMotto();
	}

	/// <summary>
	/// The flag and HasRated2 are set first so repeat taps are ignored; the row hides one frame
	/// later.
	/// </summary>
	public IEnumerator StoreEasterRateOverlay() {
		if (!StoreRatePressedYet) {
			StoreRatePressedYet = true;
			Saver.Set("HasRated2", true);
			Saver.Save();
			Menu.Rate();
			yield return null;
			StoreRowRate.SetActive(false);
		}
	}

	/// <summary>
	/// Grants 20 currency once, then swaps the Facebook row for the Twitter row a frame later.
	/// </summary>
	public IEnumerator StoreEasterFacebookOverlay() {
		if (!StoreFacebookPressedYet) {
			StoreFacebookPressedYet = true;
			Saver.Set("FacebookFollow", true);
			Saver.Save();
			AddCurrency(20);
			Application.OpenURL(
				"https://facebook.com/evbebex");
			yield return null;
			StoreRowFacebook.SetActive(false);
			StoreRowTwitter.SetActive(true);
		}
	}

	/// <summary>
	/// Same pattern: one 20-currency grant, flag saved first.
	/// </summary>
	public IEnumerator StoreEasterTwitterOverlay() {
		if (!StoreTwitterPressedYet) {
			StoreTwitterPressedYet = true;
			Saver.Set("TwitterFollow", true);
			Saver.Save();
			AddCurrency(20);
			Application.OpenURL(
				"https://twitter.com/evbebex");
			yield return null;
			StoreRowTwitter.SetActive(false);
		}
	}
}
