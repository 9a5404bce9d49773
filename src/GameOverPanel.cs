/*
 * Game-over menu panel that shows the run's score, offers a rewarded ad for extra koins, and can
 * capture a picture of the results to share on Facebook. init must run before show, because show
 * uses the InfoView that init creates, and init also sets the ad reward that showKoins later
 * compares. Clicking score info or taking a picture runs the showDetailedScore coroutine, which
 * fills the score breakdown rows. Taking a picture also renders two cameras into a render texture
 * that ProgressPanelsV2 holds across runs. The share and cancel handlers hide that picture again
 * and discard the texture's contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : MenuPanelBase {

	public RectTransform scoreDarkenBG;
	public RectTransform simplifiedScoreView;
	public RectTransform detailedScoreView;
	public LocalizationUIElement finalScoreText;
	public RectTransform ADRect;
	public RectTransform totalKoinsRect;
	public RectTransform facebookShareRect;
	public RawImage resultPic;
	public Text shareInputField;

	public RectTransform infoViewPositioner;
	[NonSerialized]
	public InfoView infoView;

	/// <summary>
	/// Koins granted by the ad; init sets it, and showKoins and multiplyEarnedKoins read it.
	/// </summary>
	int koinsFromAd = 0;
	public Button TVButton;
	public Transform Bubble;
	public LocalizationUIElement bubbleText;
	[NonSerialized]
	public bool adAlreadyWatched;
	/// <summary>
	/// Set false once an ad is requested, so that OnDisable refreshes the header coin value;
	/// OnEnable sets it back to true.
	/// </summary>
	bool updateKoinText = true;

	[NonSerialized]
	public int targetScore;

	[NonSerialized]
	public bool firstTimeAchievementDone;
	
	Animation koinBagAnim;
	Material resultShareMat;

	/// <summary>
	/// Builds the InfoView under infoViewPositioner, works out the ad reward for the current score
	/// and level, and resets the ad state for this game-over.
	/// </summary>
	public override void init () {
		Transform prefab = Resources.Load<Transform>("Prefabs/Menu/InfoView");
		Transform clone = Instantiate(prefab, prefab.position, Quaternion.identity);
		infoView = clone.GetComponent<InfoView>();
		// Passing false keeps the clone's local layout rather than its world position, and the
		// next line copies the prefab's local position onto it.
		clone.SetParent(infoViewPositioner, false);
		clone.localPosition = prefab.localPosition;
		// infoView is read again from the positioner's first child, so it refers to whatever child
		// sits at index 0.
		infoView = infoViewPositioner.GetChild(0).GetComponent<InfoView>();

		firstTimeAchievementDone = false;

		int score = ScoreCounter.instance.getCurrentScore();

		short cType = (short)Gval.playerController.myGlobInfo.myCharacterInfo.myType;

		List<DatabaseEscape.LocalScore> sList;
		if(!DatabaseEscape.instance.dictLocalScores.TryGetValue(new KeyValuePair<ThemeInfo.THEME, short>((ThemeInfo.THEME)(GlobalController.currentThemeIndexValue + 1), (short)GlobalController.currentLevelIndexValue), out sList)){
		}

		CharacterInfoAsset cInfo = null;
		GGval.characterInfos.TryGetValue((Gval.GLOBALTYPE)cType, out cInfo);

		targetScore = score;

		ResLoad.MapLevelChallengeSet set = ChallengeUpdater.instance.returnChallengeSet(GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue);
		// The challenge id is capped at 7 and the multiplier is kept at least 1, so mul stays
		// between 1.0 and 1.7.
		int diff = set.challengeId;
		if(diff > 7){ diff = 7; }
		float mul = (diff / 10f) + 1f;
		if(mul < 1){ mul = 1; }

		// Example: score 150 and challenge id 9 give diff 7 and mul 1.7, so 200 + (int)(300 * 1.7)
		// = 710.
		koinsFromAd = 200 + (int)((score * 2) * mul);
		
		// The float division and int cast truncate to hundreds, so 710 becomes 700.
		int rounded = (int)(koinsFromAd / 100f) * 100;
		koinsFromAd = rounded;
		bubbleText.text = string.Format("{0} {1}!", Loc.getString(Loc.ID.ui_text_get), koinsFromAd);
		adAlreadyWatched = false;
		ADRect.gameObject.SetActive(true);
		infoViewPositioner.GetComponent<AnimatedMenuElement>().canvas = MainMenu.instance.menuCanvas;
		if(infoView != null){
			infoView.continueButton.GetChild(0).GetComponent<LocalizationUIElement>().id = Loc.ID.ui_text_continue;
		}

		ProgressPanelsV2.instance.updateCoinValue();
	}

	/// <summary>
	/// Records this panel as the previous screen, shows the infos and animations, and then fills
	/// the score and koin displays.
	/// </summary>
	public override void show () {
		ProgressPanelsV2.instance.setPreviousScreenSetupValue(this.transform, -1);

		infoView.showInfos(ProgressPanelsV2.instance.currentMenuScreen);
		
		this.animatedMenuElement.showAnimated();
		// The placeholder text sits on the first child of the input field's parent.
		shareInputField.transform.parent.GetChild(0).GetComponent<Text>().text = Loc.getString(Loc.ID.ui_text_fb_placeholder);

		infoViewPositioner.GetComponent<AnimatedMenuElement>().showAnimated();
		this.showScores();
		this.showKoins();
	}

	protected override void closeMe () {
		this.animatedMenuElement.hideAnimated();
	}


	protected override void destroyed () {}
	protected override void setupInfo (string arg){}

	void Start () {}

	private void showScores(){
		this.showSimplifiedScore();
		this.simplifiedScoreView.parent.gameObject.SetActive(true);
	}

	private void showKoins(){
		totalKoinsRect.GetChild(2).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_koins_gained) + "\n<size=40>{0}</size>", ScoreCounter.instance.getCurrentScore());
		totalKoinsRect.gameObject.SetActive(true);

		// Baseline reward from the player level: level 0 gives 200 + 100 = 300, and each level
		// adds 0.35% to the 100 part.
		int originaKoin = 200 + (int)((100) * (1 + (ScoreCounter.instance.playerLevel.level * 0.35f) / 100f));
		// The ad UI is offered only when the ad reward beats the baseline, or when an event game
		// mode is running.
		if(koinsFromAd > originaKoin || GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_EVENT){
			GloFu.SetAdsAvailabeUI(Gval.ADSUITYPE.GAMEOVERPANELAD, true, new Transform[]{Bubble, TVButton.transform}, 0);
		}else{
			GloFu.SetAdsAvailabeUI(Gval.ADSUITYPE.GAMEOVERPANELAD, false, new Transform[]{Bubble, TVButton.transform}, 0);
		}
	}

	private void showSimplifiedScore(){
		// Shows the level bonus as a percentage, for example a multiplier of 1.25 gives 25.
		simplifiedScoreView.GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_score) + " " + Loc.getString(Loc.ID.ui_text_bonus), (int)((ScoreCounter.instance.returnLevelMultiplier(ScoreCounter.instance.playerLevel.level) - 1) * 100));
		simplifiedScoreView.GetChild(2).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.getCurrentScore().ToString();
		simplifiedScoreView.gameObject.SetActive(true);
	}

	public void scoreInfoClicked(){
		simplifiedScoreView.gameObject.SetActive(false);
		StartCoroutine(showDetailedScore(false));
	}

	/// <summary>
	/// Fills the breakdown rows in order: 0 time, 1 KOs, 2 koins, 3 boss bonus, 4 subtotal, 5 level
	/// bonus. It then grows the darkened background and, when takingResultPic is true, captures the
	/// results picture.
	/// </summary>
	private IEnumerator showDetailedScore(bool takingResultPic){

		Transform resultsRect = detailedScoreView.GetChild(1);

		if(takingResultPic){
			// Automatic play is turned off while the picture is taken; it is set back to true
			// after the capture at the end.
			detailedScoreView.GetComponent<Animation>().playAutomatically = false;
		}

		// The time row appears only on levels without boss bonus values.
		if(ScoreCounter.instance.bossLevelBonusValues == null){
			resultsRect.GetChild(0).GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_sec), Mathf.FloorToInt(ScoreCounter.instance.clockedTime));
			resultsRect.GetChild(0).GetChild(2).GetComponent<LocalizationUIElement>().text = Mathf.FloorToInt(ScoreCounter.instance.getCurrentScoreFromTimeOnly()).ToString();
			resultsRect.GetChild(0).gameObject.SetActive(true);
		}else{
			resultsRect.GetChild(0).gameObject.SetActive(false);
		}

		resultsRect.GetChild(1).GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format("{0} " + Loc.getString(Loc.ID.ui_text_kos), ScoreCounter.instance.enemyKOs);
		resultsRect.GetChild(1).GetChild(2).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.getCurrentScoreFromKOsOnly().ToString();

		resultsRect.GetChild(2).GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format("{0} " + Loc.getString(Loc.ID.ui_text_koins), ScoreCounter.instance.coinsCollected);
		resultsRect.GetChild(2).GetChild(2).GetComponent<LocalizationUIElement>().text = ScoreCounter.instance.getCurrentScoreFromKoinsOnly().ToString();

		int bossBonus = 0;
		float bonusAmount = 0;

		if(ScoreCounter.instance.bossLevelBonusValues == null){
			resultsRect.GetChild(3).gameObject.SetActive(false);
			// The level bonus row shows whatever remains of the total after the time, KO and koin
			// parts are taken out.
			bonusAmount = ScoreCounter.instance.getCurrentScore() - (int)(ScoreCounter.instance.getCurrentScoreFromTimeOnly() + ScoreCounter.instance.getCurrentScoreFromKOsOnly() + ScoreCounter.instance.getCurrentScoreFromKoinsOnly() + bossBonus);
		}else{
			if(ScoreCounter.instance.bossDefeated){
				resultsRect.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/UI_BossDefeated");
				bossBonus = (int)ScoreCounter.instance.bossLevelBonusValues.maxScoreValue;
			}
			resultsRect.GetChild(3).GetChild(1).GetComponent<LocalizationUIElement>().text = Loc.getString(Loc.ID.ui_text_boss_bonus);
			resultsRect.GetChild(3).GetChild(2).GetComponent<LocalizationUIElement>().text = bossBonus.ToString();
			// On boss levels, time is left out and the boss bonus is subtracted instead. The boss
			// bonus stays 0 unless the boss was defeated.
			bonusAmount = ScoreCounter.instance.getCurrentScore() - (ScoreCounter.instance.getCurrentScoreFromKOsOnly() + ScoreCounter.instance.getCurrentScoreFromKoinsOnly() + bossBonus);
			resultsRect.GetChild(3).gameObject.SetActive(true);
		}

		float timeAmount = 0;
		if(ScoreCounter.instance.bossLevelBonusValues == null){
			timeAmount = (int)(ScoreCounter.instance.getCurrentScoreFromTimeOnly() + ScoreCounter.instance.getCurrentScoreFromKOsOnly() + ScoreCounter.instance.getCurrentScoreFromKoinsOnly() + bossBonus);
		}else{
			timeAmount = ScoreCounter.instance.getCurrentScoreFromKOsOnly() + ScoreCounter.instance.getCurrentScoreFromKoinsOnly() + bossBonus;
		}
		// The subtotal row uses the same parts that were subtracted to get the bonus, so subtotal
		// plus bonus equals the final score, give or take int truncation.
		resultsRect.GetChild(4).GetChild(2).GetComponent<LocalizationUIElement>().text = ((int)timeAmount).ToString();

		resultsRect.GetChild(5).GetChild(1).GetComponent<LocalizationUIElement>().text = string.Format(Loc.getString(Loc.ID.ui_text_bonus), (int)((ScoreCounter.instance.returnLevelMultiplier(ScoreCounter.instance.playerLevel.level) - 1) * 100));
		resultsRect.GetChild(5).GetChild(2).GetComponent<LocalizationUIElement>().text = ((int)bonusAmount).ToString();

		finalScoreText.text = ScoreCounter.instance.getCurrentScore().ToString();

		RectTransform parenObject = scoreDarkenBG.parent.GetComponent<RectTransform>();
		// With stretched anchors, the rect height equals the parent height plus sizeDelta.y. The
		// loop below raises sizeDelta.y by 6 each frame until the background reaches the parent's
		// height.
		scoreDarkenBG.anchorMin = new Vector2(0, 0);
		scoreDarkenBG.anchorMax = new Vector2(1, 1);

		// The animation is skipped when taking a picture, so the capture doesn't wait on it.
		while(!takingResultPic && scoreDarkenBG.rect.height < parenObject.rect.height){
			scoreDarkenBG.sizeDelta = new Vector2(scoreDarkenBG.sizeDelta.x, scoreDarkenBG.sizeDelta.y + 6);
			yield return null;
		}
		scoreDarkenBG.sizeDelta = new Vector2(scoreDarkenBG.sizeDelta.x, parenObject.sizeDelta.y);
		detailedScoreView.gameObject.SetActive(true);

		// Waits two frames so the newly activated detailed view is laid out before the cameras
		// render it.
		if(takingResultPic){
			int frames = 0;
			while(frames < 2){
				frames++;
				yield return null;
			}
			renderResultPic();
			showResultsPicture();
			detailedScoreView.GetComponent<Animation>().playAutomatically = true;
		}
	}


	/// <summary>
	/// Dims the TV button and bubble to half alpha, stops their animations and disables the click,
	/// so the ad can't be requested twice.
	/// </summary>
	public void watchAdToDoubleEarnedKoins(){
		updateKoinText = false;
		TVButton.GetComponent<Animation>().Stop();
		TVButton.GetComponent<Image>().color = new Color32(255, 255, 255, 128);
		Bubble.GetComponent<Animation>().Stop();
		Bubble.GetComponent<Image>().color = new Color32(255, 255, 255, 128);
		TVButton.GetComponent<MouseDownMethodCall>().enabled = false;

		ProgressPanelsV2.instance.watchAd("Game_Over");
	}

	/// <summary>
	/// Adds the ad reward only when it exceeds the current score, then saves the new coin total and
	/// refreshes the header. The ad UI is hidden in either case. The multiplier argument is not
	/// read.
	/// </summary>
	public void multiplyEarnedKoins(int multiplier){
		if( koinsFromAd > ScoreCounter.instance.getCurrentScore()){
			ScoreCounter.instance.playerCoins += koinsFromAd;
			Settings.setSettingUser(DatabaseEscape.KeyValueUser.koins, ScoreCounter.instance.playerCoins.ToString());
			Settings.saveSettingsUserAsync();

			ProgressPanelsV2.instance.updateCoinValue();
			playUpdateKoinsAnim();
		}

		GloFu.SetAdsAvailabeUI(Gval.ADSUITYPE.GAMEOVERPANELAD, false, new Transform[]{Bubble, TVButton.transform}, 0);
	}


	void playUpdateKoinsAnim(){
		// The header's second child holds the coin animation, which plays only if it exists.
		Animation anim = ProgressPanelsV2.instance.MainHeaderIndicator.GetChild(1).GetComponent<Animation>();
		if(anim != null){
			anim.Play();
		}
	}

	void OnDisable(){
		if(!updateKoinText){
			ProgressPanelsV2.instance.updateCoinValue();
		}
	}

	void OnEnable(){
		updateKoinText = true;
	}


	public void takeResultsPicture(){
		simplifiedScoreView.gameObject.SetActive(false);
		StartCoroutine(showDetailedScore(true));
	}

	/// <summary>
	/// Plays the shutter sound and renders the background camera and then the menu camera into one
	/// texture, so the menu UI is drawn over the background.
	/// </summary>
	void renderResultPic(){
		GloFu.playAudioInSpot(MainMenu.instance.audioListener.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_polaroidclick), 1);

		// The texture is created only once, sized to the background camera's pixel size at that
		// moment, and is reused on later captures.
		if(ProgressPanelsV2.instance.renderTextureResults == null){
			ProgressPanelsV2.instance.renderTextureResults = new RenderTexture(MainMenu.instance.backgroundCam.pixelWidth, MainMenu.instance.backgroundCam.pixelHeight, 24, RenderTextureFormat.Default);
			ProgressPanelsV2.instance.renderTextureResults.Create();
		}

		ProgressPanelsV2.instance.renderTextureResults.DiscardContents();

		MainMenu.instance.backgroundCam.GetComponent<Camera>().targetTexture = ProgressPanelsV2.instance.renderTextureResults;
		MainMenu.instance.backgroundCam.GetComponent<Camera>().Render();
		// Each camera's target is cleared after it renders, so the camera draws to the screen
		// again.
		MainMenu.instance.backgroundCam.GetComponent<Camera>().targetTexture = null;

		MainMenu.instance.cameraMainMenu.GetComponent<Camera>().targetTexture = ProgressPanelsV2.instance.renderTextureResults;
		MainMenu.instance.cameraMainMenu.GetComponent<Camera>().Render();
		MainMenu.instance.cameraMainMenu.GetComponent<Camera>().targetTexture = null;
	}

	void showResultsPicture(){
		resultPic.texture = ProgressPanelsV2.instance.renderTextureResults;
		resultPic.gameObject.SetActive(true);
		facebookShareRect.gameObject.SetActive(true);
		// When no account is logged in, the share button (child 5) gets a grayscale copy of the
		// material, and its click is disabled.
		if(!Settings.instance.currentAccount.logged_in){
			// The material copy is made once and kept in resultShareMat for later pictures.
			if(resultShareMat == null){
				resultShareMat = new Material(ProgressPanelsV2.instance.grayscaleMaterial);
			}
			Material mat = resultShareMat;
			// The stencil values are set to 0 on the copy before it is assigned to the button
			// image.
			mat.SetInt("_StencilComp", 0);
			mat.SetInt("_StencilWriteMask", 0);
			mat.SetFloat("_grayscale", 1f);
			facebookShareRect.GetChild(5).GetComponent<Image>().material = mat;
			facebookShareRect.GetChild(5).GetComponent<MouseDownMethodCall>().enabled = false;
		}
	}

	/// <summary>
	/// Shares only when logged in, then hides the picture and discards the texture contents. When
	/// not logged in, nothing changes.
	/// </summary>
	public void shareResultToFacebook(){
		if(Settings.instance.currentAccount.logged_in){
			SocialMediaManager.instance.facebook.shareScore(shareInputField.text);
			resultPic.gameObject.SetActive(false);
			facebookShareRect.gameObject.SetActive(false);
			ProgressPanelsV2.instance.renderTextureResults.DiscardContents();
		}
	}

	/// <summary>
	/// Does the same cleanup as a successful share, without posting anything.
	/// </summary>
	public void cancelFacebookShare(){
		resultPic.gameObject.SetActive(false);
		facebookShareRect.gameObject.SetActive(false);
		ProgressPanelsV2.instance.renderTextureResults.DiscardContents();
	}
}
