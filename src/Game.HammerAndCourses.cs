/*
 * Runs the in-play hammer and torso physics each fixed step, and handles building, saving and
 * uploading courses, plus match setup and menu helpers for the Game component. FixedUpdate turns
 * the touch point into a joystick offset and drives the hammer toward a spot within reach of the
 * torso. While NewBehaviourScript.Imp is non-zero, it also pushes the torso away from the hammer.
 * Courses are kept in Saver as one TrackData string per slot: SaveTrackData writes them from
 * BuildTrackCreatedObjects, and BuildTrackFromSave rebuilds both the scene objects and that list.
 * SetupGame resets per-run state and places the torso from TrackStartPos, which BuildTrackFromSave
 * sets. Server requests go out through Menu.SendMessage as WWWForm data, and the code polls flags
 * on Menu until they finish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour {
	public virtual void FixedUpdate()
	{
		// In Menus.GameMode 0 the physics only run while Intro is set, so the menu scene stays
		// still until then.
		if (Menus.GameMode == 0 && !Intro) return;
		
		Counter += Time.fixedDeltaTime;
		
		// Decide which joystick is in use, show/hide UI and position it based on the player's choice
		
		BigPoint = Vector2.zero;
		
		// The joystick and the in-game box swap sides by handedness: left-handed uses the left
		// stick and anchors the box to the right edge, at x -102. Otherwise the box anchors to the
		// left edge, at x 103.
		if (Saver.GetBoolean("LeftHanded"))
		{
			JoystickToUse = JoystickLeft;
			
			JoystickLeft.gameObject.SetActive(true);
			JoystickRight.gameObject.SetActive(false);
			
			// Reparenting the pointer moves it onto the active stick, and the localScale reset
			// below undoes any scale change the reparent brings.
			InGameJoystickPointer.transform.SetParent(JoystickLeft);
			
			InGameBox.anchorMin = new Vector2(1, InGameBox.anchorMin.y);
			InGameBox.anchorMax = new Vector2(1, InGameBox.anchorMax.y);
			InGameBox.anchoredPosition = new Vector2(-102, InGameBox.anchoredPosition.y);
		}
		else
		{
			JoystickToUse = JoystickRight;
			
			JoystickLeft.gameObject.SetActive(false);
			JoystickRight.gameObject.SetActive(true);
			
			InGameJoystickPointer.transform.SetParent(JoystickRight);
			
			InGameBox.anchorMin = new Vector2(0, InGameBox.anchorMin.y);
			InGameBox.anchorMax = new Vector2(0, InGameBox.anchorMax.y);
			InGameBox.anchoredPosition = new Vector2(103, InGameBox.anchoredPosition.y);
		}
		
		InGameJoystickPointer.transform.localScale = Vector3.one;
		
		// Converts the touch position into the joystick's local space, then divides by the stick's
		// width and doubles it. With a width of 200, a local x of 100 becomes 1, so half the width
		// maps to a unit offset.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(JoystickToUse, PosToUse, UICam, out BigPoint);
		BigPoint = BigPoint / JoystickToUse.sizeDelta.x * 2;
		// Before the first touch, the hammer is aimed slightly below the torso at (0, -0.3)
		// instead of following a stale point.
		if (!TouchedYet) BigPoint = new Vector2(0, -0.3f);
		
		MousePos = BigPoint;
		
		// Figure out where to point the Hammer to and rotate it accordingly
		
		Vector3 MaxDist = Torso.position + (Vector3)(MaxDistanceFromTorsoToHammer * MousePos);
		MaxDist.z = 0;
		
		Vector3 CurPos = Hammer.position;
		CurPos.z = 0;
		
		Vector3 TorsoPos = Torso.position;
		TorsoPos.z = 0;
		
		// MoveTowards caps the target at MaxDistanceFromTorsoToHammer from the torso. An offset
		// longer than 1 still places the hammer only at full reach.
		Vector3 Dest = Vector3.MoveTowards(TorsoPos, MaxDist, MaxDistanceFromTorsoToHammer);
		Dest.z = 0;
		
		// Val is the gap from the hammer to its target. The impulse of Val * 20 below pulls harder
		// the farther the hammer is from where it is aimed.
		Val = Dest - CurPos;
		Val.z = 0;
		
		HammerDummy.position = new Vector3(Dest.x, HammerDummy.position.y, HammerDummy.position.z);
		HammerDummy.position = new Vector3(HammerDummy.position.x, Dest.y, HammerDummy.position.z);
		
		Vector2 ct = new Vector2(Torso.position.x, Torso.position.y);
		Vector2 ch = new Vector2(Hammer.position.x, Hammer.position.y);
		
		// Angle of the hammer-to-torso vector in degrees plus 90, so the hammer is turned to line
		// up with the torso.
		float rot_z = Mathf.Atan2(ct.y - ch.y, ct.x - ch.x) * 180 / Mathf.PI + 90;
		
		Hammer.AddForce(Val * 20, ForceMode.Impulse);
		Hammer.rotation = Quaternion.Euler(new Vector3(0, 0, rot_z));
		
		// A world object that makes the in-game Hammer float back to the player's point
		
		InGameWorldHammerFollow.AddForce((HammerDummy.position - InGameWorldHammerFollow.position) * 20, ForceMode.Impulse);
		
		// How far the hammer sits from its aimed spot. When the hammer is held back by something,
		// this offset grows and is used to push the torso.
		Vector3 PlayerImpulse = new Vector3(Hammer.position.x, Hammer.position.y, 0) - Dest;
		
		// Calculate the delta of each Touch and make sure there aren't any quick movements made (aka leave across the screen and trick the game)
		
		float MoveDelta = 0;
		
		foreach (CustomTouch T in Menus.Touches)
		{
			// Each touch's movement is scaled by the frame time, divided by the touch's time and
			// the screen DPI. Only the largest value across all touches is kept.
			float Mag = (T.delta * Time.deltaTime / T.time / Settings.DPI).magnitude;
			
			if (Mag > MoveDelta) MoveDelta = Mag;
		}
		
		// The torso gets low drag (1) while the hammer moves faster than 1 or a touch moves
		// quickly, and high drag (3) otherwise, so it settles when the input is still.
		if (Hammer.velocity.magnitude > 1 || MoveDelta > 0.005f) Torso.drag = 1;
		else Torso.drag = 3;
		
		if (NewBehaviourScript.Imp != Vector3.zero)
		{
			// Allow one frame at startup to make sure the Crew member (player) is touching the torso
			
			if (SkipFrame)
			{
				// On the first step after Imp becomes non-zero, TargetPos is set to the torso's
				// flattened position. SkipFrame turns true again whenever Imp returns to zero.
				SkipFrame = false;
				
				TargetPos = Torso.position;
				TargetPos.z = 0;
			}
			
			// The torso is pushed only when the hammer's vertical offset has the same sign as
			// Imp.y. A push against that contact direction is ignored.
			if (Mathf.Sign(PlayerImpulse.y) == Mathf.Sign(NewBehaviourScript.Imp.y)) Torso.AddForce(PlayerImpulse * 3, ForceMode.Impulse);
		}
		else SkipFrame = true;
		
		// Caps the torso speed at 10 without changing its direction.
		if (Torso.velocity.magnitude > 10) Torso.velocity = Torso.velocity.normalized * 10;
		
		MouseLast = MousePos;
		MouseDifferenceLast = PlayerImpulse;
		
		if (!OutOfBoundsing)
		{
			// Leaving the square of BuildLimit + 20 on either axis reloads the game once.
			// OutOfBoundsing stops repeat reloads on later steps; mode -2 goes back to mode 0, and
			// other modes restart the course through mode -1.
			if (Mathf.Abs(Torso.position.x) > BuildLimit + 20 || Mathf.Abs(Torso.position.y) > BuildLimit + 20)
			{
				OutOfBoundsing = true;
				
				if (Menus.GameMode == -2) StartCoroutine(Menu.LoadGame(0));
				else
				{
					TrackRestart = true;
					StartCoroutine(Menu.LoadGame(-1));
				}
			}
		}
	}
	
	/// <summary>
	/// Cancels the highlight on the selected track piece and disables the piece's delete and rotate
	/// buttons.
	/// </summary>
	public virtual void StopFlashingPiece()
	{
		TrackFlashingPanel.SetActive(false);
		TrackUnselectedPanel.SetActive(true);
		
		TrackObjectDelete.interactable = false;
		TrackObjectRotate.interactable = false;
		
		// Stopping by name only affects a FlashPiece coroutine that was started by its string
		// name.
		StopCoroutine("FlashPiece");
		
		// The flashing may have stopped while meshes were hidden, so every renderer is enabled
		// again before the array is dropped. The first element is checked so destroyed meshes are
		// not touched.
		if (FlashingMeshes != null && FlashingMeshes[0])
		{
			for (int b = 0; b < FlashingMeshes.Length; b++)
			{
				FlashingMeshes[b].enabled = true;
			}
			
			FlashingMeshes = null;
		}
		
		FlashingHolder = null;
	}
	
	/// <summary>
	/// Called when a dragged piece is let go, and expects DraggingObject to be set. If any warning
	/// objects exist, the drop is rejected. Otherwise the piece's position, rotation and scale are
	/// written into BuildTrackCreatedObjects.
	/// </summary>
	public virtual void DropDraggingObject()
	{
		int Index = -1;
		int i;
		
		// Find the index of the object in BuildTrackCreatedObjects
		
		for (i = 0; i < BuildTrackCreatedObjects.Count; i++)
		{
			if (BuildTrackCreatedObjects[i].Obj == DraggingObject)
			{
				Index = i;
				break;
			}
		}
		
		// Rejected drop: a new piece is destroyed, and an existing piece is put back at its
		// recorded Pos, Rot and Scal. The lookup loop breaks on a match, so i equals Index.
		if (BuildTrackWarningObjects.Count > 0)
		{
			if (Index == -1) Destroy(DraggingObject);
			else
			{
				DraggingObject.transform.position = new Vector3(BuildTrackCreatedObjects[i].Pos.x, BuildTrackCreatedObjects[i].Pos.y, DistanceForBuild);
				DraggingObject.transform.eulerAngles = new Vector3(0, 180, BuildTrackCreatedObjects[i].Rot);
				DraggingObject.transform.localScale = BuildTrackCreatedObjects[i].Scal;
			}
		}
		else
		{
			if (Index == -1)
			{
				// A new piece is added to the list and marked as not a road.
				BuildTrackCreatedObjects.Add(new BuildTrackObject(DraggingObject, new Vector2(DraggingObject.transform.position.x, DraggingObject.transform.position.y), (int)DraggingObject.transform.eulerAngles.z, DraggingObject.transform.localScale, DraggingObjectType, false));
				
				int TrackPiecesCreated = 0, i2;
				
				// Counts non-road pieces. Once the count reaches TrackObjectsAllowed, the button
				// for adding more is disabled; with a limit of 5, the fifth piece disables it.
				for (i2 = 0; i2 < BuildTrackCreatedObjects.Count; i2++)
				{
					if (!BuildTrackCreatedObjects[i2].IsRoad) TrackPiecesCreated++;
				}
				
				if (TrackPiecesCreated >= TrackObjectsAllowed) TrackObject.interactable = false;
				else TrackObject.interactable = true;
			}
			else
			{
				BuildTrackCreatedObjects[i].Pos = new Vector2(DraggingObject.transform.position.x, DraggingObject.transform.position.y);
				BuildTrackCreatedObjects[i].Rot = DraggingObject.transform.eulerAngles.z;
				BuildTrackCreatedObjects[i].Scal = DraggingObject.transform.localScale;
			}
		}
		
		// Warnings are cleared after each drop, whether it was accepted or rejected.
		DraggingObject = null;
		RemoveAllBuildTrackWarningObjects();
	}
	
	/// <summary>
	/// Calls CrewTick once a second for as long as the coroutine runs.
	/// </summary>
	public virtual IEnumerator Tick()
	{
		for (;;)
		{
			CrewTick();
			
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Returns a triangle wave between 0 and 1 with period 2π. x = π gives 0, and x = 3π/2 gives 1.
	/// Inputs below π/2 are first mirrored to a positive value and shifted by 50, so they read from
	/// another point on the wave; x = 0 becomes 50 and gives about 0.17.
	/// </summary>
	public virtual float TriangleWave(float x)
	{
		if (x < Mathf.PI / 2)
		{
			if (x < 0) x = Mathf.Abs(x) + 50;
			else x = x + 50;
		}
		
		return Mathf.Abs(-1 + Mathf.Abs((-2) + (2 * x / Mathf.PI - 1) % 4));
	}
	
	/// <summary>
	/// Returns true if tutorial i has been seen before. On the first call it saves the seen flag,
	/// shows the popup and returns false.
	/// </summary>
	public virtual bool Tutorial(int i)
	{
		if (Saver.GetBoolean("Tut" + i))
		{
			return true;
		}
		else
		{
			Saver.Set("Tut" + i, true);
			Saver.Save();
			
			Menu.Popup(Loc.L("Tutorial" + i), 2);
			return false;
		}
	}
	
	/// <summary>
	/// Prepares a run for Mode: 0 is the menu scene that builds Level.Level2, -1 plays the course
	/// in VisibleSlot, and -2 goes through FakeFindMatch. It resets per-run counters, places the
	/// torso and hammer, sets prices, and shows the game menu only after the intro coroutine
	/// finishes.
	/// </summary>
	public virtual IEnumerator SetupGame(int Mode)
	{
		if (Mode == -2) ChangeLayersRecursively(PartyWear.transform);
		else if (Mode == -1) ActiveTrackID = VisibleSlot;
		
		if (BackgroundTapSource) BackgroundTapSource.volume = 0;
		
		// GameMode is assigned only after this short wait, so code reading it during the wait
		// still sees the previous mode.
		yield return new WaitForSeconds(0.05f);
		GameMode = Mode;
		
		ReportKillScore = 0;
		ReportKillScore2 = 0;
		ReportKillScore3 = 0;
		ReportWeeklyParty = 0;
		ReportCareerParty = 0;
		ReportKidsFlown = 0;
		ReportStoneHits = 0;
		ReportHurdlesHit = 0;
		ReportCoinEarn = 0;
		ReportCoinEarn2 = 0;
		ReportCoinSpend = 0;
		ReportGemEarn = 0;
		ReportGemEarn2 = 0;
		ReportGemSpend = 0;
		ReportNuggetEarn = 0;
		ReportNuggetEarn2 = 0;
		ReportNuggetSpend = 0;
		
		ReportHighestSpeed = 0;
		ReportFacesDrawn = 0;
		ReportSparkles = 0;
		ReportHandHits = 0;
		ReportMaxPlayerDistance = 0;
		
		Counter = 0;
		
		KidsLineUp = new List<GameObject>();
		
		PersonSpawn = 0;
		PersonsCreated = 0;
		PersonsHit = 0;
		WheelSpin = 0;
		GuySpin = 0;
		GuySpinZ = 0;
		TwoFingersLastFrame = new Vector2[2];
		CarsCreated = 0;
		CarSpawn = 8;
		HappyKey = false;
		LifeKey = false;
		MaximumSpawnXPosition = 50;
		MaximumSpawnYPosition = 50;
		ControlTip = "";
		BalloonCount = 1;
		
		ColorCoin = false;
		ColorGem = false;
		ColorRun = false;
		
		PropellerSpin = 0;
		
		WaitingForPurchase = false;
		OutOfBoundsing = false;
		TicksProcessed = -1;
		
		ACounter = 0;
		
		int i, t;
		
		for (t = 0; t < StartMenuObjects.Length; t++)
		{
			StartMenuObjects[t].SetActive(false);
		}
		
		if (GameMode == 0)
		{
			VersionText.SetActive(false);
			
			// In the menu scene the camera is fixed in front of the track, the hammer is hidden,
			// and OtherCrew starts at x 30 and is pushed left across the view.
			Camera.main.transform.position = new Vector3(0, 0, -30);
			Camera.main.transform.eulerAngles = new Vector3(0, 0, 0);
			
			BuildTrackFromSave(Level.Level2);
			
			Hammer.gameObject.SetActive(false);
			StartCoroutine("CameraSway");
			
			for (i = 0; i < PauseMenuObjects.Length; i++)
			{
				PauseMenuObjects[i].SetActive(false);
			}
			
			for (i = 0; i < GameMenuObjects.Length; i++)
			{
				GameMenuObjects[i].SetActive(false);
			}
			
			NewTorso.position = new Vector3(0, 0, -0.25f);
			NewTorso.eulerAngles = Vector3.zero;
			NewTorso.localScale = Vector3.one;
			
			NewZInvisibleWall.position = new Vector3(0, 0, 0.5f);
			
			OtherCrew.transform.position = new Vector3(30, OtherCrew.transform.position.y, OtherCrew.transform.position.z);
			OtherCrew.AddForce(Vector2.left * 1000, ForceMode.Impulse);
		}
		
		else
		{
			VersionText.SetActive(true);
			
			GetComponent<CameraKey>().enabled = true;
			DraggingObject = null;
			
			// In the modes other than 0, DB.Tick runs before DB.Fix, and camera key control is
			// turned on.
			DB.Tick();
			DB.Fix();
			
			NewTorso.position = new Vector3(0, 0, 0);
			NewTorso.eulerAngles = Vector3.zero;
			NewTorso.localScale = Vector3.one;
			
			NewZInvisibleWall.position = new Vector3(0, 0, 0.1f);
			
			OtherCrew.transform.position = new Vector3(200, OtherCrew.transform.position.y, OtherCrew.transform.position.z);
		}
		
		PartyWear.SetActive(GameMode == -2);
		TrackBG.SetActive(GameMode == -1);
		
		StartMenu.SetActive(false);
		
		// The character is generated only when the previous mode was 0.
		if (PrevMode == 0)
		{
			print("<<<<2");
			
			GenerateCharacter(0, Saver.GetInt("YourCharacter"), Saver.Get("flag_Draw"), Saver.GetInt("Shoes"));
			Player_.SetActive(true);
			
			CharParams[0].Face.SetActive(true);
		}
		
		if (GameMode == -2)
		{
			// Waits for the fake match and server time lookup to finish before the rest of the
			// setup runs.
			yield return StartCoroutine(FakeFindMatch(PlayCodeInput.text));
		}
		
		if (GameMode == 0)
		{
			GenerateClouds();
		}
		
		if (GameMode == -1)
		{
			if (ActiveTrackID == Crew_.WorldRecordID) ReportCrewBox.SetActive(true);
			else ReportCrewBox.SetActive(false);
			
			GenerateClouds();
		}
		
		CharParams[0].Character.SetActive(true);
		CharParams[1].Character.SetActive(true);
		CharParams[2].Character.SetActive(true);
		CharParams[3].Character.SetActive(true);
		
		Torso.angularVelocity = Vector3.zero;
		Torso.velocity = Vector2.zero;
		
		// The torso starts three CubeLength units left of the track start, and the hammer starts
		// 15 units left of the torso. Later the torso is raised by 8.
		Torso.position = TrackStartPos;
		Torso.rotation = Quaternion.identity;
		
		Torso.position = new Vector3(Torso.position.x - (CubeLength * 3), Torso.position.y, Torso.position.z);
		
		HammerDummy.position = Torso.position;
		Hammer.position = new Vector3(Torso.position.x - 15, Torso.position.y, Torso.position.z);
		
		NewInvisibleWall.transform.position = new Vector3(0, 0, 0);
		InvisibleWall.transform.position = new Vector3(InvisibleWall.transform.position.x, TrackStartPos.y, InvisibleWall.transform.position.z);
		
		CubeHolder.position = new Vector3(0, CubeHolder.transform.position.y, CubeHolder.transform.position.z);

		CheckpointHolder.transform.position = new Vector3(0, 0, -1);
		
		InGameCoins.text = Saver.GetInt("Crew Score") + "";
		// The party count shown is the torso's x, negated and rounded, plus 50; a torso at x -30
		// shows 80.
		InGamePartyCount.text = Mathf.Round(-Torso.position.x + 50) + "";
		
		InGameHammer.color = Color.white;
		InGameHammerAdvisor.color = Color.white;
		
		InGameHammer.transform.Find("Highlight").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
		InGameHammerAdvisor.transform.Find("Highlight").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
		
		InGameCard.anchoredPosition = new Vector2(2.5f, 42);
		
		InGameCard.gameObject.SetActive(true);
		InGameCoins.gameObject.SetActive(true);
		InGameXYZ.gameObject.SetActive(true);
		InGameCoinsIcon.gameObject.SetActive(true);
		InGamePartyIcon.gameObject.SetActive(true);
		InGameCoinsText.gameObject.SetActive(true);
		InGamePartyText.gameObject.SetActive(true);
		InGameRanText.gameObject.SetActive(true);
		InGameRunsText.gameObject.SetActive(true);
		InGamePiList.gameObject.SetActive(true);
		InGameHammer.gameObject.SetActive(true);
		InGameHammerAdvisor.gameObject.SetActive(true);
		
		if (Freebie)
		{
			HammerPrice = 10;
			HammerAdvisorPrice = 18;
			NewHammerPrice = 38;
			NewHammerAdvisorPrice = 50;
			GlassPrice = 40;
			LifePrice = 200;
			RestartPrice = 400;
		}
		else
		{
			HammerPrice = 400;
			HammerAdvisorPrice = 800;
			NewHammerPrice = 2200;
			NewHammerAdvisorPrice = 2800;
			GlassPrice = 1200;
			LifePrice = 2000;
			RestartPrice = 6000;
		}
		
		// Base prices are multiplied by KeyAmount. With the non-Freebie prices and KeyAmount 2,
		// HammerPrice becomes 800.
		HammerPrice *= KeyAmount;
		HammerAdvisorPrice *= KeyAmount;
		NewHammerPrice *= KeyAmount;
		NewHammerAdvisorPrice *= KeyAmount;
		GlassPrice *= KeyAmount;
		LifePrice *= KeyAmount;
		RestartPrice *= KeyAmount;
		
		if (Crew_.Book >= 30) Hammer_.SetActive(false);
		else Hammer_.SetActive(true);

		// Each unlock value of 0 to 2 shows its own hammer, and any value of 3 or more shows
		// NewHammer3. The next call then sets NewHammer0 active whatever the value.
		NewHammer0.SetActive(Saver.GetInt("UnlockedHammerType") == 0);
		NewHammer1.SetActive(Saver.GetInt("UnlockedHammerType") == 1);
		NewHammer2.SetActive(Saver.GetInt("UnlockedHammerType") == 2);
		NewHammer3.SetActive(Saver.GetInt("UnlockedHammerType") >= 3);
		
		NewHammer3Anim.Play("");
		
		NewHammer0.SetActive(true);
		
		// Removes a hinge left on the hammer from an earlier run, so it starts free.
		if (Hammer.GetComponent<HingeJoint2D>())
		{
			Destroy(Hammer.GetComponent(typeof(HingeJoint2D)));
		}
		
		Torso.position = new Vector3(Torso.position.x, Torso.position.y + 8f, Torso.position.z);
		
		// CoinsEarned is 25 in mode 0 when VideoAccessed is set, -1 in mode -2, and 32 otherwise.
		if (GameMode == 0 && VideoAccessed) CoinsEarned = 25;
		else
		{
			if (GameMode == -2) CoinsEarned = -1;
			else CoinsEarned = 32;
		}
		
		if (GameMode == 0) InGamePartyCount.text = 0 + "";
		else if (GameMode == -1 || GameMode == -2) InGamePartyCount.text = Mathf.Round(-Torso.position.x + 50) + "";
		
		// In mode 0 only the saved character hammer sound is used, chosen from HammerSounds_ by
		// its index.
		if (GameMode == 0) HammerSounds = new AudioClip[] {HammerSounds_[Saver.GetInt("CharacterHammer")]};
		
		if (GameMode == 0 || GameMode == -1)
		{
			yield return StartCoroutine("IntroCutscene");
		}
		
		StartMenu.SetActive(false);
		GameMenu.SetActive(true);
	}
	
	// Making 3D clouds
	
	public virtual void GenerateClouds()
	{
		// Clears any earlier cloud set before making 150 new ones around TrackStartPos.
		if (Clouds != null) for (int a = 0; a < Clouds.Length; a++) if (Clouds[a]) Destroy(Clouds[a]);
		
		Clouds = new GameObject[150];
		
		CloudHolder.localPosition = Vector3.zero;
		
		for (int i = 0; i < Clouds.Length; i++)
		{
			Clouds[i] = Instantiate(CloudPrefabs[Random.Range(0, CloudPrefabs.Length)]);
			Clouds[i].transform.SetParent(CloudHolder);

			// The integer Random.Range calls exclude their upper bound. Each cloud sits within
			// -500..499 of the start on x and y, at z 50..149, with a y rotation of 0..359 degrees
			// and a scale of 0.8 to 1.2.
			Clouds[i].transform.localPosition = new Vector3(TrackStartPos.x + Random.Range(-500, 500), Clouds[i].transform.localPosition.y, Clouds[i].transform.localPosition.z);
			Clouds[i].transform.localPosition = new Vector3(Clouds[i].transform.localPosition.x, TrackStartPos.y + Random.Range(-500, 500), Clouds[i].transform.localPosition.z);
			Clouds[i].transform.localPosition = new Vector3(Clouds[i].transform.localPosition.x, Clouds[i].transform.localPosition.y, Random.Range(50, 150));
			
			Clouds[i].transform.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);
			Clouds[i].transform.localScale = Vector3.one * Random.Range(0.8f, 1.2f);
		}
	}

	/// <summary>
	/// Formats seconds as m:ss.hh after rounding to hundredths. For example, 75.456 becomes 75.46
	/// and is shown as "1:15.46", and 5.07 is shown as "0:05.07". Minutes are not padded.
	/// </summary>
	public virtual string SecondsToBreakdown(float Seconds)
	{
		Seconds = Mathf.Round(Seconds * 100) / 100;
		int Minutes = (int)Mathf.Floor(Seconds / 60);
		int WholeSeconds = (int)Mathf.Floor(Seconds % 60);
		int Hundredths = (int)(Mathf.Round(Seconds % 1 * 100));
		
		string S = "" + WholeSeconds;
		
		if (WholeSeconds < 10) S = "0" + WholeSeconds;
		
		string H = "" + Hundredths;
			
		if (Hundredths < 10) H = "0" + Hundredths;
		
		return Minutes + ":" + S + "." + H;
	}
	
	/// <summary>
	/// Stopping CameraSway before starting it again keeps only one sway coroutine running.
	/// </summary>
	public virtual void ReturnToMain()
	{
		MainMenu.SetActive(true);
		TickerMenu.SetActive(true);
		
		StopCoroutine("CameraSway");
		StartCoroutine("CameraSway");
	}
	
	/// <summary>
	/// Tilts this object's transform up to 3 degrees on x and y using two sines. The phases grow by
	/// 0.36 and 0.24 radians a second, so the two axes repeat about every 17.5 s and 26.2 s. It
	/// runs once per frame until stopped.
	/// </summary>
	public virtual IEnumerator CameraSway()
	{
		Vector2 CameraSway = new Vector2();
		
		for (;;)
		{
			CameraSway.x = CameraSway.x + 1.2f * Time.deltaTime * 0.3f;
			CameraSway.y = CameraSway.y + 0.8f * Time.deltaTime * 0.3f;
			
			Vector2 CameraSwayUsable = new Vector2(Mathf.Sin(CameraSway.x) * 3f, Mathf.Sin(CameraSway.y) * 3f);
			
			transform.eulerAngles = Vector3.zero + new Vector3(CameraSwayUsable.x, CameraSwayUsable.y, 0);
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Shows the loading state and sends a CrewAccess request with a fresh random device id and a
	/// four-digit name (1000..9998). After Menu.CrewAccessed is set, it asks the server for the
	/// time once per session.
	/// </summary>
	public virtual IEnumerator FakeFindMatch(string Code)
	{
		Button_PlayButtonLoading.SetActive(true);
		Button_PlayButton.SetActive(false);
		PlayCodeInput.text = "";
		
		Counter = 0;
		
		CrewRankBox.SetActive(false);
		
		yield return new WaitForSeconds(0.3f);
		
		// Start
		
		CrewRank.sprite = CrewRankIcons[0];
		
		CodeBox.text = Loc.L("Crew code") + ": " + Code;
		
		Crew.gameObject.SetActive(true);
		
		string DeviceID = RandomID();
		string PlayerName = Random.Range(1000, 9999) + "";
		
		WWWForm Form = new WWWForm();
		Form.AddField("DeviceID", DeviceID);
		
		Form.AddField("PlayerName", Menus.NEscapeURL(PlayerName));
		Form.AddField("Secret", Game_.Secret);
		
		Form.AddField("FakeCode", Game_.FakePlayCodeInput.text);
		
		// The scra field is a nested hash of a labelled prefix, the device id, the fake code, the
		// escaped name and Game_.Secret. Any change to this order gives a different hash.
		Form.AddField("scra", Menus.Hash(Menus.Hash("SALT_6" + DeviceID + Game_.FakePlayCodeInput.text) + Menus.NEscapeURL(PlayerName) + Game_.Secret));
		
		Menu.SendMessage("CrewAccess", Form);
		
		while (!Menu.CrewAccessed) yield return 0;
		
		Crew.color = new Color(Random.Range(0.8f, 1f), Random.Range(0.8f, 1f), Random.Range(0.8f, 1f), 1);
		
		// Get the Server Time
		
		if (!ServerTimeUpdateAttempted)
		{
			ServerTimeUpdateAttempted = true;
			
			WWWForm Form2 = new WWWForm();
			Form2.AddField("DeviceID", Settings.DeviceID);
			
			Server.POST("Crew_/ServerTime.php", Form2);
			
			// If Server doesn't respond in 10 seconds, call it a loss and stop waiting so that the game can continue, because not getting the server time doesn't really matter
			
			float TimeLeft = 10;
			
			// Polls every UpdatesPerSecond seconds for up to 10 seconds. A reply ends the
			// coroutine at once. After a timeout, the attempted flag is cleared so a later match
			// tries again.
			while (TimeLeft > 0)
			{
				if (RecievedServerTime)
				{
					yield break;
				}
				
				yield return new WaitForSeconds(UpdatesPerSecond);
				TimeLeft -= UpdatesPerSecond;
			}
			
			ServerTimeUpdateAttempted = false;
			tReceiveError = 0;
		}
	}
	
	/// <summary>
	/// A GUID in "N" format: 32 hex digits with no hyphens.
	/// </summary>
	public virtual string RandomID()
	{
		return System.Guid.NewGuid().ToString("N");
	}
	
	public virtual string RandomSalt()
	{
		// A six-digit number from 100000 to 999998, returned as a string.
		return Random.Range(100000, 999999) + "";
	}
	
	/// <summary>
	/// GameOvering is set at the start and GameOvered only after two tap sounds 0.1 s apart.
	/// Callers can use the two flags to tell an ending in progress from a finished one.
	/// </summary>
	public virtual IEnumerator GameOver()
	{
		GameOvering = true;
		
		for (int i = 0; i < 2; i++)
		{
			TapSource.PlayOneShot(TapSounds[Random.Range(0, TapSounds.Length)], 0.2f);
			
			yield return new WaitForSeconds(0.1f);
		}
		
		GameOvered = true;
	}
	
	public virtual void CrewReport(int WeeklyEarned, int CareerEarned, int TimeInt)
	{
		WWWForm Form = new WWWForm();
		
		Form.AddField("DeviceID", Settings.DeviceID);
		
		Form.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName));
		Form.AddField("Progress", WeeklyEarned + "");
		Form.AddField("Progress2", CareerEarned + "");
		Form.AddField("Secret", Saver.Get("Secret"));
		
		Form.AddField("TrackID", ActiveTrackID + "");
		Form.AddField("Time", TimeInt + "");
		
		// The scra hash mixes the device id, track id and time with 3 * (WeeklyEarned +
		// CareerEarned + 7). Values of 10 and 20 add 111 to the inner string.
		Form.AddField("scra", Menus.Hash(Menus.Hash("SALT_1" + Settings.DeviceID + "SALT_2" + ActiveTrackID + "SALT_3" + TimeInt + "") + "SALT_4" + (Menus.Hash(Menus.NEscapeURL(Menus.PlayerName) + "SALT_5" + (3 * ((WeeklyEarned + CareerEarned) + 7)) + Saver.Get("Secret")))));
		
		Menu.SendMessage("CrewAdvance", Form);
	}
	
	/// <summary>
	/// Sets every descendant to layer 5, depth first, but leaves the root transform's own layer
	/// unchanged.
	/// </summary>
	public virtual void ChangeLayersRecursively(Transform trans)
	{
		foreach (Transform child in trans)
		{
			child.gameObject.layer = 5;
			ChangeLayersRecursively(child);
		}
	}
	
	public virtual void ShowPlay()
	{
		MainMenu.SetActive(false);
		PlayMenu.SetActive(true);
		
		CheckPlayCode();
	}
	
	/// <summary>
	/// Passes the input through Menu.KeyboardLetNum and enables the play button only when exactly 8
	/// characters remain.
	/// </summary>
	public virtual void CheckPlayCode()
	{
		PlayCodeInput.text = Menu.KeyboardLetNum(PlayCodeInput.text);
		
		if (PlayCodeInput.text.Length == 8)
		{
			PlayCode.interactable = true;
		}
		else
		{
			PlayCode.interactable = false;
		}
	}
	
	/// <summary>
	/// Builds the player's character and moves it onto the preview rotator with a fixed pose. It
	/// then opens the drawing tool on the saved face, with DrawCallbackFace called on finish.
	/// </summary>
	public virtual void ShowDrawFace()
	{
		GenerateCharacter(0, Saver.GetInt("YourCharacter"), Saver.Get("flag_Draw"), Saver.GetInt("Shoes"));
		ChangeLayersRecursively(CharParams[0].Character.transform);
		CharParams[0].Anim.runtimeAnimatorController = IdleController;
		
		CharParams[0].Character.transform.SetParent(DrawPreviewRotatingObject);
		
		nDraw.DrawPreviewMaterial = CharParams[0].Face.GetComponent<Renderer>().sharedMaterial;
		
		CharParams[0].Character.transform.localPosition = new Vector3(-0.084f, 0.049f, -0.892f);
		CharParams[0].Character.transform.localEulerAngles = new Vector3(-90f, 90f, 90f);
		CharParams[0].Character.transform.localScale = Vector3.one * 0.735f;
		
		// Make the live drawn face be re-drawn
		
		nDraw.LoadDraw(Saver.Get("flag_Draw"));
		nDraw.ShowDraw(DrawCallbackFace);
	}
	
	/// <summary>
	/// Saves the finished drawing string as flag_Draw, then returns to the build menu.
	/// </summary>
	public virtual void DrawCallbackFace()
	{
		print(nDraw.CurDrawString());
		
		Saver.Set("flag_Draw", nDraw.CurDrawString());
		Saver.Save();
		
		BuildMenu.SetActive(true);
		TickerMenu.SetActive(true);
		
		ReportFace();
	}
	
	public virtual void ReportFace()
	{
	}
	
	public virtual void ReportHurdle()
	{
	}
	
	/// <summary>
	/// Writes the course in VisibleSlot as entries joined by ";". Each entry is type, x*100, y*100,
	/// z rotation*10 and x scale*100; a type 3 piece at (1.5, -2), turned 90 and at scale 1,
	/// becomes "3,150,-200,900,100". BuildTrackFromSave reads this format back.
	/// </summary>
	public virtual void SaveTrackData()
	{
		string Data = null;
		
		// An unnamed slot is given a default name built from the player name and the localized
		// "Course".
		if (Saver.Get("TrackName" + VisibleSlot) == "") Saver.Set("TrackName" + VisibleSlot, Menus.PlayerName + "s " + Loc.L("Course"));
		
		// With no pieces, Data stays null and null is stored. The first entry gets no leading
		// separator.
		for (int i = 0; i < BuildTrackCreatedObjects.Count; i++)
		{
			if (i != 0) Data += ";";
			
			Data += BuildTrackCreatedObjects[i].Type + ",";
			Data += Mathf.Round(BuildTrackCreatedObjects[i].Pos.x * 100) + ",";
			Data += Mathf.Round(BuildTrackCreatedObjects[i].Pos.y * 100) + ",";
			Data += Mathf.Round(BuildTrackCreatedObjects[i].Obj.transform.eulerAngles.z * 10) + ",";
			Data += Mathf.Round(BuildTrackCreatedObjects[i].Obj.transform.localScale.x * 100);
		}
		
		Saver.Set("TrackData" + VisibleSlot, Data);
		Saver.Save();
	}
	
	/// <summary>
	/// Uploads the slot's name and data with a new salt, with the upload button disabled in the
	/// meantime. The menus switch only after Menu.BuildTrackAdvanced is set.
	/// </summary>
	public virtual IEnumerator ReportTrack()
	{
		SlotsInfoUpload.interactable = false;
		
		yield return new WaitForSeconds(0.05f);
		
		WWWForm Form = new WWWForm();
		
		Form.AddField("DeviceID", Settings.DeviceID);
		
		Form.AddField("TrackName", Saver.Get("TrackName" + VisibleSlot));
		Form.AddField("TrackData", Saver.Get("TrackData" + VisibleSlot));
		
		string Salt = RandomSalt();
		
		// The cra value hashes the sum of five string lengths times 8. A sum of 50 hashes the
		// string "400".
		Form.AddField("cra", Menus.Hash(((Settings.DeviceID.Length + Game_.Secret.Length + Saver.Get("TrackName" + VisibleSlot).Length + Salt.Length + Menus.PlayerName.Length) * 8) + ""));
		Form.AddField("tuo", Salt);
		
		Menu.SendMessage("BuildTrackAdvance", Form);
		
		while (!Menu.BuildTrackAdvanced) yield return 0;
		
		SlotsInfo.SetActive(true);
		SlotsMenu.SetActive(false);
	}
	
	/// <summary>
	/// Destroys every placed piece's GameObject but leaves the list in place; BuildTrackFromSave
	/// replaces the list on the next load.
	/// </summary>
	public virtual void ExitTrackBuild()
	{
		FinishIndicatorMenu.SetActive(false);
		
		StopFlashingPiece();
		
		IsBuilding = false;
		
		for (int a = 0; a < BuildTrackCreatedObjects.Count; a++) Destroy(BuildTrackCreatedObjects[a].Obj);
		
		TrackMenu.SetActive(false);
	}
	
	public virtual void CheckTrackReportInput()
	{
		TrackReportInput.text = Menu.KeyboardLetNumSpace(TrackReportInput.text);
	}
	
	public virtual void ShowSlots()
	{
		SlotsMenu.SetActive(true);
		SlotsInfoMenu.SetActive(false);
		
		BuildMenu.SetActive(false);
		
		for (int a = 0; a < SlotsNames.Length; a++)
		{
			SlotsNames[a].text = Loc.L("Course") + " " + (a + 1);
			
			// Slot 0 is always open. Other slots open once their saved "Slot" flag is set, and
			// until then show their cost from SlotCosts.
			if (a == 0 || Saver.GetBoolean("Slot" + a))
			{
				SlotsUnlockCosts[a].transform.parent.parent.gameObject.SetActive(false);
				
				if (Saver.Get("TrackName" + a) != "") SlotsNames[a].text = Saver.Get("TrackName" + a);
			}
			else
			{
				SlotsUnlockCosts[a].transform.parent.parent.gameObject.SetActive(true);
				SlotsUnlockCosts[a].text = SlotCosts[a] + "";
			}
		}
	}
	
	public virtual void ShowSlotsInfo()
	{
		SlotsInfoMenu.SetActive(true);
		
		SlotsInfoName.text = Saver.Get("TrackName" + VisibleSlot);
		
		// A slot with a share code has already been uploaded, so editing, renaming and uploading
		// it are turned off.
		if (Saver.Get("TrackCode" + VisibleSlot) != "")
		{
			SlotsInfoEdit.interactable = false;
			SlotsInfoUpload.interactable = false;
			SlotsInfoName.interactable = false;
			
			SlotsInfoCode.text = Loc.L("Share Code").ToUpper() + ": " + Saver.Get("TrackCode" + VisibleSlot);
			
			SlotsInfoEditName.gameObject.SetActive(false);
		}
		else
		{
			SlotsInfoEdit.interactable = true;
			SlotsInfoUpload.interactable = true;
			SlotsInfoName.interactable = true;
			
			SlotsInfoCode.text = Loc.L("Share Code").ToUpper() + ": " + Loc.L("Not Yet Uploaded");
			
			SlotsInfoEditName.gameObject.SetActive(true);
		}
		
		if (Saver.GetBoolean("TrackCleared" + VisibleSlot)) SlotsInfoUploadApproved.SetActive (true);
		else SlotsInfoUploadApproved.SetActive(false);
	}
	
	/// <summary>
	/// Clears the name, data and share code of VisibleSlot when confirmed. Its unlock and cleared
	/// flags are kept.
	/// </summary>
	public virtual void DeleteSlot(bool ShouldDelete)
	{
		if (ShouldDelete)
		{
			Saver.Set("TrackName" + VisibleSlot, "");
			Saver.Set("TrackData" + VisibleSlot, "");
			Saver.Set("TrackCode" + VisibleSlot, "");
			Saver.Save();
			
			ShowSlots();
		}
	}
	
	/// <summary>
	/// Enters build mode for Slot with the camera at z -100 and orthographic size 7. It loads the
	/// slot's saved course, and shows tutorial 1 only the first time.
	/// </summary>
	public virtual void ShowBuildTrack(int Slot)
	{
		GenerateClouds();
		
		TrackMenu.SetActive(true);
		FinishIndicatorMenu.SetActive(true);
		
		StopCoroutine("CameraSway");
		
		TrackObjectsMenu.SetActive(false);
		
		IsBuilding = true;		
		
		transform.position = new Vector3(0, 0, -100);
		transform.eulerAngles = new Vector3(0, 0, 0);
		
		GetComponent<Camera>().orthographicSize = 7;
		
		TwoFingersLastFrame = new Vector2[2];
		
		TrackObjectDelete.interactable = false;
		TrackObjectRotate.interactable = false;
		
		TrackFlashingPanel.SetActive(false);
		TrackUnselectedPanel.SetActive(true);
		
		BuildTrackFromSave(Saver.Get("TrackData" + Slot));
		
		Tutorial(1);
	}
	
	/// <summary>
	/// Shows the piece picker with every icon visible and restarts RotateTrackObjects by name, so
	/// only one copy is running.
	/// </summary>
	public virtual void ShowTrackObjects()
	{
		TrackObjectsMenu.SetActive(true);
		
		for (int i = 0; i < TrackObjectsTabs.Length; i++)
		{
			
		}
		
		for (int i = 0; i < TrackObjects.Icons.Length; i++) TrackObjects.Icons[i].transform.parent.gameObject.SetActive(true);
		
		StopCoroutine("RotateTrackObjects");
		StartCoroutine("RotateTrackObjects");
	}
	
	public virtual void RotateTrackObjects()
	{
	}
	
	/// <summary>
	/// Hits at or below 4 make no sound. Above that, the strength is clamped to 13 and passed as
	/// the one-shot volume scale (Mag - 4) / 30, and the pitch goes up with it; a hit of 13 gives
	/// volume 0.3 and pitch 0.75. The pitch keeps its last value until the next loud hit.
	/// </summary>
	public virtual void HammerHit(float Mag)
	{
		Mag = Mathf.Clamp(Mag, 0, 13);
		
		if (Mag > 4)
		{
			float PitchUp = ((Mag - 4) / 30);
			TapSource.PlayOneShot(TapSounds[Random.Range(0, TapSounds.Length)], PitchUp);
			
			TapSource.pitch = 0.6f + (PitchUp * 0.5f);
		}
	}
	
	/// <summary>
	/// Rebuilds BuildTrackCreatedObjects and the scene pieces from a SaveTrackData string,
	/// resetting the build state first. A missing field or a non-numeric value throws while
	/// parsing.
	/// </summary>
	public virtual void BuildTrackFromSave(string Data)
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, -100);
		
		GetComponent<Camera>().farClipPlane = 1000;
		
		ObjectsCreated = 0;
		BuildTrackCreatedObjects = new List<BuildTrackObject>();
		BuildTrackWarningObjects = new List<GameObject>();
		BuildTrackWarningMaterials = new List<Material>();
		
		BuildTrackPosition = Vector2.zero;
		BuildTrackIndex = 0;
		BuildRaceDistance = 0;
		BuildTrackHeading = 0;
		
		// An empty string becomes a default course: a start piece (-1) at (-6, 4) and a finish
		// piece (-2) at (6, 4), both unrotated at scale 1.
		if (Data == "")  Data = "-1,-600,400,0,100;-2,600,400,0,100";
		
		print(Data);
		
		string[] ObjectList = Regex.Split(Data, ";");
		
		for (int i = 0; i < ObjectList.Length; i++)
		{
			string[] ObjectData = Regex.Split(ObjectList[i], ",");
			
			GameObject Obj = InstantiateBuildTrackObject(int.Parse(ObjectData[0]));
			
			// Positions are stored in hundredths and placed at depth DistanceForBuild.
			Obj.transform.position = new Vector3(int.Parse(ObjectData[1]) / 100f, int.Parse(ObjectData[2]) / 100f, DistanceForBuild);
			
			// Rotation is stored in tenths of a degree about the piece's own z axis, as SaveTrackData reads it.
			Obj.transform.Rotate(new Vector3(0, 0, float.Parse(ObjectData[3]) / 10f));
			
			// The stored scale is applied to both x and y, and z is kept at 1.
			Obj.transform.localScale = new Vector3(float.Parse(ObjectData[4]) / 100f, float.Parse(ObjectData[4]) / 100f, 1);
			
			BuildTrackCreatedObjects.Add(new BuildTrackObject(Obj, new Vector2(Obj.transform.position.x, Obj.transform.position.y), (int)Obj.transform.eulerAngles.z, Obj.transform.localScale, int.Parse(ObjectData[0]), false));
			
			// Ordinary pieces use layer 10, the start uses layer 12 and the finish uses layer 13.
			Obj.layer = 10;
			
			// The start piece sets TrackStartPos for SetupGame. It is hidden unless Menus.GameMode
			// is 0.
			if (ObjectData[0] == "-1")
			{
				TrackStartPos = Obj.transform.position;
				
				Obj.layer = 12;
				
				if (Menus.GameMode != 0) Obj.SetActive(false);
			}
			else if (ObjectData[0] == "-2")
			{
				TrackEndPos = Obj.transform.position;
				Obj.layer = 13;
			}
		}
	}

	/// <summary>
	/// ObjectButtonBeingPressed stays true from the press until the matching release.
	/// </summary>
	public virtual void ObjectButtonPressed()
	{
		ObjectButtonBeingPressed = true;
	}
	
	public virtual void ObjectButtonReleased()
	{
		ObjectButtonBeingPressed = false;
	}	
}
