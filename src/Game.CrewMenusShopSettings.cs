/*
 * Drives the crew, shop and settings screens of the game's main component. ShowBoards fills a
 * fixed set of leaderboard rows that AddCrewMenus first finds or clones and caches into arrays.
 * The crew-creation form unlocks in stages: InputFieldChanged sends edits to CrewCheckName or
 * CrewCheckTag, which set the approval flags, then call CrewCheckBadge and then CrewCheckCreate.
 * CrewTick advances per-call counters and the conquest countdown, and re-checks the create button.
 * The shop, settings and tuning methods read and write saved flags through Saver and show them on
 * the current UI objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 618

[System.Serializable]
public partial class Game: MonoBehaviour
{
	/// <summary>
	/// Crews holds the top entries followed by three entries around your crew, and BoardToShow
	/// picks weekly (0) or career. Example with 18 rows and 13 crews: rows 0-9 show crews 0-9
	/// ranked 1-10, rows 10-14 are hidden, and rows 15-17 show crews 10-12 numbered YourCrewRank-1,
	/// YourCrewRank and YourCrewRank+1.
	/// </summary>
	public virtual void ShowBoards(List<Crew> Crews, int YourCrewRank)
	{
		CrewLoadingWheel.SetActive(false);
		CrewInMenu.SetActive(true);
		CrewBoardsMenu.SetActive(true);
		CrewBoardsWeeklyBanner.SetActive(false);
		CrewBoardsCareerBanner.SetActive(false);
		CrewChatMenu.SetActive(false);
		if(BoardToShow == 0)
		{
			// Keeps the last weekly list and rank so the board can be shown again without a new
			// request.
			LastConquestMessage = Crews;
			LastConquestRank = YourCrewRank;
			CrewBoardsWeeklyBanner.SetActive(true);
			CrewUpdateConquestSecondsRemaining();
			// The weekly prize figures are fixed here, not read from the tuning values.
			CrewBoardsWeeklyPrizeAmounts[0].text = Convert.ToString(50);
			CrewBoardsWeeklyPrizeAmounts[1].text = Convert.ToString(30);
			CrewBoardsWeeklyPrizeAmounts[2].text = Convert.ToString(20);
			CrewBoardsWeeklyPrizeAmounts[3].text = Convert.ToString(10);
			CrewBoardsConquestEnds.gameObject.SetActive(true);
		}
		else
		{
			LastCareerMessage = Crews;
			LastCareerRank = YourCrewRank;
			CrewBoardsCareerBanner.SetActive(true);
			CrewBoardsConquestEnds.gameObject.SetActive(false);
		}
		print(Crews.Count);
		print(CrewBoardsRowsRequested);
		for(int i = 0; i < CrewBoardsRows.Length; i++)
		{
			CrewBoardsRows[i].SetActive(true);
			int CrewIndex = 0;
			// Top rows take list order, so their rank is simply the index plus one. With 21 or
			// more crews, every row falls into this branch and the three nearby rows never appear.
			if(i < Crews.Count - 3)
			{
				CrewIndex = i;
				CrewBoardsNumbers[i].text = Convert.ToString(i + 1);
			}
			else if(i == CrewBoardsRows.Length - 1)
			{
				CrewIndex = Crews.Count - 1;
				CrewBoardsNumbers[i].text = Convert.ToString(YourCrewRank + 1);
			}
			else if(i == CrewBoardsRows.Length - 2)
			{
				CrewIndex = Crews.Count - 2;
				CrewBoardsNumbers[i].text = Convert.ToString(YourCrewRank);
			}
			else if(i == CrewBoardsRows.Length - 3)
			{
				CrewIndex = Crews.Count - 3;
				CrewBoardsNumbers[i].text = Convert.ToString(YourCrewRank - 1);
			}
			else
			{
				CrewBoardsRows[i].SetActive(false);
				continue;
			}
			// A crew with an empty name blanks its row rather than showing empty text.
			if(String.IsNullOrEmpty(Crews[CrewIndex].Name)) CrewBoardsRows[i].SetActive(false);
			else
			{
				CrewBoardsNames[i].text = Crews[CrewIndex].Name;
				if(BoardToShow == 0)
				{
					CrewBoardsValueBoxes[i].sprite = CrewBoardsWeeklyBox;
					CrewBoardsValues[i].text = Convert.ToString(Crews[CrewIndex].Weekly);
				}
				else
				{
					CrewBoardsValueBoxes[i].sprite = CrewBoardsCareerBox;
					CrewBoardsValues[i].text = Convert.ToString(Crews[CrewIndex].Career);
				}
				CrewBoardsTags[i].text = Crews[CrewIndex].Tag;
				// Icon is used directly as an index into CrewIcons, so it must lie within that
				// array.
				CrewBoardsIcons[i].sprite = CrewIcons[Crews[CrewIndex].Icon];
			}
		}
	}
	public virtual void CrewUpdateConquestSecondsRemaining()
	{
		// Splits the remaining seconds into days, hours, minutes and seconds. Example: 93784 gives
		// 1 day, a remainder of 7384 gives 2 hours, a remainder of 184 gives 3 minutes, and 4
		// seconds are left.
		int Days = Convert.ToInt32(Mathf.Floor(ConquestSecondsRemaining / 24 / 60 / 60));
		int Hours = Convert.ToInt32(Mathf.Floor((ConquestSecondsRemaining % 86400) / 60 / 60));
		int Minutes = Convert.ToInt32(Mathf.Floor(((ConquestSecondsRemaining % 86400) % 3600) / 60));
		int Seconds = Convert.ToInt32(((ConquestSecondsRemaining % 86400) % 3600) % 60);
		// The unit letters use rich-text size tags at 70% of the label's font size, rounded up: a
		// 40-point label gives size 28.
		string SmallSize = Convert.ToString(Mathf.Ceil(CrewBoardsConquestEnds.fontSize * 0.7f));
		CrewBoardsConquestEnds.text = Convert.ToString(Days) + "<size=" + SmallSize + ">d</size> " + Convert.ToString(Hours) + "<size=" + SmallSize + ">h</size> " + Convert.ToString(Minutes) + "<size=" + SmallSize + ">m</size> " + Convert.ToString(Seconds) + "<size=" + SmallSize + ">s</size> ";
	}
	/// <summary>
	/// Returns the form to its first stage. Only the name field stays usable until CrewCheckName
	/// approves a name.
	/// </summary>
	public virtual void CrewCreateReset()
	{
		CrewNameApproved = false;
		CrewTagApproved = false;
		CrewCreateName.text = String.Empty;
		CrewCreateNameError.gameObject.SetActive(false);
		CrewCreateTag.interactable = false;
		CrewCreateTag.text = String.Empty;
		CrewCreateTagError.gameObject.SetActive(false);
		CrewCreatePrivacy.interactable = false;
		CrewCreateIcon.interactable = false;
		CrewCreateButton.interactable = false;
		CrewCreateMotto.interactable = false;
		CrewCreateIconTag.text = String.Empty;
	}
	public virtual void CrewCheckName()
	{
		// Runs the text through Menu.KeyboardLetNumSpace and then shortens double spaces. A lone
		// space is cleared so it cannot start the name.
		CrewCreateName.text = Menu.KeyboardLetNumSpace(CrewCreateName.text);
		CrewCreateName.text = CrewCreateName.text.Replace("  ", " ");
		if(CrewCreateName.text.Length == 1 && CrewCreateName.text == " ") CrewCreateName.text = String.Empty;
		// A name needs at least 4 characters. A failed check locks the tag field and the create
		// button but leaves CrewTagApproved as it was.
		if(CrewCreateName.text.Length < 4)
		{
			CrewNameApproved = false;
			CrewCreateNameError.gameObject.SetActive(true);
			CrewCreateTag.interactable = false;
			CrewCreateButton.interactable = false;
		}
		else
		{
			CrewNameApproved = true;
			CrewCreateNameError.gameObject.SetActive(false);
			CrewCreateTag.interactable = true;
		}
		CrewCheckBadge();
	}
	public virtual void CrewCheckTag()
	{
		CrewCreateTag.text = Menu.KeyboardLetNumSpace(CrewCreateTag.text);
		CrewCreateTag.text = CrewCreateTag.text.Replace("  ", " ");
		CrewCreateTag.text = CrewCreateTag.text.ToUpper();
		if(CrewCreateTag.text.Length == 1 && CrewCreateTag.text == " ") CrewCreateTag.text = String.Empty;
		// The length is checked before the tag is cut to 3 characters, so "ABCD" is approved and
		// then stored as "ABC".
		if(CrewCreateTag.text.Length < 3)
		{
			CrewTagApproved = false;
			CrewCreateButton.interactable = false;
			CrewCreateTagError.gameObject.SetActive(true);
		}
		else
		{
			CrewTagApproved = true;
			CrewCreateTagError.gameObject.SetActive(false);
		}
		if(CrewCreateTag.text.Length > 3) CrewCreateTag.text = CrewCreateTag.text.Substring(0, 3);
		// Mirrors the tag onto the badge preview so it updates while the player types.
		CrewCreateIconTag.text = CrewCreateTag.text;
		CrewCheckBadge();
	}
	public virtual void CrewCheckBadge()
	{
		// Privacy, icon and motto open only once both name and tag are approved.
		if(CrewNameApproved == true && CrewTagApproved == true)
		{
			CrewCreatePrivacy.interactable = true;
			CrewCreateIcon.interactable = true;
			CrewCreateMotto.interactable = true;
		}
		else
		{
			CrewCreatePrivacy.interactable = false;
			CrewCreateIcon.interactable = false;
			CrewCreateMotto.interactable = false;
		}
		CrewCheckCreate();
	}
	public virtual void CrewCheckCreate()
	{
		// Creating also needs saved Cash of at least CrewPietyRequirement. CrewTick calls this, so
		// the button follows cash changes made elsewhere.
		if(CrewNameApproved == true && CrewTagApproved == true && Saver.GetInt("Cash") >= CrewPietyRequirement) CrewCreateButton.interactable = true;
		else CrewCreateButton.interactable = false;
	}
	/// <summary>
	/// Each call counts as one second: it bumps the elapsed counters, lowers the conquest countdown
	/// without going below zero and redraws it.
	/// </summary>
	public virtual void CrewTick()
	{
		CrewCheckCreate();
		++TimeSinceLastCrewButton;
		++LastConquestBoardUpdate;
		++LastCareerBoardUpdate;
		++LastCrewChatUpdate;
		--ConquestSecondsRemaining;
		if(ConquestSecondsRemaining < 0) ConquestSecondsRemaining = 0;
		CrewUpdateConquestSecondsRemaining();
	}
	/// <summary>
	/// Stores the chosen index for creation, updates the preview and closes the picker. Buttons
	/// built in AddCrewMenus call this with their own index.
	/// </summary>
	public virtual void CrewChooseIconSelect(int IconIndex)
	{
		CrewCreateIconImage.sprite = CrewIcons[IconIndex];
		CrewChooseIconMenu.SetActive(false);
		CrewCreateIconIndex = IconIndex;
	}
	public virtual IEnumerator CrewMottoSubmitExecute()
	{
		WWWForm Form = new WWWForm();
		int Privacy;
		Privacy = 0;
		// The server receives privacy as 0 for public or 1 for private.
		if(CrewMottoPrivacy.isOn == true) Privacy = 1;
		string CrewMotto = Menus.NEscapeURL(CrewMottoSubmitBox.text);
		// The check value scra is built from nested Menus.Hash calls over the device ID and over
		// the escaped motto plus privacy flag.
		string scra = Menus.Hash((((Menus.Hash((("HASH_SALT_1" + Settings.DeviceID) + "HASH_SALT_2")) + "HASH_SALT_3") + Menus.Hash((CrewMotto + "HASH_SALT_4") + Privacy))));
		Form.AddField("DeviceID", Settings.DeviceID);
		Form.AddField("CrewID", Convert.ToString(Saver.GetInt("CrewID")));
		Form.AddField("CrewPrivacy", Privacy);
		Form.AddField("CrewMotto", CrewMotto);
		Form.AddField("scra", scra);
		// The local privacy flag is set before the request is sent.
		YourCrew.IsPrivate = CrewMottoPrivacy.isOn == true;
		WWW Call = new WWW(("http://evbebex.example/System/" + App.SystemName) + "/CrewMottoP.php", Form);
		// Waits for the request to finish. The response is printed only when CrewDebug is set and
		// is not otherwise checked.
		yield return Call;
		if(CrewDebug) print(Call.text);
		CrewMottoMenu.SetActive(false);
		// Stores the typed text, not the escaped form sent to the server.
		YourCrew.Motto = CrewMottoSubmitBox.text;
		CrewMineShowMotto();
	}
	/// <summary>
	/// Uses the kick menu's first child as the template for slot 0 and clones it for the other
	/// CrewMembersLimit-1 slots. Each button's listener receives its slot number.
	/// </summary>
	public virtual void AddCrewKickButtons()
	{
		CrewKickButtons = new Button[CrewMembersLimit];
		CrewKickButtonTexts = new Text[CrewMembersLimit];
		Transform T = CrewKickMenu.transform.GetChild(0);
		for(int N = 0; N < CrewMembersLimit; N++)
		{
			GameObject C = null;
			if(N == 0) C = T.gameObject;
			else
			{
				C = Instantiate(T.gameObject);
				// SetParent keeps the clone's world transform, so its local scale and depth are
				// reset to match the template.
				C.transform.SetParent(T.parent);
				C.transform.localScale = Vector3.one;
				Vector3 localPosition = C.transform.localPosition;
				localPosition.z = 0;
				C.transform.localPosition = localPosition;
			}
			C.name = "KickButton" + Convert.ToString(N);
			CrewKickButtons[N] = C.GetComponent<Button>();
			CrewKickButtonTexts[N] = C.transform.GetChild(0).GetComponent<Text>();
			Menus.AddButtonListener(CrewKickButtons[N], CrewKickButtonEvent, N);
		}
	}
	public virtual void AddCrewMenus()
	{
		// The 18 here fixes CrewBoardsRows.Length, which ShowBoards uses to place the three nearby
		// rows at the end.
		CrewBoardsRows = new GameObject[18];
		CrewBoardsNumbers = new Text[18];
		CrewBoardsNames = new Text[18];
		CrewBoardsValues = new Text[18];
		CrewBoardsValueBoxes = new Image[18];
		CrewBoardsIcons = new Image[18];
		CrewBoardsTags = new Text[18];
		for(int i = 0; i < 18; i++)
		{
			RectTransform T = (RectTransform)CrewBoardsMenu.transform.Find("Panel/CrewBoardsMask/CrewBoardsRowHolder/BoardRow" + Convert.ToString(i));
			// Rows are looked up first in the scrolling holder and then in the nearby holder, so
			// each BoardRow index must exist in one of them.
			if(!T) T = (RectTransform)CrewBoardsMenu.transform.Find("Panel/CrewBoardsNearbyRowHolder/BoardRow" + Convert.ToString(i));
			CrewBoardsRows[i] = T.gameObject;
			CrewBoardsNumbers[i] = T.Find ("Number").GetComponent<Text>();
			CrewBoardsNames[i] = T.Find ("NameBox/CrewBoardsName").GetComponent<Text>();
			CrewBoardsValues[i] = T.Find ("ValueBox/CrewBoardsValue").GetComponent<Text>();
			CrewBoardsValueBoxes[i] = T.Find ("ValueBox").GetComponent<Image>();
			CrewBoardsIcons[i] = T.Find ("CrewBoardsIcon").GetComponent<Image>();
			CrewBoardsTags[i] = T.Find ("CrewBoardsIcon/CrewBoardsTag").GetComponent<Text>();
			T.localScale = Vector3.one;
			Vector3 localPosition = T.localPosition;
			localPosition.z = 0;
			T.localPosition = localPosition;
		}
		// Join rows follow the same template pattern: row 0 is the scene row and the rest are
		// clones. Each row's PurchaseCenter button passes its index to JoinCrewButton.
		JoinCrewRows = new GameObject[NumberOfJoinableCrews];
		JoinCrewTops = new Text[JoinCrewRows.Length];
		JoinCrewTops2 = new Text[JoinCrewRows.Length];
		JoinCrewNames = new Text[JoinCrewRows.Length];
		JoinCrewIcons = new Image[JoinCrewRows.Length];
		JoinCrewMembers = new Text[JoinCrewRows.Length];
		JoinCrewCareer = new Text[JoinCrewRows.Length];
		JoinCrewWeekly = new Text[JoinCrewRows.Length];
		JoinCrewTags = new Text[JoinCrewRows.Length];
		for(int I = 0; I < JoinCrewRows.Length; I++)
		{
			RectTransform R = null;
			if(I == 0) R = (RectTransform)CrewJoinRow.transform;
			else
			{
				R = (RectTransform)Instantiate(CrewJoinRow).transform;
				R.SetParent(CrewJoinRow.transform.parent);
				R.localScale = Vector3.one;
				Vector3 localPosition = R.localPosition;
				localPosition.z = 0;
				R.localPosition = localPosition;
			}
			JoinCrewRows[I] = R.gameObject;
			JoinCrewTops[I] = R.Find ("PurchaseCenter/MessageMask/PurchaseCenterTop").GetComponent<Text>();
			JoinCrewTops2[I] = R.Find ("PurchaseCenter/MessageMask/PurchaseCenterTop2").GetComponent<Text>();
			JoinCrewNames[I] = R.Find ("PurchaseCenter/PurchaseCenterValue").GetComponent<Text>();
			JoinCrewIcons[I] = R.Find ("PurchaseCenter/PurchaseCenterImage").GetComponent<Image>();
			JoinCrewMembers[I] = R.Find("PurchaseCenter/Stats/MembersBox/Members").GetComponent<Text>();
			JoinCrewCareer[I] = R.Find("PurchaseCenter/Stats/CareerBox/Career").GetComponent<Text>();
			JoinCrewWeekly[I] = R.Find("PurchaseCenter/Stats/WeeklyBox/Weekly").GetComponent<Text>();
			JoinCrewTags[I] = R.Find("PurchaseCenter/PurchaseCenterImage/CrewTag").GetComponent<Text>();
			Menus.AddButtonListener(R.Find("PurchaseCenter").GetComponent<Button>(), JoinCrewButton, I);
			
			R.localScale = Vector3.one;
			Vector3 rowPosition = R.localPosition;
			rowPosition.z = 0;
			R.localPosition = rowPosition;
		}
		// One member row per allowed member, cloned from CrewMineMembersRow and named by index.
		CrewMineMemberRows = new Image[CrewMembersLimit];
		CrewMineMembersNames = new Text[CrewMembersLimit];
		CrewMineMembersWeekly = new Text[CrewMembersLimit];
		CrewMineMembersCareer = new Text[CrewMembersLimit];

		for(int i = 0; i < CrewMembersLimit; i++)
		{
			Transform T =  null;
			if(i == 0) T = CrewMineMembersRow.transform;
			else
			{
				T = Instantiate(CrewMineMembersRow).transform;
				T.SetParent(CrewMineMembersRow.transform.parent);
			}
			T.localScale = Vector3.one;
			T.localRotation = Quaternion.identity;
			Vector3 localPosition = T.localPosition;
			localPosition.z = 0;
			T.localPosition = localPosition;
			
			T.name = "CrewMineMembersRow" + Convert.ToString(i);
			CrewMineMemberRows[i] = T.GetComponent<Image>();
			CrewMineMembersNames[i] = T.Find("Name").GetComponent<Text>();
			CrewMineMembersWeekly[i] = T.Find("Weekly").GetComponent<Text>();
			CrewMineMembersCareer[i] = T.Find("Career").GetComponent<Text>();
		}
		
		// Builds one picker button per sprite in CrewIcons, so adding a sprite adds a button with
		// no other change.
		for(int i = 0; i < CrewIcons.Length; i++)
		{
			Transform T = null;
			if(i == 0) T = CrewChooseIconButton.transform;
			else
			{
				T = Instantiate(CrewChooseIconButton.gameObject).transform;
				T.SetParent(CrewChooseIconButton.transform.parent);
			}
			T.localScale = Vector3.one;
			T.localRotation = Quaternion.identity;
			Vector3 localPosition = T.localPosition;
			localPosition.z = 0;
			T.localPosition = localPosition;
			
			T.gameObject.name = "CrewChooseIconButton" + Convert.ToString(i);
			T.GetComponent<Image>().sprite = CrewIcons[i];
			Menus.AddButtonListener(T.GetComponent<Button>(), CrewChooseIconSelect, i);
		}
	}
	public virtual IEnumerator StoreRatePressed()
	{
		// The in-memory flag blocks repeat presses in this session, and the saved HasRated2 flag
		// hides the row in later sessions through ShowShop.
		if(!StoreRatePressedYet)
		{
			StoreRatePressedYet = true;
			Saver.Set("HasRated2", true);
			Saver.Save();
			Menu.Rate();
			// Waits one frame after the rating call before hiding the row.
			yield return null;
			StoreRowRate.SetActive(false);
		}
	}
	public virtual IEnumerator StoreFacebookPressed()
	{
		if(!StoreFacebookPressedYet)
		{
			StoreFacebookPressedYet = true;
			Saver.Set("FacebookFollow", true);
			Saver.Save();
			// Grants 20 currency once, saves the flag before opening the page, then replaces this
			// row with the Twitter row.
			AddCurrency(20);
			Application.OpenURL("http://facebook.com/evbebex");
			yield return null;
			StoreRowFacebook.SetActive(false);
			StoreRowTwitter.SetActive(true);
		}
	}
	public virtual IEnumerator StoreTwitterPressed()
	{
		if(!StoreTwitterPressedYet)
		{
			StoreTwitterPressedYet = true;
			Saver.Set("TwitterFollow", true);
			Saver.Save();
			// Same one-time 20-currency reward as the Facebook row. Saving FollowTwitter hides
			// this row for good.
			AddCurrency(20);
			Application.OpenURL("http://twitter.com/evbebex");
			yield return null;
			StoreRowTwitter.SetActive(false);
		}
	}
	public virtual void ShowShop()
	{
		ShopMenu.SetActive(true);
		// Each reward row shows until its press is saved; the Twitter row only after Facebook's.
		StoreRowRate.SetActive(!Saver.GetBoolean("HasRated2"));
		StoreRowFacebook.SetActive(!Saver.GetBoolean("FacebookFollow"));
		StoreRowTwitter.SetActive(Saver.GetBoolean("FacebookFollow") && !Saver.GetBoolean("TwitterFollow"));
		// Once the doubler is owned, its purchase button is disabled and the restore button is
		// hidden.
		if(Saver.GetBoolean("Doubler"))
		{
			ShopDoubler.interactable = false;
			ShopRestore.gameObject.SetActive(false);
		}
		else
		{
			ShopDoubler.interactable = true;
			ShopRestore.gameObject.SetActive(true);
		}
		// Price strings come from Menu.PurchasableItemCost by product ID.
		ShopPrice0.text = Menu.PurchasableItemCost("diamonds0");
		ShopPrice1.text = Menu.PurchasableItemCost("diamonds1");
		ShopPrice2.text = Menu.PurchasableItemCost("diamonds2");
		ShopPrice3.text = Menu.PurchasableItemCost("diamonds3");
		ShopPrice4.text = Menu.PurchasableItemCost("diamonds4");
		ShopDoublerPrice.text = Menu.PurchasableItemCost("doubler");
		// Amounts come from the tuning values registered in InitializeTune and are rounded up.
		// With the defaults, the packs read +200, +600, +2500, +8000 and +20000.
		ShopIAP0Value.text = "+" + Convert.ToString(Mathf.Ceil(Menus.Tune("TuneIAPAmount0")));
		ShopIAP1Value.text = "+" + Convert.ToString(Mathf.Ceil(Menus.Tune("TuneIAPAmount1")));
		ShopIAP2Value.text = "+" + Convert.ToString(Mathf.Ceil(Menus.Tune("TuneIAPAmount2")));
		ShopIAP3Value.text = "+" + Convert.ToString(Mathf.Ceil(Menus.Tune("TuneIAPAmount3")));
		ShopIAP4Value.text = "+" + Convert.ToString(Mathf.Ceil(Menus.Tune("TuneIAPAmount4")));
	}
	public virtual void ShowSettings()
	{
		MainMenu.SetActive(false);
		SettingsMenu.SetActive(true);
		// The button label names the current hand, localized through Loc.L and upper-cased.
		if(Saver.GetBoolean("LeftHanded")) SettingsLeftHanded.text = Loc.L("Left Handed").ToUpper();
		else SettingsLeftHanded.text = Loc.L("Right Handed").ToUpper();
		SettingsFriendCode.text = Loc.L("MY FRIEND CODE") + ": " + Saver.Get("code");
	}
	public virtual void ToggleLeftHanded()
	{
		Saver.Set("LeftHanded", !Saver.GetBoolean("LeftHanded"));
		Saver.Save();
		// Calls ShowSettings again to refresh the label with the new saved value.
		ShowSettings();
	}
	/// <summary>
	/// Registers default values for the tuning keys that other methods read through Menus.Tune,
	/// including the five shop pack amounts.
	/// </summary>
	public virtual void InitializeTune()
	{
		Menus.TuneAdd("TuneConquestWeek", 0);
		Menus.TuneAdd("CharacterCostBase", 0);
		Menus.TuneAdd("CharacterCostScalar", 3);
		Menus.TuneAdd("CharacterCostExponent", 2);
		Menus.TuneAdd("SlotCostBase", 0);
		Menus.TuneAdd("SlotCostScalar", 3);
		Menus.TuneAdd("SlotCostExponent", 2);
		Menus.TuneAdd("ActivityScalar", 0.033f);
		Menus.TuneAdd("TuneIAPAmount0", 200);
		Menus.TuneAdd("TuneIAPAmount1", 600);
		Menus.TuneAdd("TuneIAPAmount2", 2500);
		Menus.TuneAdd("TuneIAPAmount3", 8000);
		Menus.TuneAdd("TuneIAPAmount4", 20000);
	}
	/// <summary>
	/// Routes an input field's change event by the field's name. Names not listed here are ignored.
	/// </summary>
	public virtual void InputFieldChanged(string Name)
	{
		if(Name == "CrewCreateName") CrewCheckName();
		else if(Name == "CrewCreateTag") CrewCheckTag();
		else if(Name == "CrewJoinSearchInput") CrewCheckSearchCode();
		else if(Name == "PlayCodeInput") CheckPlayCode();
		else if(Name == "SlotsInfoName") CheckTrackReportInput();
	}
}
