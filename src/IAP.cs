/*
 * One purchasable product: its store ID, product type, price tier and a name and description for
 * each listing language. Menus registers every catalogue entry by iOSID and Type. It finds a
 * product by the short ID after the ID's last dot, and prices it from PriceTier when the store
 * gives no price.
 */
using UnityEngine.Purchasing;

/// <summary>
/// One store product of the catalogue App.Initialize fills.
/// </summary>
[System.Serializable]
public class IAP {
	public string Name;
	public string Description;
	public int PriceTier;
	public string iOSID;
	public ProductType Type;
	public string NameChinese;
	public string DescriptionChinese;
	public string NameFrench;
	public string DescriptionFrench;
	public string NameGerman;
	public string DescriptionGerman;
	public string NameItalian;
	public string DescriptionItalian;
	public string NameJapanese;
	public string DescriptionJapanese;
	public string NameKorean;
	public string DescriptionKorean;
	public string NameRussian;
	public string DescriptionRussian;
	public string NameSpanish;
	public string DescriptionSpanish;
}
