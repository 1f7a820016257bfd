/*
 * Drives the crew (clan) screens of the game: it posts forms to a remote server to check, create
 * and kick from a crew and to send chat, then turns the text replies into Crew data and UI. Server
 * replies arrive as delimited strings, which ParseUnfilled and CrewShowMessages split here and
 * which ParseYourCrew turns into YourCrew before InCrew draws it. Panels switch by tab index, and
 * several looping coroutines are started and stopped by their string names, so each restart
 * replaces the running copy. Failed calls go through CrewConnectionError or CrewFormatError, which
 * hide the crew menus, clear NeedToSubtractCost and set three timers to 55.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// Fills ParsedUnfilledCrew from a "~"-separated list in which each entry is either "0", kept
    /// as an empty Crew placeholder, or nine or more ";"-separated fields. For example,
    /// "A;B;3;2;TAG;hi;17;0;40,120" gives a Members array of length 3, icon 2, ID 17, public,
    /// weekly 40 and career 120. An entry with fewer than nine fields stops parsing and returns
    /// false, leaving the earlier entries in the list. A non-numeric count, icon, ID or score makes
    /// int.Parse throw.
    /// </summary>
    public virtual bool ParseUnfilled(string Data)
    {
        ParsedUnfilledCrew = new List<Crew>();
        String[] CrewStrings = System.Text.RegularExpressions.Regex.Split(Data, "~");
        for (int i = 0; i < CrewStrings.Length; i++)
        {
            if (CrewStrings[i] == "0")
            {
                ParsedUnfilledCrew.Add(new Crew());
            }
            else
            {
                string[] fields = System.Text.RegularExpressions.Regex.Split(CrewStrings[i], ";");
                if (fields.Length >= 9)
                {
                    Crew crew = new Crew();
                    crew.AdminName = Menus.NUnEscapeURL(fields[0]);
                    crew.Name = Menus.NUnEscapeURL(fields[1]);
                    // Only the array size comes from the reply. The members themselves are not
                    // filled here; the array is used for its Length as a member count.
                    crew.Members = new CrewMember[int.Parse(fields[2])];
                    // The icon is clamped to the range of CrewIcons, so the sprite lookup in
                    // ListJoinableCrews stays in bounds. For example, 99 becomes the last index.
                    crew.Icon = Mathf.Clamp(int.Parse(fields[3]), 0, CrewIcons.Length - 1);
                    crew.Tag = Menus.NUnEscapeURL(fields[4]);
                    crew.Motto = Menus.NUnEscapeURL(fields[5]);
                    crew.ID = int.Parse(fields[6]);
                    if (fields[7] == "1")
                        crew.IsPrivate = true;
                    // The ninth field must hold at least "weekly,career". A single value makes
                    // scores[1] go out of range.
                    string[] scores = System.Text.RegularExpressions.Regex.Split(fields[8], ",");
                    crew.Weekly = int.Parse(scores[0]);
                    crew.Career = int.Parse(scores[1]);
                    ParsedUnfilledCrew.Add(crew);
                }
                else
                    return false;
            }
        }
        // A "0" placeholder also counts, so a reply of only "0" returns true. An empty reply
        // splits into one field and returns false at the length check.
        return ParsedUnfilledCrew.Count > 0;
    }

    public virtual void CrewConnectionError()
    {
        print("CrewConnectionError()");
        NeedToSubtractCost = false;
        CrewLoadingWheel.SetActive(false);
        CrewOutMenu.SetActive(false);
        CrewInMenu.SetActive(false);
        Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");
        // The same three timers get the same value in CrewFormatError. Their effect depends on the
        // code that reads them.
        TimeSinceLastCrewButton = 55;
        LastConquestBoardUpdate = 55;
        LastCareerBoardUpdate = 55;
    }

    /// <summary>
    /// Differs from CrewConnectionError only by adding the error code to the popup and by not
    /// printing a log line.
    /// </summary>
    public virtual void CrewFormatError(string ErrorCode)
    {
        NeedToSubtractCost = false;
        CrewLoadingWheel.SetActive(false);
        CrewOutMenu.SetActive(false);
        CrewInMenu.SetActive(false);
        Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ". (" + ErrorCode + ")");
        TimeSinceLastCrewButton = 55;
        LastConquestBoardUpdate = 55;
        LastCareerBoardUpdate = 55;
    }

    public virtual void GainedCrewUpgrade()
    {
        // The unlock flag is stored before the crew check starts, so the check runs with the crew
        // already unlocked.
        Saver.Set("UnlockedCrew", true);
        StartCoroutine(CrewCheck());
    }

    /// <summary>
    /// The selected tab is made non-interactable to mark it as current. Category 0 shows the join
    /// panel. Category 1 resets and shows the create panel. Any other value only updates the tabs.
    /// </summary>
    public virtual void ChangeNotInCrewCategory(int Cat)
    {
        CrewCategory = Cat;
        for (int i = 0; i < CrewOutTabs.Length; i++)
        {
            if (i == Cat)
                CrewOutTabs[i].interactable = false;
            else
                CrewOutTabs[i].interactable = true;
        }
        if (Cat == 0)
        {
            CrewCreateMenu.SetActive(false);
            CrewJoinMenu.SetActive(true);
        }
        else if (Cat == 1)
        {
            CrewCreateReset();
            CrewCreateMenu.SetActive(true);
            CrewJoinMenu.SetActive(false);
        }
    }

    public virtual void ChangeInCrewCategory(int Cat)
    {
        InCrewCategory = Cat;
        for (int i = 0; i < CrewInTabs.Length; i++)
        {
            if (i == Cat)
                CrewInTabs[i].interactable = false;
            else
                CrewInTabs[i].interactable = true;
        }
        // All three panels are hidden and the chat refresh loop is stopped first, so leaving the
        // chat tab ends polling. The string form of StopCoroutine matches ChatRefresh because it
        // is always started by name. Tab 0 shows the crew panel, tab 1 runs CheckChat, and tabs 2
        // and 3 call ShowBoardsSubmit with 0 and 1.
        CrewMineMenu.SetActive(false);
        CrewBoardsMenu.SetActive(false);
        CrewChatMenu.SetActive(false);
        StopCoroutine("ChatRefresh");
        if (Cat == 0)
        {
            CrewMineMenu.SetActive(true);
        }
        else if (Cat == 1)
        {
            StartCoroutine(CheckChat());
        }
        else if (Cat == 2)
        {
            StartCoroutine(ShowBoardsSubmit(0));
        }
        else if (Cat == 3)
        {
            StartCoroutine(ShowBoardsSubmit(1));
        }
    }

    public virtual IEnumerator CheckCrew()
    {
        // Only Android asks the server. Every other OS goes straight to the list of joinable
        // crews.
        if (Settings.OS == "Android")
        {
            WWWForm Form = new WWWForm();
            Form.AddField("DeviceID", Settings.DeviceID);
            // The hash joins the device ID with a fixed salt and is sent as "scra" next to the ID
            // it covers.
            string hash = Menus.Hash(Settings.DeviceID + "CREW_CHECK_SALT");
            Form.AddField("scra", hash);
            WWW Call = new WWW("http://evbebex.com/System/" + App.SystemName + "/CheckCrewAndroidPhasetwo.php", Form);
            yield return Call;
            if (string.IsNullOrEmpty(Call.error))
            {
                if (CrewDebug)
                    print("CheckCrew(): " + Call.text);
                // A reply that parses as your crew opens the in-crew screen. Any other reply,
                // including one meaning no crew, falls back to the joinable list.
                if (ParseYourCrew(Call.text))
                    InCrew();
                else
                    StartCoroutine(CrewUnfilled());
            }
            else
                CrewConnectionError();
        }
        else
        {
            if (CrewDebug)
                print("CheckCrew(): N/A");
            StartCoroutine(CrewUnfilled());
        }
        print("CheckCrew() done");
    }

    public virtual void CrewAdvanceFailed()
    {
    }

    public virtual void CrewAdvanceSucceeded()
    {
    }

    /// <summary>
    /// Both search buttons are disabled and the input is cleared, then the unfiltered UnfilledCrews
    /// list is drawn again. If that list is null or empty, the rows keep showing the old search
    /// results.
    /// </summary>
    public virtual void SearchCrewCancel()
    {
        CrewSearchButton.interactable = false;
        CrewSearchCancelButton.interactable = false;
        CrewSearchInput.text = string.Empty;
        ListJoinableCrews(UnfilledCrews, false);
    }

    public virtual void CrewCheckSearchCode()
    {
        // The input is first rewritten through KeyboardLetNum. Cancel stays usable while results
        // are shown even with empty text. Search is enabled at exactly 8 characters, so 7 or 9
        // leave it disabled.
        CrewSearchInput.text = Menu.KeyboardLetNum(CrewSearchInput.text);
        if (CrewSearchInput.text.Length > 0 || ViewingSearchResults)
            CrewSearchCancelButton.interactable = true;
        else
            CrewSearchCancelButton.interactable = false;
        if (CrewSearchInput.text.Length == 8)
            CrewSearchButton.interactable = true;
        else
            CrewSearchButton.interactable = false;
    }

    /// <summary>
    /// The join panel is always shown. A null or empty list returns before any state changes, so
    /// the rows keep their previous contents.
    /// </summary>
    public virtual void ListJoinableCrews(List<Crew> Crews, bool IsSearchResult)
    {
        CrewLoadingWheel.SetActive(false);
        CrewOutMenu.SetActive(true);
        if (Crews == null || Crews.Count == 0)
            return;
        ListedCrews = Crews;
        // The list is stored as either SearchedCrews or UnfilledCrews, so SearchCrewCancel can
        // restore the unfiltered list later.
        if (IsSearchResult)
        {
            ViewingSearchResults = true;
            SearchedCrews = Crews;
        }
        else
        {
            ViewingSearchResults = false;
            UnfilledCrews = Crews;
        }
        // Rows beyond Crews.Count are hidden. Crews beyond the number of rows are not shown.
        for (int i = 0; i < JoinCrewRows.Length; i++)
            if (i < Crews.Count)
            {
                JoinCrewRows[i].SetActive(true);
                string mottoOpen = string.Empty;
                string mottoClose = string.Empty;
                // The motto is wrapped only when it is non-empty. For example, tag ABC, admin X
                // and motto Go give (ABC) Lord X - "Go", and an empty motto gives (ABC) Lord X.
                if (Crews[i].Motto != string.Empty)
                {
                    mottoOpen = " - \"";
                    mottoClose = "\"";
                }
                JoinCrewTops[i].text = "(" + Crews[i].Tag + ") " + Loc.L("Lord") + " " + Crews[i].AdminName + mottoOpen + Crews[i].Motto + mottoClose;
                // A second copy of the top line is kept for ScrollCrewTops, which is restarted by
                // name so only one copy of it runs.
                JoinCrewTops2[i].text = JoinCrewTops[i].text;
                JoinCrewNames[i].text = Crews[i].Name;
                JoinCrewCareer[i].text = Crews[i].Career.ToString();
                JoinCrewWeekly[i].text = Crews[i].Weekly.ToString();
                JoinCrewMembers[i].text = Crews[i].Members.Length.ToString() + "/" + CrewMembersLimit;
                JoinCrewIcons[i].sprite = CrewIcons[Crews[i].Icon];
                JoinCrewTags[i].text = Crews[i].Tag;
            }
            else
                JoinCrewRows[i].SetActive(false);
        StopCoroutine("ScrollCrewTops");
        StartCoroutine("ScrollCrewTops");
    }

    public virtual void JoinCrewButton(int Index)
    {
        StartCoroutine(JoinCrew(Index));
    }

    public virtual IEnumerator CrewCreate()
    {
        // The 25-coin check applies only when YourCrew already has a Members array. With no array,
        // creation goes ahead without checking coins.
        if (YourCrew.Members != null)
        {
            if (CrewDebug)
                print("YourCrew.Members != null");
            if (Saver.GetInt("CoinsTotal") < 25)
            {
                if (CrewDebug)
                    print("Saver.GetInt(\"CoinsTotal\") < 25");
                Menu.Popup(Loc.L("NotEnoughCoins") + ".");
                yield break;
            }
        }
        CrewOutMenu.SetActive(false);
        CrewLoadingWheel.SetActive(true);
        string CrewTag = CrewCreateTagInput.text;
        string CrewName = CrewCreateNameInput.text;
        int Icon = CrewIconIndex;
        string Motto = CrewCreateMottoInput.text;
        // All inputs are read before the request, so edits made while it is pending don't affect
        // it.
        bool isPublic = AreYouSureTogglePublic.isOn;
        if (CrewDebug)
            print("CrewTag: " + CrewTag + ". Name: " + CrewName + ". Icon: " + Icon + ".");
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("Tag", CrewTag);
        // Name and motto are URL-escaped, but the tag is sent raw. The hash covers device ID,
        // icon, tag and unescaped name, not the motto or privacy flag.
        Form.AddField("Name", Menus.EscapeURL(CrewName));
        Form.AddField("Icon", Icon);
        Form.AddField("Motto", Menus.EscapeURL(Motto));
        // A toggle that is on sends "1", off sends "0".
        Form.AddField("IsPublic", !isPublic ? "0" : "1");
        string hash = Menus.Hash(Settings.DeviceID + Icon + CrewTag + CrewName + "CREW_CREATE_SALT");
        Form.AddField("scra", hash);
        WWW Call = new WWW("http://evbebex.com/System/" + App.SystemName + "/CrewCreateAndroid.php", Form);
        yield return Call;
        // The cost flag is set once any response arrives. The "-1" branch and both error handlers
        // clear it again.
        NeedToSubtractCost = true;
        if (string.IsNullOrEmpty(Call.error))
        {
            if (CrewDebug)
                print(Call.text);
            Crew CreatedCrew = new Crew();
            // "-1" is the server's refusal. It shows an untranslated popup and leaves the creation
            // screen hidden behind the loading wheel.
            if (Call.text == "-1")
            {
                NeedToSubtractCost = false;
                Menu.Popup("Error. Try later.");
            }
            else if (ParseYourCrew(Call.text))
            {
                YourCrew = CreatedCrew;
                YourCrew.Career = 0;
                YourCrew.Weekly = 0;
                YourCrew.IndexAdmin = 0;
                YourCrew.IndexYou = 0;
                // The new crew ID and the refresh timer are written before Saver.Save, so the ID
                // persists across restarts.
                Saver.Set("CrewID", YourCrew.ID);
                TimeSinceLastCrewButton = 60;
                Saver.Save();
                InCrew();
            }
            else CrewFormatError("4");
        }
        else CrewConnectionError();
    }

    public virtual void CrewLeaveButtonEvent()
    {
        // Non-English languages get the short localized "Leave?". English gets the full sentence.
        // Both pass CrewLeaveConfirm as the answer callback.
        if (Settings.Language != "English")
            Menu.Popup(Loc.L("Leave") + "?", CrewLeaveConfirm);
        else
            Menu.Popup("Are you sure you want to leave your clan?", CrewLeaveConfirm);
    }

    public virtual void CrewLeaveConfirm(bool Which)
    {
        // Only a positive answer starts CrewLeave. Cancelling does nothing.
        if (Which)
            StartCoroutine(CrewLeave());
    }

    /// <summary>
    /// Index points into YourCrew.Members, and that member's ID is both sent and folded into the
    /// hash. iOS uses a different middle salt, so the server must check each platform's form.
    /// </summary>
    public virtual IEnumerator CrewKick(int Index)
    {
        if (CrewDebug)
            print("KickCrew: " + Index);
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("KickNum", YourCrew.Members[Index].ID);
        string hash = !(Settings.OS == "iOS") ? Menus.Hash(Menus.Hash(Settings.DeviceID + "CREW_KICK_SALT_1" + Saver.GetInt("CrewID")) + "CREW_KICK_SALT_2" + Menus.Hash("CREW_KICK_SALT_3" + (YourCrew.Members[Index].ID + 3002))) : Menus.Hash(Menus.Hash(Settings.DeviceID + "CREW_KICK_SALT_1" + Saver.GetInt("CrewID")) + "CREW_KICK_SALT_IOS" + Menus.Hash("CREW_KICK_SALT_3" + (YourCrew.Members[Index].ID + 3002)));
        Form.AddField("scra", hash);
        WWW Call = new WWW("http://evbebex.com/System/" + App.SystemName + "/CrewKick.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            if (CrewDebug)
                print(Call.text);
            // "-1" means the caller isn't the lord, and "-2" means the member wasn't found. Any
            // other reply is parsed as the updated crew and redrawn, or reports format error 6.
            if (Call.text == "-1")
                Menu.Popup("You are not the lord of this clan.");
            else if (Call.text == "-2")
                Menu.Popup("Could not find player with that name in your clan.");
            else if (ParseYourCrew(Call.text))
                InCrew();
            else CrewFormatError("6");
        }
        else
            CrewConnectionError();
        // The kick menu closes after every outcome, including errors.
        CrewKickMenu.SetActive(false);
    }

    /// <summary>
    /// Starts the KickCrew coroutine with the pressed row's index.
    /// </summary>
    public virtual void CrewKickButtonEvent(int Index)
    {
        StartCoroutine(KickCrew(Index));
    }

    public virtual void InCrew()
    {
        CrewLoadingWheel.SetActive(false);
        CrewOutMenu.SetActive(false);
        CrewInMenu.SetActive(true);
        // Tab 0 is chosen first so the crew panel is visible. The motto ticker is then restarted
        // by name so two copies never move the same text.
        ChangeInCrewCategory(0);
        StopCoroutine("ScrollMessage");
        StartCoroutine("ScrollMessage");
        if (YourCrew.IsAdmin)
        {
            // A lord sees the kick button only when someone other than the lord is in the crew.
            if (YourCrew.Members.Length > 1)
                CrewMineKickButton.gameObject.SetActive(true);
            else
                CrewMineKickButton.gameObject.SetActive(false);
            CrewMineMottoButton.gameObject.SetActive(true);
        }
        else
        {
            CrewMineKickButton.gameObject.SetActive(false);
            CrewMineMottoButton.gameObject.SetActive(false);
        }
        CrewMineTag.text = YourCrew.Tag;
        CrewMineName.text = YourCrew.Name;
        // The "Founded" prefix is added only in English. Dashes in the founding date become dots,
        // so YYYY-MM-DD shows as YYYY.MM.DD.
        CrewMineDescription.text = (Settings.Language != "English" ? "" : "Founded") + " " + YourCrew.FoundingDate.Replace("-", ".").Replace("-", ".");
        CrewMineMembersValue.text = YourCrew.Members.Length.ToString() + "/" + CrewMembersLimit;
        CrewMineInviteCodeValue.text = YourCrew.InviteCode;
        CrewMineIcon.sprite = CrewIcons[YourCrew.Icon];
        CrewMineCareer.text = YourCrew.Career.ToString();
        CrewMineWeekly.text = YourCrew.Weekly.ToString();
        // The bonus is the member count times CrewBonusPercentage with one decimal. For example, 4
        // members at 2.5 show "+10.0%".
        CrewMineProductionValue.text = "+" + (YourCrew.Members.Length * CrewBonusPercentage).ToString("F1") + "%";
        CrewMineProductionFormula.text = YourCrew.Members.Length + "/" + CrewMembersLimit;
        CrewMineShowMotto();
        // Every slot up to CrewMembersLimit is drawn, so each row array must hold at least that
        // many entries.
        for (int index = 0; index < CrewMembersLimit; index++)
        {
            CrewMineMembersNames[index].color = new Color32(135, 135, 135, byte.MaxValue);
            if (index < YourCrew.Members.Length)
            {
                // Your own name turns red, and your row's weekly and career texts are kept in
                // InCrewYourWeekly and InCrewYourCareer for updating elsewhere.
                if (index == YourCrew.IndexYou)
                {
                    CrewMineMembersNames[index].color = Color.red;
                    InCrewYourCareer = CrewMineMembersCareer[index];
                    InCrewYourWeekly = CrewMineMembersWeekly[index];
                }
                if (index == YourCrew.IndexAdmin)
                    CrewMineMembersNames[index].text = "[" + Loc.L("Lord") + "] " + YourCrew.Members[index].Name;
                else
                    CrewMineMembersNames[index].text = YourCrew.Members[index].Name;
                Color color = CrewMineMembersNames[index].color;
                color.a = 1f;
                CrewMineMembersNames[index].color = color;
                // The lord's own row is found by comparing names with Menus.PlayerName, not by
                // index.
                if (YourCrew.IsAdmin)
                    if (YourCrew.Members[index].Name == Menus.PlayerName)
                    {
                        CrewKickButtons[index].gameObject.SetActive(false);
                    }
                    else
                    {
                        CrewKickButtons[index].gameObject.SetActive(true);
                        CrewKickButtonTexts[index].text = YourCrew.Members[index].Name;
                    }
                Color rowColor = CrewMineMemberRows[index].color;
                rowColor.a = 1f;
                CrewMineMemberRows[index].color = rowColor;
                CrewMineMembersWeekly[index].text = YourCrew.Members[index].Weekly.ToString();
                CrewMineMembersCareer[index].text = YourCrew.Members[index].Career.ToString();
            }
            else
            {
                if (YourCrew.IsAdmin)
                    CrewKickButtons[index].gameObject.SetActive(false);
                CrewKickButtons[index].gameObject.SetActive(false);
                // Empty slots are faded to half alpha and numbered, so the slot at index 4 shows
                // "5." with dashes for its scores.
                Color rowColor = CrewMineMemberRows[index].color;
                rowColor.a = 0.5f;
                CrewMineMemberRows[index].color = rowColor;
                Color nameColor = CrewMineMembersNames[index].color;
                nameColor.a = 0.5f;
                CrewMineMembersNames[index].color = nameColor;
                CrewMineMembersNames[index].text = (index + 1).ToString() + ".";
                CrewMineMembersWeekly[index].text = "-";
                CrewMineMembersCareer[index].text = "-";
            }
        }
    }

    public virtual IEnumerator ScrollMessage()
    {
        // Waits one frame before reading any sizes.
        yield return null;
        // A message that fits within the parent width minus the 70-unit gap is centered. Its
        // second copy is parked at x = 9999, and the coroutine ends.
        if (CrewMineMessageRect.sizeDelta.x < CrewMineMessageParent.sizeDelta.x - 70)
        {
            float centeredX = CrewMineMessageParent.sizeDelta.x / 2 - CrewMineMessageRect.sizeDelta.x / 2;
            Vector2 anchoredPosition = CrewMineMessageRect.anchoredPosition;
            anchoredPosition.x = centeredX;
            CrewMineMessageRect.anchoredPosition = anchoredPosition;
            anchoredPosition = CrewMineMessageRect2.anchoredPosition;
            anchoredPosition.x = 9999;
            CrewMineMessageRect2.anchoredPosition = anchoredPosition;
        }
        else
        {
            // A longer message runs as a ticker. The first copy starts at x = 100 and the second
            // 70 units after its end. For example, an 800-wide message puts the second copy at
            // 970.
            Vector2 anchoredPosition = CrewMineMessageRect.anchoredPosition;
            anchoredPosition.x = 100;
            CrewMineMessageRect.anchoredPosition = anchoredPosition;
            Vector2 secondPosition = CrewMineMessageRect2.anchoredPosition;
            secondPosition.x = CrewMineMessageRect.anchoredPosition.x + CrewMineMessageRect.sizeDelta.x + 70;
            CrewMineMessageRect2.anchoredPosition = secondPosition;
            while (true)
            {
                // Both copies move left by 50 units per second, scaled by the canvas scale factor,
                // so speed doesn't depend on frame rate.
                CrewMineMessageRect.anchoredPosition = new Vector2(CrewMineMessageRect.anchoredPosition.x - 50 * Time.deltaTime * TheCanvas.scaleFactor, CrewMineMessageRect.anchoredPosition.y);
                CrewMineMessageRect2.anchoredPosition = new Vector2(CrewMineMessageRect2.anchoredPosition.x - 50 * Time.deltaTime * TheCanvas.scaleFactor, CrewMineMessageRect2.anchoredPosition.y);
                // A copy that has fully left the left edge jumps to 70 units after the other copy,
                // or to the parent's right edge if that is further. This loops until
                // StopCoroutine("ScrollMessage").
                if (CrewMineMessageRect.anchoredPosition.x < -CrewMineMessageRect.sizeDelta.x)
                {
                    Vector2 anchoredPosition2 = CrewMineMessageRect.anchoredPosition;
                    anchoredPosition2.x = Mathf.Max(CrewMineMessageParent.sizeDelta.x, CrewMineMessageRect2.anchoredPosition.x + CrewMineMessageRect2.sizeDelta.x + 70);
                    CrewMineMessageRect.anchoredPosition = anchoredPosition2;
                }
                if (CrewMineMessageRect2.anchoredPosition.x < -CrewMineMessageRect2.sizeDelta.x)
                {
                    Vector2 anchoredPosition2 = CrewMineMessageRect2.anchoredPosition;
                    anchoredPosition2.x = Mathf.Max(CrewMineMessageParent.sizeDelta.x, CrewMineMessageRect.anchoredPosition.x + CrewMineMessageRect.sizeDelta.x + 70);
                    CrewMineMessageRect2.anchoredPosition = anchoredPosition2;
                }
                yield return null;
            }
        }
    }

    public virtual void CrewMineShowMotto()
    {
        string mottoOpen = string.Empty;
        string mottoClose = string.Empty;
        if (YourCrew.Motto != string.Empty)
        {
            mottoOpen = " - \"";
            mottoClose = "\"";
        }
        // Same motto wrapping as the join list, but with "[Lord]" in brackets. Both ticker copies
        // get the same text.
        CrewMineMessage.text = "[" + Loc.L("Lord") + "] " + YourCrew.AdminName + mottoOpen + YourCrew.Motto + mottoClose;
        CrewMineMessage2.text = CrewMineMessage.text;
    }

    public virtual IEnumerator CrewSendMessage()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("Message", Menus.EscapeURL(ChatInput.text));
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        string hash = Menus.Hash(Settings.DeviceID + Saver.GetInt("CrewID") + "CREW_MESSAGE_SALT");
        Form.AddField("scra", hash);
        // The field is cleared as soon as its text is copied into the form, before the server
        // answers.
        ChatInput.text = string.Empty;
        WWW Call = new WWW("http://evbebex.com/System/" + App.SystemName + "/CrewSendMessageAndroid.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            // A non-empty reply holds messages to show. An empty one resets chat state and
            // restarts ChatRefresh; setting LastCrewChatUpdate to 9999 presumably triggers an
            // immediate refresh.
            if (Call.text.Length > 0)
            {
                CrewShowMessages(Call.text);
            }
            else
            {
                CrewChatPlayers = null;
                CrewChatMessages = null;
                CrewChatLastMessageID = 0;
                LastCrewChatUpdate = 9999;
                StartCoroutine("ChatRefresh");
            }
        }
        else
            CrewConnectionError();
    }

    public virtual void CrewShowMessages(string Mess)
    {
        // Entries are "player,message" pairs joined by ";". Anything that doesn't split into
        // exactly two parts is skipped. For example, "A,hi;B,yo;" adds two messages and drops the
        // empty trailing entry.
        string[] entries = Regex.Split(Mess, ";");
        for (int index = 0; index < entries.Length; ++index)
        {
            string[] entry = Regex.Split(entries[index], ",");
            if (entry.Length == 2)
            {
                // New pairs are appended to the existing lists, so the chat grows with each call.
                CrewChatPlayers.Add(Menus.NUnEscapeURL(entry[0]));
                CrewChatMessages.Add(Menus.NUnEscapeURL(entry[1]));
            }
        }
        // Text objects are pooled. The template is cloned under the same parent until there is one
        // per message, and scale, depth and rotation are reset because SetParent keeps the world
        // transform by default.
        while (CrewChatMessageObjects.Count < CrewChatPlayers.Count)
        {
            GameObject gameObject = Instantiate(CrewChatMessageObject);
            gameObject.transform.SetParent(CrewChatMessageObject.transform.parent);
            gameObject.transform.localScale = Vector3.one;
            Vector3 localPosition = gameObject.transform.localPosition;
            localPosition.z = 0;
            gameObject.transform.localPosition = localPosition;
            gameObject.transform.localRotation = Quaternion.identity;
            CrewChatMessageObjects.Add(gameObject.GetComponent<Text>());
        }
        // One pooled object is shown per message, names in light grey and text in dark grey using
        // rich-text tags. Unused objects are hidden.
        for (int index = 0; index < CrewChatMessageObjects.Count; ++index)
        {
            if (index < CrewChatPlayers.Count)
            {
                CrewChatMessageObjects[index].gameObject.SetActive(true);
                CrewChatMessageObjects[index].text = "<color=#959595>" + CrewChatPlayers[index] + "</color>  <color=#464646>" + CrewChatMessages[index] + "</color>";
            }
            else
                CrewChatMessageObjects[index].gameObject.SetActive(false);
        }
        // Polling resumes by name, matching the StopCoroutine("ChatRefresh") call in
        // ChangeInCrewCategory.
        StartCoroutine("ChatRefresh");
    }
}
