/*
 * Serializable crew record: identity, member array, invite code, icon number, tag, motto, Weekly
 * and Career integers, admin details, privacy flag and two index integers.
 */
using UnityEngine;


[System.Serializable]
public class Crew{

public int ID;
public string Name;
public CrewMember[] Members;
public string InviteCode;
public int Icon;
public string Tag;
public string Motto;
public int Weekly;
public int Career;
public string AdminName;
public bool IsAdmin;
public string FoundingDate;
public bool IsPrivate;
public int IndexYou;
public int IndexAdmin;

}
