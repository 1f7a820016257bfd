/*
 * Coroutines on the partial Game class run the clan screen's server requests: listing open clans,
 * searching by invite code, joining, creating, leaving, kicking a member and reading chat. Each
 * request coroutine posts a WWWForm to a PHP endpoint under the current App.SystemName, yields
 * until the WWW finishes, then branches on the reply text. A parsed success goes to
 * ListJoinableCrews or InCrew, known codes raise popups, unparseable replies reach CrewFormatError
 * with a distinct tag, and transport errors reach CrewConnectionError. ScrollCrewTops animates
 * overlong clan titles separately, and ChatRefresh re-enters CheckChat after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using System.Text.RegularExpressions;
using Vectrosity;

public partial class Game : MonoBehaviour {

	/// <summary>
	/// Requests up to NumberOfJoinableCrews open clans. An empty reply means none exist, so the
	/// search controls are disabled, the input is cleared and the out-of-clan menu comes back
	/// instead of a list; any other reply must pass ParseUnfilled, which fills ParsedUnfilledCrew,
	/// or the tag "0" format error is shown.
	/// </summary>
	IEnumerator CrewUnfilled() {
		WWWForm form = new WWWForm();
		form.AddField("Num", NumberOfJoinableCrews.ToString());
		WWW www = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewUnfilled.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			if (CrewDebug) print("CrewUnfilled(): " + www.text);
			if (www.text == string.Empty) {
				Game.Menu.Popup("No available clans. Create your own!");
				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text = string.Empty;
				CrewLoadingWheel.SetActive(false);
				CrewOutMenu.SetActive(true);
			} else if (ParseUnfilled(www.text)) {
				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text = string.Empty;
				// The search path below passes true here instead of false.
				ListJoinableCrews(ParsedUnfilledCrew, false);
			} else {
				CrewFormatError("0");
			}
		} else {
			CrewConnectionError();
		}
	}

	/// <summary>
	/// Sends whatever is typed in CrewSearchInput as the invite code. Reply "0" means no match, and
	/// any other reply must parse through ParseUnfilled or report format error "2".
	/// </summary>
	IEnumerator SearchCrew() {
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);
		CrewSearchButton.interactable = false;
		string inviteCode = CrewSearchInput.text;
		if (CrewDebug) print("SearchCrew(): " + inviteCode);
		WWWForm form = new WWWForm();
		form.AddField("InviteCode", inviteCode);
		WWW www = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewSearch.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			if (www.text == "0") {
				Game.Menu.Popup(Loc.L("NoCode"));
				CrewSearchButton.interactable = false;
				// ParseUnfilled is not called on this branch, so the list is rebuilt from
				// UnfilledCrews rather than ParsedUnfilledCrew.
				ListJoinableCrews(UnfilledCrews, false);
			} else if (ParseUnfilled(www.text)) {
				CrewSearchButton.interactable = false;
				ListJoinableCrews(ParsedUnfilledCrew, true);
			} else {
				CrewFormatError("2");
			}
		} else {
			CrewConnectionError();
		}
	}

	/// <summary>
	/// Waits one frame before reading any sizeDelta values, then chooses per title either a
	/// centered static layout or a two-copy marquee.
	/// </summary>
	IEnumerator ScrollCrewTops() {
		yield return null;
		RectTransform[] tops = new RectTransform[JoinCrewTops.Length];
		RectTransform[] tops2 = new RectTransform[JoinCrewTops.Length];
		bool[] scrolling = new bool[JoinCrewTops.Length];
		// Only the first ListedCrews.Count slots are filled; the rest stay null with scrolling
		// false, which is what lets the loop below skip them.
		for (int i = 0; i < tops.Length && i < ListedCrews.Count; i++) {
			tops[i] = JoinCrewTops[i].gameObject.GetComponent<RectTransform>();
			tops2[i] = JoinCrewTops2[i].gameObject.GetComponent<RectTransform>();
			// Example: a combined row width of 500 gives a fit limit of 430, so a 400-wide title
			// is centered at x = 500/2 - 400/2 = 50, while a 450-wide title scrolls.
			float rowWidth = CrewJoinRow.GetComponent<RectTransform>().sizeDelta.x + CrewJoinPurchaseCenter.sizeDelta.x + CrewJoinPurchaseCenterMessageMask.sizeDelta.x;
			Vector2 pos;
			if (tops[i].sizeDelta.x < rowWidth - 70) {
				// Fits in the row: center the first title and park the second one off screen
				scrolling[i] = false;
				pos = tops[i].anchoredPosition;
				pos.x = rowWidth / 2 - tops[i].sizeDelta.x / 2;
				tops[i].anchoredPosition = pos;
				pos = tops2[i].anchoredPosition;
				pos.x = 9999;
				tops2[i].anchoredPosition = pos;
			} else {
				// The first copy starts at x = 100 and the second follows one title width plus a
				// 60 gap later; for a 450-wide title the second starts at 610.
				scrolling[i] = true;
				pos = tops[i].anchoredPosition;
				pos.x = 100;
				tops[i].anchoredPosition = pos;
				float nextX = tops[i].anchoredPosition.x + tops[i].sizeDelta.x + 60;
				pos = tops2[i].anchoredPosition;
				pos.x = nextX;
				tops2[i].anchoredPosition = pos;
			}
		}
		// Never exits by itself and keeps running until the coroutine is stopped or its object is
		// disabled.
		while (true) {
			for (int i = 0; i < tops.Length; i++) {
				if (!scrolling[i]) continue;
				Vector2 pos;
				// Both copies move left at 50 units per second, multiplied by the canvas scale
				// factor.
				float newX = tops[i].anchoredPosition.x - 50 * Time.deltaTime * TheCanvas.scaleFactor;
				pos = tops[i].anchoredPosition;
				pos.x = newX;
				tops[i].anchoredPosition = pos;
				newX = tops2[i].anchoredPosition.x - 50 * Time.deltaTime * TheCanvas.scaleFactor;
				pos = tops2[i].anchoredPosition;
				pos.x = newX;
				tops2[i].anchoredPosition = pos;
				// A copy that has fully left the row's left edge jumps to whichever is further
				// right: the row's right edge or 60 past the other copy's trailing end. This keeps
				// the two copies alternating without overlap.
				if (tops[i].anchoredPosition.x < -tops[i].sizeDelta.x) {
					newX = Mathf.Max(CrewJoinRow.GetComponent<RectTransform>().sizeDelta.x + CrewJoinPurchaseCenter.sizeDelta.x + CrewJoinPurchaseCenterMessageMask.sizeDelta.x, tops2[i].anchoredPosition.x + tops2[i].sizeDelta.x + 60);
					pos = tops[i].anchoredPosition;
					pos.x = newX;
					tops[i].anchoredPosition = pos;
				}
				if (tops2[i].anchoredPosition.x < -tops2[i].sizeDelta.x) {
					newX = Mathf.Max(CrewJoinRow.GetComponent<RectTransform>().sizeDelta.x + CrewJoinPurchaseCenter.sizeDelta.x + CrewJoinPurchaseCenterMessageMask.sizeDelta.x, tops[i].anchoredPosition.x + tops[i].sizeDelta.x + 60);
					pos = tops2[i].anchoredPosition;
					pos.x = newX;
					tops2[i].anchoredPosition = pos;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Posts the chosen clan's ID together with the text in the search box as the invite code.
	/// Reply "-1" is format error "3", and "-2" means the clan is full and restores the out-of-clan
	/// menu.
	/// </summary>
	IEnumerator JoinCrew(int Index) {
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);
		string crewID = ListedCrews[Index].ID.ToString();
		string playerName = Menus.NEscapeURL(Menus.PlayerName);
		string inviteCode = CrewSearchInput.text;
		if (CrewDebug) print("JoinCrew(): " + crewID);
		WWWForm form = new WWWForm();
		form.AddField("DeviceID", Settings.DeviceID);
		form.AddField("PlayerName", playerName);
		form.AddField("CivName", "asdf");
		form.AddField("CrewID", crewID);
		form.AddField("InviteCode", inviteCode);
		WWW www = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewJoin.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			if (CrewDebug) print(www.text);
			string[] parts = Regex.Split(www.text, ":");
			if (www.text == "-1") {
				CrewFormatError("3");
			} else if (www.text == "-2") {
				Game.Menu.Popup("This clan is full");
				CrewLoadingWheel.SetActive(false);
				CrewOutMenu.SetActive(true);
			} else if (parts.Length > 1 && parts[0] == "1" && ParseYourCrew(parts[1])) {
				InCrew();
			} else {
				CrewFormatError("4");
			}
		} else {
			CrewConnectionError();
		}
	}

	/// <summary>
	/// Sets NeedToSubtractCost before anything is sent, and leaves it set whatever the request
	/// returns. Name, tag and motto go through Menus.NEscapeURL, and the privacy toggle is sent as
	/// 1 when on and 0 when off.
	/// </summary>
	IEnumerator CreateCrew() {
		NeedToSubtractCost = true;
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);
		string playerName = Menus.NEscapeURL(Menus.PlayerName);
		int privacy = 0;
		if (CrewCreatePrivacy.isOn) privacy = 1;
		WWWForm form = new WWWForm();
		form.AddField("DeviceID", Settings.DeviceID);
		form.AddField("PlayerName", playerName);
		form.AddField("CrewName", Menus.NEscapeURL(CrewCreateName.text));
		form.AddField("CivName", "asdf");
		form.AddField("CrewTag", Menus.NEscapeURL(CrewCreateTag.text));
		form.AddField("CrewIcon", CrewCreateIconIndex.ToString());
		form.AddField("CrewMotto", Menus.NEscapeURL(CrewCreateMotto.text));
		form.AddField("CrewPrivacy", privacy.ToString());
		WWW www = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewCreate.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			string[] parts = Regex.Split(www.text, ":");
			if (parts.Length > 1 && parts[0] == "1" && ParseYourCrew(parts[1])) {
				InCrew();
			} else {
				CrewFormatError("5");
			}
		} else {
			CrewConnectionError();
		}
	}

	/// <summary>
	/// The scra field is a hash of the device ID joined to a fixed string. Only a transport error
	/// skips the local reset.
	/// </summary>
	IEnumerator CrewLeave() {
		if (CrewDebug) print("CrewLeave()");
		CrewLoadingWheel.SetActive(true);
		CrewInMenu.SetActive(false);
		WWWForm form = new WWWForm();
		form.AddField("DeviceID", Settings.DeviceID);
		string check = Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_A");
		form.AddField("scra", check);
		WWW www = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewLeave.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			CrewChatPlayers = null;
			CrewChatMessages = null;
			// With the ID reset, the next CheckChat sends LastMID as 0.
			CrewChatLastMessageID = 0;
			Saver.Set("WeeklyRewards", 0);
			Saver.Set("CrewID", 0);
			TickerWeekly.text = "0";
			Saver.Set("CrewMembers", 0);
			CrewMembers = 0;
			// The saved clan data is cleared and written with Saver.Save before CrewCheck starts,
			// so that coroutine sees the player as clanless.
			TimeSinceLastCrewButton = 60;
			Saver.Save();
			StartCoroutine(CrewCheck());
		} else {
			CrewConnectionError();
		}
	}

	/// <summary>
	/// Index refers to YourCrew.Members, and that member's ID is sent as KickNum. The scra check
	/// nests hashes of the device ID, the saved CrewID and the member ID offset by 3002.
	/// </summary>
	IEnumerator KickCrew(int Index) {
		if (CrewDebug) print("KickCrew: " + Index);
		WWWForm form = new WWWForm();
		form.AddField("DeviceID", Settings.DeviceID);
		form.AddField("CrewID", Saver.GetInt("CrewID"));
		form.AddField("KickNum", YourCrew.Members[Index].ID);
		string check = Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_B" + Saver.GetInt("CrewID")) + "SALT_PLACEHOLDER_C" + Menus.Hash("SALT_PLACEHOLDER_D" + (YourCrew.Members[Index].ID + 3002)));
		form.AddField("scra", check);
		WWW www = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewKick.php", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) {
			if (CrewDebug) print(www.text);
			if (www.text == "-1") {
				Game.Menu.Popup("You are not the lord of this clan.");
			} else if (www.text == "-2") {
				Game.Menu.Popup("Could not find player with that name in your clan.");
			} else if (ParseYourCrew(www.text)) {
				InCrew();
			} else {
				CrewFormatError("6");
			}
		} else {
			CrewConnectionError();
		}
		// Runs after every branch, including errors, so the kick menu always closes.
		CrewKickMenu.SetActive(false);
	}

	/// <summary>
	/// Shows the chat menu and stops any pending ChatRefresh so two are never queued. A fetch
	/// happens only when LastCrewChatUpdate is above 30; otherwise ChatRefresh is scheduled
	/// instead.
	/// </summary>
	IEnumerator CheckChat() {
		CrewBoardsMenu.SetActive(false);
		CrewChatMenu.SetActive(true);
		// Stopping by name only affects instances started by name, which matches the string call
		// further down.
		StopCoroutine("ChatRefresh");
		if (LastCrewChatUpdate > 30) {
			LastCrewChatUpdate = 0;
			CrewLoadingWheel.SetActive(true);
			if (CrewChatPlayers == null) {
				CrewChatPlayers = new List<string>();
				CrewChatMessages = new List<string>();
			}
			if (CrewDebug) print("CheckChat()");
			WWWForm form = new WWWForm();
			form.AddField("DeviceID", Settings.DeviceID);
			form.AddField("CrewID", Saver.GetInt("CrewID").ToString());
			form.AddField("LastMID", CrewChatLastMessageID.ToString());
			string check = Menus.Hash(Menus.Hash(Settings.DeviceID + "SALT_PLACEHOLDER_E") + "SALT_PLACEHOLDER_F" + Saver.GetInt("CrewID"));
			form.AddField("scra", check);
			WWW www = new WWW("https://evbebex.com/System/" + App.SystemName + "/GetMessages.php", form);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				if (CrewDebug) print(www.text);
				if (CrewChatMessageObjects == null) CrewChatMessageObjects = new List<Text>();
				string[] parts = Regex.Split(www.text, ":");
				int lastID = 0;
				if (www.text == "XXX") {
					Game.Menu.Popup("Chat is currently overloaded. Please try again in an hour. Thank you!");
				} else if (parts.Length == 4 && parts[0] == "1" && int.TryParse(parts[1], out lastID)) {
					CrewChatLastMessageID = lastID;
					CrewShowMessages(parts[2]);
					Saver.Set("Secret", parts[3]);
					Saver.Save();
				} else if (parts.Length == 2 && parts[0] == "-1") {
					Game.Menu.Popup(Loc.L("Error") + " 485");
					Saver.Set("Secret", parts[1]);
					Saver.Save();
				} else {
					Game.Menu.Popup(Loc.L("Error") + " 486");
				}
			} else {
				Game.Menu.Popup(Loc.L("Error") + " 487");
			}
		} else {
			StartCoroutine("ChatRefresh");
		}
		// Reached on every path, so the in-clan menu returns and the wheel hides even when no
		// fetch was made.
		CrewInMenu.SetActive(true);
		CrewLoadingWheel.SetActive(false);
	}

	/// <summary>
	/// Checks once, after a single frame, that the chat menu is visible, then waits 20 seconds.
	/// Setting LastCrewChatUpdate to 9999 forces the next CheckChat past its above-30 check so it
	/// fetches.
	/// </summary>
	IEnumerator ChatRefresh() {
		yield return null;
		if (CrewChatMenu.activeInHierarchy) {
			yield return new WaitForSeconds(20);
			LastCrewChatUpdate = 9999;
			StartCoroutine(CheckChat());
		}
	}
}
