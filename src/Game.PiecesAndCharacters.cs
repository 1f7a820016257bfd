/*
 * Handles placing track pieces while building, tinting colliding pieces, the character preview and
 * unlock screen, the currency and reward counters, and loading the player's crew from a server
 * string. ObjectDragged creates a piece through InstantiateBuildTrackObject, nudges it until it
 * clears the start and end objects, then hands it to the flashing and drop logic. Each created
 * object raises ObjectsCreated and pulls the camera back, so later objects sit further along z.
 * Character screens rebuild slot 0 of CharParams through GenerateCharacter, and ownership,
 * currency and crew values are read from and written to Saver.
 */
using System.Collections.Generic;using System.Collections;using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
public partial class Game : MonoBehaviour{
	public virtual void  ObjectDragged ( int  Type ){
	TrackObjectsMenu .SetActive ( false );
	// Stopped by name so only one rotation coroutine runs while a piece is dragged.
	StopCoroutine ( "RotateTrackObjects" );
	DraggingObjectType =Type ;
	PieceDragOffset =Vector2 .zero ;
	DraggingObject =InstantiateBuildTrackObject ( DraggingObjectType );
	DraggingObject .transform .position =new  Vector3  (transform .position .x ,transform .position .y ,0 );
	bool  check  = true ;
	// Repeats until one full pass finds no child collider of the new piece overlapping a start or
	// end object. Each hit moves the piece 5 units on y and starts another pass.
	while (check ){
	check =false ;
	{for (int i = 0; i < BuildTrackCreatedObjects.Count; i++){
	{
	// Layers 12 and 13 are the start and end objects set in InstantiateBuildTrackObject, so other
	// pieces are not tested here.
	if (BuildTrackCreatedObjects [i ].Obj .layer ==12 ||BuildTrackCreatedObjects [i ].Obj .layer ==13 ){
	{foreach (Transform  pi in DraggingObject .transform ){
	{
	Component pieceCollider =pi.GetComponent ( typeof ( Collider ) );
	if (pieceCollider &&BuildTrackCreatedObjects [i ].Obj.GetComponent<Renderer>().bounds .Intersects ( pi.GetComponent<Collider>().bounds )){
	check =true ;
	// Moves up while the piece is more than 20 units below BuildLimit, and down otherwise.
	if (BuildLimit -transform .position .y >20 ){
	{
	Vector3  raisedPosition =DraggingObject .transform.position; raisedPosition.y =DraggingObject.transform.position.y +5;DraggingObject.transform.position =raisedPosition;
	}
	}
	else {
	{
	Vector3  loweredPosition =DraggingObject .transform.position; loweredPosition.y =DraggingObject.transform.position.y-5;DraggingObject.transform.position =loweredPosition;
	}
	}
	// Leaves only the loop over this piece's children. The remaining created objects are still
	// tested in the same pass.
	break ;
	}
	}
	}
	}
	}
	}
	}
	}
	}
	StopFlashingPiece ();
	StartCoroutine ( "FlashPiece" , DraggingObject );
	DropDraggingObject ();
}


public virtual  GameObject  InstantiateBuildTrackObject ( int  Type ){
// Clamps only the upper end. -1 selects the start object and -2 the end object.
Type =Mathf .Clamp ( Type , -99 , TrackObjects .Holders .Length -1 );
GameObject  Obj  = null ;
if (Type ==-1 ){
Obj =  Instantiate( TrackStart );
Obj .layer =12 ;
Obj .SetActive ( true );
}
else if (Type ==-2 ){
Obj =  Instantiate( TrackEnd );
Obj .layer =13 ;
Obj .SetActive ( true );
}
else {
// Only the first child is examined because of the unconditional break below. If it has no
// collider, it is pushed back by 10 per earlier object: with ObjectsCreated at 2 it gains +20 on
// z.
Obj =  Instantiate( TrackObjects .Holders [Type ] );
GameObject  Hit  = null ;
{foreach (Transform  Piece in Obj .transform ){
{
Component pieceCollider =Piece.GetComponent ( typeof ( Collider ) );
if (!pieceCollider ){
{
Vector3  piecePosition =Piece .gameObject .transform .position; piecePosition .z =Piece .gameObject .transform .position .z +10 *ObjectsCreated ;Piece .gameObject .transform .position =piecePosition;
Hit =Piece .gameObject;
}
break ;
}
}
}}
// Copies the lightmap slot and offset from the matching Meshes entry, so the new copy is lit like
// that mesh.
Hit.GetComponent<Renderer>().lightmapIndex = TrackObjects .Meshes [Type ].GetComponent<Renderer>().lightmapIndex;
Hit.GetComponent<Renderer>().lightmapScaleOffset = TrackObjects .Meshes [Type ].GetComponent<Renderer>().lightmapScaleOffset;
Obj .transform .eulerAngles =new  Vector3  (0 ,0 ,0 );
// Rotation is zeroed first, so every piece ends up facing exactly 180 degrees about world Y.
Obj .transform .Rotate ( new  Vector3  (0 ,180 ,0 ),Space .World);
}
// Every call moves the camera 10 units back and extends the far clip plane by 10. This keeps the
// z-offset pieces visible.
ObjectsCreated ++;
transform .position =new  Vector3 (transform.position.x,transform.position.y,transform.position.z-10);
GetComponent<Camera>().farClipPlane =GetComponent<Camera>().farClipPlane +10 ;
return  Obj ;
}


public virtual void  AddBuildTrackWarningObjects ( GameObject  Obj ){
{for (int i = 0; i < BuildTrackWarningObjects.Count; i++){
{
// A duplicate is ignored, so its original material is recorded only once.
if (BuildTrackWarningObjects [i ]==Obj ){
return ;
}
}
}
}
BuildTrackWarningObjects .Add ( Obj );
// The two lists stay index-aligned. The shared material is stored before the `.material` access
// below gives the renderer its own instance to tint red.
BuildTrackWarningMaterials .Add (Obj.GetComponent<Renderer>().sharedMaterial );
Obj.GetComponent<Renderer>().material.shader =Shader .Find ( "Legacy Shaders/Diffuse" );
Obj.GetComponent<Renderer>().material.color =Color .red ;
}


public virtual void  RemoveBuildTrackWarningObjects ( GameObject  Obj ){
{for (int i = 0; i < BuildTrackWarningObjects.Count; i++){
{
if (BuildTrackWarningObjects [i ]==Obj ){
// Restores the stored shared material and removes the same index from both lists to keep them
// aligned.
Obj.GetComponent<Renderer>().material =BuildTrackWarningMaterials [i ];
BuildTrackWarningObjects .RemoveAt ( i );
BuildTrackWarningMaterials .RemoveAt ( i );
break ;
}
}
}
}
}


public virtual void  RemoveAllBuildTrackWarningObjects (){
{for (int i = 0; i < BuildTrackWarningObjects.Count; i++){
{
BuildTrackWarningObjects [i ].GetComponent<Renderer>().material =BuildTrackWarningMaterials [i ];
}
}
}
// Both lists are cleared only after every renderer got its material back.
BuildTrackWarningObjects .Clear ();
BuildTrackWarningMaterials .Clear ();
}


public virtual IEnumerator  FlashIntersectedBuildings ( GameObject  Obj ){
{for (int flashCount = 0; flashCount < 10; flashCount++){
{
// Ten toggles, 0.1 seconds apart, leave the object in its starting active state after about one
// second.
Obj .SetActive (!Obj .activeSelf );
yield return new  WaitForSeconds  (0.1f ); 
}
}
}
}


public virtual IEnumerator  MoveCameraToPiece ( Vector3  Target ){
float  f  = 0 ;
// f grows by deltaTime, so the move lasts about one second. Each frame lerps from the current
// position, so it slows near the target. Y is never changed.
while (f <1){
{
Vector3  cameraPositionX =transform.position; cameraPositionX.x =Mathf.Lerp(transform.position.x,Target.x,f);transform.position =cameraPositionX;
{
Vector3  cameraPositionZ =transform.position; cameraPositionZ.z =Mathf.Lerp(transform.position.z,Target.z,f);transform.position =cameraPositionZ;
yield return null ;
f +=Time .deltaTime ;
}
}
}
}


public virtual void  ShowCharacter ( int  Index ){
// Builds the preview in slot 0 using the saved drawing and shoes, then places it at fixed local
// coordinates in the character menu.
Tutorial ( 9 );
VisibleCharacter =Index ;
CharacterName.text = Loc.L("Character" + Index.ToString());
GenerateCharacter ( 0 , Index ,Saver .Get ( "flag_Draw" ),Saver .GetInt ( "Shoes" ));
ChangeLayersRecursively ( CharParams [0 ].Character .transform );
CharParams [0 ].Anim .runtimeAnimatorController =IdleController ;
CharParams [0 ].Character .transform .SetParent ( CharacterMenu .transform );
nDraw .DrawPreviewMaterial =CharParams [0 ].Face.GetComponent<Renderer>().sharedMaterial ;
CharParams [0 ].Character .transform .localPosition =new  Vector3  (349 ,-271 ,-58.6f );
CharParams [0 ].Character .transform .localScale =Vector3 .one *129 ;
// Shows the bonus as a percentage: with 3 characters owned, CharacterBonus is 1.10, which gives
// "+10%".
CharacterRecoveryValue.text = "+" + Mathf.Round((CharacterBonus()-1)*100).ToString() + "%";
{for (int i = 0; i < CharacterPrefabs.Length; i++){
{
// Cost labels are hidden first and shown again only for characters not yet owned.
CharacterCostValues [i ].transform .parent .gameObject.SetActive ( false );
CharacterButtons [i ].interactable =true ;
if (CharacterOwned ( i )){
print ( i.ToString() + "owned" );
}
else {
{
print ( i.ToString() + "nope" );
CharacterCostValues [i ].transform .parent .gameObject.SetActive ( true );
CharacterCostValues [i ].text = CharacterCosts [i ].ToString ();
}
}
}
}
}
// Selecting an owned character saves it as the player's choice immediately. Otherwise the unlock
// button shows that character's cost.
if (CharacterOwned ( Index )){
CharacterUnlockButton .SetActive ( false );
Saver .SetInt ( "YourCharacter" , Index );
Saver .Save ();
}
else {
{
CharacterUnlockButton .SetActive ( true );
CharacterUnlockVideoCounter.text = CharacterCosts [VisibleCharacter ].ToString ();
}
}
StopCoroutine ( "RotateCharacterModel" );
StartCoroutine ( "RotateCharacterModel" );
}


public virtual bool  CharacterOwned ( int  Index ){
// Index 0 is always owned. Every other index reads the saved "C" flag for that index.
bool owned  =Index ==0 ;
if (!owned){
{
owned =Saver .GetBoolean ("C" + Index.ToString());
}
}
return owned ;
}


public virtual IEnumerator  RotateCharacterModel (){
CharParams [0 ].Character .transform .localEulerAngles =new  Vector3  (0 ,158 ,0 );
// Spins at 50 degrees per second from a 158-degree start. It ends once the character is destroyed
// or hidden.
while (CharParams !=null &&CharParams [0 ]!=null && (CharParams [0 ].Character &&CharParams [0 ].Character .activeInHierarchy )){
{
CharParams [0 ].Character .transform .Rotate ( new  Vector3  (0 ,Time .deltaTime *50 ,0 ) );
yield return null ;
}
}
}


public virtual int  CharacterCost ( int  i ){
// Grows linearly: index 2 costs 300.
return 100 +i *100 ;
}


public virtual int  CharactersUnlocked (){
// Never below 1 while any prefab exists, because index 0 is always owned.
int  c  = 0 ;
{for (int i = 0; i < CharacterPrefabs.Length; i++){
{
if (CharacterOwned ( i )){
c ++;
}
}
}
}
return  c ;
}


public virtual IEnumerator  FlashUpgrade ( Image  Im ){
float  Count  = 0 ;
while (true ){
{
Color  flashColor =Im.color; flashColor.a =Mathf.Abs(Mathf.Sin(Count));Im.color =flashColor;
Count +=Time .deltaTime *5 ;
yield return null ;
}
}
}


public virtual bool  EnoughGold ( int  Requirement ){
// On success the requirement is also deducted, so a true result means the gold is already spent.
if (Saver .GetInt ( "Currency" )>=Requirement ){
AddCurrency (-Requirement );
return  true ;
}
else {
{
// NotEnoughStore receives the player's answer to the popup.
Menu .Popup (Loc.L("NotEnough") + ". " + Loc.L("GetMoreNow"),NotEnoughStore );
return  false ;
}
}
}


public virtual void  NotEnoughStore ( bool  Choose ){
// Only a positive answer opens the shop and closes both menus.
if (Choose ){
{
ShowShop ();
CharacterMenu .SetActive ( false );
SlotsMenu .SetActive ( false );
}
}
}


public virtual float  CharacterBonus (){
// Adds 5% for each owned character beyond the first: 4 owned gives 1.15.
return 1f +(CharactersUnlocked ()-1 )*0.05f ;
}


public virtual void  GenerateCharacter ( int  CharacterSlot , int  CharacterIndex , string  FaceString , int  ShoesIndex ){
// Any character already in this slot is destroyed first, so repeated calls replace it rather than
// stack.
DestroyCharacter ( CharacterSlot );
CharParams [CharacterSlot ].Character =  Instantiate( CharacterPrefabs [CharacterIndex ] );
CharParams [CharacterSlot ].Anim =CharParams [CharacterSlot ].Character.GetComponent<Animator>();
CharParams [CharacterSlot ].Anim .applyRootMotion =false ;
CharParams [CharacterSlot ].Face =  Instantiate( FacePrefab );
// TheHead and RunningAnimationHash are shared fields and are overwritten by each call.
TheHead =CharParams [CharacterSlot ].Character .transform .Find ( "Root_jnt/Hips_jnt/Body_jnt/Spine_jnt/Head_jnt" );
RunningAnimationHash =Animator .StringToHash ( "Stepping" );
CharParams [CharacterSlot ].Face .transform .SetParent ( TheHead );
// Doubles the base face scale, giving 0.7124 by 0.7124 by 0.0038.
CharParams [CharacterSlot ].Face .transform .localScale =new  Vector3  (0.3562f ,0.3562f ,0.0019f )*2 ;
CharParams [CharacterSlot ].Face .transform .localEulerAngles =new  Vector3  (180 ,0 ,90 );
CharParams [CharacterSlot ].Face .transform .localPosition =new  Vector3  (-0.35f ,0 ,0.36f );
CharParams [CharacterSlot ].Character .transform .Find ( "Root_jnt" ).gameObject.SetActive ( true );
// The texture goes on the shared material, so every renderer using that material shows the same
// drawing.
CharParams [CharacterSlot ].Face.GetComponent<Renderer>().sharedMaterial.mainTexture = nDraw.DrawStrToTexture(FaceString);
}


public virtual void  DestroyCharacter ( int  CharacterSlot ){
// Safe to call on an empty slot. Unity performs the destroys at the end of the frame.
if (CharParams !=null &&CharParams [CharacterSlot ]!=null ){
{
if (CharParams [CharacterSlot ].Character )UnityEngine.Object.Destroy(CharParams [CharacterSlot ].Character );
if (CharParams [CharacterSlot ].Face )UnityEngine.Object.Destroy(CharParams [CharacterSlot ].Face );
}
}
}


public virtual void  AddCurrency ( int  Amount ){
// Floors the balance at zero: 50 plus -80 stores 0. The unclamped Amount is what gets passed to
// Score.
int  Final  =(int )Mathf.Clamp(Saver.GetInt("Currency")+Amount,0 , float.PositiveInfinity);
Saver .Set ( "Currency" , Final );
TickerCurrency.text = Final.ToString ();
Menus .Score ( "totalDiamonds" , Amount );
Saver .Save ();
}


public virtual void  AddWeekly ( int  Amount ){
// Same zero floor as AddCurrency, but this is neither scored nor saved here.
int  Final  =(int )Mathf.Clamp(Saver.GetInt("WeeklyRewards")+Amount,0 , float.PositiveInfinity);
Saver .Set ( "WeeklyRewards" , Final );
TickerWeekly.text = Final.ToString ();
}


public virtual void  AddCareer ( int  Amount ){
int  Final  =(int )Mathf.Clamp(Saver.GetInt("CareerRewards")+Amount,0 , float.PositiveInfinity);
Saver .Set ( "CareerRewards" , Final );
TickerCareer.text = Final.ToString ();
}


public virtual void  FinishedRewardedVideo ( bool  DidComplete ){
// The flag picks the mode. Game-over rewards need a completed video, while the character counter
// rises whether or not the video completed.
if (!WatchingCharacterVideo ){
{
if (DidComplete ){
{
AddCurrency ( GameOverCurrencyEarned );
CrewReport ( GameOverWeeklyEarned ,0 ,0 );
}
}
}
}
else {
{
// Counts watched videos per character under a "CV" key, then refreshes the screen.
Saver .SetInt ( "CV" + VisibleCharacter.ToString(),Saver.GetInt("CV" + VisibleCharacter.ToString())+1);
Saver .Save ();
ShowCharacter ( VisibleCharacter );
}
}
}


public virtual void  CompletePurchase ( string  message ){
print ( message );
int  amount =0 ;
if (message =="diamonds0" ){
// Tuned amounts are rounded up, so 49.2 grants 50.
amount =(int )Mathf.Ceil(Menus.Tune("TuneIAPAmount0"));
}
else if (message =="diamonds1" ){
amount =(int )Mathf.Ceil(Menus.Tune("TuneIAPAmount1"));
}
else if (message =="diamonds2" ){
amount =(int )Mathf.Ceil(Menus.Tune("TuneIAPAmount2"));
}
else if (message =="diamonds3" ){
amount =(int )Mathf.Ceil(Menus.Tune("TuneIAPAmount3"));
}
else if (message =="diamonds4" ){
amount =(int )Mathf.Ceil(Menus.Tune("TuneIAPAmount4"));
}
else if (message =="doubler" ){
// The doubler grants no diamonds and leaves amount at 0. AddCurrency still runs and saves, as it
// does for an unrecognised message.
Saver .Set ( "Doubler" , true );
ShowShop ();
}
print ( amount );
AddCurrency ( amount );
}


public virtual void  RatedApp (){
AddCurrency ( 20 );
}


public virtual IEnumerator  FlashAchievementButton ( Button  TheButton ) {
// Each step checks interactable again. A step that is skipped also skips its wait, so the five
// dim-and-bright cycles stop early once the button is disabled.
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=0.5f;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=1;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=0.5f;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=1;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=0.5f;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=1;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=0.5f;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=1;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=0.5f;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
if (TheButton .interactable ){
{
Color buttonColor  =TheButton.image.color;buttonColor.a=1;TheButton.image.color=buttonColor;
yield return new  WaitForSeconds  (0.2f ); 
}
}
}


public virtual void  CrewStart (){
// The message rects are cached and an empty crew is created before the menus and category
// selections are built.
CrewMineMessageRect =	CrewMineMessage .gameObject.GetComponent<RectTransform>();
CrewMineMessageRect2 =	CrewMineMessage2 .gameObject.GetComponent<RectTransform>();
YourCrew =new  Crew ();
AddCrewMenus ();
AddCrewKickButtons ();
ChangeNotInCrewCategory ( 0 );
ChangeInCrewCategory ( 0 );
}


public virtual bool  ParseYourCrew ( string  Data ){
if (CrewDebug ){
{
print ( "ParseYourCrew(): " + Data );
}
}
string [] Items  =Regex .Split ( Data , ";" );
int  yourMemberID  = 0 ;
int  adminMemberID  = 0 ;
if (Items .Length >=13 ){
{
YourCrew .ID =int . Parse ( Items [0 ]);
Saver .Set ( "CrewID" , YourCrew .ID );
YourCrew .Name =Menus.NUnEscapeURL(Items[1]);
YourCrew .IndexYou =int . Parse ( Items [2 ]);
YourCrew .IndexAdmin =int . Parse ( Items [3 ]);
// At this point both indexes are positions in the unsorted member list; they are remapped after
// sorting.
if (YourCrew .IndexYou ==YourCrew .IndexAdmin ){
YourCrew .IsAdmin =true ;
}
else {
YourCrew .IsAdmin =false ;
}
// The caret is escaped because it is a regex anchor. Each member is then split on commas into id,
// name, weekly, career and level.
string [] Members  =Regex .Split ( Items [4 ] , "\\^" );
YourCrew .Career =0 ;
YourCrew .Weekly =0 ;
List < CrewMember > SortMe  =new  List  < CrewMember > ();
{for (int i = 0; i < Members.Length; i++){
{
string [] Info  =Regex .Split ( Members [i ] , "," );
CrewMember  Member  =new  CrewMember ();
{for (int i2 = 0; i2 < Info.Length; i2++){
{
if (i2 ==0 ){
Member .ID =int . Parse ( Info [i2 ]);
}
else if (i2 ==1 ){
Member .Name =Menus.NUnEscapeURL(Info[i2]);
}
else if (i2 ==2 ){
Member .Weekly =int . Parse ( Info [i2 ]);
}
else if (i2 ==3 ){
Member .Career =int . Parse ( Info [i2 ]);
}
else if (i2 ==4 ){
Member .Level =int . Parse ( Info [i2 ]);
// A level of 0 is shown as level 1.
if (Member .Level ==0 ){
Member .Level =1 ;
}
}
}
}
}
// The player's own entry also refreshes the saved weekly and career rewards and their tickers.
if (i ==YourCrew .IndexYou ){
{
yourMemberID =Member .ID ;
Saver .Set ( "CareerRewards" , Member .Career );
Saver .Set ( "WeeklyRewards" , Member .Weekly );
TickerWeekly.text = Member.Weekly.ToString ();
TickerCareer.text = Member.Career.ToString ();
}
}
if (i ==YourCrew .IndexAdmin ){
{
adminMemberID =Member .ID ;
YourCrew .AdminName =Member .Name ;
}
}
SortMe .Add ( Member );
YourCrew .Career =YourCrew.Career+Member .Career ;
YourCrew .Weekly =YourCrew.Weekly+Member .Weekly ;
}
}
}
// Sorting reorders the members, so the IDs saved above are used to find the player and the admin
// again below.
SortMe .Sort (CrewSortMembers );
YourCrew .Members = new CrewMember [SortMe .Count ];
{for (int i = 0; i < SortMe.Count; i++){
{
YourCrew .Members [i ]=new  CrewMember ();
YourCrew .Members [i ].ID =SortMe [i ].ID ;
YourCrew .Members [i ].Name =SortMe [i ].Name ;
YourCrew .Members [i ].Career =SortMe [i ].Career ;
YourCrew .Members [i ].Weekly =SortMe [i ].Weekly ;
YourCrew .Members [i ].Level =SortMe [i ].Level ;
if (YourCrew .Members [i ].ID ==yourMemberID ){
{
YourCrew .IndexYou =i ;
}
}
if (YourCrew .Members [i ].ID ==adminMemberID ){
{
YourCrew .IndexAdmin =i ;
}
}
}
}
}
CrewMembers =YourCrew .Members .Length ;
// The achievement fires only when the count exactly equals the limit.
if (YourCrew .Members .Length ==CrewMembersLimit ){
Menu .Achievement ( "fullClan" ,100 );
}
Saver .Set ( "CrewMembers" , CrewMembers );
YourCrew .InviteCode =Items[5];
Saver .Set ( "CrewInviteCode" , YourCrew .InviteCode );
// The icon index is clamped to the icon array.
YourCrew .Icon =Mathf.Clamp(int.Parse(Items[7]),0,CrewIcons .Length -1);
YourCrew .Tag =Menus.NUnEscapeURL(Items[8]);
YourCrew .Motto =Menus.NUnEscapeURL(Items[9]);
Saver .Set ( "CrewTag" , YourCrew .Tag );
Saver .Set ( "CrewIcon" , YourCrew .Icon );
Saver .Set ( "CrewName" , YourCrew .Name );
if (Items [10 ]=="1" ){
YourCrew .IsPrivate =true ;
}
else {
YourCrew .IsPrivate =false ;
}
YourCrew .FoundingDate =Items[11];
ConquestSecondsRemaining =int . Parse ( Items [12 ]);
// The league field is optional and is read only when a 14th field exists.
if (Items .Length >13 ){
Saver .SetInt ( "CrewLeague" , int . Parse ( Items [13 ]) );
}
Saver .Save ();
return  true ;
}
}
return  false ;
}


public virtual int  CrewSortMembers ( CrewMember  a , CrewMember  b ){
int  x  =a .Career ;
int  y  =b .Career ;
if (x ==y ){
{
x =a .Weekly ;
y =b .Weekly ;
}
}
// Sorts by career descending, then by weekly descending on ties. With careers 500 and 800, b's 800
// compared to 500 is positive, so b comes first.
return (y .CompareTo (x ));
}
}
