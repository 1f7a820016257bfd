/*
 * Start runs the setup in a fixed order: it registers with Game, fills the App catalogue, starts
 * tuning and the crew, then wires the UI. Only after that does it register store products, sign
 * in, load saved values and start LoadGame(0). Button clicks are only queued by name. CheckButtons
 * later hands them one at a time to Game.ButtonWasPressed, where Begins and Trim read prefixes and
 * numbers out of the current name. Update rebuilds the Touches snapshot each frame. The static
 * canvas and menu objects must be set before Start runs, since Start reads MainCanvas at once.
 * Store calls check for a null Store, because the store only arrives later through OnInitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

/// <summary>
/// The menu and input framework beside Game on the camera: the game's start, touches, button routing, popups,
/// loading and fades, text helpers, store, rewarded video, game services, sharing and the crew report.
/// </summary>
public class Menus : MonoBehaviour, IStoreListener {

	/// <summary>
	/// An empty array until the first Update, then a new snapshot every frame.
	/// </summary>
	public static CustomTouch[] Touches = new CustomTouch[0];
	public static int GameMode;
	/// <summary>
	/// Holds the mode that was running before the latest LoadGame switched modes.
	/// </summary>
	public static int LastMode;
	public static bool GameEnded;
	/// <summary>
	/// True from the start of LoadGame until its second fade ends.
	/// </summary>
	public static bool LoadingGame;
	public static string PlayerName = "";
	public static Canvas MainCanvas;
	public static RectTransform MainCanvasRect;
	public static GameObject PopupMenu;
	public static GameObject LoadingMenu;
	public static GameObject LoginMenu;

	public static bool MuteMusic {
		get { return Saver.GetBoolean("MuteMusic"); }
	}

	public Text PopupText;
	public Button PopupYes;
	public Button PopupNo;
	public Text LoadingText;
	public Button LoadingCancel;
	public InputField LoginInput;
	public Button LoginDone;
	public Image FadeImage;

	public bool CrewAccessed;
	public bool BuildTrackAdvanced;

	/// <summary>
	/// Shared tuning values by name; a name never added reads back as 0.
	/// </summary>
	static Dictionary<string, float> Tunes = new Dictionary<string, float>();
	Game game;
	/// <summary>
	/// Names of buttons clicked since the last CheckButtons; clicks are handled in click order,
	/// only when CheckButtons runs.
	/// </summary>
	List<string> Pressed = new List<string>();
	string Current = "";
	/// <summary>
	/// The prefix of the last Begins that matched the current name; empty until one matches.
	/// </summary>
	string Matched = "";
	Action<bool> PopupCallback;
	IStoreController Store;
	IExtensionProvider StoreExtensions;

	void Start () {
		Game.Menu = this;
		game = GetComponent<Game>();
		// Must run before the store builder below, which reads App.IAPProducts.
		App.Initialize();
		game.InitializeTune();
		game.CrewStart();
		MainCanvasRect = MainCanvas.GetComponent<RectTransform>();
		// Every button reaches Game.ButtonWasPressed by its name, except the ones Menus answers itself.
		foreach (Button B in MainCanvas.GetComponentsInChildren<Button>(true)) {
			// These four are answered directly below, so their names never reach Game.
			if (B == PopupYes || B == PopupNo || B == LoadingCancel || B == LoginDone) continue;
			GameObject O = B.gameObject;
			// O is a new variable each pass, so each listener queues its own button's name;
			// inactive buttons are included too.
			B.onClick.AddListener(() => Pressed.Add(O.name));
		}
		foreach (InputField F in MainCanvas.GetComponentsInChildren<InputField>(true)) {
			GameObject O = F.gameObject;
			// The listener passes only the field's name, not the new text.
			F.onValueChanged.AddListener(S => game.InputFieldChanged(O.name));
		}
		PopupYes.onClick.AddListener(() => ClosePopup(true));
		PopupNo.onClick.AddListener(() => ClosePopup(false));
		LoadingCancel.onClick.AddListener(() => LoadingMenu.SetActive(false));
		LoginDone.onClick.AddListener(LoginFinished);
		ConfigurationBuilder Builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (IAP P in App.IAPProducts) Builder.AddProduct(P.iOSID, P.Type);
		// This is asynchronous: Store stays null until OnInitialized or forever if it fails, so
		// Purchase and PurchasableItemCost check for it.
		UnityPurchasing.Initialize(this, Builder);
		Social.localUser.Authenticate(Success => print("Game services signed in: " + Success));
		PlayerName = Saver.Get("PlayerName");
		game.TickerCurrency.text = Saver.GetInt("Currency").ToString();
		game.TickerWeekly.text = Saver.GetInt("WeeklyRewards").ToString();
		game.TickerCareer.text = Saver.GetInt("CareerRewards").ToString();
		// The friend code that Settings shows, made once from the device.
		if (Saver.Get("code") == "") Saver.Set("code", Hash(Settings.DeviceID).Substring(0, 8).ToUpper());
		// Launch always opens mode 0.
		StartCoroutine(LoadGame(0));
	}

	void Update () {
		// The profile's saved toggles: music sources follow "MuteMusic", sound sources "MuteSound".
		game.MusicSource.mute = game.SongsSource.mute = MuteMusic;
		game.TapSource.mute = game.BackgroundTapSource.mute = Saver.GetBoolean("MuteSound");
		Touch[] T = Input.touches;
		// A fresh copy each frame, so Game works on plain objects, not on Unity's Touch structs.
		Touches = new CustomTouch[T.Length];
		for (int i = 0; i < T.Length; i++) {
			Touches[i] = new CustomTouch();
			Touches[i].fingerId = T[i].fingerId;
			Touches[i].position = T[i].position;
			Touches[i].phase = T[i].phase;
			Touches[i].delta = T[i].deltaPosition;
			// Never 0: Game divides by it.
			Touches[i].time = T[i].deltaTime > 0 ? T[i].deltaTime : Mathf.Max(Time.deltaTime, 0.001f);
		}
	}

	public void CheckButtons () {
		// The queue is copied and cleared first, so a click queued while a handler runs waits for
		// the next call instead of changing the loop.
		string[] Names = Pressed.ToArray();
		Pressed.Clear();
		foreach (string N in Names) {
			Current = N;
			// Reset for each name, so Trim never uses a prefix matched on an earlier button.
			Matched = "";
			game.ButtonWasPressed(N);
		}
	}

	public bool Begins (string Prefix) {
		// Ordinal comparison, so the result does not depend on the device culture. When several
		// Begins calls match, the last one decides what Trim cuts.
		if (!Current.StartsWith(Prefix, StringComparison.Ordinal)) return false;
		Matched = Prefix;
		return true;
	}

	// The number after the last prefix Begins matched: "SlotsSlot2" gives 2.
	public int Trim () {
		int N;
		// Unparsable text gives 0: "SlotsSlotX" reads as 0, just like "SlotsSlot0". With no match
		// yet, the whole name is parsed.
		int.TryParse(Current.Substring(Matched.Length), out N);
		return N;
	}

	public bool Began (CustomTouch T) {
		return T.phase == TouchPhase.Began;
	}

	public bool Moved (CustomTouch T) {
		return T.phase == TouchPhase.Moved;
	}

	public bool Stationary (CustomTouch T) {
		return T.phase == TouchPhase.Stationary;
	}

	public bool Ended (CustomTouch T) {
		// Canceled counts as ended, so a drag or stroke also closes when the system interrupts the
		// touch.
		return T.phase == TouchPhase.Ended || T.phase == TouchPhase.Canceled;
	}

	public static void AddButtonListener (Button B, Action<int> Call, int Index) {
		// Index is captured per call, so a loop can bind each button to its own number.
		B.onClick.AddListener(() => Call(Index));
	}

	public IEnumerator LoadGame (int Mode) {
		LoadingGame = true;
		LastMode = GameMode;
		GameMode = Mode;
		GameEnded = false;
		// The screen goes dark over 0.25 s before StartGame, so the mode switch is hidden.
		yield return StartCoroutine(Fade(1, 0.25f));
		// Not waited for: StartGame runs on through the intro and the tutorials.
		StartCoroutine(game.StartGame(Mode));
		yield return StartCoroutine(Fade(0, 0.25f));
		LoadingGame = false;
	}

	public void Popup (string Message) {
		Popup(Message, (Action<bool>)null);
	}

	public void Popup (string Message, int Kind) {
		Popup(Message, (Action<bool>)null);
	}

	// With a callback the popup asks yes or no and hands the answer over; without one it only shows a yes button.
	public void Popup (string Message, Action<bool> Callback) {
		PopupCallback = Callback;
		PopupText.text = Message;
		// No is shown only when there is a callback to receive the answer.
		PopupNo.gameObject.SetActive(Callback != null);
		PopupMenu.SetActive(true);
	}

	void ClosePopup (bool Answer) {
		PopupMenu.SetActive(false);
		// The stored callback is cleared before it runs, so a callback that opens a new popup
		// keeps that popup's own callback.
		Action<bool> Callback = PopupCallback;
		PopupCallback = null;
		if (Callback != null) Callback(Answer);
	}

	// The player can cancel: LoadingCancel closes the LoadingMenu, which the waiting code reads as a cancel.
	public void LoadingExit (string Message) {
		LoadingText.text = Message;
		LoadingCancel.gameObject.SetActive(true);
		LoadingMenu.SetActive(true);
	}

	public void LoadingDark (string Message) {
		LoadingText.text = Message;
		// Without the cancel button the player must wait until the code closes LoadingMenu.
		LoadingCancel.gameObject.SetActive(false);
		LoadingMenu.SetActive(true);
	}

	public IEnumerator Fade (float Alpha, float Seconds) {
		FadeImage.gameObject.SetActive(true);
		Color C = FadeImage.color;
		float From = C.a;
		// The image starts from its current alpha: going from 0 to 1 over 0.25 s gives 0.4 at t =
		// 0.1. With Seconds 0 the loop is skipped and Alpha is set at once.
		for (float t = 0; t < Seconds; t += Time.deltaTime) {
			C.a = Mathf.Lerp(From, Alpha, t / Seconds);
			FadeImage.color = C;
			yield return null;
		}
		C.a = Alpha;
		FadeImage.color = C;
		// Hidden once fully clear, so it no longer covers the screen.
		FadeImage.gameObject.SetActive(Alpha > 0);
	}

	public IEnumerator FadeAudio (AudioSource Source, float Volume, float Seconds) {
		float From = Source.volume;
		for (float t = 0; t < Seconds; t += Time.deltaTime) {
			Source.volume = Mathf.Lerp(From, Volume, t / Seconds);
			yield return null;
		}
		// The loop stops before t reaches Seconds, so the exact target is set here.
		Source.volume = Volume;
	}

	public void Login () {
		LoginInput.text = PlayerName;
		LoginMenu.SetActive(true);
	}

	void LoginFinished () {
		// Keeps only letters, digits and spaces, then trims the ends: "  Bob!  " gives "Bob". An
		// empty result leaves the login menu open.
		string Name = KeyboardLetNumSpace(LoginInput.text).Trim();
		if (Name == "") return;
		PlayerName = Name;
		Saver.Set("PlayerName", Name);
		// Written to disk at once, unlike most Set calls in this class.
		Saver.Save();
		LoginMenu.SetActive(false);
	}

	public string KeyboardLetNum (string S) {
		return new string(S.Where(char.IsLetterOrDigit).ToArray());
	}

	public string KeyboardLetNumSpace (string S) {
		return new string(S.Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray());
	}

	public static string EscapeURL (string S) {
		return Uri.EscapeDataString(S);
	}

	// Also escapes '~', so no separator of the server's formats (: ; , ^ ~ `) is left in the text.
	public static string NEscapeURL (string S) {
		return Uri.EscapeDataString(S).Replace("~", "%7E");
	}

	public static string NUnEscapeURL (string S) {
		return Uri.UnescapeDataString(S);
	}

	public static string Hash (string S) {
		using (MD5 Md5 = MD5.Create()) {
			// Returns 32 lower-case hex digits of the UTF-8 text's MD5.
			return BitConverter.ToString(Md5.ComputeHash(Encoding.UTF8.GetBytes(S))).Replace("-", "").ToLowerInvariant();
		}
	}

	public static void TuneAdd (string Name, float Value) {
		Tunes[Name] = Value;
	}

	public static float Tune (string Name) {
		float Value;
		Tunes.TryGetValue(Name, out Value);
		return Value;
	}

	IAP FindIAP (string Id) {
		// Matches by the part after a dot: "coins" finds an iOSID ending ".coins". The first match
		// wins, and the result is null when none ends so.
		return App.IAPProducts.Find(P => P.iOSID.EndsWith("." + Id));
	}

	// The store's own price when it gives one, else the Apple price of the product's tier (tier 5 is $4.99).
	public string PurchasableItemCost (string Id) {
		IAP P = FindIAP(Id);
		if (Store != null) {
			Product Item = Store.products.WithID(P.iOSID);
			if (Item != null && !string.IsNullOrEmpty(Item.metadata.localizedPriceString)) return Item.metadata.localizedPriceString;
		}
		// Uses invariant culture, so the point is always '.': tier 10 gives "$9.99" in any locale.
		return "$" + (P.PriceTier - 0.01f).ToString("0.00", CultureInfo.InvariantCulture);
	}

	public void Purchase (string Id) {
		if (Store == null) Popup(Loc.L("StoreUnavailable"));
		else Store.InitiatePurchase(FindIAP(Id).iOSID);
	}

	public void Restore () {
		if (StoreExtensions == null) Popup(Loc.L("StoreUnavailable"));
		else StoreExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(Success => print("Restore: " + Success));
	}

	public void OnInitialized (IStoreController Controller, IExtensionProvider Extensions) {
		Store = Controller;
		StoreExtensions = Extensions;
	}

	public void OnInitializeFailed (InitializationFailureReason Reason) {
		print("Store failed to start: " + Reason);
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs E) {
		string Id = E.purchasedProduct.definition.id;
		// Game gets the short ID after the last dot, the same form FindIAP takes. Returning
		// Complete ends the transaction right away instead of leaving it pending.
		game.CompletePurchase(Id.Substring(Id.LastIndexOf('.') + 1));
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product Item, PurchaseFailureReason Reason) {
		Popup(Loc.L("PurchaseFailed") + " (" + Reason + ")");
	}

	public void RunVideo () {
		ShowOptions Options = new ShowOptions();
		// Only a fully watched video counts; skipped or failed shows pass false.
		Options.resultCallback = Result => game.FinishedRewardedVideo(Result == ShowResult.Finished);
		Advertisement.Show("rewardedVideo", Options);
	}

	public void Achievement (string Key, float Percent) {
		foreach (AchievementClass A in App.Achievements) {
			// Every achievement with this key gets the value as given, and the result of each
			// report is ignored.
			if (A.Key == Key) Social.ReportProgress(A.ID, Percent, Success => {});
		}
	}

	// Keeps a running total per key and reports the total; a negative amount (spending) leaves it as it is.
	public static void Score (string Key, int Amount = 1) {
		// The total is saved even when no leaderboard uses the key: saved 7 plus Amount 3 stores
		// and reports 10.
		int Total = Saver.GetInt("Score" + Key) + Math.Max(Amount, 0);
		Saver.Set("Score" + Key, Total);
		foreach (LeaderboardClass L in App.Leaderboards) {
			if (L.Key == Key) Social.ReportScore(Total, L.ID, Success => {});
		}
	}

	public void ShowLeaderboards () {
		Social.ShowLeaderboardUI();
	}

	public void ShowAchievements () {
		Social.ShowAchievementsUI();
	}

	static string StorePage (string AppleID, string BundleID) {
		// Any OS other than "iOS" gets the Google Play page.
		if (Settings.OS == "iOS") return "https://itunes.apple.com/app/id" + AppleID;
		return "https://play.google.com/store/apps/details?id=" + BundleID;
	}

	public void Rate () {
		Application.OpenURL(StorePage(App.AppleID, App.BundleID));
		game.RatedApp();
	}

	// "More3" opens App.MoreApps[3].
	public void MoreLink (string Name) {
		// The number starts after the first four characters, so Name must be "More" followed by an
		// index into App.MoreApps.
		MoreApp M = App.MoreApps[int.Parse(Name.Substring(4))];
		Application.OpenURL(StorePage(M.AppleID, M.GoogleID));
	}

	public static string GenerateAllLinks () {
		return "App Store: https://itunes.apple.com/app/id" + App.AppleID + "\nGoogle Play: https://play.google.com/store/apps/details?id=" + App.BundleID + "\n";
	}

	public void ShareTwitter (string Message) {
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + EscapeURL(Message));
	}

	public void ShareFacebook (string Url) {
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + EscapeURL(Url));
	}

	public static void SendEmail (string Subject, string Body) {
		// The recipient is left empty for the mail app to fill in.
		Application.OpenURL("mailto:?subject=" + EscapeURL(Subject) + "&body=" + EscapeURL(Body));
	}

	public static void SendText (string Message) {
		Application.OpenURL("sms:?body=" + EscapeURL(Message));
	}

	// Sent by name from Game.CrewReport; the server answers "1" on success.
	public void CrewAdvance (WWWForm Form) {
		StartCoroutine(CrewAdvancePost(Form));
	}

	IEnumerator CrewAdvancePost (WWWForm Form) {
		WWW Call = Server.POST("CrewAdvance.php", Form);
		yield return Call;
		// A network error and any reply other than exactly "1" both count as a failure.
		if (string.IsNullOrEmpty(Call.error) && Call.text == "1") game.CrewAdvanceSucceeded();
		else game.CrewAdvanceFailed();
	}
}
