/*
 * Runs a map road block that gates a theme and a character behind progress. Start runs
 * DatabaseIsDoneEvent at once if the database is loaded, or subscribes it to the database-done
 * event; if the opensTheme/levelIdToOpen pair is already unlocked, it unlocks the character and
 * destroys the block. clearAndCheckRoadBlockAndOpenLevel unlocks and shows a camera event once the
 * challenge is completed, and clearRoadBlock knocks its pieces away with physics.
 */
using UnityEngine;

public class RoadBlock : MonoBehaviour 
{
	public int xpLevelLimitation;
	public ThemeInfo.THEME opensTheme;
	public Gval.GLOBALTYPE opensCharacter;
	public int levelIdToOpen;

	public Transform[] roadBlockPeaces;
	public Gval.CHALLENGETYPE challengeCompletedToClear;

	public ThemeInfo.THEME clearedTheme;
	public int clearedThemeLevel;

	void Start () 
	{
		if(!DatabaseEscape.instance.databaseIsLoaded){
			DatabaseDoneSender.DatabaseIsDoneEvent	+= DatabaseIsDoneEvent;
		} else {
			DatabaseIsDoneEvent();
		}
		
	}

	public void DatabaseIsDoneEvent(){
		// The key is opensTheme with levelIdToOpen cast to short, so only that exact pair in the
		// unlocked list counts.
		if(DatabaseEscape.instance.listUnlockedLevels.Contains(new System.Collections.Generic.KeyValuePair<ThemeInfo.THEME, short>(opensTheme,(short)levelIdToOpen))){

			// open this character dude
			GloFu.unlockCharacterDataSave (opensCharacter, transform);

			// kill road block
			Destroy (gameObject);
		}
		// Unsubscribing stops later done events from running this again; when Start called it
		// directly, nothing was subscribed and this does nothing.
		DatabaseDoneSender.DatabaseIsDoneEvent -= DatabaseIsDoneEvent;
	}

	public void clearAndCheckRoadBlockAndOpenLevel(){

		if(ScoreCounter.instance.isLevelAchievementCompleted(challengeCompletedToClear)){

			// open this character
			GloFu.unlockCharacterDataSave (opensCharacter, transform);

			ChallengeUpdater.instance.checkAndUnlockLevels();

			// show some fun
			foxGuide.instance.cameraEvents.Add(new foxGuide.CameraEvent(GlobalController.activeCamera, Loc.ID.loc_none, Loc.ID.event_clear_roadblock, GlobalController.CAMERAEVENTTYPE.LookAtMap, GlobalController.CAMERASETTING.MAINMENU, GlobalController.activeCamera,transform, transform.position,0.5f));

			// Both indexes are one-based values minus one: theme value 1 with level 1 reads child
			// 0 of starIndications[0].
			ChallengeStarsOnMapHolder challengeStarHolder = mapPathController.instance.starIndications[(int)opensTheme-1].GetChild(levelIdToOpen-1).GetComponent<ChallengeStarsOnMapHolder>();
			if(challengeStarHolder!=null){
				if(challengeStarHolder.openStarCountHolder != null){
					Destroy (challengeStarHolder.openStarCountHolder.gameObject);
				}
			}
		}
	}

	public bool checkIfLevelCleared(){
		if(DatabaseEscape.instance.listUnlockedLevels.Contains(new System.Collections.Generic.KeyValuePair<ThemeInfo.THEME, short>(clearedTheme,(short)clearedThemeLevel))){
			return true;
		} else {
			return false;
		}
	}

	public void showFloatingInfo(){
		string text = Loc.getString (Loc.ID.ui_text_next_theme_opens) + "\n\n";

		// The challenge line is added only while the challenge is incomplete; goalArgs slot 5 gets
		// the theme name before formatting.
		if(ScoreCounter.instance.isLevelAchievementCompleted(challengeCompletedToClear) == false){
			// 0 number
			// 1 challenge reward
			// 2 type
			// 3 themehunt stuff
			// 4 challenge nr
			// 5 theme nr

			ThemeInfo.Challenge.goalArgs[5] = Loc.getString(ThemeInfo.themeToLocID(clearedTheme));
			text = text + string.Format( Loc.getString(Loc.ID.goal_takePartOnBossKill_theme) +"\n",  ThemeInfo.Challenge.goalArgs);
		}
		ProgressPanelsV2.instance.showFloatingText(text, Color.white, 36f, transform, 0.02f, PosInfo.ID.left, 0f, false);
	}

	public void clearRoadBlock(){
		// With pieces, each is launched and the block goes after 6 seconds; with none, it is
		// destroyed at once.
		if(roadBlockPeaces.Length>0){
			for(int i = 0; i< roadBlockPeaces.Length; i++){
				// add rigidbody
				roadBlockPeaces[i].gameObject.AddComponent<Rigidbody>();
				Rigidbody rigid = roadBlockPeaces[i].GetComponent<Rigidbody>();

				rigid.drag = 0;
				rigid.mass = 100;
				// Force is a random horizontal direction times 40000 plus 80000 upward on a
				// 100-mass body; the torque adds a random 4000-scaled offset to that vector.
				Vector3 vel = GloFu.returnRandomZXDir()*40000f + Vector3.up * 80000;
				rigid.AddForce(vel);
				vel += GloFu.returnRandomDir() * 4000;
				rigid.AddTorque(vel);
			}
		 	// kill everything in X sec
			Destroy(gameObject, 6f);
		} 
		else {
			// let it be a piece and thats it
			Destroy (gameObject);
		}

		
	}

}
