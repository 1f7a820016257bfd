/*
 * Holds the game's identity strings, store products and static tables as public static fields for
 * other code to read. Initialize picks one of two setups by Settings.IsPro. When it is false,
 * Initialize fills the names and bundle identifiers and builds six purchasable products. When it
 * is true, Initialize blanks every string and leaves an empty product list. The leaderboard,
 * achievement, more-apps, language and unlock arrays come from field initializers and do not
 * depend on Initialize, but the strings and IAPProducts stay null until Initialize has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// A serializable pair of a name and an integer value; the Unlocks table below is built from this
/// type and has no entries.
/// </summary>
[Serializable]
public class UnlockClass
{
  public string Name;
  public int Value;
  
  /// <summary>
  /// Copies N into Name and V into Value with no checks, so a null name or a negative value is kept
  /// as given.
  /// </summary>
  public UnlockClass(string N, int V)
  {
    Name = N;
    Value = V;
  }
}

/// <summary>
/// Every field below is static, so it is shared across the whole process rather than held per
/// instance, and every App component in a scene sees the same values.
/// </summary>
[Serializable]
public class App : MonoBehaviour
{
  [NonSerialized]
  public static bool IsPortrait;
  [NonSerialized]
  public static string Name;
  [NonSerialized]
  public static string BundleDisplayName;
  [NonSerialized]
  public static string BundleID;
  [NonSerialized]
  public static string EvbebexURL;
  [NonSerialized]
  public static string SystemName;
  [NonSerialized]
  public static string MultiplayerName;
  [NonSerialized]
  public static string PushName;
  [NonSerialized]
  public static string AppleID;
  [NonSerialized]
  public static string WindowsStoreBundleID;
  [NonSerialized]
  public static string WindowsPhoneBundleID;
  /// <summary>
  /// Initialize replaces this with a new list on every call, so calling it twice does not duplicate
  /// products.
  /// </summary>
  [NonSerialized]
  public static List<IAP> IAPProducts;
  /// <summary>
  /// Scratch reference used while the products are built; after the non-pro branch it still points
  /// at the last product built, the doubler, while the pro branch leaves it as it was.
  /// </summary>
  [NonSerialized]
  public static IAP IAPItem;
  [NonSerialized]
  public static Metadata.Genre PrimaryFirstSubCategory;
  [NonSerialized]
  public static Metadata.Genre PrimarySecondSubCategory;
  [NonSerialized]
  public static Dictionary<Metadata.Language, string> Titles;
  [NonSerialized]
  public static Dictionary<Metadata.Language, string> Subtitles;
  [NonSerialized]
  public static Dictionary<Metadata.Language, string> PromotionalText;
  [NonSerialized]
  public static Dictionary<Metadata.Language, string> Keywords;
  [NonSerialized]
  public static Dictionary<Metadata.Language, string> ReleaseNotes;
  [NonSerialized]
  public static string DescriptionReplacementiOS;
  [NonSerialized]
  public static string DescriptionReplacementGoogle;
  [NonSerialized]
  public static string DescriptionReplacementAmazon;
  /// <summary>
  /// Two entries, each built from a display title, a short camelCase key, an ID string and two
  /// false flags; array order is the only index here.
  /// </summary>
  [NonSerialized]
  public static LeaderboardClass[] Leaderboards =  new LeaderboardClass[]{new LeaderboardClass("Random Courses Completed", "randomFinishes", "YOUR_LEADERBOARD_ID_RANDOM_FINISHES", false, false), new LeaderboardClass("Diamonds Earned", "totalDiamonds", "YOUR_LEADERBOARD_ID_TOTAL_DIAMONDS", false, false)};
  /// <summary>
  /// Five entries whose first integer is 100, 200, 250, 200 and 500; the second integer runs 0 to 4
  /// and matches each entry's position in the array, so reordering entries breaks that match.
  /// </summary>
  [NonSerialized]
  public static AchievementClass[] Achievements =  new AchievementClass[]{new AchievementClass("Newbie", "Complete a course", "complete", "YOUR_ACHIEVEMENT_ID_COMPLETE", 100, 0, false), new AchievementClass("Social Climber", "Play a course from a share code", "social", "YOUR_ACHIEVEMENT_ID_SOCIAL", 200, 1, false), new AchievementClass("Champion", "Set a high score", "champion", "YOUR_ACHIEVEMENT_ID_CHAMPION", 250, 2, false), new AchievementClass("Creative", "Create and upload a course", "creative", "YOUR_ACHIEVEMENT_ID_CREATIVE", 200, 3, false), new AchievementClass("Full Clan", "Be a member of a full clan", "fullClan", "YOUR_ACHIEVEMENT_ID_FULL_CLAN", 500, 4, false)};
  /// <summary>
  /// Eleven entries, each giving a short name, an ID string, the same bundle identifier twice and
  /// two empty strings.
  /// </summary>
  [NonSerialized]
  public static MoreApp[] MoreApps =  new MoreApp[]{new MoreApp("Football2015", "YOUR_APPLE_ID_FOOTBALL2015", "com.evbebex.footballshowdown2015", "com.evbebex.footballshowdown2015", string.Empty, string.Empty), new MoreApp("Basketball2015", "YOUR_APPLE_ID_BASKETBALL2015", "com.evbebex.basketballshowdown2015", "com.evbebex.basketballshowdown2015", string.Empty, string.Empty), new MoreApp("Soccer2015", "YOUR_APPLE_ID_SOCCER2015", "com.evbebex.soccershowdown2015", "com.evbebex.soccershowdown2015", string.Empty, string.Empty), new MoreApp("ShootingShowdown2", "YOUR_APPLE_ID_SHOOTINGSHOWDOWN2", "com.evbebex.shootingshowdown2", "com.evbebex.shootingshowdown2", string.Empty, string.Empty), new MoreApp("CivCrafter", "YOUR_APPLE_ID_CIVCRAFTER", "com.evbebex.civclicker", "com.evbebex.civclicker", string.Empty, string.Empty), new MoreApp("CivMiner", "YOUR_APPLE_ID_CIVMINER", "com.evbebex.civminer", "com.evbebex.civminer", string.Empty, string.Empty), new MoreApp("Guncrafter", "YOUR_APPLE_ID_GUNCRAFTER", "com.evbebex.guncraft", "com.evbebex.guncraft", string.Empty, string.Empty), new MoreApp("MonsterCrafter", "YOUR_APPLE_ID_MONSTERCRAFTER", "com.evbebex.monstercrafter", "com.evbebex.monstercrafter", string.Empty, string.Empty), new MoreApp("FootballClicker", "YOUR_APPLE_ID_FOOTBALLCLICKER", "com.evbebex.footballclicker", "com.evbebex.footballclicker", string.Empty, string.Empty), new MoreApp("SoccerClicker", "YOUR_APPLE_ID_SOCCERCLICKER", "com.evbebex.soccerclicker", "com.evbebex.soccerclicker", string.Empty, string.Empty), new MoreApp("BasketballClicker", "YOUR_APPLE_ID_BASKETBALLCLICKER", "com.evbebex.basketballclicker", "com.evbebex.basketballclicker", string.Empty, string.Empty)};
  /// <summary>
  /// English is the only language listed.
  /// </summary>
  [NonSerialized]
  public static SystemLanguage[] SupportedLanguages =  new SystemLanguage[]{SystemLanguage.English};
  [NonSerialized]
  public static UnlockClass[] Unlocks =  new UnlockClass[]{};
  
  /// <summary>
  /// Each call overwrites every identity string and builds a fresh IAPProducts list, so repeated
  /// calls give the same result instead of accumulating products.
  /// </summary>
  public static void Initialize()
  {
    // Non-pro setup; worked through, IAPProducts ends with six items in order, with PriceTier 2,
    // 5, 10, 20, 50 and 5 and iOSID suffixes diamonds0 to diamonds4, then doubler.
    if (!Settings.IsPro)
    {
      Name = "Climby Hammer";
      BundleDisplayName = "Climby";
      BundleID = "com.evbebex.climbyhammer";
      EvbebexURL = "climby-hammer";
      SystemName = "Climber";
      MultiplayerName = "ClimbyHammer";
      PushName = "ClimbyHammer";
      AppleID = "YOUR_APPLE_ID";
      WindowsStoreBundleID = string.Empty;
      WindowsPhoneBundleID = string.Empty;
      IAPProducts = new List<IAP>();
      // Each product follows the same steps: a new IAP, its English name and description, price
      // tier, store ID and type, then eight language pairs, then Add. A block that skips Add never
      // reaches IAPProducts.
      IAPItem = new IAP();
      // Name and Description hold the English text; the Chinese, French, German, Italian,
      // Japanese, Korean, Russian and Spanish fields follow in that order in every block.
      IAPItem.Name = "Stack of Diamonds";
      IAPItem.Description = "Stack of Diamonds";
      IAPItem.PriceTier = 2;
      IAPItem.iOSID = "com.evbebex.climbyhammer.diamonds0";
      // Consumable, so the store lets this pack be bought again after each purchase.
      IAPItem.Type = ProductType.Consumable;
      IAPItem.NameChinese = "一堆钻石";
      IAPItem.DescriptionChinese = "一堆钻石";
      IAPItem.NameFrench = "Tas de Diamants";
      IAPItem.DescriptionFrench = "Tas de diamants";
      IAPItem.NameGerman = "Diamantenhaufen";
      IAPItem.DescriptionGerman = "Diamantenhaufen";
      IAPItem.NameItalian = "Mucchietto di diamanti";
      IAPItem.DescriptionItalian = "Mucchietto di diamanti";
      IAPItem.NameJapanese = "ダイヤの山";
      IAPItem.DescriptionJapanese = "ダイヤの山";
      IAPItem.NameKorean = "다이아몬드 스택";
      IAPItem.DescriptionKorean = "다이아몬드 스택";
      IAPItem.NameRussian = "Кучка Алмазов";
      IAPItem.DescriptionRussian = "Кучка алмазов";
      IAPItem.NameSpanish = "Montón de Diamantes";
      IAPItem.DescriptionSpanish = "Montón de diamantes";
      IAPProducts.Add(IAPItem);
      IAPItem = new IAP();
      IAPItem.Name = "Bag of Diamonds";
      IAPItem.Description = "Bag of Diamonds";
      IAPItem.PriceTier = 5;
      IAPItem.iOSID = "com.evbebex.climbyhammer.diamonds1";
      IAPItem.Type = ProductType.Consumable;
      IAPItem.NameChinese = "一袋钻石";
      IAPItem.DescriptionChinese = "一袋钻石";
      IAPItem.NameFrench = "Sac de Diamants";
      IAPItem.DescriptionFrench = "Sac de diamants";
      IAPItem.NameGerman = "Diamantentasche";
      IAPItem.DescriptionGerman = "Diamantentasche";
      IAPItem.NameItalian = "Borsa di diamanti";
      IAPItem.DescriptionItalian = "Borsa di diamanti";
      IAPItem.NameJapanese = "ダイヤ袋";
      IAPItem.DescriptionJapanese = "ダイヤ袋";
      IAPItem.NameKorean = "다이아몬드 백";
      IAPItem.DescriptionKorean = "다이아몬드 백";
      IAPItem.NameRussian = "Мешок Алмазов";
      IAPItem.DescriptionRussian = "Мешок алмазов";
      IAPItem.NameSpanish = "Bolsa de Diamantes";
      IAPItem.DescriptionSpanish = "Bolsa de diamantes";
      IAPProducts.Add(IAPItem);
      IAPItem = new IAP();
      IAPItem.Name = "Goblet of Diamonds";
      IAPItem.Description = "Goblet of Diamonds";
      IAPItem.PriceTier = 10;
      IAPItem.iOSID = "com.evbebex.climbyhammer.diamonds2";
      IAPItem.Type = ProductType.Consumable;
      IAPItem.NameChinese = "钻石酒杯";
      IAPItem.DescriptionChinese = "钻石酒杯";
      IAPItem.NameFrench = "Coupe de diamants";
      IAPItem.DescriptionFrench = "Coupe de diamants";
      IAPItem.NameGerman = "Diamantpokal";
      IAPItem.DescriptionGerman = "Diamantpokal";
      IAPItem.NameItalian = "Coppa di diamanti";
      IAPItem.DescriptionItalian = "Coppa di diamanti";
      IAPItem.NameJapanese = "ダイヤのゴブレット";
      IAPItem.DescriptionJapanese = "ダイヤのゴブレット";
      IAPItem.NameKorean = "다이아몬드 고블렛";
      IAPItem.DescriptionKorean = "다이아몬드 고블렛";
      IAPItem.NameRussian = "Бочка Алмазов";
      IAPItem.DescriptionRussian = "Бочка алмазов";
      IAPItem.NameSpanish = "Cáliz de diamantes";
      IAPItem.DescriptionSpanish = "Cáliz de diamantes";
      IAPProducts.Add(IAPItem);
      IAPItem = new IAP();
      IAPItem.Name = "Crown of Diamonds";
      IAPItem.Description = "Crown of Diamonds";
      IAPItem.PriceTier = 20;
      IAPItem.iOSID = "com.evbebex.climbyhammer.diamonds3";
      IAPItem.Type = ProductType.Consumable;
      IAPItem.NameChinese = "钻石王冠";
      IAPItem.DescriptionChinese = "钻石王冠";
      IAPItem.NameFrench = "Couronne de diamants";
      IAPItem.DescriptionFrench = "Couronne de diamants";
      IAPItem.NameGerman = "Diamantkrone";
      IAPItem.DescriptionGerman = "Diamantkrone";
      IAPItem.NameItalian = "Corona di diamanti";
      IAPItem.DescriptionItalian = "Corona di diamanti";
      IAPItem.NameJapanese = "ダイヤの王冠";
      IAPItem.DescriptionJapanese = "ダイヤの王冠";
      IAPItem.NameKorean = "다이아몬드 크라운";
      IAPItem.DescriptionKorean = "다이아몬드 크라운";
      IAPItem.NameRussian = "Вагон Алмазов";
      IAPItem.DescriptionRussian = "Вагон алмазов";
      IAPItem.NameSpanish = "Corona de diamantes";
      IAPItem.DescriptionSpanish = "Corona de diamantes";
      IAPProducts.Add(IAPItem);
      IAPItem = new IAP();
      IAPItem.Name = "Chest of Diamonds";
      IAPItem.Description = "Chest of Diamonds";
      IAPItem.PriceTier = 50;
      IAPItem.iOSID = "com.evbebex.climbyhammer.diamonds4";
      IAPItem.Type = ProductType.Consumable;
      IAPItem.NameChinese = "钻石胸甲";
      IAPItem.DescriptionChinese = "钻石胸甲";
      IAPItem.NameFrench = "Coffre de diamants";
      IAPItem.DescriptionFrench = "Coffre de diamants";
      IAPItem.NameGerman = "Truhe voll Diamanten";
      IAPItem.DescriptionGerman = "Truhe voll Diamanten";
      IAPItem.NameItalian = "Forziere di diamanti";
      IAPItem.DescriptionItalian = "Forziere di diamanti";
      IAPItem.NameJapanese = "ダイヤ入り宝箱";
      IAPItem.DescriptionJapanese = "ダイヤ入り宝箱";
      IAPItem.NameKorean = "다이아몬드 상자";
      IAPItem.DescriptionKorean = "다이아몬드 상자";
      IAPItem.NameRussian = "Галактическое Сокровище";
      IAPItem.DescriptionRussian = "Золотой персонаж + тонна бриллиантов";
      IAPItem.NameSpanish = "Cofre de diamantes";
      IAPItem.DescriptionSpanish = "Cofre de diamantes";
      IAPProducts.Add(IAPItem);
      // The only NonConsumable product, which the store treats as a one-time purchase kept as
      // owned; it shares price tier 5 with the bag of diamonds.
      IAPItem = new IAP();
      IAPItem.Name = "Diamond Doubler";
      IAPItem.Description = "Earn 2X Diamonds";
      IAPItem.PriceTier = 5;
      IAPItem.iOSID = "com.evbebex.climbyhammer.doubler";
      IAPItem.Type = ProductType.NonConsumable;
      IAPItem.NameChinese = "加倍器";
      IAPItem.DescriptionChinese = "加倍器";
      IAPItem.NameFrench = "Doubleur";
      IAPItem.DescriptionFrench = "Doubleur";
      IAPItem.NameGerman = "Verdoppler";
      IAPItem.DescriptionGerman = "Verdoppler";
      IAPItem.NameItalian = "Raddoppio";
      IAPItem.DescriptionItalian = "Raddoppio";
      IAPItem.NameJapanese = "２倍アイテム";
      IAPItem.DescriptionJapanese = "２倍アイテム";
      IAPItem.NameKorean = "더블러";
      IAPItem.DescriptionKorean = "더블러";
      IAPItem.NameRussian = "Алмазов Дублер";
      IAPItem.DescriptionRussian = "Алмазов Дублер";
      IAPItem.NameSpanish = "Duplicador";
      IAPItem.DescriptionSpanish = "Duplicador";
      IAPProducts.Add(IAPItem);
    }
    else 
    {
      // Pro setup: every identity string becomes empty rather than null, so string calls on them
      // do not throw.
      Name = string.Empty;
      BundleDisplayName = string.Empty;
      BundleID = string.Empty;
      EvbebexURL = string.Empty;
      SystemName = string.Empty;
      MultiplayerName = string.Empty;
      PushName = string.Empty;
      AppleID = string.Empty;
      WindowsStoreBundleID = string.Empty;
      WindowsPhoneBundleID = string.Empty;
      // An empty list rather than null, so loops over the products see zero items; IAPItem is not
      // touched in this branch.
      IAPProducts = new List<IAP>();
    }
  }
  
  /// <summary>
  /// Empty body; calling it has no effect.
  /// </summary>
  public static void InitializeMetadata()
  {
  }
  
  public virtual void Main()
  {
  }
}
