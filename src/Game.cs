/*
 * Runs the per-frame camera and touch handling for a Unity MonoBehaviour that works through the
 * Camera on its own GameObject. Update spins the sky, and while the indicator menu is up it pins
 * start and finish arrows to the screen edge. It then branches on IsBuilding: with a piece held in
 * FlashingHolder, touches drag, rotate and scale that piece; without one, they pan, pinch-zoom or
 * tap to select a piece. Outside building it fills the race timers, moves the joystick pointer and
 * passes touches to nDraw. LateUpdate eases the camera toward Torso during play, and every camera
 * move shifts CloudHolder the opposite way.
 */
using UnityEngine;
using UnityEngine.UI;
using Boo.Lang;

public partial class Game : MonoBehaviour {
	// Inspector fields and state used across the Game pieces
	public static Menus Menu;
	/// <summary>
	/// Gets the frame's touches only while IsBuilding is false.
	/// </summary>
	public Draw nDraw;
	public TrackRoad TrackObjects;
	public GameObject TrackStart;
	public GameObject TrackEnd;
	/// <summary>
	/// The build camera's x and y are clamped to [-BuildLimit, BuildLimit] after every pan, inertia
	/// step and edge scroll.
	/// </summary>
	public float BuildLimit = 100;
	public int TrackObjectsAllowed = 50;
	public float DistanceForBuild = 0;
	/// <summary>
	/// Dragging a layer-12 object rewrites TrackStartPos and a layer-13 object rewrites
	/// TrackEndPos; the edge arrows point at these two positions.
	/// </summary>
	public Vector2 TrackStartPos;
	public Vector2 TrackEndPos;
	public System.Collections.Generic.List<BuildTrackObject> BuildTrackCreatedObjects;
	public System.Collections.Generic.List<GameObject> BuildTrackWarningObjects;
	public System.Collections.Generic.List<Material> BuildTrackWarningMaterials;
	public Vector2 BuildTrackPosition;
	public int BuildTrackIndex;
	public float BuildRaceDistance;
	public float BuildTrackHeading;
	public int ObjectsCreated;
	public bool IsBuilding;
	/// <summary>
	/// Set once a finger slides far enough or a second finger lands on the selected piece, and
	/// passed to DropDraggingObject when the touch ends.
	/// </summary>
	public GameObject DraggingObject;
	public int DraggingObjectType;
	/// <summary>
	/// Piece position minus the world point under the finger when the drag began, so the piece
	/// keeps its place relative to the finger instead of jumping under it.
	/// </summary>
	public Vector2 PieceDragOffset;
	/// <summary>
	/// The selected piece; while it is set, build touches edit it, and while it is null they move
	/// the camera.
	/// </summary>
	public GameObject FlashingHolder;
	public MeshRenderer[] FlashingMeshes;
	/// <summary>
	/// Set as soon as more than one finger is down on a selected piece and cleared only when all
	/// fingers lift, so a leftover single finger does not start a drag.
	/// </summary>
	public bool ManipulatingObject;
	/// <summary>
	/// Stays set across frames: it turns true once a finger moves more than DPI/80 pixels from
	/// TouchStart and is reset only when no touches remain.
	/// </summary>
	public bool SlidThisFrame;
	/// <summary>
	/// Set by a two-finger pinch and cleared when all fingers lift; while set, one-finger moves do
	/// not pan and a release is not taken as a tap.
	/// </summary>
	public bool PannedOrZoomed;
	public bool ObjectButtonBeingPressed;
	/// <summary>
	/// fingerId of the touch that began most recently in camera mode; only that finger pans.
	/// </summary>
	public int SlidingFinger;
	public Vector2 TouchStart;
	public Vector2 TouchLastFrame;
	/// <summary>
	/// Finger positions from the previous pinch frame; needs at least two entries before
	/// camera-mode input runs.
	/// </summary>
	public Vector2[] TwoFingersLastFrame;
	/// <summary>
	/// A value of 0 doubles as "no previous frame", so the first frame of a gesture records the
	/// angle without rotating.
	/// </summary>
	public float TwoFingersAngleLastFrame;
	public float TwoFingersDistanceLastFrame;
	/// <summary>
	/// CamInertia is the build camera's drift in world units per frame, added to its position every
	/// frame and decayed toward zero; CamOffset collects the same finger motion in inches and takes
	/// in the leftover inertia when all fingers lift.
	/// </summary>
	public Vector2 CamOffset;
	public Vector2 CamInertia;
	public GameObject TrackMenu;
	public GameObject TrackObjectsMenu;
	public Button[] TrackObjectsTabs;
	public GameObject TrackFlashingPanel;
	public GameObject TrackUnselectedPanel;
	public Button TrackObject;
	public Button TrackObjectDelete;
	public Button TrackObjectRotate;
	public Button TrackDelete;
	public GameObject FinishIndicatorMenu;
	/// <summary>
	/// Its sizeDelta sets both the off-screen margin and the edge inset for both arrows,
	/// StartIndicator included.
	/// </summary>
	public RectTransform FinishIndicator;
	public RectTransform StartIndicator;
	public Camera UICam;
	public Canvas TheCanvas;
	public Transform SkyDome;
	public Material SkyMat;
	/// <summary>
	/// Moved by the opposite of every camera move made in this class.
	/// </summary>
	public Transform CloudHolder;
	public GameObject[] CloudPrefabs;
	public GameObject[] Clouds;
	public GameObject StartMenu;
	public GameObject[] StartMenuObjects;
	public GameObject[] PauseMenuObjects;
	public GameObject[] GameMenuObjects;
	public GameObject GameMenu;
	public GameObject VersionText;
	public GameObject MainMenu;
	public GameObject TickerMenu;
	public Text TickerCurrency;
	public Text TickerWeekly;
	public Text TickerCareer;
	public GameObject BuildMenu;
	public GameObject PlayMenu;
	public Button PlayCode;
	public InputField PlayCodeInput;
	public GameObject Button_PlayButton;
	public GameObject Button_PlayButtonLoading;
	public GameObject ProfileMenu;
	public GameObject SettingsMenu;
	public Text SettingsLeftHanded;
	public Text SettingsFriendCode;
	public GameObject SlotsMenu;
	public GameObject SlotsInfo;
	public GameObject SlotsInfoMenu;
	public Text[] SlotsNames;
	public Text[] SlotsUnlockCosts;
	public int[] SlotCosts = {0, 3, 12, 27, 48};
	public InputField SlotsInfoName;
	public Text SlotsInfoCode;
	public Button SlotsInfoEdit;
	public Button SlotsInfoEditName;
	public Button SlotsInfoUpload;
	public GameObject SlotsInfoUploadApproved;
	public InputField TrackReportInput;
	/// <summary>
	/// Appended to the TrackCleared save key, which is set false whenever a camera-mode touch
	/// begins.
	/// </summary>
	public int VisibleSlot;
	public GameObject CharacterMenu;
	public GameObject[] CharacterPrefabs;
	public GameObject FacePrefab;
	public RuntimeAnimatorController IdleController;
	public Transform DrawPreviewRotatingObject;
	public Text CharacterName;
	public Text CharacterRecoveryValue;
	public Text CharacterUnlockVideoCounter;
	public Text[] CharacterCostValues;
	public Button[] CharacterButtons;
	public GameObject CharacterUnlockButton;
	public int[] CharacterCosts = {100, 200, 300, 400, 500, 600};
	public int VisibleCharacter;
	public bool WatchingCharacterVideo;
	public CharParam[] CharParams;
	public Transform TheHead;
	public int RunningAnimationHash;
	public Transform PlaceholderCharacter;
	public Transform HandPosition;
	public Gran GranScript;
	public GameObject ShopMenu;
	public Button ShopDoubler;
	public Button ShopRestore;
	public Text ShopDoublerPrice;
	public Text ShopPrice0;
	public Text ShopPrice1;
	public Text ShopPrice2;
	public Text ShopPrice3;
	public Text ShopPrice4;
	public Text ShopIAP0Value;
	public Text ShopIAP1Value;
	public Text ShopIAP2Value;
	public Text ShopIAP3Value;
	public Text ShopIAP4Value;
	public GameObject StoreRowRate;
	public GameObject StoreRowFacebook;
	public GameObject StoreRowTwitter;
	public bool StoreRatePressedYet;
	public bool StoreFacebookPressedYet;
	public bool StoreTwitterPressedYet;
	public Rigidbody Torso;
	public Rigidbody Hammer;
	public Transform HammerDummy;
	public Rigidbody InGameWorldHammerFollow;
	public Rigidbody OtherCrew;
	public Transform NewTorso;
	public Transform NewZInvisibleWall;
	public GameObject NewInvisibleWall;
	public GameObject InvisibleWall;
	public Transform CubeHolder;
	public float CubeLength = 1;
	public GameObject CheckpointHolder;
	public GameObject PartyWear;
	public GameObject TrackBG;
	public GameObject Player_;
	public GameObject Hammer_;
	public GameObject NewHammer0;
	public GameObject NewHammer1;
	public GameObject NewHammer2;
	public GameObject NewHammer3;
	public Animator NewHammer3Anim;
	public float MaxDistanceFromTorsoToHammer = 1.5f;
	public RectTransform JoystickLeft;
	public RectTransform JoystickRight;
	public RectTransform JoystickToUse;
	/// <summary>
	/// Placed inside its parent rect at half the parent's size times a vector no longer than 1.
	/// </summary>
	public RectTransform InGameJoystickPointer;
	public RectTransform InGameBox;
	public Vector2 PosToUse;
	/// <summary>
	/// Joystick position shown when no finger is down; it is clamped to length 1 before use.
	/// </summary>
	public Vector2 BigPoint;
	public Vector2 MousePos;
	public Vector2 MouseLast;
	public Vector3 MouseDifferenceLast;
	public Vector3 Val;
	public Vector3 TargetPos;
	public bool SkipFrame;
	public bool TouchedYet;
	public bool OutOfBoundsing;
	/// <summary>
	/// While true, both arrows stay hidden and the race HUD, joystick and camera follow are
	/// skipped.
	/// </summary>
	public bool Intro;
	/// <summary>
	/// While true, MatchTime grows by each frame's deltaTime.
	/// </summary>
	public bool Dropped;
	public bool TutorialPlaythrough;
	public float MatchTime;
	/// <summary>
	/// Counts seconds of race frames in which at least one finger was down.
	/// </summary>
	public float Activity;
	public float Counter;
	public int GameMode;
	public int PrevMode;
	public GameObject IntroMenu;
	public Text IntroTrackName;
	public Text IntroTrackCreatorName;
	public Text[] IntroTrackRecordNames;
	public Text[] IntroTrackRecordTimes;
	public GameObject InGameMenu;
	public GameObject InGameWorldMenu;
	public GameObject InGameBoxMenu;
	public GameObject InGamePause;
	/// <summary>
	/// Index 3 shows the running MatchTime and indices 0 to 2 show the track records; because
	/// ActiveTrackRecordTimes holds three values, this array must have at most four entries.
	/// </summary>
	public Text[] InGameTimes;
	public RectTransform InGameCard;
	public Text InGameCoins;
	public Image InGameCoinsIcon;
	public Text InGameCoinsText;
	public Text InGamePartyCount;
	public Image InGamePartyIcon;
	public Text InGamePartyText;
	public Text InGameRanText;
	public Text InGameRunsText;
	public RectTransform InGamePiList;
	public RectTransform InGameXYZ;
	public Image InGameHammer;
	public Image InGameHammerAdvisor;
	public GameObject PauseMenu;
	public GameObject ReportCrewBox;
	public string ActiveTrackData = "";
	public int ActiveTrackID;
	public string ActiveTrackName = "";
	public string ActiveTrackCreatorName = "";
	public string ActiveTrackInviteCode = "";
	public string[] ActiveTrackRecordNames = new string[3];
	/// <summary>
	/// A value of 0 means no record and shows as empty text.
	/// </summary>
	public float[] ActiveTrackRecordTimes = new float[3];
	public bool TrackFromCode;
	public bool TrackReplay;
	public bool TrackRestart;
	public GameObject GameOverMenu;
	public GameObject GameOverMedalInfo;
	public GameObject GameOverBonusMenu;
	public GameObject GameOverPayoutMenu;
	public GameObject GameOverRateMenu;
	public GameObject GameOverPayoutBoxDetails;
	public Text GameOverResult;
	public Text GameOverTimesTrackName;
	public Text GameOverTimesTrackCode;
	public Text[] GameOverTimes;
	public Text[] GameOverTimesNames;
	public Text[] GameOverPayoutCurrencyPieces;
	public Text[] GameOverPayoutCareerPieces;
	public Text[] GameOverPayoutWeeklyPieces;
	public Text GameOverPayoutCurrency;
	public Text GameOverPayoutCareer;
	public Text GameOverPayoutWeekly;
	public Text GameOverPayoutBonusCurrency;
	public Text GameOverPayoutBonusCareer;
	public Text GameOverPayoutBonusWeekly;
	public int GameOverYourRank;
	public int GameOverCurrencyEarned;
	public int GameOverCareerEarned;
	public int GameOverWeeklyEarned;
	public bool GameOvering;
	public bool GameOvered;
	public bool IsGameOver;
	public AudioSource MusicSource;
	public AudioSource SongsSource;
	public AudioClip[] Songs;
	public AudioSource TapSource;
	public AudioSource BackgroundTapSource;
	public AudioClip[] TapSounds;
	public AudioClip[] HammerSounds;
	public AudioClip[] HammerSounds_;
	public Image Crew;
	public Text CodeBox;
	public Image CrewRank;
	public Sprite[] CrewRankIcons;
	public GameObject CrewRankBox;
	public bool ServerTimeUpdateAttempted;
	public bool RecievedServerTime;
	public int tReceiveError;
	public float UpdatesPerSecond = 0.1f;
	public bool Freebie;
	public bool VideoAccessed;
	public int KeyAmount = 1;
	public int HammerPrice;
	public int HammerAdvisorPrice;
	public int NewHammerPrice;
	public int NewHammerAdvisorPrice;
	public int GlassPrice;
	public int LifePrice;
	public int RestartPrice;
	public int CoinsEarned;
	public int ReportKillScore;
	public int ReportKillScore2;
	public int ReportKillScore3;
	public int ReportWeeklyParty;
	public int ReportCareerParty;
	public int ReportKidsFlown;
	public int ReportStoneHits;
	public int ReportHurdlesHit;
	public int ReportCoinEarn;
	public int ReportCoinEarn2;
	public int ReportCoinSpend;
	public int ReportGemEarn;
	public int ReportGemEarn2;
	public int ReportGemSpend;
	public int ReportNuggetEarn;
	public int ReportNuggetEarn2;
	public int ReportNuggetSpend;
	public float ReportHighestSpeed;
	public int ReportFacesDrawn;
	public int ReportSparkles;
	public int ReportHandHits;
	public float ReportMaxPlayerDistance;
	public System.Collections.Generic.List<GameObject> KidsLineUp;
	public int PersonSpawn;
	public int PersonsCreated;
	public int PersonsHit;
	public float WheelSpin;
	public float GuySpin;
	public float GuySpinZ;
	public int CarsCreated;
	public int CarSpawn;
	public bool HappyKey;
	public bool LifeKey;
	public int MaximumSpawnXPosition;
	public int MaximumSpawnYPosition;
	public string ControlTip;
	public int BalloonCount;
	public bool ColorCoin;
	public bool ColorGem;
	public bool ColorRun;
	public float PropellerSpin;
	public bool WaitingForPurchase;
	public int TicksProcessed;
	public int ACounter;
	public GameObject CrewMenu;
	public GameObject CrewRow;
	public GameObject CrewLoadingWheel;
	public GameObject CrewOutMenu;
	public GameObject CrewInMenu;
	public Button[] CrewOutTabs;
	public Button[] CrewInTabs;
	public int CrewCategory;
	public int InCrewCategory;
	public bool CrewDebug;
	public Crew YourCrew;
	public int CrewMembers;
	public int CrewMembersLimit = 20;
	public float CrewBonusPercentage = 0.5f;
	public int CrewPietyRequirement = 0;
	public int NumberOfJoinableCrews = 6;
	public Sprite[] CrewIcons;
	public bool NeedToSubtractCost;
	public int TimeSinceLastCrewButton = 60;
	public int LastConquestBoardUpdate = 60;
	public int LastCareerBoardUpdate = 60;
	public int LastCrewChatUpdate = 9999;
	public int ConquestSecondsRemaining;
	public System.Collections.Generic.List<Crew> ParsedUnfilledCrew;
	public System.Collections.Generic.List<Crew> UnfilledCrews;
	public System.Collections.Generic.List<Crew> SearchedCrews;
	public System.Collections.Generic.List<Crew> ListedCrews;
	public bool ViewingSearchResults;
	public GameObject CrewJoinMenu;
	public GameObject CrewJoinRow;
	public RectTransform CrewJoinPurchaseCenter;
	public RectTransform CrewJoinPurchaseCenterMessageMask;
	public Button CrewSearchButton;
	public Button CrewSearchCancelButton;
	public InputField CrewSearchInput;
	public GameObject[] JoinCrewRows;
	public Text[] JoinCrewTops;
	public Text[] JoinCrewTops2;
	public Text[] JoinCrewNames;
	public Image[] JoinCrewIcons;
	public Text[] JoinCrewMembers;
	public Text[] JoinCrewCareer;
	public Text[] JoinCrewWeekly;
	public Text[] JoinCrewTags;
	public GameObject CrewCreateMenu;
	public InputField CrewCreateName;
	public InputField CrewCreateTag;
	public InputField CrewCreateMotto;
	public InputField CrewCreateNameInput;
	public InputField CrewCreateTagInput;
	public InputField CrewCreateMottoInput;
	public Text CrewCreateNameError;
	public Text CrewCreateTagError;
	public Toggle CrewCreatePrivacy;
	public Toggle AreYouSureTogglePublic;
	public Button CrewCreateIcon;
	public Image CrewCreateIconImage;
	public Text CrewCreateIconTag;
	public Button CrewCreateButton;
	public bool CrewNameApproved;
	public bool CrewTagApproved;
	public int CrewCreateIconIndex;
	public int CrewIconIndex;
	public GameObject CrewChooseIconMenu;
	public Button CrewChooseIconButton;
	public GameObject CrewMineMenu;
	public Text CrewMineTag;
	public Text CrewMineName;
	public Text CrewMineDescription;
	public Text CrewMineMembersValue;
	public Text CrewMineInviteCodeValue;
	public Image CrewMineIcon;
	public Text CrewMineCareer;
	public Text CrewMineWeekly;
	public Text CrewMineProductionValue;
	public Text CrewMineProductionFormula;
	public Button CrewMineKickButton;
	public Button CrewMineMottoButton;
	public Text CrewMineMessage;
	public Text CrewMineMessage2;
	public RectTransform CrewMineMessageParent;
	public RectTransform CrewMineMessageRect;
	public RectTransform CrewMineMessageRect2;
	public GameObject CrewMineMembersRow;
	public Image[] CrewMineMemberRows;
	public Text[] CrewMineMembersNames;
	public Text[] CrewMineMembersWeekly;
	public Text[] CrewMineMembersCareer;
	public Text InCrewYourCareer;
	public Text InCrewYourWeekly;
	public GameObject CrewKickMenu;
	public Button[] CrewKickButtons;
	public Text[] CrewKickButtonTexts;
	public GameObject CrewMottoMenu;
	public Toggle CrewMottoPrivacy;
	public InputField CrewMottoSubmitBox;
	public GameObject CrewBoardsMenu;
	public ScrollRect CrewBoardsScroll;
	public GameObject CrewBoardsWeeklyBanner;
	public GameObject CrewBoardsCareerBanner;
	public Text CrewBoardsConquestEnds;
	public Text[] CrewBoardsWeeklyPrizeAmounts;
	public GameObject[] CrewBoardsRewardHeaders;
	public Sprite CrewBoardsWeeklyBox;
	public Sprite CrewBoardsCareerBox;
	public GameObject[] CrewBoardsRows;
	public Text[] CrewBoardsNumbers;
	public Text[] CrewBoardsNames;
	public Text[] CrewBoardsValues;
	public Image[] CrewBoardsValueBoxes;
	public Image[] CrewBoardsIcons;
	public Text[] CrewBoardsTags;
	public int CrewBoardsRowsRequested;
	public int BoardToShow;
	public System.Collections.Generic.List<Crew> LastConquestMessage;
	public System.Collections.Generic.List<Crew> LastCareerMessage;
	public int LastConquestRank;
	public int LastCareerRank;
	public GameObject CrewChatMenu;
	public InputField CrewChatInput;
	public InputField ChatInput;
	public GameObject CrewChatMessageObject;
	public System.Collections.Generic.List<Text> CrewChatMessageObjects;
	public System.Collections.Generic.List<string> CrewChatPlayers;
	public System.Collections.Generic.List<string> CrewChatMessages;
	public int CrewChatLastMessageID;
	
	/// <summary>
	/// Order each frame: sky animation and edge arrows, then match timing, then either build input
	/// or race input, depending on IsBuilding.
	/// </summary>
	public virtual void Update () {
		Menu.CheckButtons ();
		// Turns the dome one degree per second about its local Y axis and scrolls the sky texture
		// by 0.01 per second, so the texture repeats every 100 seconds.
		SkyDome.Rotate (new Vector3 (0, Time.deltaTime, 0), Space.Self);
		Vector2 TextureOffset = SkyMat.mainTextureOffset;
		TextureOffset.x = SkyMat.mainTextureOffset.x + Time.deltaTime * .01f;
		SkyMat.mainTextureOffset = TextureOffset;
		if (FinishIndicatorMenu.activeSelf) {
			Vector3 ScreenCoords = GetComponent<Camera> ().WorldToScreenPoint (new Vector3 (TrackEndPos.x, TrackEndPos.y, 0));
			// The arrow shows only when the target lies more than the arrow's width outside any
			// screen edge; the test uses sizeDelta.x for both axes.
			if (!Intro && (ScreenCoords.x <= 0 - FinishIndicator.sizeDelta.x || ScreenCoords.x >= Screen.width + FinishIndicator.sizeDelta.x || ScreenCoords.y <= 0 - FinishIndicator.sizeDelta.x || ScreenCoords.y >= Screen.height + FinishIndicator.sizeDelta.x)) {
				FinishIndicator.gameObject.SetActive (true);
				Vector3 ScreenCenter = new Vector3 (Screen.width, Screen.height, 0) / 2;
				ScreenCoords -= ScreenCenter;
				// After subtracting 90°, cos holds the sine of the target direction and sin holds
				// its cosine, so cos > 0 means the target is above center, and m = cos / sin is
				// the slope dy/dx of the line from center to target.
				var angle = Mathf.Atan2 (ScreenCoords.y, ScreenCoords.x);
				angle -= 90 * Mathf.Deg2Rad;
				float cos = Mathf.Cos (angle);
				float sin = -Mathf.Sin (angle);
				ScreenCoords = ScreenCenter + new Vector3 (sin * 150, cos * 150, 0);
				
				float m = cos / sin;
				// Half the screen size less half the arrow's sizeDelta: the farthest the arrow's
				// center is placed from the screen center.
				Vector3 ScreenBounds = ScreenCenter - new Vector3 (FinishIndicator.sizeDelta.x * .5f, FinishIndicator.sizeDelta.y * .5f, 0);
				// The arrow first goes on the top or bottom edge along that line; if that x falls
				// past a side edge, it slides to the side edge instead. Example: on a 1000x500
				// screen with a 100x100 arrow and the target 1000 px right and 100 px up from
				// center, the bounds are (450, 200) and m = 0.1. The top edge gives x = 2000,
				// which is past 450, so the arrow goes to (450, 45), or pixel (950, 295).
				if (cos > 0) {
					ScreenCoords = new Vector3 (ScreenBounds.y / m, ScreenBounds.y, 0);
				} else {
					ScreenCoords = new Vector3 (-ScreenBounds.y / m, -ScreenBounds.y, 0);
				}
				
				if (ScreenCoords.x > ScreenBounds.x) {
					ScreenCoords = new Vector3 (ScreenBounds.x, ScreenBounds.x * m, 0);
				} else if (ScreenCoords.x < -ScreenBounds.x) {
					ScreenCoords = new Vector3 (-ScreenBounds.x, -ScreenBounds.x * m, 0);
				}
				ScreenCoords += ScreenCenter;
				Vector2 SSP = new Vector2 ();
				// Converts the screen pixel to a point on the main canvas through UICam, then to
				// world space, so the arrow's transform can be moved there while keeping its own
				// z.
				RectTransformUtility.ScreenPointToLocalPointInRectangle (Menus.MainCanvasRect,
				                                                         ScreenCoords,
				                                                         UICam, out SSP);
				
				float WorldX = Menus.MainCanvas.transform.TransformPoint (SSP).x;
				Vector3 pos = FinishIndicator.position;
				pos.x = WorldX;
				FinishIndicator.position = pos;
				
				float WorldY = Menus.MainCanvas.transform.TransformPoint (SSP).y;
				Vector3 pos2 = FinishIndicator.position;
				pos2.y = WorldY;
				FinishIndicator.position = pos2;
			} else {
				FinishIndicator.gameObject.SetActive (false);
			}
			// The start marker uses the same placement, with the test inverted: its arrow hides
			// during Intro or when the marker is on screen.
			ScreenCoords = GetComponent<Camera> ().WorldToScreenPoint (new Vector3 (TrackStartPos.x, TrackStartPos.y, 0));
			if (Intro || !(ScreenCoords.x <= 0 - FinishIndicator.sizeDelta.x || ScreenCoords.x >= Screen.width + FinishIndicator.sizeDelta.x || ScreenCoords.y <= 0 - FinishIndicator.sizeDelta.x || ScreenCoords.y >= Screen.height + FinishIndicator.sizeDelta.x)) {
				StartIndicator.gameObject.SetActive (false);
			} else if (Menus.GameMode == 0) {//only display at main menu
				// When the start is off screen outside the main menu, this arrow keeps whatever
				// active state it already had.
				StartIndicator.gameObject.SetActive (true);
				Vector3 ScreenCenter = new Vector3 (Screen.width, Screen.height, 0) / 2;
				ScreenCoords -= ScreenCenter;
				var angle = Mathf.Atan2 (ScreenCoords.y, ScreenCoords.x);
				angle -= 90 * Mathf.Deg2Rad;
				float cos = Mathf.Cos (angle);
				float sin = -Mathf.Sin (angle);
				ScreenCoords = ScreenCenter + new Vector3 (sin * 150, cos * 150, 0);
				
				float m = cos / sin;
				Vector3 ScreenBounds = ScreenCenter - new Vector3 (FinishIndicator.sizeDelta.x * .5f, FinishIndicator.sizeDelta.y * .5f, 0);
				if (cos > 0) {
					ScreenCoords = new Vector3 (ScreenBounds.y / m, ScreenBounds.y, 0);
				} else {
					ScreenCoords = new Vector3 (-ScreenBounds.y / m, -ScreenBounds.y, 0);
				}
				
				if (ScreenCoords.x > ScreenBounds.x) {
					ScreenCoords = new Vector3 (ScreenBounds.x, ScreenBounds.x * m, 0);
				} else if (ScreenCoords.x < -ScreenBounds.x) {
					ScreenCoords = new Vector3 (-ScreenBounds.x, -ScreenBounds.x * m, 0);
				}
				ScreenCoords += ScreenCenter;
				Vector2 SSP = new Vector2 ();
				RectTransformUtility.ScreenPointToLocalPointInRectangle (Menus.MainCanvasRect,
				                                                        ScreenCoords,
				                                                        UICam, out SSP);
				
				float WorldX = Menus.MainCanvas.transform.TransformPoint (SSP).x;
				Vector3 pos = StartIndicator.position;
				pos.x = WorldX;
				StartIndicator.position = pos;
				
				float WorldY = Menus.MainCanvas.transform.TransformPoint (SSP).y;
				Vector3 pos2 = StartIndicator.position;
				pos2.y = WorldY;
				StartIndicator.position = pos2;
			}
		}
		if (Dropped) {
			MatchTime += Time.deltaTime;
		}
		if (IsBuilding) {
			// Built fresh each frame, so finger positions never carry over; a zero entry means the
			// slot is not yet filled.
			Vector2[] TwoFingers = new Vector2[2];
			if (FlashingHolder) {
				foreach (CustomTouch t in Menus.Touches) {
					// With several fingers down, the selected piece becomes the dragged object and
					// single-finger dragging is locked out for the rest of the gesture.
					if (Menus.Touches.Length > 1) {
						ManipulatingObject = true;
						if (!DraggingObject)
							DraggingObject = FlashingHolder;
						if (!SlidThisFrame) {
							// The first finger fills slot 0; the next fills slot 1 and triggers
							// the angle and spread update.
							if (TwoFingers [0] == Vector2.zero) {
								TwoFingers [0] = t.position;
							} else {
								TwoFingers [1] = t.position;
								Vector2 SV = TwoFingers [0];
								Vector2 TD = TwoFingers [1];
								float AngleDiff = Mathf.Atan2 (SV.y - TD.y, SV.x - TD.x) * 180 / Mathf.PI;
								// Layers 12 and 13 are the objects that rewrite TrackStartPos and
								// TrackEndPos when dragged; they can be moved but are never
								// rotated or scaled.
								if (FlashingHolder.layer != 12 && FlashingHolder.layer != 13) {
									// only rotate if the last frame had been a part of the same 2-finger gesture
									if (TwoFingersAngleLastFrame != 0) {
										// DeltaAngle(current, last) is the last angle minus the
										// current one, wrapped to [-180, 180]; the resulting z
										// angle is then rounded to 0.1 degree.
										FlashingHolder.transform.Rotate (new Vector3 (0,
											0,
											Mathf.DeltaAngle (AngleDiff, TwoFingersAngleLastFrame)));
										FlashingHolder.transform.eulerAngles = new Vector3 (FlashingHolder.transform.eulerAngles.x,
											FlashingHolder.transform.eulerAngles.y,
											Mathf.Round (FlashingHolder.transform.eulerAngles.z * 10) * 0.1f);


										//Piece scaling
										float diffdist = (Vector2.Distance (TwoFingers [0], TwoFingers [1]) - TwoFingersDistanceLastFrame) * Time.deltaTime * (300f/Settings.DPI) * 0.2f;
										// diffdist is the change in finger spread times deltaTime,
										// 300/DPI and 0.2. The x scale grows by that fraction and
										// is rounded to 0.01, then y is set equal to x and z is
										// left as it is. Example: a spread that grows by 50 px in
										// a 0.02 s frame at DPI 300 gives diffdist 0.2, so scale
										// 1.0 becomes 1.2. A result below 0.1 or above 4 brings
										// back PrevScale.
										var PrevScale = FlashingHolder.transform.localScale;
										FlashingHolder.transform.localScale = new Vector3 (FlashingHolder.transform.localScale.x + (FlashingHolder.transform.localScale.x * diffdist),
											FlashingHolder.transform.localScale.y,
											FlashingHolder.transform.localScale.z);
										FlashingHolder.transform.localScale = new Vector3 (Mathf.Round (FlashingHolder.transform.localScale.x * 100) * 0.01f,
											FlashingHolder.transform.localScale.y,
											FlashingHolder.transform.localScale.z);
										FlashingHolder.transform.localScale = new Vector3 (FlashingHolder.transform.localScale.x,
											FlashingHolder.transform.localScale.x,
											FlashingHolder.transform.localScale.z);

										// limit the maximum scale of a piece
										if (FlashingHolder.transform.localScale.x < 0.1f ||
										    FlashingHolder.transform.localScale.x > 4)
											FlashingHolder.transform.localScale = PrevScale;
									}

									// Recorded for the next frame's rotation and scale deltas.
									TwoFingersAngleLastFrame = AngleDiff;
									TwoFingersDistanceLastFrame = Vector2.Distance (TwoFingers [0], TwoFingers [1]);
								}
							}
						}
						
					}
					
					
					// TouchStart anchors the slide threshold that starts a drag.
					if (Menu.Began (t)) {
						TouchStart = t.position;
					} else if (Menu.Moved (t) || Menu.Stationary (t)) {
						// Only a lone finger drags; once ManipulatingObject is set, a remaining
						// finger does nothing until all fingers lift.
						if (Menus.Touches.Length == 1 && !ManipulatingObject) {
							if (DraggingObject) {//dragging by user
								// The piece follows the finger at a depth of -transform.position.z
								// from the camera, shifted by PieceDragOffset; x and y then snap
								// to 0.01 units and z is forced to 0.
								DraggingObject.transform.position = GetComponent<Camera> ().ScreenToWorldPoint (new Vector3 (
									t.position.x,
									t.position.y,
									-transform.position.z)) + new Vector3 (
									PieceDragOffset.x,
									PieceDragOffset.y, 0f);
								DraggingObject.transform.position = new Vector3 (
									Mathf.Round (DraggingObject.transform.position.x * 100) / 100, DraggingObject.transform.position.y,
									DraggingObject.transform.position.z);
								DraggingObject.transform.position = new Vector3 (
									DraggingObject.transform.position.x,
									Mathf.Round (DraggingObject.transform.position.y * 100) / 100,
									DraggingObject.transform.position.z);
								DraggingObject.transform.position = new Vector3 (
									DraggingObject.transform.position.x,
									DraggingObject.transform.position.y, 
									0);
								if (DraggingObject.layer == 12)
									TrackStartPos = new Vector3 (DraggingObject.transform.position.x, DraggingObject.transform.position.y, 0);
								else if (DraggingObject.layer == 13)
									TrackEndPos = new Vector3 (DraggingObject.transform.position.x, DraggingObject.transform.position.y, 0);
								
								// Edge scrolling: when the finger is within 80 * (Settings.DPI /
								// 300) pixels of a screen edge, the camera moves toward that edge
								// by the finger's pixel depth into the margin times deltaTime *
								// (300 / DPI), then is clamped to BuildLimit.
								if (DraggingObject) {
									Vector3 OldPos = transform.position;
									transform.position = new Vector3 (
										transform.position.x + Mathf.Clamp (t.position.x + 80 * (Settings.DPI / 300) - Screen.width, 0, 9999) *
										(Time.deltaTime * (300f / Settings.DPI)),
										transform.position.y,
										transform.position.z);
									transform.position = new Vector3 (
										transform.position.x - Mathf.Clamp (80 * (Settings.DPI / 300) - t.position.x, 0, 9999) *
										(Time.deltaTime * (300f / Settings.DPI)),
										transform.position.y,
										transform.position.z);
									transform.position = new Vector3 (
										transform.position.x,
										transform.position.y + Mathf.Clamp (t.position.y + 80 * (Settings.DPI / 300) - Screen.height, 0, 9999) *
										(Time.deltaTime * (300f / Settings.DPI)),
										transform.position.z);
									transform.position = new Vector3 (
										transform.position.x,
										transform.position.y - Mathf.Clamp (80 * (Settings.DPI / 300) - t.position.y, 0, 9999) *
										(Time.deltaTime * (300f / Settings.DPI)),
										transform.position.z);
									transform.position = new Vector3 (
										Mathf.Clamp (transform.position.x, -BuildLimit, BuildLimit),
										transform.position.y,
										transform.position.z);
									transform.position = new Vector3 (
										transform.position.x,
										Mathf.Clamp (transform.position.y, -BuildLimit, BuildLimit),
										transform.position.z);
									var DeltaPos = transform.position - OldPos;
									CloudHolder.Translate (-DeltaPos, Space.Self);
								}
							} else if (!SlidThisFrame && (Vector2.Distance (t.position, TouchStart) > Settings.DPI * 1f / 80)) { //not ready to drag yet and pointer has moved
								// A drag of the selected piece starts once the finger moves more
								// than 1/80 inch, for example 4 px at DPI 320.
								SlidThisFrame = true;
								Vector3 WorldTouchPos = GetComponent<Camera> ().ScreenToWorldPoint (new Vector3 (t.position.x,
									t.position.y,
									-transform.position.z));
								PieceDragOffset = new Vector2 (FlashingHolder.transform.position.x - WorldTouchPos.x, 
									FlashingHolder.transform.position.y - WorldTouchPos.y);
								DraggingObject = FlashingHolder.gameObject;
							}
						}
					} else if (Menu.Ended (t) && DraggingObject) {
						// Lifting the finger ends the drag through DropDraggingObject.
						DropDraggingObject ();
					}
				}
				// Clearing these to 0 marks the next two-finger frame as a new gesture, so it
				// records the angle and spread without jumping.
				if (Menus.Touches.Length < 2) {
					TwoFingersAngleLastFrame = 0;
					TwoFingersDistanceLastFrame = 0;
				}
				// With all fingers up, the next touch can start a new slide or manipulation.
				if (Menus.Touches.Length == 0) {
					ManipulatingObject = false;
					SlidThisFrame = false;
				}
			} else {
				// No piece is selected: one finger pans with inertia, two fingers pinch-zoom, and
				// a tap without sliding selects a piece.
				foreach (CustomTouch t in Menus.Touches) {
					if (TwoFingers [0] == Vector2.zero) {
						TwoFingers [0] = t.position;
					} else {
						TwoFingers [1] = t.position;
					}
					if (Menu.Began (t)) {
						// Every new touch here clears the saved TrackCleared flag of the visible
						// slot.
						Saver.Set ("TrackCleared" + VisibleSlot.ToString (), false);
						SlidingFinger = t.fingerId;
						TouchStart = t.position;
						TouchLastFrame = t.position;
						// Seeds the previous pinch positions, so the first zoom frame compares
						// against the current spread; this count comes from Unity's
						// Input.touchCount rather than Menus.Touches.
						if (Input.touchCount > 1) {
							TwoFingersLastFrame [0] = TwoFingers [0];
							TwoFingersLastFrame [1] = TwoFingers [1];
						}
					} else if (Menu.Stationary (t)) {
						if (t.fingerId == SlidingFinger && Menus.Touches.Length == 1) {
							// A finger held still damps the drift quickly (lerp factor 30 *
							// deltaTime), so lifting it does not fling the camera.
							CamInertia = Vector2.Lerp (CamInertia, Vector2.zero, Time.deltaTime * 30);
						}
					} else if (Menu.Moved (t)) {
						if (t.fingerId == SlidingFinger && Menus.Touches.Length == 1) {
							if (Vector2.Distance (t.position, TouchStart) > Settings.DPI * 1f / 80) {
								SlidThisFrame = true;
							}
							if (SlidThisFrame && !PannedOrZoomed) {
								// Finger motion is turned from pixels into inches, and the inertia
								// gets six times that (0.15 * 40), opposite to the finger.
								// Example: 60 px right at DPI 300 gives CamOffset.x -= 0.2 and
								// CamInertia.x -= 1.2.
								CamOffset.x -= (t.position.x - TouchLastFrame.x) / Settings.DPI;
								CamInertia.x -= (t.position.x - TouchLastFrame.x) / Settings.DPI * .15f * 40;
								CamOffset.y -= (t.position.y - TouchLastFrame.y) / Settings.DPI;
								CamInertia.y -= (t.position.y - TouchLastFrame.y) / Settings.DPI * .15f * 40;
							}
							TouchLastFrame = t.position;
						}
					} else if (Menu.Ended (t)) {
						if (!SlidThisFrame) {
							if (!PannedOrZoomed) {
								Vector3 WorldTouchPos = GetComponent<Camera> ().ScreenToWorldPoint (new Vector3 (t.position.x,
									t.position.y,
									-transform.position.z));
								RaycastHit hit = new RaycastHit ();
								Ray ray = GetComponent<Camera> ().ScreenPointToRay (new Vector3 (t.position.x, t.position.y, 0));
								
								// A tap casts a ray from the camera through the finger. Start and
								// finish markers (layers 12 and 13) are taken directly, while
								// other colliders are taken through their parent, which must
								// exist. FlashPiece is started by name, so Unity looks for a
								// coroutine of that name on this MonoBehaviour.
								if (Physics.Raycast (ray, out hit, 9999)) {
									GameObject PieceToPickUp;
									if (hit.collider.gameObject.layer == 12 || hit.collider.gameObject.layer == 13) {
										PieceToPickUp = hit.collider.gameObject;
									} else {
										PieceToPickUp = hit.collider.transform.parent.gameObject;
									}
									StartCoroutine ("FlashPiece", PieceToPickUp);
								}
							}
						}
					}
				}
				// With all fingers up, the remaining inertia is added to CamOffset and the pinch
				// lock is released.
				if (Menus.Touches.Length == 0) {
					SlidThisFrame = false;
					CamOffset.x += CamInertia.x;
					CamOffset.y += CamInertia.y;
					PannedOrZoomed = false;
				}
				if (Menus.Touches.Length == 2) {
					// Pinch zoom: spreading the fingers by one inch reduces orthographicSize by 4.
					// The size stays at least 2, the race camera's size. Inertia is cleared so the
					// pan does not continue.
					PannedOrZoomed = true;
					GetComponent<Camera> ().orthographicSize -= (Vector2.Distance (TwoFingers [0], TwoFingers [1]) - Vector2.Distance (TwoFingersLastFrame [0], TwoFingersLastFrame [1])) / Settings.DPI * 4;
					GetComponent<Camera> ().orthographicSize = Mathf.Max (GetComponent<Camera> ().orthographicSize, 2);
					TwoFingersLastFrame [0] = TwoFingers [0];
					TwoFingersLastFrame [1] = TwoFingers [1];
					CamInertia = Vector2.zero;
				}
				// The drift decays by lerp factor 8 * deltaTime each frame and moves the camera,
				// which is then clamped to BuildLimit.
				CamInertia = Vector2.Lerp (CamInertia, Vector2.zero, Time.deltaTime * 8);
				Vector3 OldPos = transform.position;
				transform.position = new Vector3 (
					transform.position.x + CamInertia.x,
					transform.position.y + CamInertia.y,
					transform.position.z);
				transform.position = new Vector3 (Mathf.Clamp (transform.position.x, -BuildLimit, BuildLimit),
					transform.position.y,
					transform.position.z);
				transform.position = new Vector3 (transform.position.x,
					Mathf.Clamp (transform.position.y, -BuildLimit, BuildLimit),
					transform.position.z);
				var DeltaPos = transform.position - OldPos;
				CloudHolder.Translate (-DeltaPos, Space.Self);
			}
		} else {
			// The race HUD runs only outside the main menu (GameMode 0) and after the intro; mode
			// -2 also skips the timer texts.
			if (Menus.GameMode != 0 && !Intro) {
				if (Menus.GameMode != -2) {
					for (int i = 0; i < InGameTimes.Length; i++) {
						if (i == 3) {
							
							InGameTimes [i].text = SecondsToBreakdown (MatchTime);
						} else if (ActiveTrackRecordTimes [i] == 0) {
							
							InGameTimes [i].text = "";
						} else {
							InGameTimes [i].text = SecondsToBreakdown (ActiveTrackRecordTimes [i]);
						}
					}
				}
				// Each held touch places the joystick pointer; with several touches, the last one
				// processed wins.
				foreach (CustomTouch t in Menus.Touches) {
					TouchedYet = true;
					if (Menu.Began (t) || Menu.Moved (t) || Menu.Stationary (t)) {
						PosToUse = t.position;
						Vector2 SSP = new Vector2 ();
						RectTransformUtility.ScreenPointToLocalPointInRectangle (JoystickToUse,
						                                                         PosToUse,
						                                                         UICam, out SSP);
						// The local point is divided by half the joystick's width, so the rect's
						// edge maps to 1 on both axes (y also uses the width), then clamped to
						// length 1. Example: with width 200, local (50, 120) gives (0.5, 1.2),
						// length 1.3, clamped to about (0.385, 0.923); a 200x200 parent puts the
						// pointer at about (38.5, 92.3).
						SSP = SSP / JoystickToUse.sizeDelta.x * 2;
						SSP = Vector2.MoveTowards (Vector2.zero, SSP, 1.0f);
						InGameJoystickPointer.localPosition = new Vector3 (InGameJoystickPointer.transform.parent.GetComponent<RectTransform> ().sizeDelta.x * .5f * SSP.x, 
						                                                   InGameJoystickPointer.localPosition.y, 
						                                                   0);
						InGameJoystickPointer.localPosition = new Vector3 (InGameJoystickPointer.localPosition.x, 
						                                                   InGameJoystickPointer.transform.parent.GetComponent<RectTransform> ().sizeDelta.y * .5f * SSP.y, 
						                                                   0);
					}
				}
				// With no finger down, the pointer shows BigPoint, clamped to length 1.
				if (Menus.Touches.Length == 0) {
					Vector2 SSP = Vector2.MoveTowards (Vector2.zero, BigPoint, 1.0f);
					InGameJoystickPointer.localPosition = new Vector3 (InGameJoystickPointer.transform.parent.GetComponent<RectTransform> ().sizeDelta.x * .5f * SSP.x, 
					                                                   InGameJoystickPointer.localPosition.y, 
					                                                   0);
					InGameJoystickPointer.localPosition = new Vector3 (InGameJoystickPointer.localPosition.x, 
					                                                   InGameJoystickPointer.transform.parent.GetComponent<RectTransform> ().sizeDelta.y * .5f * SSP.y, 
					                                                   0);
				}
				if (Menus.Touches.Length > 0) {
					Activity += Time.deltaTime;
				}
				// Step 6 fires once the torso passes x = -0.5, and step 5 fires between -3.2 and
				// -0.5; Tutorial is called every frame while the torso is in range.
				if (TutorialPlaythrough) {
					if (Torso.position.x > -0.5f) {
						Tutorial (6);
					} else if (Torso.position.x > -3.2f) {
						Tutorial (5);
					}
				}
			}
			// Drawing input runs whenever IsBuilding is false, including the main menu and the
			// intro.
			nDraw.TakeTouches (Menus.Touches);
		}
	}
	
	/// <summary>
	/// Returns false here; because it is virtual, a derived class may override it.
	/// </summary>
	public virtual bool CheckIntersection () {
		return false;
	}
	
	/// <summary>
	/// Unity runs LateUpdate after every Update, so the camera follows the torso's position for
	/// this frame.
	/// </summary>
	public virtual void LateUpdate () {
		if (Menus.GameMode != 0 && !Intro) {
			
			float OffsetTransform;
			OffsetTransform = 0;
			// The camera sits 0.8 units left of the torso when the LeftHanded save flag is set,
			// and 0.8 units right otherwise.
			if (Saver.GetBoolean ("LeftHanded")) {
				OffsetTransform = -0.8f;
			} else {
				OffsetTransform = 0.8f;
			}
			var OldPos = transform.position;
			// Eases toward a point OffsetTransform units beside the torso and half its y scale
			// below it, keeping the camera's own z. Example: a right-handed torso at (10, 3) with
			// y scale 2 gives goal (10.8, 2); at deltaTime 0.02 the camera covers 8% of the gap
			// this frame.
			var goal = Vector3.Lerp (transform.position, Torso.transform.position - new Vector3 (-OffsetTransform, Torso.transform.localScale.y * .5f, 0), Time.deltaTime * 4);
			transform.position = new Vector3 (
				goal.x,
				goal.y, 
				transform.position.z);
			// Shifts the clouds by the opposite of the camera's move.
			var DeltaPos = transform.position - OldPos;
			CloudHolder.Translate (-DeltaPos, Space.Self);
		}
	}
}
