using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Init : MonoBehaviour {
	private AsyncOperation loadScene = null;
	public Slider slider;
	private int frames = 0;
	public Transform text;
	public Loc.ID[] initStrings;
	public Transform backGroundImage;
	public Transform logo;
	Transform sliderFill;


	public enum LoadProgress
	{
		Start,
		SceneLoadDone,
		SceneActivated,
		DatabaseLoaded,	
		PerfTestDone,
		Cartoon,
		AccountCreated,
		GoogleLinked,
		Done
	}
	[System.NonSerialized]
	public Init.LoadProgress currentProgress = LoadProgress.Start;

	[System.NonSerialized]
	public float sliderValue = 0;

	public static Init instance{get;set;}

	void loadTranslations(){
		PerfCounter l = new PerfCounter ();
		TextAsset file = Resources.Load<TextAsset>("XFiles/translations");
		l.reset ();
		Loc.instantiate (file.text);
		int tID = Loc.instance.getLangId ("English");
		tID = 1;
		Loc.instance.loadLang (tID);
	}

	void Awake(){
		instance = this;
		DontDestroyOnLoad (slider.transform.parent.gameObject);
		DontDestroyOnLoad (this.gameObject);
		tryCreateReporter ();

		if (slider != null && slider.transform.childCount > 1) {
			Transform tFillBG = slider.transform.GetChild (1);
			if (tFillBG.childCount > 0) {
				sliderFill = tFillBG.GetChild (0);
			}
		}
	}

	void Start (){
		loadTranslations ();
		StartCoroutine (initLoad ());
	}

	void Update(){
		if (slider != null) {
			slider.value = getSliderValue ();
			Image sliderFillImage = sliderFill.GetComponent<Image> ();
			if (sliderFillImage != null) {
				float bright =.3f + Mathf.PingPong (Time.time * 5, 7f) / 10f;
				sliderFillImage.color = new Color (bright, bright, bright, 1);
			}
		
		}
	}

	public static void tryCreateReporter(){
	}

	IEnumerator initLoad(){
		Destroy (this.GetComponent<AudioListener> ());
		transform.tag = "Untagged";
		if (ApplicationReloader.instance == null) {
			yield return new WaitForSeconds (1f);
		}

		slider.gameObject.SetActive(true);
		backGroundImage.gameObject.SetActive (true);
		logo.gameObject.SetActive(false);
		yield return new WaitForEndOfFrame ();

		loadScene = SceneManager.LoadSceneAsync("init");
		loadScene.allowSceneActivation = true;
		while (!loadScene.isDone) {
			yield return null;
		}

		loadDone (LoadProgress.SceneLoadDone);
		loadScene = null;
		loadDone (LoadProgress.SceneActivated);
		while (MainMenu.instance == null) {
			yield return null;
		}
		yield return null;

		MainMenu.instance.StartCoroutine (MainMenu.instance.Startup_LoadDatabase (false));

		while (currentProgress < LoadProgress.DatabaseLoaded) {
			yield return null;
		}

	
		ProgressPanelsV2.instance.updateDiamondValue ();
		ProgressPanelsV2.instance.updateCoinValue ();
		ProgressPanelsV2.instance.updateEnergyValue ();

		yield return null;

		bool newAccountCreated = false;

		yield return null;
		loadDone (LoadProgress.PerfTestDone);

		if (ScoreCounter.instance.numPlays == 0) {
			Settings.setSettingDevice (DatabaseEscape.KeyValueDevice.quality, DataUtils.intToString (1));
			Settings.setSettingDevice (DatabaseEscape.KeyValueDevice.antialiasing, "0");
			MainMenu.instance.loadQualitySettings ();
		}

		if (currentProgress == LoadProgress.PerfTestDone) {
			if (Settings.instance.features.network) {
				yield return MainMenu.instance.StartCoroutine (MainMenu.instance.Startup_CheckLoadBalancer(true));
			}
			if (Network.LoadBalancerConnection.receivedSomething==false) {
				//could not connect to load balancer. Just start scene.
				showCartoonIfNotWatched ();
			} else if (gotGatewayWithRightVersion () == true) {
				showCartoonIfNotWatched ();
				MainMenu.instance.StartCoroutine(MainMenu.instance.Startup_CreateAccount ());
				if(Settings.instance.currentUserID == 0 || Settings.instance.currentUserID == 1){
					float timeoutConnected = 4.2f;
					while (timeoutConnected > 0) {
						timeoutConnected -= Time.deltaTime;
						yield return null;
						if(Network.NetworkClient.instance.connected == true){
							break;
						}
					}
					if (Network.NetworkClient.instance.connected) {
						float timeoutAccountCreated = 5;
						while (currentProgress < LoadProgress.AccountCreated && timeoutAccountCreated > 0) {
							if(PacketHandlerEscape.instance.solver == null){
								timeoutAccountCreated -= Time.deltaTime;
							}
							yield return null;
						}
						if(Settings.instance.currentUserID != 0 && Settings.instance.currentUserID != 1)
							newAccountCreated = true;
					}
				}else{
					loadDone (LoadProgress.AccountCreated);
				}
			} else {
				//software update needed.
				loadDone (LoadProgress.AccountCreated);
				if(slider != null){
					Destroy (instance.GetComponent<Init> ().slider.transform.parent.gameObject);
					slider = null;
				}
				GetComponent<Camera>().enabled = false;
				ProgressPanelsV2.instance.showPopup (PopupPanel.POPUPTYPE.SOFTWARE_UPDATE, Loc.getString(Loc.ID.ui_text_updateavailable), true);
			}
		}

		yield return null;

		if (newAccountCreated==true && currentProgress == LoadProgress.AccountCreated && Settings.instance.features.autoLinkGooglePlay) {
			MainMenu.instance.StartCoroutine (MainMenu.instance.Startup_LinkGoogle());
			loadDone (LoadProgress.GoogleLinked);
		}

		yield return null;


#if UNITY_ANDROID
		if (SocialMediaManager.instance.gplay.authenticationCoroutineRunning == false && SocialMediaManager.instance.gplay.alreadyRegistered () && !SocialMediaManager.instance.gplay.loggedIn ()) {
			SocialMediaManager.instance.gplay.startAuthenticate ();
			float timeout = 20;
			while (SocialMediaManager.instance.gplay.authenticationCoroutineRunning && timeout > 0) {
				timeout -= Time.deltaTime;
				yield return null;
			}
			if(timeout <= 0){
				ProgressPanelsV2.instance.showLoadingView (false);
			}
			loadDone (LoadProgress.Done);
			yield return null;
		} else {
			loadDone (LoadProgress.Done);
		}
#elif UNITY_IOS
		if(SocialMediaManager.instance.gameCenter.checkGameCenterFeatures ()){
			loadDone (LoadProgress.Done);
		}
#endif
		if(slider != null){
			Destroy (instance.GetComponent<Init> ().slider.transform.parent.gameObject);
			slider = null;
		}

		Destroy (instance.gameObject);
		instance = null;
	}

	float getSliderValue(){
		if (loadScene != null) {
			return loadScene.progress * .3f;
		} else {
			return sliderValue;
		}
	}

	public void setText(string s){
		text.GetComponent<Text> ().text = s;
	}

	public void loadDone(LoadProgress progress){
		currentProgress = progress;

		switch (progress) {
		case LoadProgress.Start:
			break;
		case LoadProgress.SceneLoadDone:
			sliderValue += .3f;
			break;
		case LoadProgress.SceneActivated:
			sliderValue += .2f;
			break;
		case LoadProgress.DatabaseLoaded:
			sliderValue += .2f;
			break;
		case LoadProgress.AccountCreated:
			sliderValue += .1f;
			break;
		case LoadProgress.GoogleLinked:
			sliderValue += .1f;
			break;
		case LoadProgress.PerfTestDone:
			sliderValue += .1f;
			break;
		case LoadProgress.Done:
			sliderValue = 1f;
			break;
		case LoadProgress.Cartoon:
			break;
		}
	}

	public static bool gotGatewayWithRightVersion(){
		int count = 0;
		if (DatabaseEscape.instance.listGateways != null) {
			count = DatabaseEscape.instance.listGateways.Count;
		}
		for (int i = 0; i < count; i++) {
			PacketHandlerEscape.GatewayServerInfo gs = DatabaseEscape.instance.listGateways [i];
			if(gs.version == 14){
				return true;
			}
		}
		return false;
	}

	void showCartoonIfNotWatched(){
		if (Settings.getSettingUser (DatabaseEscape.KeyValueUser.cartoonWatched) != "1") {
			Settings.setSettingUser (DatabaseEscape.KeyValueUser.cartoonWatched, "1");
			Settings.saveSettingsUserAsync ();
			MainMenu.instance.showCartoon (1);
			if(slider != null){
				Transform t = instance.GetComponent<Init> ().slider.transform.parent;
				Destroy (t.gameObject);
				slider = null;
			}
			GetComponent<Camera>().enabled = false;
		}
	}
}
