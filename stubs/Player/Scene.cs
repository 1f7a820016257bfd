// Stand-in for the scene Unity would load: the camera with Menus, Game and Draw, the canvas with every menu, the racer's bodies and the prefabs, as blank placeholders named after the fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Where a name's prefix doesn't tell its parent ("" is the canvas).
	static readonly Dictionary<string, string> Parents = Table("CrewJoinMenu:CrewOutMenu CrewCreateMenu:CrewOutMenu CrewMineMenu:CrewInMenu CrewBoardsMenu:CrewInMenu " +
		"CrewChatMenu:CrewInMenu CrewKickMenu:CrewMineMenu CrewMottoMenu:CrewMineMenu CrewChooseIconMenu:CrewCreateMenu InGameWorldMenu: InGameBoxMenu:InGameMenu " +
		"GameOverMenu: StartIndicator:FinishIndicatorMenu JoystickLeft:InGameMenu JoystickRight:InGameMenu GameOverRetry:GameOverPayoutMenu GameOverExit:GameOverPayoutMenu " +
		"GameOverBonusVideo:GameOverPayoutMenu GameOverBonusExit:GameOverPayoutMenu StoreRowRate:ShopMenu StoreRowFacebook:ShopMenu StoreRowTwitter:ShopMenu " +
		"Button_PlayButton:PlayMenu Button_PlayButtonLoading:PlayMenu DrawPreviewRotatingObject:DrawMenu");
	// Fields that are the object of another name (the button or box they act on).
	static readonly Dictionary<string, string> Alias = Table("SlotsInfo:SlotsInfoMenu TrackReportInput:SlotsInfoName CrewSearchInput:CrewJoinSearchInput " +
		"CrewSearchButton:CrewJoinSearchButton CrewSearchCancelButton:CrewJoinSearchCancel CrewMineKickButton:CrewMineKick CrewMineMottoButton:CrewMineMotto " +
		"CharacterUnlockButton:CharacterUnlock TrackDelete:TrackFlashingDelete CrewCreateNameInput:CrewCreateName CrewCreateTagInput:CrewCreateTag " +
		"CrewCreateMottoInput:CrewCreateMotto AreYouSureTogglePublic:CrewCreatePrivacy ChatInput:CrewChatInput CrewJoinPurchaseCenter:CrewJoinRow/PurchaseCenter " +
		"CrewJoinPurchaseCenterMessageMask:CrewJoinRow/PurchaseCenter/MessageMask CrewMineMessage:CrewMineMessageParent/CrewMineMessage " +
		"CrewMineMessage2:CrewMineMessageParent/CrewMineMessage2 InGameJoystickPointer:JoystickRight/InGameJoystickPointer CharacterUnlockVideoCounter:CharacterUnlock/CharacterUnlockVideoCounter");
	static readonly Dictionary<string, string> Sizes = Table("SlotsNames:5 SlotsUnlockCosts:5 CharacterCostValues:6 CharacterButtons:6 IntroTrackRecordNames:3 " +
		"IntroTrackRecordTimes:3 InGameTimes:4 GameOverTimes:4 GameOverTimesNames:4 GameOverPayoutCurrencyPieces:3 GameOverPayoutCareerPieces:3 " +
		"GameOverPayoutWeeklyPieces:3 Songs:2 TapSounds:3 CrewOutTabs:2 CrewInTabs:4 CrewIcons:8 CrewBoardsWeeklyPrizeAmounts:4 CrewBoardsRewardHeaders:4");
	static readonly Dictionary<string, string> Names = Table("SlotsNames:SlotsSlot{0}/SlotsName{0} SlotsUnlockCosts:SlotsSlot{0}/SlotsLock{0}/SlotsCost{0}/SlotsUnlockCost{0} " +
		"CharacterButtons:CharacterButton{0} CharacterCostValues:CharacterButton{0}/CharacterCost{0}/CharacterCostValue{0} CrewOutTabs:CrewOutTab{0} " +
		"CrewInTabs:CrewInTab{0} TrackObjectsTabs:TrackObjectsTab{0} InGameTimes:InGameBox/InGameTimes{0}");
	// Filled by the scripts themselves before use.
	static readonly HashSet<string> Skip = new HashSet<string>(("DraggingObject FlashingHolder FlashingMeshes Clouds JoystickToUse TheHead CrewMineMessageRect " +
		"CrewMineMessageRect2 JoinCrewRows JoinCrewTops JoinCrewTops2 JoinCrewNames JoinCrewIcons JoinCrewMembers JoinCrewCareer JoinCrewWeekly JoinCrewTags " +
		"CrewMineMemberRows CrewMineMembersNames CrewMineMembersWeekly CrewMineMembersCareer InCrewYourCareer InCrewYourWeekly CrewKickButtons CrewKickButtonTexts " +
		"CrewBoardsRows CrewBoardsNumbers CrewBoardsNames CrewBoardsValues CrewBoardsValueBoxes CrewBoardsIcons CrewBoardsTags HammerSounds").Split(' '));
	static readonly HashSet<string> World = new HashSet<string>("PartyWear TrackBG Player_ Hammer_ NewHammer0 NewHammer1 NewHammer2 NewHammer3 NewInvisibleWall InvisibleWall CheckpointHolder".Split(' '));
	// The button names Game.ButtonWasPressed tests that no field names.
	const string Buttons = "CrewBack CrewChatSend CrewMottoSubmit CrewMineLeave CrewMineInviteEmail CrewMineInviteText CrewMineInviteTweet CrewMineInviteShare " +
		"MainBuild MainPlay MainShop MainSettings MainTeam MainUpgrade SettingsBack SettingsLeftHanded SettingsHelp PlayBack PlayRandom GameOverRateApprove " +
		"GameOverRateDisapprove GameOverRateReport GameOverRetry GameOverExit GameOverBonusVideo GameOverBonusExit BuildFace BuildTrack BuildBack SlotsBack " +
		"SlotsInfoDelete SlotsInfoPlay SlotsInfoBack TrackFlashingConfirm TrackObjectsBack TrackBack CharacterBack CharacterUnlock ShopVideo ShopBack " +
		"InGamePause PauseResume PauseRestart PauseQuit ProfileBack ProfileLeaderboards ProfileAchievements ProfileMusic ProfileSound ProfileName ProfileHelp " +
		"ProfileMoreFootballShowdown2015 ProfileMoreBasketballShowdown2015 ProfileMoreSoccerShowdown2015 ProfileMoreShootingShowdown2 ProfileMoreCivCrafter " +
		"ProfileMoreCivMiner ProfileMoreGuncrafter ProfileMoreMonsterCrafter ProfileMoreFootballClicker ProfileMoreSoccerClicker ProfileMoreBasketballClicker " +
		"SlotsSlot0 SlotsSlot1 SlotsSlot2 SlotsSlot3 SlotsSlot4 ShopIAP0 ShopIAP1 ShopIAP2 ShopIAP3 ShopIAP4";

	static Dictionary<string, GameObject> made;
	static HashSet<string> menus;
	static Transform canvas, world;

	static Dictionary<string, string> Table(string s) => s.Split(' ').Select(p => p.Split(':')).ToDictionary(p => p[0], p => p[1]);

	static string Stem(string menu) => menu.Substring(0, menu.Length - (menu.EndsWith("Menu") ? 4 : 5));

	// The object at a path; its first part goes under the parent table's entry, else the menu its name's longest prefix names.
	static GameObject Obj(string path, bool ui = true)
	{
		if (made.TryGetValue(path, out var g)) return g;
		int k = path.LastIndexOf('/');
		string name = path.Substring(k + 1);
		string menu = menus.Where(m => m != name && name.StartsWith(Stem(m))).OrderByDescending(m => Stem(m).Length).FirstOrDefault();
		Transform p = k >= 0 ? Obj(path.Substring(0, k), ui).transform
			: Parents.TryGetValue(name, out var pp) ? (pp == "" ? canvas : Obj(pp).transform)
			: !ui ? world : menu != null ? Obj(menu).transform : canvas;
		g = p is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		g.transform.SetParent(p, false);
		if (menus.Contains(name)) g.SetActive(false);
		return made[path] = g;
	}

	static T Comp<T>(string path, bool ui = true) where T : Component => (T)Comp(path, typeof(T), ui);

	static Component Comp(string path, Type type, bool ui = true)
	{
		var g = Obj(path, ui);
		return g.GetComponent(type) ?? g.AddComponent(type);
	}

	static GameObject Mesh(string path)
	{
		Comp<MeshRenderer>(path, false).sharedMaterial = new Material(Shader.Find("Standard"));
		return Obj(path);
	}

	static GameObject Prefab(string name)
	{
		EngineHost.MakePrefab(Obj(name, false));
		return Mesh(name);
	}

	static Rigidbody Body(string name, float mass, float drag, Vector3 box)
	{
		var r = Comp<Rigidbody>(name, false);
		r.mass = mass;
		r.drag = drag;
		if (box != Vector3.zero) Comp<BoxCollider>(name).size = box;
		return r;
	}

	// A blank placeholder of the field's type under the given name.
	static object Make(string path, Type type)
	{
		if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = path };
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			var o = (UnityEngine.Object)Activator.CreateInstance(type);
			o.name = path;
			return o;
		}
		bool ui = typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type) || typeof(ScrollRect).IsAssignableFrom(type)
			|| type == typeof(RectTransform) || type == typeof(GameObject) && !World.Contains(path);
		if (type == typeof(GameObject)) return Obj(path, ui);
		var c = Comp(path, type, ui);
		// Placeholder cameras are switched off, whereas a Camera component added in Unity starts
		// enabled.
		if (c is Camera cam) cam.enabled = false;
		// Every placeholder Rigidbody starts kinematic, so the physics step leaves it in place
		// until a script changes that. Unity's default Rigidbody is not kinematic.
		if (c is Rigidbody r) r.isKinematic = true;
		if (c is Toggle t) t.isOn = false;
		return c;
	}

	// Every engine-typed inspector field still empty gets its placeholder; arrays at the sizes the scripts index.
	static void Fill(object target, Type type)
	{
		foreach (var f in type.GetFields(All))
		{
			object o = f.IsStatic ? null : target;
			Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft;
			// Only fields whose element type comes from the UnityEngine assembly get a
			// placeholder. Other serialized fields keep their C# defaults, whereas a Unity scene
			// loads their inspector values. Static fields also pass the visibility test here and
			// get filled, although Unity never serializes static fields.
			if (f.IsDefined(typeof(NonSerializedAttribute)) || Skip.Contains(f.Name) || !f.IsStatic && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null
				|| et.Assembly != typeof(GameObject).Assembly || !typeof(UnityEngine.Object).IsAssignableFrom(et)
				|| (f.GetValue(o) is UnityEngine.Object u ? u : f.GetValue(o) != null)) continue;
			if (!ft.IsArray)
			{
				f.SetValue(o, Make(Alias.TryGetValue(f.Name, out var a) ? a : f.Name, ft));
				continue;
			}
			// An array field with no entry in Sizes gets a single placeholder, whereas a Unity
			// scene gives each array the length set in the inspector.
			var arr = Array.CreateInstance(et, Sizes.TryGetValue(f.Name, out var n) ? int.Parse(n) : 1);
			for (int i = 0; i < arr.Length; i++) arr.SetValue(Make(string.Format(Names.TryGetValue(f.Name, out var p) ? p : f.Name + "{0}", i), et), i);
			f.SetValue(o, arr);
		}
	}

	// Builds the scene in the world EngineHost.Reset(dataPath) made; the scripts' Awake runs at the end and Start in the next frame.
	public static Game Build()
	{
		made = new Dictionary<string, GameObject>();
		var cam = new GameObject("Main Camera");
		cam.SetActive(false);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographic = true;
		var menu = cam.AddComponent<Menus>();
		var game = cam.AddComponent<Game>();
		var draw = cam.AddComponent<Draw>();
		game.nDraw = draw;
		menus = new HashSet<string>(new[] { typeof(Game), typeof(Menus), typeof(Draw) }.SelectMany(t => t.GetFields(All))
			.Where(f => f.FieldType == typeof(GameObject) && (f.Name.EndsWith("Menu") || f.Name.EndsWith("Panel"))).Select(f => f.Name));

		float w = Screen.width, h = Screen.height;
		var cv = new GameObject("MainCanvas", typeof(RectTransform), typeof(Canvas));
		canvas = cv.transform;
		canvas.position = new Vector3(w / 2, h / 2, 0);
		Menus.MainCanvasRect = (RectTransform)canvas;
		Menus.MainCanvasRect.sizeDelta = new Vector2(w, h);
		Menus.MainCanvas = game.TheCanvas = cv.GetComponent<Canvas>();
		world = new GameObject("World").transform;

		// The racer: torso and hammer bodies (the hammer a step behind in depth, so it strikes the pieces but not the torso), the follow body, hand and seat.
		var torso = game.Torso = Body("Torso", 2, 0, new Vector3(1, 1, 0.5f));
		torso.isKinematic = true;
		torso.gameObject.SetActive(false);
		var hammer = game.Hammer = Body("Hammer", 1, 20, Vector3.one * 0.4f);
		hammer.position = new Vector3(0, 0, 1);
		hammer.gameObject.SetActive(false);
		var hit = hammer.gameObject.AddComponent<NewBehaviourScript>();
		hit.Gam = game;
		hit.Torso = torso;
		game.InGameWorldHammerFollow = Body("InGameWorldHammerFollow", 1, 20, Vector3.zero);
		game.HandPosition = Obj("InGameWorldHammerFollow/HandPosition", false).transform;
		game.PlaceholderCharacter = Obj("Torso/PlaceholderCharacter", false).transform;
		game.PlaceholderCharacter.localPosition = new Vector3(0, -0.5f, 0);
		// The other scene components with their inspector values: the reflection of the torso, the torso's collision sounds, the name lists.
		Comp<BallReflection>("BallReflection", false).Target = torso.transform;
		Fill(torso.gameObject.AddComponent<BallCollision>(), typeof(BallCollision));
		var names = Comp<FormatNames>("FormatNames", false);
		foreach (var (list, value) in new[] { ("FirstNamesFemale", "Ann,Bea,Cat"), ("FirstNames", "Bob,Cid,Dan"), ("LastNames", "Hill,Stone,Crag") })
			typeof(FormatNames).GetField(list, All).SetValue(names, value);

		// Course pieces: per type an active prefab holder with a solid child (collider) and a mesh child (no collider), and an icon button that drags one in.
		var sizes = new[] { new Vector2(4, 0.5f), new Vector2(1, 1), new Vector2(8, 0.5f), new Vector2(0.5f, 3), new Vector2(2, 2), new Vector2(2, 0.3f) };
		var road = game.TrackObjects = new TrackRoad { Holders = new GameObject[6], Meshes = new GameObject[6], Icons = new Transform[6] };
		for (int i = 0; i < 6; i++)
		{
			int type = i;
			road.Holders[i] = EngineHost.MakePrefab(Obj("TrackPiece" + i, false));
			Comp<BoxCollider>("TrackPiece" + i + "/Solid").size = new Vector3(sizes[i].x, sizes[i].y, 4);
			road.Meshes[i] = Mesh("TrackPiece" + i + "/Mesh");
			road.Meshes[i].transform.localScale = new Vector3(sizes[i].x, sizes[i].y, 1);
			Comp<Button>("TrackObjectsIcon" + i).onClick.AddListener(() => game.ObjectDragged(type));
			road.Icons[i] = Comp<Image>("TrackObjectsIcon" + i + "/TrackObjectsIconImage" + i).transform;
		}
		game.TrackStart = Prefab("TrackStart");
		Comp<BoxCollider>("TrackStart").size = new Vector3(1.5f, 1.5f, 4);
		game.TrackEnd = Prefab("TrackEnd");
		var finish = Comp<BoxCollider>("TrackEnd");
		finish.size = new Vector3(2, 2, 2);
		finish.isTrigger = true;
		Comp<TrackFinish>("TrackEnd").Gam = game;

		// Characters with the joints the scripts find, the face, clouds.
		game.CharacterPrefabs = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			string c = "Character" + i;
			game.CharacterPrefabs[i] = EngineHost.MakePrefab(Obj(c, false));
			Comp<Animator>(c);
			foreach (var joint in new[] { "Body_jnt/Spine_jnt/Head_jnt", "UpperLeg_Left_jnt", "UpperLeg_Right_jnt" }) Obj(c + "/Root_jnt/Hips_jnt/" + joint, false);
		}
		game.FacePrefab = Prefab("Face");
		game.CloudPrefabs = new[] { Prefab("Cloud0"), Prefab("Cloud1"), Prefab("Cloud2") };

		// Clan templates and the rows the scripts find by path.
		for (int i = 0; i < 18; i++)
		{
			string r = "CrewBoardsMenu/Panel/CrewBoardsMask/CrewBoardsRowHolder/BoardRow" + i;
			Comp<Text>(r + "/Number");
			Comp<Text>(r + "/NameBox/CrewBoardsName");
			Comp<Image>(r + "/ValueBox");
			Comp<Text>(r + "/ValueBox/CrewBoardsValue");
			Comp<Image>(r + "/CrewBoardsIcon");
			Comp<Text>(r + "/CrewBoardsIcon/CrewBoardsTag");
		}
		foreach (var t in "MessageMask/PurchaseCenterTop MessageMask/PurchaseCenterTop2 PurchaseCenterValue PurchaseCenterImage/CrewTag Stats/MembersBox/Members Stats/CareerBox/Career Stats/WeeklyBox/Weekly".Split(' '))
			Comp<Text>("CrewJoinRow/PurchaseCenter/" + t);
		Comp<Button>("CrewJoinRow/PurchaseCenter");
		Comp<Image>("CrewJoinRow/PurchaseCenter/PurchaseCenterImage");
		Obj("CrewJoinRow").SetActive(false);
		Comp<Button>("CrewKickMenu/KickButton");
		Comp<Text>("CrewKickMenu/KickButton/Text");
		Obj("CrewKickMenu/KickButton").SetActive(false);
		Comp<Image>("CrewMineMembersRow");
		foreach (var t in new[] { "Name", "Weekly", "Career" }) Comp<Text>("CrewMineMembersRow/" + t);
		Comp<Image>("CrewChooseIconButton");
		Comp<Text>("CrewChatMessageObject");
		Obj("CrewChatMessageObject").SetActive(false);
		((RectTransform)Obj("CrewMineMessageParent").transform).sizeDelta = new Vector2(600, 40);

		// Screen-pixel layout where the scripts measure it; everything else sits at the screen centre.
		foreach (var (j, x) in new[] { ("JoystickLeft", 150 - w / 2), ("JoystickRight", w / 2 - 150) })
		{
			var r = (RectTransform)Obj(j).transform;
			r.sizeDelta = new Vector2(200, 200);
			r.localPosition = new Vector3(x, 150 - h / 2, 0);
		}
		((RectTransform)Obj("JoystickRight/InGameJoystickPointer").transform).sizeDelta = new Vector2(60, 60);
		((RectTransform)Obj("DrawArea").transform).sizeDelta = new Vector2(400, 400);
		var fade = menu.FadeImage = Comp<Image>("FadeImage");
		fade.rectTransform.sizeDelta = new Vector2(w, h);
		fade.color = new Color(0, 0, 0, 0);
		fade.gameObject.SetActive(false);

		// Inspector wiring: the profile button, the shop's reward rows, every button the scripts test by name.
		var profile = Obj("ProfileMenu");
		Comp<Button>("MainProfile").onClick.AddListener(() => profile.SetActive(true));
		Comp<Button>("StoreRowRate").onClick.AddListener(() => game.StartCoroutine(game.StoreEasterRateOverlay()));
		Comp<Button>("StoreRowFacebook").onClick.AddListener(() => game.StartCoroutine(game.StoreEasterFacebookOverlay()));
		Comp<Button>("StoreRowTwitter").onClick.AddListener(() => game.StartCoroutine(game.StoreEasterTwitterOverlay()));
		foreach (var b in Buttons.Split(' ')) Comp<Button>(b);

		Fill(game, typeof(Game));
		Fill(menu, typeof(Menus));
		Fill(draw, typeof(Draw));
		cam.SetActive(true);
		return game;
	}
}
