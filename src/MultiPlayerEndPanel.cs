/*
 * Shows the end-of-match screen for an online battle. When shown, setResult reads the battle
 * outcome and both players' data from ScoreCounter. It fills the level, bonus, medal and name
 * labels, colours them by win or loss, and puts a model on each stand. Update then counts both
 * score labels up to their final values and, once ShowCharacterAnimatorEventCall has run, eases
 * both stands toward positions taken from the camera. The code treats child index 3 of each stand
 * as the added model, and closeMe and destroyed remove it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayerEndPanel : MenuPanelBase
{
	public RawImage playerScoreSlider;
	public RawImage enemyScoreSlider;
	public Image playerImage;
	public Image enemyImage;
	public RectTransform playerPlusSign, opponentPlusSign;
	public Text enemyNameText;
	public LocalizationUIElement enemyScoreText, opponentLevelText, opponentBonusText;
	public Text playerNameText;
	public LocalizationUIElement playerScoreText, playerLevelText, playerBonusText;
	public LocalizationUIElement pokalsGainedText, pokalsCurrent, pokalsText;
	public Transform buttonClose;
	public LocalizationUIElement headerText;
	public Transform enemyStand, playerStand;
	public RectTransform medalsIcon;
	public Transform fireWorks;

	/// <summary>
	/// Set from outside the panel; giftShownEvent hides it only when it is assigned.
	/// </summary>
	[System.NonSerialized]
	public Transform battleBar;
	/// <summary>
	/// Found in init on the grandparent of each image; doEndSlide needs both.
	/// </summary>
	Slider playerImageSlider, enemyImageSlider;

	Vector3 playerStandTargetPosition = Vector3.zero;
	Vector3 opponentStandTargetPosition = Vector3.zero;
	/// <summary>
	/// The UI scores start at 0 and climb toward playerScore and opponentScore, which setResult
	/// stores.
	/// </summary>
	float playerUIScore, opponentUIScore, playerScore, opponentScore;
	/// <summary>
	/// Seconds the count-up takes; setResult divides each score by it to get the fill speeds.
	/// </summary>
	float scoreFillTime = 1f;
	float playerScoreFillSpeed = 1f;
	float opponenScoreFillSpeed = 1f;
	bool moveCharacterStand = false;
	Transform fireWorksInstance;
	public override void init()
	{
		if (Application.isPlaying)
		{
			playerImageSlider = playerImage.transform.parent.parent.GetComponent<Slider>();
			enemyImageSlider = enemyImage.transform.parent.parent.GetComponent<Slider>();
			Material mt = enemyImage.material;
			// Each image gets its own copy of the material, so setting _fillAmount changes only
			// this panel's image and not the shared asset.
			enemyImage.material = new Material(mt);
			enemyImage.material.SetFloat("_fillAmount", 0f);
			Material mt2 = playerImage.material;
			playerImage.material = new Material(mt2);
			playerImage.material.SetFloat("_fillAmount", 0f);
		}
	}

	public override void show()
	{
		ProgressPanelsV2.instance.setPreviousScreenSetupValue(transform, -1);
		animatedMenuElement.showAnimated();
		if (Application.isPlaying)
		{

			// The opponent's score is cast to int before being compared and displayed.
			setResult(ScoreCounter.instance.onlineBattleData.playerScoreAtEnd, (int)ScoreCounter.instance.onlineBattleData.getData.score);
			GetComponent<Animator>().SetBool("play", true);
		}
	}

	protected override void closeMe()
	{
		// The guard avoids an out-of-range GetChild when no model was added. Destroy takes effect
		// at the end of the frame.
		if (playerStand.childCount > 3)
		{
			Destroy(playerStand.GetChild(3).gameObject);
		}
		if (enemyStand.childCount > 3)
		{
			Destroy(enemyStand.GetChild(3).gameObject);
		}
		animatedMenuElement.hideAnimated();
	}

	protected override void destroyed()
	{
		if (fireWorksInstance != null)
		{
			fireWorksInstance.GetComponent<ParticleSystem>().Stop();
			// Stopping first lets live particles fade out, and the object is removed ten seconds
			// later.
			Destroy(fireWorksInstance.gameObject, 10);
		}

		if (playerStand.childCount > 3)
		{
			Destroy(playerStand.GetChild(3).gameObject);
		}
		if (enemyStand.childCount > 3)
		{
			Destroy(enemyStand.GetChild(3).gameObject);
		}
		// Returns to the multiplayer panel unless it is already active or loading.
		if (!MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.MultiPlayerPanel))
		{
			ProgressPanelsV2.instance.changeMenuScreen(0);
			MenuPanels.instance.showPanel(Gval.MENUPANEL.MultiPlayerPanel);
		}
	}

	protected override void setupInfo(string arg)
	{
	}

	void Update()
	{
		// Counters advance only while the score label has a positive x scale. Example: score 500
		// with scoreFillTime 1 gives 500 per second, about 8.3 per frame at 60 fps, clamped at
		// 500.
		if (playerScoreText.transform.localScale.x > 0)
		{
			playerUIScore += playerScoreFillSpeed * Time.deltaTime;
			if (playerUIScore > playerScore)
			{
				playerUIScore = playerScore;
			}
			playerScoreText.text = string.Format(Loc.getString(Loc.ID.ui_score), (int)playerUIScore);
			opponentUIScore += opponenScoreFillSpeed * Time.deltaTime;
			if (opponentUIScore > opponentScore)
			{
				opponentUIScore = opponentScore;
			}
			enemyScoreText.text = string.Format(Loc.getString(Loc.ID.ui_score), (int)opponentUIScore);
		}
		if (moveCharacterStand)
		{
			// Lerp with t = deltaTime*10 eases the stand, covering about a sixth of the remaining
			// distance per frame at 60 fps; if deltaTime exceeds 0.1, t is clamped to 1 and the
			// stand snaps to its target.
			playerStand.position = Vector3.Lerp(playerStand.position, playerStandTargetPosition, Time.deltaTime * 10);
			enemyStand.position = Vector3.Lerp(enemyStand.position, opponentStandTargetPosition, Time.deltaTime * 10);
		}
	}

	/// <summary>
	/// Needs a model at child index 3 of both stands, or GetChild throws. The start sound comes
	/// from the winner's model: the player's on a win, the enemy's otherwise.
	/// </summary>
	public void ShowCharacterAnimatorEventCall()
	{
		if (ScoreCounter.instance.onlineBattleData.gameWon)
		{
			fireWorksInstance = Instantiate(fireWorks, medalsIcon.position - Vector3.forward * 5f, Quaternion.Euler(-90f, 0f, 0f));
			GloFu.playAudioClipByType(playerStand.position, playerStand.GetChild(3).GetComponent<ObjectGlobalInfo>().myCharacterInfo.startSound, 1f);
		}
		else GloFu.playAudioClipByType(enemyStand.position, enemyStand.GetChild(3).GetComponent<ObjectGlobalInfo>().myCharacterInfo.startSound, 1f);

		moveCharacterStand = true;
		Animator playerAnim = playerStand.GetChild(3).GetComponent<Animator>();
		// Re-enables the animator that instantiateModel turned off; a ragdoll may have none, hence
		// the null check.
		if (playerAnim != null)
		{
			playerAnim.enabled = true;
		}
		Animator enemyAnim = enemyStand.GetChild(3).GetComponent<Animator>();
		if (enemyAnim != null)
		{
			enemyAnim.enabled = true;
		}

	}

	void instantiateModel(bool winner, Transform pos)
	{
		float widthOffset = 0.1f;
		// The stand is matched by name: the player stand uses viewport x 0.9 and the other uses
		// 0.1. The winner gets viewport y 0.1 and the loser -0.05, which sits lower, partly below
		// the bottom edge.
		if (pos.name == "playerStand")
		{
			widthOffset = 0.9f;
			if (winner)
			{
				playerStandTargetPosition = MainMenu.instance.cameraMainMenu.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(widthOffset, 0.1f, 7.387f));
			}
			else
			{
				playerStandTargetPosition = MainMenu.instance.cameraMainMenu.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(widthOffset, -0.05f, 7.387f));
			}
		}
		else
		{
			if (winner)
			{
				opponentStandTargetPosition = MainMenu.instance.cameraMainMenu.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(widthOffset, 0.1f, 7.387f));
			}
			else
			{
				opponentStandTargetPosition = MainMenu.instance.cameraMainMenu.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(widthOffset, -0.05f, 7.387f));
			}
		}
		if (!winner)
		{
			Gval.GLOBALTYPE charid = (Gval.GLOBALTYPE)ScoreCounter.instance.onlineBattleData.getData.charID;
			// The path is built from the enum member's name, so a member named X loads
			// "Prefabs/Ragdolls/X_ragdoll". A missing asset makes Resources.Load return null.
			string path = "Prefabs/Ragdolls/" + charid.ToString() + "_ragdoll";
			Transform ragdoll = Resources.Load<Transform>(path);
			Transform inst = Instantiate(ragdoll, pos.GetChild(0).position + Vector3.up, Quaternion.Euler(0, pos.GetChild(0).eulerAngles.y, 0));
			// Only the first child moves to the UI layer; setting a layer does not recurse into
			// descendants.
			inst.GetChild(0).gameObject.layer = LayerMask.NameToLayer("UI");
			inst.SetParent(pos);
		}
		else
		{
			Gval.GLOBALTYPE charid = (Gval.GLOBALTYPE)ScoreCounter.instance.onlineBattleData.getData.charID;
			Transform charTransform = ResLoad.instance.findCharacterInfoAsset(charid).myPrefab;
			Transform mainCharacter = Instantiate(charTransform, pos.GetChild(0).position, Quaternion.Euler(0, pos.GetChild(0).eulerAngles.y, 0));
			Animator anin = mainCharacter.GetComponent<Animator>();
			if (anin.layerCount > 1)
			{ //some characters might not have secondary layer
				// Zeroing layer 1 leaves only the base layer driving the pose.
				anin.SetLayerWeight(1, 0);
			}
			anin.SetBool("idle", true);
			// The idle flag is preset so the model starts idle once ShowCharacterAnimatorEventCall
			// enables the animator.
			anin.enabled = false;
			// The controller, collider and tag are switched off so the display copy is not treated
			// as a live character.
			mainCharacter.GetComponent<MainCharacterController>().enabled = false;
			mainCharacter.GetComponent<Collider>().enabled = false;
			mainCharacter.GetChild(0).gameObject.layer = LayerMask.NameToLayer("UI");
			mainCharacter.gameObject.tag = "Untagged";
			mainCharacter.SetParent(pos);

		}
	}
	void setResult(int playerScore, int opponentScore)
	{
		// A tie is broken in the player's favour for display only: 300 vs 300 becomes 301 vs 300.
		if (playerScore == opponentScore)
		{
			playerScore++;
		}
		// Example: level 5 gives 5.3/10 = 0.53. Level 2 gives 0.23, clamped to 0.5. Level 10 and
		// above clamp to 1.
		float scaleClamped = Mathf.Clamp((ScoreCounter.instance.playerLevel.level + 0.3f) / 10, 0.5f, 1f);
		playerPlusSign.localScale = new Vector3(scaleClamped, scaleClamped, 1f);
		float scaleClamped2 = Mathf.Clamp((ScoreCounter.instance.onlineBattleData.getData.playerLevel + 0.3f) / 10, 0.5f, 1f);
		opponentPlusSign.localScale = new Vector3(scaleClamped2, scaleClamped2, 1f);
		playerScoreFillSpeed = playerScore / scoreFillTime;
		opponenScoreFillSpeed = opponentScore / scoreFillTime;
		playerLevelText.text = ScoreCounter.instance.playerLevel.level.ToString();
		opponentLevelText.text = ScoreCounter.instance.onlineBattleData.getData.playerLevel.ToString();
		// A multiplier of 1.25 shows as "25", rounded to a whole number by F0.
		playerBonusText.text = string.Format(Loc.getString(Loc.ID.ui_text_bonus), ((ScoreCounter.instance.returnLevelMultiplier(ScoreCounter.instance.playerLevel.level) - 1) * 100f).ToString("F0"));
		opponentBonusText.text = string.Format(Loc.getString(Loc.ID.ui_text_bonus), ((ScoreCounter.instance.returnLevelMultiplier(ScoreCounter.instance.onlineBattleData.getData.playerLevel) - 1) * 100f).ToString("F0"));
		pokalsCurrent.text = ScoreCounter.instance.onlineBattleData.medalsBeforeBattle.ToString();
		if (ScoreCounter.instance.onlineBattleData.gameWon)
		{
			// Close button child 0 is shown on a loss and child 1 on a win.
			buttonClose.GetChild(0).gameObject.SetActive(false);
			buttonClose.GetChild(1).gameObject.SetActive(true);
			// medalsIfWon 120 with 100 before shows "(+20)". The loss branch adds no plus, so the
			// difference shows its own sign, such as "(-15)".
			pokalsGainedText.text = "(+" + (ScoreCounter.instance.onlineBattleData.medalsIfWon - ScoreCounter.instance.onlineBattleData.medalsBeforeBattle) + ")";
			// multiplayer_payForStart is called here only on a win, and not when unlimitedMPEnergy
			// is set.
			if (!Settings.instance.features.unlimitedMPEnergy)
				ScoreCounter.instance.multiplayer_payForStart();

		}
		else
		{
			buttonClose.GetChild(0).gameObject.SetActive(true);
			buttonClose.GetChild(1).gameObject.SetActive(false);
			pokalsGainedText.text = "(" + (ScoreCounter.instance.onlineBattleData.medalsIfLost - ScoreCounter.instance.onlineBattleData.medalsBeforeBattle).ToString() + ")";
		}
		this.playerScore = playerScore;
		this.opponentScore = opponentScore;

		playerNameText.text = Settings.instance.currentAccount.name;
		enemyNameText.text = ScoreCounter.instance.onlineBattleData.getData.playerName;
		if (ScoreCounter.instance.onlineBattleData.gameWon)
		{
			instantiateModel(false, enemyStand);
			instantiateModel(true, playerStand);
			headerText.text = Loc.getString(Loc.ID.ui_text_youwon);
			headerText.color = Color.green;
			pokalsText.color = Color.green;
			enemyNameText.color = Color.red;
			playerNameText.color = Color.green;
			enemyScoreText.color = Color.red;
			playerScoreText.color = Color.green;
			pokalsGainedText.color = Color.green;
		}
		else
		{
			instantiateModel(true, enemyStand);
			instantiateModel(false, playerStand);
			headerText.text = Loc.getString(Loc.ID.ui_text_youlost);
			headerText.color = Color.red;
			pokalsText.color = Color.red;
			enemyNameText.color = Color.green;
			playerNameText.color = Color.red;
			enemyScoreText.color = Color.green;
			playerScoreText.color = Color.red;
			pokalsGainedText.color = Color.red;
		}
	}

	/// <summary>
	/// Over one second, each slider rises from 0 to its share of the combined score: 300 vs 100
	/// gives 0.75 and 0.25. If both scores are zero, total is zero and the shares are NaN.
	/// </summary>
	IEnumerator doEndSlide(int playerScore, int enemyScore)
	{
		float animDuration = 1f;
		float animElapsed = 0;
		float total = playerScore + enemyScore;
		while (true)
		{
			animElapsed += Time.deltaTime;

			playerImageSlider.value = Mathf.Lerp(0f, (playerScore / total), animElapsed);
			enemyImageSlider.value = Mathf.Lerp(0f, (enemyScore / total), animElapsed);
			enemyScoreSlider.material.SetFloat("_fillAmount", ((enemyScore / total) * animElapsed));
			playerScoreSlider.material.SetFloat("_fillAmount", ((playerScore / total) * animElapsed));
			// The check comes after the update, so the last drawn frame has elapsed just past 1.
			if (animElapsed > animDuration)
			{
				yield break;
			}

			yield return null;
		}

	}
	/// <summary>
	/// Hides every direct child except the two stands, matched by exact name, so only the models
	/// stay visible.
	/// </summary>
	public void giftShownEvent()
	{
		for (int i = 0, c = transform.childCount; i < c; i++)
		{
			if ((transform.GetChild(i).name != "enemyStand") && (transform.GetChild(i).name != "playerStand"))
				transform.GetChild(i).gameObject.SetActive(false);
		}
		if (battleBar != null)
		{
			battleBar.gameObject.SetActive(false);
		}
	}
}
