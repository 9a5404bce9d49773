/*
 * Drives the battle bar from the opponent's recorded snapshot arrays, which Awake loads once.
 * Update runs in one of three phases. While the character moves, it advances the snapshot and
 * event cursors against ScoreCounter.clockedTime and adds lerpTimeSpeed to opponentTargetScore.
 * After setEndScoreSpeedUp, it runs a timed catch-up to the final score. After that it detaches,
 * survives the scene load, attaches to the end panel and destroys itself when that screen is left.
 * lerpTimeSpeed is shared state: Awake, updateOpponentScore and setEndScoreSpeedUp each rewrite
 * it.
 */
using System;
using System.Collections.Generic;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleController : MonoBehaviour
{
	private void Awake()
	{
		if (!Settings.instance.features.MultiPlayerEnabled)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE)
		{
			this.battleEventsArray = ScoreCounter.instance.onlineBattleData.getData.arrSnapsEvents;
			this.battleScoresArray = ScoreCounter.instance.onlineBattleData.getData.arrSnaps;
			// Every segment uses the gap between the first two snapshots as its interval, so at
			// least two snapshots are required. For example, with snapshots at t=0 and t=5 and a
			// first score of 100, the opening rate is 100/5 = 20 points per second.
			this.timeDivider = this.battleScoresArray[1].t - this.battleScoresArray[0].t;
			this.lerpTimeSpeed = this.battleScoresArray[0].score / this.timeDivider;
			this.opponentMaxScore = ScoreCounter.instance.onlineBattleData.getData.score;
			this.opponentPlayer.playerName.GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.onlineBattleData.getData.playerName;
			this.localPlayer.playerName.GetComponent<LocalizationUIElement>().text = Settings.instance.currentAccount.name;
			return;
		}
		UnityEngine.Object.Destroy(this.gameObject);
	}

	private void Start()
	{
		this.ResourceLoadBattleEventBoostSprites();
		this.localPlayer.UpdateScoreValues(10f, 10f);
		this.opponentPlayer.UpdateScoreValues(10f, 10f);
	}

	private void Update()
	{
		if (this.inMenu)
		{
			// A null parent means the end speed-up has just detached the bar. It stays unparented
			// until the end panel is active.
			if (base.transform.parent == null)
			{
				if (MenuPanels.instance.isPanelActive(Gval.MENUPANEL.MultiPlayerEndPanel))
				{
					base.transform.SetParent(MenuPanels.instance.transform);
					base.transform.rotation = Quaternion.identity;
					base.transform.localPosition = Vector3.zero;
					base.transform.localScale = new Vector3(300f, 300f, 1f);
					Transform myTransform = MenuPanels.instance.getInstance(Gval.MENUPANEL.MultiPlayerEndPanel).myTransform;
					if (myTransform != null)
					{
						myTransform.GetComponent<MultiPlayerEndPanel>().battleBar = base.transform;
					}
				}
			}
			else if (base.transform.parent != null)
			{
				if (this.opponentPlayer != null)
				{
					this.opponentPlayer.deleteUnneededVisuals();
				}
				if (this.localPlayer != null)
				{
					this.localPlayer.deleteUnneededVisuals();
				}
				// Each frame moves a fraction of the remaining distance toward y=-237 and scale
				// 455, easing in from the attach-time scale of 300.
				base.transform.localPosition = Vector3.Lerp(base.transform.localPosition, new Vector3(base.transform.localPosition.x, -237f, base.transform.localPosition.z), Time.deltaTime * 10f);
				base.transform.localScale = Vector3.Lerp(base.transform.localScale, new Vector3(455f, 455f, 1f), Time.deltaTime * 15f);
				if (ProgressPanelsV2.instance.currentMenuScreen != ProgressPanelsV2.MenuScreen.MultiPlayerEndPanel)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
			return;
		}
		// The first 2 seconds of movement are skipped before replay starts. The countdown only
		// runs while the character moves.
		if (Gval.mainContScript.characterIsMoving && this.startWait > 0f)
		{
			this.startWait -= Time.deltaTime;
			if (this.startWait > 0f)
			{
				return;
			}
		}
		if (this.showEndScoreSpeedUp)
		{
			int currentScore = ScoreCounter.instance.getCurrentScore();
			this.opponentTargetScore += Time.deltaTime * this.lerpTimeSpeed;
			// The final score is the clamp value for both overshoot and a negative value. The rate
			// set by setEndScoreSpeedUp covers the remaining gap in about 3 seconds, the same
			// length as endTimer.
			if (this.opponentTargetScore > this.opponentMaxScore || this.opponentTargetScore < 0f)
			{
				this.opponentTargetScore = this.opponentMaxScore;
			}
			this.localPlayer.UpdateScoreValues(currentScore, this.opponentTargetScore);
			this.opponentPlayer.UpdateScoreValues(this.opponentTargetScore, currentScore);
			this.endTimer -= Time.deltaTime;
			if (this.endTimer < 0f)
			{
				this.gameSpeedUpDone = true;
				this.inMenu = true;
				// Detaching and DontDestroyOnLoad keep the bar alive across the scene change.
				// inMenu sends later frames into the menu branch.
				base.transform.SetParent(null);
				UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			}
		}
		else if (Gval.mainContScript.characterIsMoving)
		{
			this.updateOpponentScore();
			this.updateNextBattleEvent();
			int currentScore2 = ScoreCounter.instance.getCurrentScore();
			this.opponentTargetScore += Time.deltaTime * this.lerpTimeSpeed;
			if (this.opponentTargetScore > this.opponentMaxScore)
			{
				this.opponentTargetScore = this.opponentMaxScore;
			}
			this.localPlayer.UpdateScoreValues(currentScore2, this.opponentTargetScore);
			this.opponentPlayer.UpdateScoreValues(this.opponentTargetScore, currentScore2);
		}
	}

	private void ResourceLoadBattleEventBoostSprites()
	{
		int num = this.battleEventsArray.Length;
		for (int i = 0; i < num; i++)
		{
			Gval.GLOBALTYPE globalType = this.battleEventsArray[i].globalType;
			// These events get no sprite. The cache is keyed only by globalType, so the first
			// event of a type decides its sprite, and later values of that type reuse it. A
			// missing resource is cached as null.
			if (globalType != Gval.GLOBALTYPE.None)
			{
				Sprite sprite = null;
				if (!this.boostsSpriteDict.TryGetValue(globalType, out sprite))
				{
					string path = "Sprites/Boosts/" + ResLoad.instance.globalTypeInfoAsset.getLocalizationID(this.battleEventsArray[i].globalType) + "_" + this.battleEventsArray[i].value;
					sprite = Resources.Load<Sprite>(path);
					this.boostsSpriteDict.Add(this.battleEventsArray[i].globalType, sprite);
				}
			}
		}
	}

	public void sendBattleEvent(BattleBarPlayer.BattleEvent battleEvent)
	{
		this.localPlayer.BattleEventReceived(battleEvent);
	}

	private void updateNextBattleEvent()
	{
		if (this.EnemyEventsDone)
		{
			return;
		}
		int num = this.battleEventsArray.Length;
		// The break delivers at most one event per frame.
		for (int i = this.currentBattleEventIndex; i < num; i++)
		{
			if (this.battleEventsArray[i].time < ScoreCounter.instance.clockedTime)
			{
				this.opponentPlayer.BattleEventReceived(new BattleBarPlayer.BattleEvent(this.battleEventsArray[i].battleEventType, this.battleEventsArray[i].globalType, this.battleEventsArray[i].value));
				this.currentBattleEventIndex++;
				if (this.currentBattleEventIndex > this.battleEventsArray.Length - 1)
				{
					this.EnemyEventsDone = true;
				}
				break;
			}
		}
	}

	private void updateOpponentScore()
	{
		if (this.currentBattleScoreIndex > this.battleScoresArray.Length - 1)
		{
			return;
		}
		// The cursor advances at most one snapshot per frame, and only once that snapshot's time
		// has passed.
		if (this.battleScoresArray[this.currentBattleScoreIndex].t >= ScoreCounter.instance.clockedTime)
		{
			return;
		}
		this.opponentLastScore = this.battleScoresArray[this.currentBattleScoreIndex].score;
		this.currentBattleScoreIndex++;
		if (this.currentBattleScoreIndex > this.battleScoresArray.Length - 1)
		{
			// After the last snapshot, the rate aims at the final score. For example, with
			// last=900, final=1000 and timeDivider=5, the rate is 20 per second.
			this.lerpTimeSpeed = (ScoreCounter.instance.onlineBattleData.getData.score - this.opponentLastScore) / this.timeDivider;
		}
		else
		{
			this.lerpTimeSpeed = (this.battleScoresArray[this.currentBattleScoreIndex].score - this.opponentLastScore) / this.timeDivider;
		}
	}

	public void setEndScoreSpeedUp()
	{
		this.showEndScoreSpeedUp = true;
		// Abs keeps the rate non-negative. Dividing by 3 matches the 3-second endTimer.
		this.lerpTimeSpeed = Mathf.Abs((ScoreCounter.instance.onlineBattleData.getData.score - this.opponentLastScore) / 3f);
	}

	public BattleBarPlayer opponentPlayer;

	public BattleBarPlayer localPlayer;

	/// <summary>
	/// Filled in Start from the opponent's events, one sprite per boost type.
	/// </summary>
	public Dictionary<Gval.GLOBALTYPE, Sprite> boostsSpriteDict = new Dictionary<Gval.GLOBALTYPE, Sprite>();

	[NonSerialized]
	public bool showEndScoreSpeedUp;

	[NonSerialized]
	public bool gameSpeedUpDone;

	public PacketGetBattle.SnapShotBattleEvent[] battleEventsArray;

	public PacketGetBattle.Snapshot[] battleScoresArray;

	private int currentBattleEventIndex;

	private int currentBattleScoreIndex;

	/// <summary>
	/// Stays 1 unless Awake replaces it with the snapshot interval.
	/// </summary>
	private float timeDivider = 1f;

	private bool EnemyEventsDone;

	private float opponentTargetScore;

	private float opponentLastScore;

	private float opponentMaxScore;

	private float lerpTimeSpeed;

	/// <summary>
	/// Length in seconds of the end speed-up phase.
	/// </summary>
	private float endTimer = 3f;

	/// <summary>
	/// Seconds of character movement to wait before the opponent replay starts.
	/// </summary>
	private float startWait = 2f;

	private bool inMenu;
}
