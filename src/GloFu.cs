using CS.General;
using CS.Boss;
using CS.Menu.UI;
using Network;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CS.Menu.Panels;


public class GloFu : MonoBehaviour
{
	private static Vector3 heartRestScale;
	private static Vector3 heartBumpScale;

	private static int layermaskTerrain;
	private static int layermaskTerrainWater;
	private static int audioClipIndex;

	private static Vector3[] bunchForceValues = new Vector3[10];
	public static bool stopActions = false;
    public static bool scaleHeartUp = false;
	public static Vector3 bumpedUpScale = new Vector3(1.1f, 1.1f, 1f);
    public static bool clockOnlyPaused = false;

    public static WaitForSeconds wait_50ms = new WaitForSeconds(0.05f);
    public static WaitForSeconds wait_100ms = new WaitForSeconds(0.10f);
    public static WaitForSeconds wait_250ms = new WaitForSeconds(0.25f);
    public static WaitForSeconds wait_500ms = new WaitForSeconds(0.50f);

	public enum GLOFURESPONSE
	{
		UNKNOWN = 0,
		SUCCESS = 1,
		FAILED = 2,
		DONE = 3,
	}

	public delegate void GloFuCallPack(GLOFURESPONSE response);

	public static bool inMenu
	{
		get
		{
			if (isMenuScene) return true;
			return Gval.mainContScript.paused;
		}
	}

	public static bool isMenuScene
	{
		get
		{
			int sceneIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
			return sceneIndex == 1 || sceneIndex == 0 || sceneIndex == 20;
		}
	}

	public static GlobalController.CAMERASETTING gameState
	{
		get
		{
			if (!isMenuScene)
			{
				if (!Gval.mainContScript.paused)
					return GlobalController.CAMERASETTING.GAME;
				return GlobalController.CAMERASETTING.MAINMENU;
			}
			return GlobalController.CAMERASETTING.MAINMENU;
		}
	}

	void Awake()
	{
		stopActions = false;
		layermaskTerrain = 1 << LayerMask.NameToLayer("Terrain");
		layermaskTerrainWater = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Water"));
		audioClipIndex = 0;
	}

	void Update(){
	}

	public static void reseedForceValues()
	{
		for (int i = 0, imax = bunchForceValues.Length; i < imax; i++)
			bunchForceValues [i] = new Vector3 (UnityEngine.Random.Range (-4f, 4f), UnityEngine.Random.Range (2f, 4f), UnityEngine.Random.Range (-4f, 4f));
	}

	public static bool raycastDownTerrain(ref Vector3 pos, float rayLen){
		return raycastDown (ref pos, rayLen, layermaskTerrain);
	}

    public static bool raycastDownTerrainWater(ref Vector3 pos, float rayLen)
    {
        return raycastDown(ref pos, rayLen, layermaskTerrainWater);
    }

    public static bool raycastDown(ref Vector3 pos, float rayLen, int layerMask)
    {
        RaycastHit hit;
        if (Physics.Raycast(pos, Vector3.down, out hit, rayLen, layerMask))
        {
            pos = hit.point;
            return true;
        }
        return false;
    }

	public static bool returnPositionGoodToStep(ref Vector3 pos, float rayHigher, float rayLen){
		Vector3 tempV = new Vector3 (pos.x, rayHigher, pos.z);
		Ray r = new Ray (tempV, Vector3.down * rayLen);
		RaycastHit hit;


		if (Physics.Raycast (r, out hit, rayLen, Gval.terrainMask)) {
            if (hit.point.y >= -0.5f)
            {
                pos = hit.point;
                return true;
            }
		}
		return false;
	}

	public static Vector3 returnPositionDistanceFromObject(Transform centerObject, float distance)
	{
		return returnPositionDistanceFromObject (centerObject.position, distance);
	}

	public static Vector3 returnPositionDistanceFromObject(Vector3 centerPos, float distance){
		for (int i = 20; i > 0; i--)
		{
			float angle = UnityEngine.Random.Range( 0, 360);
			Vector3 tempV = centerPos + Quaternion.AngleAxis (angle, Vector3.up) * (Vector3.forward * distance);
			if (returnPositionGoodToStep (ref tempV, 3, 4))
				return tempV;
		}

		return Vector3.zero;

	}

	public static bool targetVisible(Transform caller, Transform target, float raydist){
		Vector3 tempV = target.position - caller.position;
		Ray r = new Ray (caller.position, tempV);
		RaycastHit hit;

		if (Physics.Raycast (r, out hit, raydist, Gval.terrainMask)) {
			return false;
		}
		return true;
	}

	public static Transform StripDownPrefab(Transform obj){
		MonoBehaviour[] monoScripts = obj.GetComponents <MonoBehaviour> ();
		int max = monoScripts.Length;
		for (int i = 0; i < max; i++) {
			Destroy(monoScripts [i]);
		}
		Collider[] colliders = obj.GetComponents <Collider> ();
		max = colliders.Length;
		for (int i = 0; i < max; i++) {
			Destroy(colliders [i]);
		}
		Rigidbody rb = obj.GetComponent<Rigidbody>();
		Destroy (rb);
		return null;
	}

	public static void playEffect(ResLoad.EspecialEffects eff, Vector3 position, float scale, float fadeTime){	
		Transform tempT = Instantiate(ResLoad.instance.getEffect(eff), position, Quaternion.identity);
		tempT.LookAt ( GlobalController.activeCamera.position, Vector3.up);
		tempT.rotation = tempT.rotation * Quaternion.AngleAxis (180, Vector3.up);
		tempT.localScale = new Vector3(tempT.localScale.x*scale, tempT.localScale.y*scale, tempT.localScale.z*scale);
		Gval.anim.add_scale(tempT, 1.0f, 0.0f, fadeTime);
	}

	public static Transform playEffect(ResLoad.EspecialEffects eff, Vector3 position, Transform lookTarget)
	{	
		Transform tempT = Instantiate(ResLoad.instance.getEffect(eff), position, Quaternion.identity);
		tempT.LookAt ( GlobalController.activeCamera.position, Vector3.up);

		Destroy (tempT.gameObject, 3);
		return tempT;
	}

	public static void playOneInstanceEffect(ResLoad.EspecialEffects eff, Vector3 position, Vector3 direction){
		Transform tr = ResLoad.instance.getEffect(eff);
		if (tr == null) return;

		tr.position = position;
		tr.rotation = Quaternion.LookRotation(direction);

		tr.GetComponent<partsysPlayer> ().playEffect ();
	}	

	public static Transform[] addToRagdollItems(Transform tr, Transform[] ragdollItems, Transform attachTransform)
	{
		if (ragdollItems != null) {
			int currlen = ragdollItems.Length;
			int newlen = currlen + 1;
			Transform[] newarr = new Transform[newlen];
			for (int i = 0; i < currlen; i++)
				newarr [i] = ragdollItems [i];

			ragdollItems = newarr;
			ragdollItems [currlen] = tr;
		} else {
			ragdollItems = new Transform[1];
			ragdollItems [0] = tr;
		}

		tr.localPosition = Vector3.zero;
		tr.SetParent (attachTransform, false);
		Collider col = tr.GetComponent<Collider> ();
		if (col != null) {
			col.enabled = false;
		}
		Rigidbody temprb = tr.GetComponent<Rigidbody> ();
		if (temprb != null) {
			temprb.isKinematic = true;
			temprb.useGravity = false;
		}
		return ragdollItems;
	}

	public static void blowOffItems(Transform[] ragdollItems, bool aimToCamera){
		int numRagDollItems = ragdollItems != null ? ragdollItems.Length : 0;

		float forcemul = 1;
		float upforcemul = 1;
		for (int i = 0; i < numRagDollItems; i++) {
			if (ragdollItems [i] != null) {
				Transform tr = null;
				if (ragdollItems [i].gameObject.layer == 19) {
					//effective item, exclude from animation as well
					tr = Instantiate(ragdollItems[i], ragdollItems[i].position, ragdollItems[i].rotation);
					Destroy (tr.gameObject, 10.0f);
					forcemul = 100f;
					upforcemul = -100f;
				} else {
					tr = ragdollItems [i];
					forcemul = 40f;
					upforcemul = 40f;
					tr.SetParent (null);
					ragdollItems [i] = null;
				}

				Rigidbody temprb = tr.GetComponent<Rigidbody> ();
				Collider col = tr.GetComponent<Collider> ();
				col.enabled = true;
				col.isTrigger = false;
				temprb.isKinematic = false;
				temprb.useGravity = true;
				tr.gameObject.AddComponent<PullObjectBelowGround> ();
				if (aimToCamera) {
					Vector3 dir = GlobalController.activeCamera.position - temprb.position;
					temprb.AddForce (dir * forcemul * 0.8f);
				} else {
					temprb.AddForce (returnRandomDir () * forcemul + Vector3.up * -upforcemul);
					temprb.AddTorque (returnRandomDir () * forcemul);
				}
			}
		}
	}

	public static bool returnColDmgBasedOnSpeedAndMass(Collision collision, float damageLimit){
		Rigidbody rb = collision.transform.GetComponent<Rigidbody> ();
		if (collision.relativeVelocity.magnitude * rb.mass > damageLimit)
			return true;

		return false;
	}

	public static Vector3 return_fireProjectile_linear_predict_position(Vector3 target, Vector3 targetVelocity,
		Transform callerPosition, float speed, ref float timeLinear){
		float predictionTimeShift = 2 * UnityEngine.Random.Range (0.75f, 1.25f);
		PlayerPosPredictor.Avg preditionPosition = Gval.mainCamScript.posPredictor.calcAvg(predictionTimeShift);
        Vector3 returnPos = Gval.mainCamScript.posPredictor.calcPosAvg(target, targetVelocity, timeLinear, preditionPosition);

        if (targetVelocity != Vector3.zero)
        {
            for (int i = 0; i < 3; i++)
            {
                returnPos = Gval.mainCamScript.posPredictor.calcPosAvg(target, targetVelocity, timeLinear, preditionPosition);
                timeLinear = Vector3.Distance(returnPos, callerPosition.position) / speed;
            }
        }

        return returnPos;
	}

    public static IEnumerator StartWatch(LocalizationUIElement clockTime)
    {
        float lastSurviveSeconds = 0;
        float previousScoreValue = 0;

        while (true)
        {
            float currentTimeValue = ScoreCounter.instance.clockedTime;
			if (!stopActions) {
                if ((int)currentTimeValue - (int)lastSurviveSeconds >= 1)
                {
                    lastSurviveSeconds = currentTimeValue;
					ScoreCounter.instance.updateChallenge (Gval.CHALLENGETYPE.Timed, Gval.GLOBALTYPE.None, 1f, false);
                    ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.TimedNoCrashing, Gval.GLOBALTYPE.None, currentTimeValue - Gval.playerController.timeLastHitWall, true);
                    ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.TimedNoCollision, Gval.GLOBALTYPE.None, currentTimeValue - Gval.playerController.timeLastCollision, true);
                    ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.Score, Gval.GLOBALTYPE.None, ScoreCounter.instance.getCurrentScore() - previousScoreValue, false);

                    ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.NoInputs, Time.time - InputHandler.instance.timeLastInput, true);
                    ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.HoldInput, InputHandler.instance.timeHoldingInput, true);
                    previousScoreValue = ScoreCounter.instance.getCurrentScore();
                }
                yield return wait_100ms;
			} else {
				Gval.mainCamScript.icons.boostFrame.gameObject.SetActive (false);
				Gval.mainCamScript.icons.boostFrameGeneral.gameObject.SetActive (false);
				if (GlobalController.currentGameMode != GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE
					&& Gval.mainContScript.continueAfterDeathCount_value > 0 && Gval.playerController.killed)
				{
					Gval.levelController.bossFightOnHold = true;
					Gval.mainCamScript.icons.giveupButton.gameObject.SetActive(true);
					Gval.mainCamScript.icons.continueButton.gameObject.SetActive(true);
					Gval.mainCamScript.icons.continueButton.GetChild(4).GetComponent<LocalizationUIElement>().text = 
						Gval.mainContScript.continueAfterDeathDiamondsExpenceIncrease_value.ToString();
					Gval.mainContScript.continueAfterDeathDiamondsExpenceIncrease_value += ResLoad.instance.generalConfigsAsset.continueAfterDeathDiamondsExpenceIncrease;
					Gval.mainContScript.continueAfterDeathCount_value--;
					float timeLeft = ResLoad.instance.generalConfigsAsset.playerContinueWaitTime;
					float lastTime = Time.time;
					Gval.mainContScript.continueAfterDeath = false;
					while (timeLeft > 0 && !Gval.mainContScript.continueAfterDeath && !Gval.mainContScript.giveUpAfterDeath)
					{
						timeLeft -= (Time.time - lastTime);
						lastTime = Time.time;
						float timer = (ResLoad.instance.generalConfigsAsset.playerContinueWaitTime - timeLeft) / ResLoad.instance.generalConfigsAsset.playerContinueWaitTime;
						Gval.mainCamScript.icons.continueTimerSprite.material.SetFloat("_fillAmount", 2 * Mathf.PI -2 * Mathf.PI * timer);
						yield return new WaitForSeconds(0.25f);
					}
				}
				else
				{
					Gval.mainContScript.continueAfterDeath = false;
				}

				if (!Gval.mainContScript.continueAfterDeath)
				{
					float currentTimediff = currentTimeValue - lastSurviveSeconds;
					lastSurviveSeconds = currentTimeValue;

					ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.Timed, Gval.GLOBALTYPE.None, currentTimediff, false);
					ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.TimedNoCrashing, Gval.GLOBALTYPE.None, currentTimeValue - Gval.playerController.timeLastHitWall, true);
					ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.TimedNoCollision, Gval.GLOBALTYPE.None, currentTimeValue - Gval.playerController.timeLastCollision, true);


					if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
					{
						if (ScoreCounter.instance.onlineBattleData.getData.score > ScoreCounter.instance.getCurrentScoreF())
						{
							ScoreCounter.instance.onlineBattleData.gameWon = false;
							ScoreCounter.instance.onlineBattleData.playerScoreAtEnd = ScoreCounter.instance.getCurrentScore();
						}
						else
						{
							ScoreCounter.instance.onlineBattleData.gameWon = true;
							ScoreCounter.instance.onlineBattleData.playerScoreAtEnd = ScoreCounter.instance.getCurrentScore();
							PacketHandlerEscape.instance.sendWonBattle(ScoreCounter.instance.onlineBattleData.playerScoreAtEnd);
							SocialMediaManager.instance.update_user_multiplayer_score(ScoreCounter.instance.onlineBattleData.medalsIfWon);
						}

						if (!Application.isEditor)
						{
							int medalDifference = ScoreCounter.instance.onlineBattleData.getData.medalCount - ScoreCounter.instance.onlineBattleData.medalsBeforeBattle;
							Analytics.CustomEvent("MultiplayerBattle", new Dictionary<string, object>
							{
							{ "won",  ScoreCounter.instance.onlineBattleData.gameWon},
							{ "playerLevel", ScoreCounter.instance.playerLevel.level},
							{ "medalDiff", medalDifference},
							{ "medalDiffAbs", Math.Abs(medalDifference)},
							});
						}

						Gval.mainCamScript.icons.battleBar.GetComponent<BattleController>().setEndScoreSpeedUp();

						while (!Gval.mainCamScript.icons.battleBar.GetComponent<BattleController>().gameSpeedUpDone)
						{
							yield return null;
                        }

					}
					break;
				}
				else
				{
					Gval.levelController.bossFightOnHold = false;
					stopActions = false;
					ScoreCounter.instance.clockPaused = false; // the revived character's run goes on
					Gval.mainCamScript.icons.boostFrame.gameObject.SetActive(true);

					if (GlobalController.currentGeneralBoost != null && GlobalController.currentGeneralBoost.usesLeft > 0 && !Gval.mainContScript.receivedFreeBoostDrop){
						Gval.mainCamScript.icons.boostFrameGeneral.gameObject.SetActive (true);
					}
				}
			}
        }

		while (Gval.levelController.waitForGameEnd)
			yield return null;

        Color flashColor = new Color(1, 1, 1, 0.75f);
        Gval.mainCamScript.setActiveAllButFog(false);
        MainMenu.instance.setDarkenEnabled(true);
        MainMenu.instance.imageDarken.material.color = flashColor;
        yield return null;

        float elapsed = 0;
        while (elapsed < 0.25f)
        {
            elapsed += Time.deltaTime;
            flashColor.a -= Time.deltaTime / 0.25f * 0.75f;
            MainMenu.instance.imageDarken.material.color = flashColor;
            yield return null;
        }

        MainMenu.instance.setDarkenEnabled(false);

		if (ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType != Gval.CHALLENGETYPE.NONE && GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_NORMAL)
		{
			ScoreCounter.instance.updateAchievement(ScoreCounter.instance.currentlyOngoingRuntimeChallenge.challengeType, 0f, true, ScoreCounter.instance.currentlyOngoingRuntimeChallenge.targetID, ScoreCounter.instance.currentlyOngoingRuntimeChallenge.sourceID);       
		}

        GlobalController.instance.gameEnded(false);
    }

	public static void unlockeMapLevel(ThemeInfo.THEME theme, int levelId)
	{
		int themeIndex = (int)theme - 1;
		int levelIndex = levelId - 1;

		if (!DatabaseEscape.instance.listUnlockedLevels.Contains(new KeyValuePair<ThemeInfo.THEME, short>(ResLoad.instance.themeInfos[themeIndex].theme,
			(short)ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].levelID)))
		{
			Database.Job job = DatabaseEscape.instance.markLevelUnlocked(Settings.instance.currentUserID,
				ResLoad.instance.themeInfos[themeIndex].theme,
				ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].levelID);
			DatabaseEscape.instance.executeAsync(job);
		}
	}

		public static void updateLevelRecord(ThemeInfo.THEME theme, short levelID, short characterID, string name, float score, float time, float kills)
	{
		PacketHandlerEscape packeth = (PacketHandlerEscape)Network.NetworkClient.instance.packetHandler;

		var currentUserID = Settings.instance.currentUserID;

		if (DatabaseEscape.instance != null)
			name = DatabaseEscape.instance.accountIdToName(currentUserID);

		if (DatabaseEscape.instance != null)
		{
			Database.Job job = DatabaseEscape.instance.addLocalScore(theme, levelID, characterID, score, time, kills, currentUserID);
			DatabaseEscape.instance.executeAsync(job);
		}

		var package = new PacketSubmitHighscore.Data();
		package.levelID = levelID;
		package.themeID = (short)theme;
		package.name = name;
		package.nameLen = (short)package.name.Length;
		package.score = score;
		package.time = time;
		package.kills = kills;
		package.characterID = characterID;

		var wrapper = new PacketSubmitHighscore(package, 31);

		try
		{
			packeth.sendHighscore(wrapper);
		}
		catch {}
		
		var h = packeth.getHighscoreList(theme, levelID);
		if (h == null) return;
		h.generateList(true, true);
	}

    public static bool isMaxPlayerLevelReached(int playerLevel)
    {
        if (playerLevel > ResLoad.instance.generalConfigsAsset.maxXPLevel)
            return true;
        return false;
    }

    public static void updateKnockOutCounter()
    {
        ScoreCounter.instance.enemyKOs++;
    }

	public static void scaleHeartBump(Transform heartBumpObject){
		heartObject = heartBumpObject;
		scaleHeartUp = true;
	}

	public static Transform heartObject;

	public static IEnumerator effectEnlarger(Transform effect, Vector3 pos, float fadeTime, float size){
		Transform tempT = Instantiate(effect, pos, Quaternion.identity);
		tempT.rotation = tempT.rotation * Quaternion.Euler (90, 0, 0);
		float targetSize = 1f;
		while (targetSize < size) {
			tempT.localScale = new Vector3(targetSize, targetSize, targetSize);
			targetSize += Time.deltaTime * 20f;
			yield return null;
		}
		Gval.mainController.GetComponent<GlobalObjectFader> ().addFadeJob (tempT, fadeTime);
	}

	public static void displayAnimatorText(string effectID, Vector3 pos, string text, int charSize){
		charSize--;
		int max = ResLoad.instance.TextAnimators.Length;
		for (int i = 0; i < max; i++) {
			EffectAnimator effAnim = ResLoad.instance.TextAnimators [i].GetComponent<EffectAnimator> ();
			if (effAnim.playEffect (0, effectID, pos)) {
				LocalizationUIElement locUI = ResLoad.instance.TextAnimators [i].GetComponent<LocalizationUIElement> ();
				if (charSize < 9)
					locUI.color = ResLoad.instance.effAssets.comboColors [charSize];
				else
					locUI.fontColor = ResLoad.instance.effAssets.comboColors [ResLoad.instance.effAssets.comboColors.Length - 1];

				float tempFontSize = 3f + charSize / 2f;
				if (tempFontSize > 4f) {
					tempFontSize = 4f;
				}
				locUI.fontSize = tempFontSize;
				locUI.text = text;
				break;
			}
		}
	}

	public static void PlayEffectAsset(Vector3 pos, Transform go){
		Transform p = Instantiate(go, pos, go.rotation);
		Destroy(p.gameObject, 3);
	}

	public static void PlayEffectAsset(Vector3 pos, Transform go, Transform followParent){
		Transform tr = Instantiate(go, pos, go.rotation);
		if (followParent != null){
			tr.SetParent(followParent);
		}
		Destroy(tr.gameObject, 3);
	}

	public static void PlayEffectAsset(Vector3 pos, Transform go, Transform followParent, int maxParticles){
		Transform tr = Instantiate(go, pos, go.rotation);
		tr.GetComponent<ParticleSystem>().maxParticles = maxParticles;
		if (followParent != null){
			tr.SetParent(followParent);
		}
		Destroy(tr.gameObject, 3);
	}

	public static void playAnimatorEffect(Gval.DEATHEFFECTTYPE effType, int intIdvalue, string effectID, Vector3 pos){

		int constVal = intIdvalue;
		if (intIdvalue < 0) {
			switch (effType) {
				case Gval.DEATHEFFECTTYPE.PLAYERHIT:
					constVal = 104;
				break;
				case Gval.DEATHEFFECTTYPE.THROWROCK:
					constVal = UnityEngine.Random.Range(1,3);
				break;
			} 
		} else {
			constVal = intIdvalue;
		}

		int max = ResLoad.instance.EffectAnimators.Length;
		for (int i = 0; i < max; i++) {
			EffectAnimator effAnim = ResLoad.instance.EffectAnimators [i].GetComponent<EffectAnimator> ();
			if (effAnim.playEffect (constVal, effectID, pos)) {
				break;
			}
		}
	}

	public static AudioSource playAudioInSpot(Vector3 pos, AudioClip clip, float volume, bool loop){
        if (clip == null || AudioLoading.instance.effectVol < -79) return null;

        int max = GGval.audioObjects.Count;
        for (int i = 0; i < max; i++) {
			AudioSource t = GGval.audioObjects[audioClipIndex];

			audioClipIndex++;
			if (audioClipIndex >= max)
				audioClipIndex = 0;
			
			if (!t.isPlaying) {
				t.transform.position = pos;
				t.clip = clip;
				t.volume = volume;
                t.loop = loop;
				t.Play ();
                return t;

			}
		}

		//when sound bank is full
		Transform tx = Instantiate(GGval.audioObjects[0].transform);
		tx.SetParent(GGval.audioObjects[0].transform.parent, true);
		AudioSource newAudioSource = tx.GetComponent<AudioSource>();
		GGval.audioObjects.Add(newAudioSource);
		newAudioSource.transform.position = pos;
		newAudioSource.clip = clip;
		newAudioSource.volume = volume;
        newAudioSource.loop = loop;
		newAudioSource.Play();
        return newAudioSource;
	}

    public static AudioSource playAudioInSpot(Vector3 pos, AudioClip clip, float volume)
    {
        return playAudioInSpot(pos, clip, volume, false);
    }

    public static AudioSource playAudioInSpot(Vector3 pos, ResLoad.SOUNDEFFCLIPS clip, float volume, bool loop)
    {
        return playAudioInSpot(pos, ResLoad.instance.returnAudioFile(clip), volume, loop);
    }

    public static void playAudioInSpot(Vector3 pos, ResLoad.SOUNDEFFCLIPS[] soundValues, float volume)
    {
        if (soundValues == null)
            return;
        if (soundValues.Length == 0)
            return;
        if (AudioLoading.instance.effectVol > -79)
        {
            int randClip = UnityEngine.Random.Range(0, soundValues.Length);

			int max = GGval.audioObjects.Count;
            for (int i = 0; i < max; i++)
            {
                if (!GGval.audioObjects[i].isPlaying)
                {
                    GGval.audioObjects[i].transform.position = pos;
                    GGval.audioObjects[i].clip = ResLoad.instance.returnAudioFile(soundValues[randClip]);
                    GGval.audioObjects[i].volume = volume;
                    GGval.audioObjects[i].Play();
                    GGval.audioObjects[i].loop = false;
                    break;
                }
            }
        }
    }

    public static void playAudioClipByType(Vector3 pos, ResLoad.SOUNDEFFCLIPS clipId, float volume)
    {
        string path = "Sounds/SoundEff/" + clipId.ToString();
        AudioClip loadedClip = Resources.Load(path) as AudioClip;
        playAudioInSpot(pos, loadedClip, volume);
    }

	public static Vector3 autoAimToTarget(Vector3 targetVelocity, Transform target, string targetTag, float autoAimMaxAngle, Transform myTransform, float extraForce){
		float myAnlge = autoAimMaxAngle;


		float angleMoved = Vector3.Angle (myTransform.GetComponent<Rigidbody> ().velocity, target.position - myTransform.position);
		if (angleMoved <= myAnlge) {
			Vector3 difference = target.position - myTransform.position;
			angleMoved = Mathf.Atan2 (difference.z, difference.x);
			float speed = myTransform.GetComponent<Rigidbody> ().velocity.magnitude * extraForce;
			Vector3 returnPos = new Vector3 (Mathf.Cos (angleMoved) * speed, 0.1f, Mathf.Sin (angleMoved) * speed);
			return returnPos; 
		}

		if (targetTag != "none") {
			return autoAimToTarget (targetVelocity, targetTag, autoAimMaxAngle, myTransform);
		}

		return targetVelocity * 3f;
	}

	public static Vector3 autoAimToTarget(Vector3 targetVelocity, string targetTag, float autoAimMaxAngle, Transform myTransform){
		float myAnlge = autoAimMaxAngle;

		List<ObjectGlobalInfo> activeEnemies = ResLoad.instance.activeEnemies;
		int numEnemiesActive = activeEnemies.Count;
		Transform closestTarget = null;

		float closestAngle = 555f;
		for (int i = 0; i < numEnemiesActive; i++) {
			float dist = Vector3.Distance (myTransform.position, activeEnemies[i].myTransform.position);
			float angleMoved = Vector3.Angle (myTransform.GetComponent<Rigidbody> ().velocity, activeEnemies[i].myTransform.position - myTransform.position);
			if (angleMoved <= myAnlge && angleMoved < closestAngle && dist < 30) {
				closestAngle = angleMoved;
				closestTarget = activeEnemies[i].myTransform;
			}
		}

		if (closestTarget != null) {
			Vector3 difference = closestTarget.position - myTransform.position;
			float angleMoved = Mathf.Atan2 (difference.z, difference.x);
			float speed = myTransform.GetComponent<Rigidbody> ().velocity.magnitude * 3f;
			Vector3 returnPos = new Vector3 (Mathf.Cos (angleMoved) * speed, 0.1f, Mathf.Sin (angleMoved) * speed);
			return returnPos; 
		}

		return myTransform.GetComponent<Rigidbody> ().velocity * 2f;
	}

	public static void getEnemiesInCone(Vector3 startPos, Vector3 dir, float coneAngle, float maxDist, List<ObjectGlobalInfo> listEnemies)
	{
		startPos.y = 0; 
		dir.y = 0;

		List<ObjectGlobalInfo> enemies = ResLoad.instance.activeEnemies;
		{
			int iLen = enemies.Count;

			for (int i = 0; i < iLen; i++)
			{
				Vector3 enemyPos = enemies[i].myTransform.position;
				enemyPos.y = 0;
				Vector3 diff = enemyPos - startPos;

				float enemyAngle = Vector3.Angle(dir, diff);
				if (enemyAngle < coneAngle / 2.0f)
				{
					float dist = Mathf.Sqrt(diff.x * diff.x + diff.z * diff.z);
					if (dist < maxDist)
					{
						listEnemies.Add(enemies[i]);
					}
				}
			}
		}
	}

    public delegate void CallbackInsideCircle(Transform target, Vector3 circleOrigin);

    public static void callForEachObjectInsideCircle(List<ObjectGlobalInfo> listObjects, Vector3 origin, float circleRadius, CallbackInsideCircle callback)
    {
        int iLen = listObjects.Count;

        Vector3 temp;
        float offx, offz;
        Transform tr;

        for (var i = 0; i < iLen; i++)
        {
            tr = listObjects[i].myTransform;
            temp = tr.position;
            offx = origin.x - temp.x;
            offz = origin.z - temp.z;
            float dist = (float)Math.Sqrt(offx * offx + offz * offz);
            if (dist <= circleRadius)
            {
                callback(tr, origin);
            }
        }
    }

    public delegate void KillEnemiesCallback(ObjectGlobalInfo ogi);

    public static void killEnemiesWithBoost_circle(Vector3 center, float effectReach, bool generalBoost, Gval.GLOBALTYPE globalType, KillEnemiesCallback callback)
    {
        killEnemiesWithBoost_circle(center, effectReach, generalBoost, globalType, callback, 10.0f);
    }

    public static void killEnemiesWithBoost_circle(Vector3 center, float effectReach, bool generalBoost, Gval.GLOBALTYPE globalType, KillEnemiesCallback callback, float force)
    {
        List<ObjectGlobalInfo> activeEnemies = ResLoad.instance.activeEnemies;

        for (int i = activeEnemies.Count - 1; i > -1; i--)
        {
            if (i >= activeEnemies.Count)
            {
                i = activeEnemies.Count - 1;
                if (i < 0)
                    break;
            }

            if (activeEnemies[i] == null)
            {
                activeEnemies.RemoveAt(i);
                continue;
            }

            if (Vector3.Distance(center, activeEnemies[i].myTransform.position) <= effectReach)
            {
                if (callback == null)
                    activeEnemies[i].killWithBoost(globalType, center, force, generalBoost, Gval.DEATHEFFECTTYPE.NONE);
                else
                    callback(activeEnemies[i]);
            }
        }
    }

	public static Transform returnNearestTarget(Transform t, int targetType){
		return returnNearestTarget(t, targetType, Gval.GLOBALTYPE.None);
	}

	public static Transform returnNearestTarget(Transform t, int targetType, Gval.GLOBALTYPE ignoreGlobalType){
		List<ObjectGlobalInfo> activeEnemies = ResLoad.instance.activeEnemies;

		//return character closest to you
		if (targetType == 0) {
			float closestDist = 5555f;
			int index = -1;
			for (int i = activeEnemies.Count - 1; i > -1; i--) {
				if (ResLoad.instance.globalTypeInfoAsset.checkFlag(activeEnemies[i].globalType, Gval.GLOBALTYPE_FLAG.Vehicle) || activeEnemies[i].globalType == ignoreGlobalType) //it is vehicle
					continue;
				
				float dist = Vector3.Distance (t.position, activeEnemies[i].myTransform.position);
				if (dist < closestDist && dist > 0.2f) {
					closestDist = dist;
					index = i;
				}
			}
			if (index > -1) {
				return activeEnemies[index].myTransform;
			}
			return null;
		}

		//return vehicle closest to you
		if (targetType == 1) {
            float closestDist = 5555f;
            int index = -1;
            for (int i = activeEnemies.Count - 1; i > -1; i--)
            {
				if (!ResLoad.instance.globalTypeInfoAsset.checkFlag(activeEnemies[i].globalType, Gval.GLOBALTYPE_FLAG.Vehicle) || activeEnemies[i].globalType == ignoreGlobalType) //it is not vehicle
                    continue;

                float dist = Vector3.Distance(t.position, activeEnemies[i].myTransform.position);
                if (dist < closestDist && dist > 0.2f) {
                    closestDist = dist;
                    index = i;
                }
            }
            if (index > -1) {
				return activeEnemies[index].myTransform;
            }
        }
        return null;
	}

    /// <returns>If returned value true it means that the currency used is diamonds : false => koins </returns>
    public static bool getPrice(int diamondValue, int koinValue, ref int price)
	{
		if(diamondValue == 0)
		{
			price = koinValue;
			return false;
		}
		else
		{
			price = diamondValue;
			return true;
		}
	}

	public static void throwOutItems(int amount, Vector3 pos, Transform prefab){
		throwOutItems (amount, pos, prefab, null);
	}

	public static void throwOutItems(int amount, Vector3 pos, Transform prefab, List<Transform> instances){
		pos.y += 3;
		int listPos = 0;
        if (amount > 10)
        {
            amount = 10;
        }

		Gval.GLOBALTYPE itemType = Gval.GLOBALTYPE.None;
		ObjectGlobalInfo objInfo = prefab.GetComponent<ObjectGlobalInfo> ();
		if (objInfo != null) {
			itemType = objInfo.globalType;
		}

		if (itemType == Gval.GLOBALTYPE.Koin) {
            if (amount > 3)
            {
                amount = 3;
            }
			pos.y += 2;
			throwOutKoins(amount * 10, pos, instances);
		} else {
			for (int i = 0; i < amount; i++){
				Transform tempT = Instantiate (prefab, pos, Quaternion.identity);
				if (itemType == Gval.GLOBALTYPE.Koin && i != 0) {
					Koin k = tempT.GetComponent<Koin> ();
					k.setStartDisableTime (i * 0.25f, bunchForceValues [listPos]);
					listPos++;
				} else {
					Vector3 tempForceValue = bunchForceValues [listPos];
					listPos++;
					Rigidbody temprb = tempT.GetComponent<Rigidbody> ();
                    temprb.velocity = tempForceValue;
                    temprb.useGravity = true;
				}
                if (instances != null)
                {
					instances.Add(tempT);
                }
			}
		}
    }

	public static void throwOutKoins(int amount, Vector3 pos, List<Transform> instances){
		GeneralConfigsAsset.KoinValues[] koinValues = ResLoad.instance.generalConfigsAsset.koinValues;
		float increaseTime = 0;
        int main = 0;
        int i = koinValues.Length - 1;

		while (amount > 0) {
			if (koinValues [i].value > amount) {
				i--;
				if (i < 0) {
					return;
				}
				continue;
			}
			Transform tempT = Instantiate (koinValues [i].prefab, pos, Quaternion.identity);
			Koin k = tempT.GetComponent<Koin> ();
			k.setStartDisableTime (increaseTime * 0.25f, Vector3.up * 3);
			main++;
			if (main >= 10)
				main = 0;
			increaseTime ++;
			amount -= koinValues [i].value;
            if (instances != null)
                instances.Add(tempT);
		}
	}

	public static CharacterInfoAsset getCharacterInfoAsset(Gval.GLOBALTYPE globalType)
	{
		int numCharacters = ResLoad.instance.CharacterAssets.characters.Length;
		for (int i = 0; i < numCharacters; i++)
		{
			if (globalType == ResLoad.instance.CharacterAssets.characters[i].myType)
			{
				return ResLoad.instance.CharacterAssets.characters[i];
			}
		}

		return null;
	}

	public static string returnColorHexValue(Color textColor){
		string returnValue = string.Format("#{0:X2}{1:X2}{2:X2}", (int)(textColor.r * 255), (int)(textColor.g * 255), (int)(textColor.b* 255));
		return returnValue;
	}

	public static string changeStringColor(string s, Color textColor){
		s = string.Format("<color={0}>{1}</color>", returnColorHexValue(textColor), s);
		return s;
	}

	public static string changeStringColor(string s, Color32 textColor){
		s = string.Format("<color={0}>{1}</color>", returnColorHexValue(textColor), s);
		return s;
	}

	public static Texture getGeneralBoostImage(ResLoad.EMenuImages imageName){
		return Resources.Load<Texture>("Sprites/Menu/" + imageName);
	}

	public static Sprite getCharacterBoostImage(string imageName){
		return Resources.Load<Sprite>("Sprites/Boosts/" + imageName);
	}

	public static Texture getBackgroundImage(ResLoad.EMenuImages imageName){
		return Resources.Load<Texture>("Sprites/Menu/BackgroundImages/" + imageName);
	}

	public static Sprite getMenuImage(ResLoad.EMenuImages imageName){
		return Resources.Load<Sprite>("Sprites/Menu/" + imageName);
	}

    public static Sprite getShopMenuImage(ResLoad.EMenuImages imageName){
        return Resources.Load<Sprite>("Sprites/Menu/InAppPurchaseItems/" + imageName);
    }

	public static Sprite getHatMenuImage(ResLoad.EMenuImages imageName)
    {
        return Resources.Load<Sprite>("Sprites/Menu/Hats/" + imageName);
    }

	public static Sprite getCurrencyImage(GeneralConfigsAsset.SHOP_ITEM_TYPE itemType)
	{
		switch (itemType)
		{
			case GeneralConfigsAsset.SHOP_ITEM_TYPE.DIAMOND:
				return Resources.Load<Sprite>("Sprites/Menu/UI_DiamondIcon");
			case GeneralConfigsAsset.SHOP_ITEM_TYPE.KOIN:
				return Resources.Load<Sprite>("Sprites/Menu/UI_KoinIcon");
			case GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY:
				return Resources.Load<Sprite>("Sprites/Menu/UI_EnergyIcon");
			case GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_FILL:
				return Resources.Load<Sprite>("Sprites/Menu/UI_EnergyIcon");
			case GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_FROM_AD:
				return Resources.Load<Sprite>("Sprites/Menu/tv_icon");
			case GeneralConfigsAsset.SHOP_ITEM_TYPE.ENERGY_CAPACITY:
				return Resources.Load<Sprite>("Sprites/Menu/UI_EnergyIcon");
			case GeneralConfigsAsset.SHOP_ITEM_TYPE.ACCESSORY:
				return Resources.Load<Sprite>("Sprites/Menu/UI_DiamondIcon");

			default:
				return null;
		}
	}

	public static AccessoryManager.AccessoryInfo getAccessoryInfo(Loc.ID id)
	{
		var listAccessorys = ResLoad.instance.accessoryManager.listAccessorys;

		for (int i = 0, imax = listAccessorys.Length; i < imax; i++)
		{
			if(listAccessorys[i].shopItems.shopItemID == id)
			{
				return listAccessorys[i];
			}
		}

		return new AccessoryManager.AccessoryInfo();
	}

	public static void setAccessoryEffectValues()
	{
		ResLoad.instance.accessoryManager.resetAccessoryEffectValues();
		GlobalController.activeAccessories.Clear();

		int max = ResLoad.instance.accessoryManager.listAccessorys.Length;
		for (int i = max - 1; i > -1 ; i--)
		{
			if(isAccessoryUnlocked(ResLoad.instance.accessoryManager.listAccessorys[i].shopItems.shopItemID) && ResLoad.instance.accessoryManager.listAccessorys[i].passive)
				GlobalController.activeAccessories.Add(ResLoad.instance.accessoryManager.listAccessorys[i]);				
        }

		if(!GlobalController.currentAccessory.passive && GlobalController.currentAccessory.shopItems.shopItemID != Loc.ID.loc_none)
		{
			GlobalController.activeAccessories.Add(GlobalController.currentAccessory);
		}

		updateAccessoryEffectValues(GlobalController.currentAccessory.accessoryEffectType, GlobalController.currentAccessory.value);
	}

	private static void updateAccessoryEffectValues(Gval.ACCESSORYEFFECTTYPE accEffType, float value)
	{
		int max = GlobalController.activeAccessories.Count;

		for (int i = 0; i < max; i++)
		{
			ResLoad.instance.accessoryManager.infos[(int)GlobalController.activeAccessories[i].accessoryEffectType].flatValue += GlobalController.activeAccessories[i].getFlatValue();
			ResLoad.instance.accessoryManager.infos[(int)GlobalController.activeAccessories[i].accessoryEffectType].percentageValue += GlobalController.activeAccessories[i].getPercentageValue();
		}
	}

	public static string returnAccessoryEffectString(AccessoryManager.AccessoryValueInfo accInfo)
	{
		string returnString = string.Empty;
		if (accInfo.percentageValue != 1)
		{
			returnString = string.Format("= {0}%", Mathf.Abs(Mathf.Round((100f - accInfo.percentageValue*100f)))) + " ";
		}
		else
		{
			returnString = "= " + Mathf.Abs(accInfo.flatValue).ToString();
		}

		return returnString;
	}

	public static string returnAccessoryEffectString(AccessoryManager.AccessoryInfo accessoryInfoComp)
	{
		return returnAccessoryEffectString(ResLoad.instance.accessoryManager.infos[(int)accessoryInfoComp.accessoryEffectType]);
	}

	public static void returnAccessoryEffectValue(Gval.ACCESSORYEFFECTTYPE accEffType, ref float value)
	{
		ResLoad.instance.accessoryManager.infos[(int)accEffType].modifyValue(ref value);
	}

	public static Vector3 returnRandomFloatinPointBasedDirection(Vector3 deviationVector){
		return new Vector3(UnityEngine.Random.Range(-deviationVector.x, deviationVector.x), 
			UnityEngine.Random.Range(-deviationVector.y, deviationVector.y),
			UnityEngine.Random.Range(-deviationVector.z, deviationVector.z));
	}

	public static Vector3 returnRandomDir(){
		int dir = UnityEngine.Random.Range (0, 3);
		if (dir == 0)
			return new Vector3 (UnityEngine.Random.Range (-1, 2), 0, 0);
		else if (dir == 1)
			return new Vector3 (0, UnityEngine.Random.Range (-1, 2), 0);
		else if (dir == 2)
			return new Vector3 (0, 0, UnityEngine.Random.Range (-1, 2));
		return Vector3.zero;
	}

	public static Vector3 returnRandomZXDir(){
		return new Vector3 (UnityEngine.Random.Range (-1, 2), 0, UnityEngine.Random.Range (-1, 2));
	}

	public static void randomRagdollForce(Transform spine, Transform t, Vector3 impactDirection){
		if (spine.childCount < 2) {
			spine.GetComponent<Rigidbody> ().AddForce (impactDirection);
			return;
		}
		
		int rand = UnityEngine.Random.Range (0, 5);
		float randModifier = UnityEngine.Random.Range (10f, 30f) / 100;

		if (Gval.mainContScript != null) {
			randModifier *= Gval.mainContScript.forceComboMultiplier;
		}
		Rigidbody tempRb = null;
		spine.GetComponent<Rigidbody> ().AddForce (impactDirection);
		if (rand == 0) {
			if (spine.GetChild (0) != null) {
				tempRb = spine.GetChild (0).GetComponent<Rigidbody> ();
				if (tempRb != null) {
					tempRb.AddForce (Vector3.Cross ((-t.forward), impactDirection) * randModifier);
				}
			}
		} else if (rand == 1) {
			if (spine.GetChild (1) != null) {
				tempRb = spine.GetChild (1).GetComponent<Rigidbody> ();
				if (tempRb != null) {
					tempRb.AddForce (Vector3.Cross ((t.forward), impactDirection) * randModifier);
				}
			}
		} else if (rand == 2) {
			if (spine.GetChild (0) != null) {
				tempRb = spine.GetChild (0).GetComponent<Rigidbody> ();
				if (tempRb != null) {
					tempRb.AddForce (Vector3.Cross ((-t.right), impactDirection) * randModifier);
				}
			}
		} else if (rand == 3) {
			if (spine.GetChild (0) != null) {
				tempRb = spine.GetChild (1).GetComponent<Rigidbody> ();
				if (tempRb != null) {
					tempRb.AddForce (Vector3.Cross ((t.right), impactDirection) * randModifier);
				}
			}
		} 
	}

	public static bool isCharacterUnlocked(Gval.GLOBALTYPE characterType){
		if (!DatabaseEscape.instance.listUnlockedCharacters.Contains (characterType))
			return false;

		return true;
	}

	public static bool isAccessoryUnlocked(Loc.ID id){
		return DatabaseEscape.instance.listUnlockedAccessorys.Contains(id);
	}

	public static void changeAllObjectLayernamesBasedOnRenderComponent(Transform t, string layer){
		Renderer[] rends = t.GetComponentsInChildren<Renderer> ();
		int max = rends.Length;
		for (int i = 0; i < max; i++) {
			rends [i].gameObject.layer = LayerMask.NameToLayer (layer);
		}
	}

	public static bool unlockHelperDataSave(Gval.GLOBALTYPE globalType, Transform caller){

		Database.Job job = DatabaseEscape.instance.updateBoostUnlocked(Settings.instance.currentUserID, 0, globalType, 0);
		DatabaseEscape.instance.executeAsync(job);

        //Add to event notification dispatcher:
        NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.goal_unlockCharacter_target, caller, "none");
        NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.event_clientside,
                caller, (int)Gval.CLIENTSIDEEVENTS.HELPER_UNLOCK + "", ((int)globalType).ToString());

		return true;
	}

	public static bool unlockCharacterDataSave(Gval.GLOBALTYPE characterType, Transform caller){
		if (!DatabaseEscape.instance.listUnlockedCharacters.Contains (characterType)) {
			Database.Job job = DatabaseEscape.instance.markCharacterlUnlocked(Settings.instance.currentUserID, characterType);
			DatabaseEscape.instance.executeAsync(job);

			setCharacterInfoAssetUnlock(characterType);

			//Add to event notification dispatcher:
			NotificationEventDispatcher.instance.AddEventToNotificationEventList (Loc.ID.goal_unlockCharacter_target, caller, characterType.ToString());
            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.event_clientside, 
                    caller, (int)Gval.CLIENTSIDEEVENTS.CHARACTER_UNLOCK + "", ((int)characterType).ToString());

			return true;
		}
		return false;
	}

	public static void setCharacterInfoAssetUnlock(Gval.GLOBALTYPE characterType){
		int max = ResLoad.instance.CharacterAssets.characters.Length;
		for (int i = 0; i < max; i++) {
			if (ResLoad.instance.CharacterAssets.characters [i].myType == characterType) {
				ResLoad.instance.CharacterAssets.characters [i].unlocked = true;
				break;
			}
		}
	}

	public static bool unlockLevelDataSave(int themeIndex, int levelIndex){
		if (!DatabaseEscape.instance.listUnlockedLevels.Contains(new KeyValuePair<ThemeInfo.THEME, short>(ResLoad.instance.themeInfos[themeIndex].theme,
			(short) ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].levelID))){
			Database.Job job = DatabaseEscape.instance.markLevelUnlocked(Settings.instance.currentUserID, 
				ResLoad.instance.themeInfos[themeIndex].theme, ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].levelID);
			DatabaseEscape.instance.executeAsync(job);

			//Draw map path
			MainMenu.instance.mapPathController.drawMapPath(ResLoad.instance.themeInfos[themeIndex].theme, ResLoad.instance.themeInfos[themeIndex].levels[levelIndex].levelID, false);
			return true;
		}
		return false;
	}

	public static void challengeCompletionAndKeyUpdate(Transform callerTransform, Vector3 pos, Gval.CHALLENGETYPE chalType)
	{
        Gval.levelController.GetComponent<BossSpecialLevelController>().endBossFightCheckChallenges();
		ScoreCounter.instance.bossDefeated = true;
		Gval.levelController.bossDefeated = true;

		bool achievementAlreadyCompleted = ScoreCounter.instance.isAchievementCompleted(chalType);
		if(!achievementAlreadyCompleted)
		{
			ScoreCounter.instance.updateAchievement(chalType, 1f, true);
		}

		foxGuide.instance.foxGuideEventReceivedTarget (Loc.ID.fox_boss_defeated_collect_koin, "20", callerTransform);
	}

	public static T[] ChangeRestrictionOrder<T>(IList<T> arr)
	{
		if (arr.GetType() == typeof(BoostInfoAsset.Boost[]))
		{
			T[] val = (T[])arr;

			BoostInfoAsset.Boost[] newArr = (BoostInfoAsset.Boost[])(object)val;

			int i = 0;
			int iMax = newArr.Length;
			int foundIndex = i;
			int lowestPlayerLevel = 55555;

			for (; i < newArr.Length; i++)
			{
				lowestPlayerLevel = 55555;
				for (int j = i; j < iMax; j++)
				{
					if (newArr[j].boostLevels[0].restrictionValues.playerLevel < lowestPlayerLevel)
					{
						foundIndex = j;
						lowestPlayerLevel = newArr[j].boostLevels[0].restrictionValues.playerLevel;
					}
				}

				if (foundIndex != i)
				{
					BoostInfoAsset.Boost temp = newArr[i];
					newArr[i] = newArr[foundIndex];
					newArr[foundIndex] = temp;
				}
			}
		}
		return (T[])arr;
	}

	public static Vector3 FirstOrderIntercept(
    Vector3 shooterPosition,
    Vector3 shooterVelocity,
    float shotSpeed,
    Vector3 targetPosition,
    Vector3 targetVelocity)
	{
		Vector3 targetRelativePosition = targetPosition - shooterPosition;
		Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
		float t = FirstOrderInterceptTime(
		shotSpeed,
		targetRelativePosition,
		targetRelativeVelocity);
		return targetPosition + t * (targetRelativeVelocity);
	}

	public static float FirstOrderInterceptTime(
    float shotSpeed,
    Vector3 targetRelativePosition,
    Vector3 targetRelativeVelocity)
	{
		float velocitySquared = targetRelativeVelocity.sqrMagnitude;
		if(velocitySquared < 0.001f)
			return 0f;

		float a = velocitySquared - shotSpeed * shotSpeed;
		//handle similar velocities
		if (Mathf.Abs(a) < 0.001f)
		{
			float t = -targetRelativePosition.sqrMagnitude/(
			2f * Vector3.Dot(targetRelativeVelocity,targetRelativePosition));
			return Mathf.Max(t, 0f); //don't shoot back in time
		}
 
		float b = 2f * Vector3.Dot(targetRelativeVelocity,targetRelativePosition);
		float c = targetRelativePosition.sqrMagnitude;
		float determinant = b*b - 4f*a*c;
 
		if (determinant > 0f)
		{ //determinant > 0; two intercept paths (most common)
			float t1 = (-b + Mathf.Sqrt(determinant))/(2f*a);
			float t2 = (-b - Mathf.Sqrt(determinant))/(2f*a);

            if (t1 > 0f)
            {
                if (t2 > 0f)
                    return Mathf.Min(t1, t2); //both are positive
                else
                    return t1; //only t1 is positive
            }
            return Mathf.Max(t2, 0f); //don't shoot back in time
		}else if (determinant < 0f)
		{ //determinant < 0; no intercept path
			return 0f;
		}else{
			//determinant = 0; one intercept path, pretty much never happens
			return Mathf.Max(-b/(2f*a), 0f); //don't shoot back in time
		}
	}

	public static bool randBool(){
		if(UnityEngine.Random.Range(0, 2) == 1){
			return true;
		}
		return false;
	}

    /// <summary>
    /// This method wants a plane perpendicular to the camera look vector
    /// </summary>
    /// <param name="c"></param>
    /// <param name="zOFfset"></param>
    /// <returns></returns>
	public static Vector2 cameraViewportSize_slow(Camera c, float zOFfset)
	{
		return new Vector2(Vector3.Distance(c.ViewportToWorldPoint(new Vector3(0, 0, zOFfset)), c.ViewportToWorldPoint(new Vector3 (1, 0, zOFfset))),
			Vector3.Distance(c.ViewportToWorldPoint(new Vector3(0, 0, zOFfset)), c.ViewportToWorldPoint(new Vector3 (0, 1, zOFfset))));
	}

    /// <summary>
    /// This method wants a plane perpendicular to the camera look vector
    /// </summary>
    /// <param name="fow"></param>
    /// <param name="aspect"></param>
    /// <param name="zOFfset"></param>
    /// <returns></returns>
	public static Vector2 cameraViewportSize(float fow, float aspect, float zOFfset)
	{
		float wid = Mathf.Tan(fow * 0.5f * Mathf.Deg2Rad) * zOFfset * aspect * 2f;
		float hei = wid / aspect;
		return new Vector2(wid, hei);
	}

	/// <summary>
	/// This function returns the area view from the camera at the ground level, we assume that the root pos is at the foot of the player.
	/// </summary>
	/// <param name="camPos"></param>
	/// <param name="orthoSize"></param>
	/// <param name="camAspect"></param>
	/// <param name="camRotX"></param>
	/// <param name="height"></param>
	/// <param name="width"></param>
	/// <returns></returns>
	public static Vector3 cameraViewportSizeAtGroundLevelOrtho(Vector3 camPos, float groundY, float orthoSize, float camAspect, float camRotX, out float height, out float width)
	{
		float wid = orthoSize*2;//distance at horizontal centre of the screen
		width = wid * camAspect;
		float angleRef = 90f - camRotX;
		float distanceYasMinus = camPos.y - groundY;
			
		float nearPos = Mathf.Tan (angleRef * Mathf.Deg2Rad) * distanceYasMinus;
		height = Mathf.Cos (angleRef * Mathf.Deg2Rad) * wid;
		Vector3 pos = camPos;
		pos.z += nearPos;
		pos.y = groundY;
		return pos;
	}

	/// <param name="camPos">Position of camera</param>
	/// <param name="groundY">at which Y height is the ground located</param>
	/// <param name="camFoW">Field of view of camera</param>
	/// <param name="camAspect">Aspect of the camera</param>
	/// <param name="camRotX">rotation X of camera</param>
	/// <param name="height">outputs the height of the view</param>
	/// <param name="widthFar">outputs with of the view at the farthest point</param>
	/// <param name="widthNear">outputs with of the view at the nearest point</param>
	public static Vector3 cameraViewportSizeAtGroundLevel(Vector3 camPos, float groundY, float camFoW, float camAspect, float camRotX, out float height, out float widthFar, out float widthNear)
	{
		float distanceYasMinus = camPos.y - groundY;
		float angleRef = 90f - camRotX;

		float nearPos = Mathf.Tan ((angleRef - camFoW/2) * Mathf.Deg2Rad) * distanceYasMinus;
		float farPos = Mathf.Tan ((angleRef + camFoW/2) * Mathf.Deg2Rad) * distanceYasMinus;
		height = farPos - nearPos;
		Vector3 pos = camPos + new Vector3(0, -distanceYasMinus, nearPos + height/2f);

		float farLen = Mathf.Sqrt (distanceYasMinus*distanceYasMinus + farPos*farPos);
		float nearLen = Mathf.Sqrt (distanceYasMinus*distanceYasMinus + nearPos*nearPos);

		widthFar = Mathf.Tan(camFoW * 0.5f * Mathf.Deg2Rad) * farLen * Mathf.Cos (camFoW * 0.5f * Mathf.Deg2Rad) * camAspect * 2f;
		widthNear = Mathf.Tan(camFoW * 0.5f * Mathf.Deg2Rad) * nearLen * Mathf.Cos (camFoW * 0.5f * Mathf.Deg2Rad) * camAspect * 2f;

		return pos;

	}

	public static Vector2 spriteViewportSize(Vector3 size, Vector3 lossyScale, Vector2 viewportSize)
	{
		return new Vector2((size.x * lossyScale.x) / viewportSize.x, (size.y * lossyScale.y) / viewportSize.y);
	}

	public static int returnMaxGeneralBoostUses(ref BoostInfoAsset.Boost boost, MainController mainControllerScript)
    {
		int boostMaxPlayLevelUses = boost.boostMaxPlayCount;
		int maxPlayerUses = boost.usesLeft;

		if (maxPlayerUses > boostMaxPlayLevelUses)
		{
			maxPlayerUses = boostMaxPlayLevelUses;
		}
        mainControllerScript.gamePlayGeneralBoostCount = maxPlayerUses;
        return maxPlayerUses;
    }

    public static Transform findChildWithTag(Transform parent, string tag)
    {
        int iMax = parent.childCount;

        // No need for loop and freeload if it is last child
        if (iMax == 0)
        {
            if (parent.tag.Length == tag.Length && string.CompareOrdinal(parent.tag, tag) == 0)
            {
                return parent;
            }
            else
            {
                return null;
            }
        }

        for (int i = 0; i < iMax; i++)
        {
            Transform child = parent.GetChild(i);
            Transform returnTr = findChildWithTag(child, tag);
            if (returnTr != null)
                return returnTr;
        }

        if (parent.tag.Length == tag.Length && string.CompareOrdinal(parent.tag, tag) == 0)
        {
            return parent;
        }
        return null;
    }

    public static int setCollidersEnabled(Transform[] arr, bool enabled)
    {
        int ret = 0;

        if (arr != null)
        {
            int iMax = arr.Length;
			for (int i = 0; i < iMax; i++)
			{
				Collider c = arr[i].GetComponent<Collider>();
				if (c == null)
					continue;
				c.enabled = enabled;
                ret++;
			}
        }

        return ret;
    }

    public static Vector2 ViewportPosToCanvasAnchoredPos(Canvas canvas, Vector3 viewportPos)
    {
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();

        Vector2 siz = canvasRect.rect.size;

        return new Vector2((viewportPos.x - 0.5f) * siz.x, (viewportPos.y - 0.5f) * siz.y);
    }

    public static void deactivateChildren(GameObject go)
    {
        if (go == null)
            return;
        deactivateChildren(go.transform);
    }

    public static void deactivateChildren(Transform parent)
    {
        if (parent == null)
            return;

        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            var t = parent.GetChild(i);
            t.gameObject.SetActive(false);
        }
    }

    public static void destroyChildren(Transform parent)
    {
        if (parent == null || parent.childCount < 1)
            return;

        for (int i = parent.childCount - 1; i >= 0; --i)
        {
            var t = parent.GetChild(i);

            t.SetParent(null);

            if (t != null)
                GameObject.Destroy(t.gameObject);
        }
    }

    //returns a string
    public static string timeString()
    {
        return DateTime.Now.ToString("HH:mm:ss.FFF");
    }

    public static string getFullPath(Transform tr)
    {
        string s = "/" + tr.name;
        int escape = 1000;
        for (Transform tr2 = tr.parent; tr2 != null && escape > 0; tr2 = tr2.parent)
        {
            s = "/" + tr2.name + s;
            escape--;
        }
        return s;
    }

	public static void setGameModeBetweenNormalAndSingleRunAndBossFight(){
		if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
			return;
		if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_EVENT)
			return;
		if (ChallengeUpdater.instance == null)
            return;

        var val = ChallengeUpdater.instance.returnChallengeSet(GlobalController.currentThemeIndexValue, 
			GlobalController.currentLevelIndexValue);

		if (val == null)
			return;

		if (val.challengeId <= 1) {
			GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_NORMAL;
		} else if (val.challengeId >= 999999){
			GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_BOSS_FIGHT;
		} else {
			GlobalController.currentGameMode = ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].levels[GlobalController.currentLevelIndexValue].getCorrectChallengeBasedLevelSetting(val.challengeId).gameMode;
		}
    }

    public static long getTicks()
    {
        return DateTime.UtcNow.Ticks;
    }

    public static int timeSince(long ticks)
    {
        long elapsedMs = (getTicks() - ticks) / TimeSpan.TicksPerMillisecond;
        if (elapsedMs > int.MaxValue)
            elapsedMs = int.MaxValue;
        return (int)elapsedMs;
    }

    public static void setScrollRectPositionAndSize(RectTransform itemsHolder, ScrollRect scrollRect, float posIndex, int maxCount)
    {
        setScrollRectSizeHorizontal(itemsHolder, scrollRect, maxCount + 1);
        scrollRect.horizontalNormalizedPosition = posIndex / maxCount;
    }

    public static void setScrollRectSizeHorizontal(RectTransform gridGroupRect, ScrollRect scrollRectRect, int itemCount)
    {
        GridLayoutGroup grid = gridGroupRect.GetComponent<GridLayoutGroup>();
        float itemWidth = grid.cellSize.x + grid.spacing.x;
        float totalWidth = gridGroupRect.GetComponent<GridLayoutGroup>().padding.left + gridGroupRect.GetComponent<GridLayoutGroup>().padding.right + itemCount * itemWidth - grid.spacing.x;
        Vector2 size = gridGroupRect.sizeDelta;
        size.x = totalWidth;
        gridGroupRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        scrollRectRect.horizontalNormalizedPosition = 0f;
    }

    public static void setScrollRectSizeVertical(RectTransform gridGroupRect, ScrollRect scrollRectRect, int itemCount)
    {
        GridLayoutGroup grid = gridGroupRect.GetComponent<GridLayoutGroup>();
        float itemHeight = grid.cellSize.y + grid.spacing.y;
        float totalHeight = gridGroupRect.GetComponent<GridLayoutGroup>().padding.top + gridGroupRect.GetComponent<GridLayoutGroup>().padding.bottom + itemCount * itemHeight - grid.spacing.y;
        Vector2 size = gridGroupRect.sizeDelta;
        size.y = totalHeight;
        gridGroupRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        scrollRectRect.verticalNormalizedPosition = 0f;
    }

    public static string parsePrice(string stringToParse)
    {
        string allowedChars = "0123456789,.";
        string result = string.Empty;
        for (int i = 0, imax = stringToParse.Length; i < imax; i++)
        {
            if (allowedChars.Contains(stringToParse[i].ToString()))
            {
                result += stringToParse[i].ToString();
            }
        }
        if (result.Contains(","))
        {
            result = result.Replace(',', '.');
        }
        return result;
    }

    public static void SetAdsAvailabeUI(Gval.ADSUITYPE adsUiType, bool enable, Transform[] objects, int koinsFromAd)
    {
        for (int i = 0, imax = objects.Length; i < imax; i++)
        {
            objects[i].gameObject.SetActive(false);
        }
    }

    public static bool returnAndroidReadWritePermissionsAllowed()
    {
#if UNITY_STANDALONE_WIN
        return true;
#else
        return false;
#endif
    }

    public static string returnTimeInMinutesSecondsFormat(int seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);

        int totalMinutes = (int)t.TotalMinutes;
        if (totalMinutes > 999)
            totalMinutes = 999;

        int iX = DataUtils.intToStringCharArr(totalMinutes, _cacheArr, 0);
        _cacheArr[iX++] = '分';
        _cacheArr[iX++] = ' ';
        int tmp = DataUtils.intToStringCharArr(t.Seconds, _cacheArr, iX);
        if (tmp < 2)
        {
            _cacheArr[iX + 1] = _cacheArr[iX];
            _cacheArr[iX] = '0';
            iX += 2;
        }
        else
        {
            iX += tmp;
        }
        _cacheArr[iX++] = '秒';

        return new string(_cacheArr, 0, iX);
    }

    private static char[] _cacheArr = null;

    static GloFu()
    {
        _cacheArr = new char[8];
    }

    public static string returnTimeInHoursMinutesSecondsFormat(int seconds)
    {
        System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);

        int totalMinutes = t.Minutes + t.Hours * 60;
        string tmp = t.Hours + "H " + t.Minutes + "M " + t.Seconds + "s ";
        return tmp;
    }

    public static GameObject addExclamationPointAsChild(RectTransform parent)
    {
        TextAnchor anchor = TextAnchor.LowerRight;
        Sprite sprite = null;

        return addExclamationPointAsChild(parent, anchor, sprite);
    }

    public static GameObject addExclamationPointAsChild(RectTransform parent, TextAnchor anchor)
    {
        Sprite sprite = null;

        return addExclamationPointAsChild(parent, anchor, sprite);
    }

    public static GameObject addExclamationPointAsChild(RectTransform parent, TextAnchor anchor, Sprite sprite)
    {
        return addExclamationPointAsChild(parent, anchor, sprite, new Vector3(1, 1, 1));
    }

    public static bool checkInternetConnectionAvailable()
    {
        return NetworkClient.instance.connected;
    }

    //Assumes the parent is a control (RectTransform)
    public static GameObject addExclamationPointAsChild(RectTransform parent, TextAnchor anchor, Sprite sprite, Vector3 size)
    {
        //Find the prefab:
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Menu/NotificationIcon");
        if (prefab == null)
            return null;

        GameObject instance = GameObject.Instantiate(prefab);

        if (sprite != null)
        {
            Image notificationImage = instance.GetComponent<Image>();
            notificationImage.sprite = sprite;
        }

        RectTransform icon = instance.GetComponent<RectTransform>();
        icon.SetParent(parent, false);


        //Get size of the control and icon, and align
        Vector2 toAdjustIconSize = new Vector2(size.x, size.y);
        Vector2 controlSize = parent.rect.size;
        Vector2 anchorOffset;
        int x = ((int)anchor);
        int yq = x / 3;
        int xq = x % 3;
        anchorOffset.x = (xq - 1) * 0.5f;
        anchorOffset.y = (yq - 1) * -0.5f;

        //Offset the desired icon size
        Vector2 actualPosition = new Vector2(controlSize.x * anchorOffset.x, controlSize.y * anchorOffset.y);
        actualPosition.x += toAdjustIconSize.x * anchorOffset.x * -1.0f;
        actualPosition.y += toAdjustIconSize.y * anchorOffset.y * -1.0f;

        icon.anchoredPosition = actualPosition;

        return instance;
    }

    public static void debugDrawCircle(Vector3 center, float radius)
    {
        int numLines = 8;
        float angle = 360f / numLines;
        for (int i=0; i<numLines; i++)
        {
            float from = i * angle * Mathf.Deg2Rad;
            float to =  (i+1) * angle * Mathf.Deg2Rad;

            Debug.DrawLine(
                center + new Vector3(Mathf.Cos(from) * radius, 0.6f, Mathf.Sin(from) * radius),
                center + new Vector3(Mathf.Cos(to) * radius, 0.6f, Mathf.Sin(to) * radius),
                Color.red, 
                4.0f);
        }
    }

    /// <summary>
    /// Adds "number spacing" at every third character, e.g: "15 000 000 000".
    /// </summary>
    /// <param name="number">String with only numbers</param>
    /// <returns></returns>
    public static string addNumberSpacing(string number)
    {
        if (number.Length < 3 || number.Contains(" "))
            return number;
        string track = string.Empty;

        int finalIndex = number.Length - 1;
        for (int i = finalIndex; i >= 0; --i)
        {
            if ((finalIndex - i) % 3 == 0 && i != finalIndex)
            {
                track = " " + track;
                track = number[i] + track;
            }
            else
                track = number[i] + track;
        }

        return track;
    }

    /// <summary>
    /// This function is usefull for localization strings with one argument (e.g. "Fountain Unlocked for: {0}".
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static int getArgumentIndexFromString(string s)
    {
        int index = -1;
        for (int i = 0, imax = s.Length; i < imax; i++)
        {
            if (s[i] == '{' && i + 2 < s.Length && s[i + 2] == '}')
            {
                return i + 1;
            }
        }
        return index;
    }

	public static void modifyGlobalAttributeRef(Gval.AttributeModifierType mod, ref float val){
		if (Gval.levelController == null) {
			return;
		}
		if (Gval.levelController.globalAttributeModifier == null) {
			return;
		}
		byte val1 = (byte) mod;
		if (val1 >= Gval.levelController.globalAttributeModifier.modifiers.Length) {
			return;
		}
		Gval.levelController.globalAttributeModifier.modifiers [val1].modifyValue (ref val);
	}
		
	public static float modifyGlobalAttribute(Gval.AttributeModifierType mod, float val){
		modifyGlobalAttributeRef (mod, ref val);
		return val;
	}

    public static bool isClientEventCompleted(int eventID)
    {
        return DatabaseEscape.instance.dictCompletedClientEvents.ContainsKey(eventID);
    }
}
