/*
 * Runs the menu's startup and then stays alive across scene loads as a singleton. Startup waits
 * for the local database, fills in default device and user key values, picks an account, and loads
 * translations, scores, map paths and gateways before reporting to Init. Other coroutines pick
 * quality settings, either forced in the editor or from a timed frame-rate test. They also resolve
 * the server's DNS name, query a load balancer, ping gateways and choose one to connect to. Level
 * loading holds scene activation back while a character-select animation plays; a full-screen
 * darken fade swaps shaders on excluded objects and restores them when the fade ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net;

// ~MainMenu
public class MainMenu : MonoBehaviour
{

	// struct for a object that should be excluded from darkening
	struct DarkenObjectInfo
	{
		// data
		public Transform target;
		/// <summary>
		/// Material whose shader fillObjectInfo replaced; clearAllDarken puts shaderBefore back on
		/// it.
		/// </summary>
		public Material matBefore;
		/// <summary>
		/// The shader this material had after fillObjectInfo chose or copied it, and before the
		/// exclude shader was applied.
		/// </summary>
		public Shader shaderBefore;
	}
	
	/// <summary>
	/// DarkeningIn and DarkeningOut are animated every frame from Update through
	/// checkAnimateDarken; Darkened and NotDarkened are resting states.
	/// </summary>
	public enum DarkeningStatus
	{
		Darkened, NotDarkened, DarkeningIn, DarkeningOut
	}
	
	/// <summary>
	/// checkStartAnim moves through these states in declaration order. StartLevelLoading keeps
	/// scene activation back while the state is BlockingScreen or Animating_Move.
	/// </summary>
	public enum StartAnimState
	{
		BlockingScreen,
		Animating_Move,
		WaitingLoadToFinish,
		FadingOutChar,
		Animating_Zoom,
		Done
	}
	
	// global references
	public TutorialEventAsset levelTutorialAsset = null;
	/// <summary>
	/// Set only by the first MainMenu to run Awake; later instances do not overwrite it.
	/// </summary>
	public static MainMenu instance;				// screen globals
	public Transform        cameraMainMenu;
	public GameObject 	    hide;
	public Transform        audioListener;
	public RectTransform    menuCanvas;
	public Transform        characterholder;
	public Transform        helperholder;
	public ParticleSystem 	sleepingeffectpartsys;
    public Camera           backgroundCam;
	/// <summary>
	/// Non-null while coroutine_cartoon is running, and showCartoon refuses to start a second
	/// cartoon until it is cleared.
	/// </summary>
	[System.NonSerialized]
    public CartoonPage      cartoonInstance = null;
    public mapPathController mapPathController;
	public GUIStyle         testBuildTextStyle;	
	public Shader           screenDarkenExcludeVertexLit;
	public Shader           screendarkenExcludeUI;
	/// <summary>
	/// Full-screen overlay whose material color alpha is lerped by checkAnimateDarken; Awake gives
	/// it a private material copy.
	/// </summary>
	public UnityEngine.UI.RawImage imageDarken;
	public Transform        characterDisplayCamera;
	/// <summary>
	/// Template material copied onto the selected character and its accessories for the level start
	/// fly-and-fade animation.
	/// </summary>
	public Material         matCharacterHole;
	
	// status vars
	Database.Job jobAchievements;
	/// <summary>
	/// Filled by addToDarkenExcludeList; emptied by clearAllDarken once darkening reaches
	/// NotDarkened, after each entry's shader is restored.
	/// </summary>
	private List<DarkenObjectInfo> listDarkenExcluded = new List<DarkenObjectInfo>(10);
	/// <summary>
	/// The darken material's own color read in Awake; colorStart is the same color with alpha 0, so
	/// the fade changes only alpha.
	/// </summary>
	private Color colorFullDarken;
	private Color colorStart;
	/// <summary>
	/// Reset to 0 by setDarkenEnabled and advanced with scaled frame time in checkAnimateDarken.
	/// </summary>
	private float smoothDarkenElapsed = 0f;
	private float smoothDarkenDuration = 0;
	[System.NonSerialized]
    public DarkeningStatus darkening;
	[System.NonSerialized]
	public Vector3[]        boostButtonPositions = new Vector3[] {new Vector3(0, 0, 0), new Vector3(0.8744155f, 0.1819655f, 1.5f), new Vector3(0.13689f, 0.1819655f, 1.5f)};
	[System.NonSerialized]
    private float           levelLoadSpeedup = 1;	
	[System.NonSerialized]
	private Shader          defaultFontShader = null;
	
	// createLevel animation vars
    [System.NonSerialized]
	public  StartAnimState  currStartAnimState;
	/// <summary>
	/// Frame number of the last checkStartAnim step, so calls from several places in the same frame
	/// advance the animation only once.
	/// </summary>
	private int             lastFrameChecked = 0;
	/// <summary>
	/// Renderer of the blocker quad under characterDisplayCamera, faded in during BlockingScreen
	/// and disabled when loading ends.
	/// </summary>
	private Renderer        screenBlockRend;
	/// <summary>
	/// World point that puts the character's center at the middle of the display camera's view, at
	/// the character's current depth.
	/// </summary>
	private Vector3         posFlyTo;
	/// <summary>
	/// The selected character, kept alive through DontDestroyOnLoad during the load and destroyed
	/// when the animation finishes.
	/// </summary>
	private MainCharacterController charInst;
	/// <summary>
	/// The character's material plus the accessory copies; during FadingOutChar every one of them
	/// gets the same color each frame.
	/// </summary>
	private List<Material>	listAnimatedMaterials;
	
	// localization elements to switch to text mesh pro
	public List<LocalizationUIElement> listToBeChangedTMPRO;
	/// <summary>
	/// Elements waiting for conversion. Update converts these first and then moves
	/// listToBeChangedTMPRO into this list, so a newly queued element is converted on the following
	/// Update.
	/// </summary>
	private List<LocalizationUIElement> listToChangeUIElem;
	
	// current level load operation
	public AsyncOperation load;
	/// <summary>
	/// Set once the database startup has selected the current user, before scores, map paths and
	/// gateways are loaded.
	/// </summary>
	public bool userDataLoaded;
	
	// use this for initializate
	public void Awake()
	{
		// Only the first instance becomes the singleton and survives scene loads.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);	
		}
		
		// instantiate new mat
		Material darkenMat = new Material(imageDarken.material);
		darkenMat.name = darkenMat.name + " forced Instance";
		imageDarken.material = darkenMat;
		
		// The authored color is the fully darkened target, and the alpha-0 copy is the starting
		// point of the fade.
		colorFullDarken = imageDarken.material.color;
		colorStart = colorFullDarken;
		colorStart.a = 0;
		
		// Used by fillObjectInfo to build materials for LocalizationUIElement targets.
		defaultFontShader = Shader.Find("UI/Default Font");
	}
	
	// Use this for initialization
	public void Start ()
	{
		// Initial canvas size; Update refreshes it in the menu scene whenever the canvas rect
		// changes.
		canvasSize = new Vector3(menuCanvas.rect.width, menuCanvas.rect.height, 1);
		
		// Outside the menu scene the UI root is hidden from the start.
		if (!GloFu.isMenuScene)
			hide.SetActive(false);
		
		// With no Init object present, the menu runs its own reduced startup instead.
		if (Init.instance == null)
		{
			// Loads translations and the reporter itself, then starts the database and performance
			// coroutines with editorHack set.
			editorHackStart();
		}	
				
		// Created here rather than at declaration, so lists assigned in the inspector are
		// replaced; Update reads listToChangeUIElem only after Start.
		listToBeChangedTMPRO = new List<LocalizationUIElement>(20);
		listToChangeUIElem = new List<LocalizationUIElement>(20);
	}
	
	void editorHackStart()
	{		
		// Loc needs the translation text before any localized UI is used, so it is instantiated
		// before the coroutines start.
		TextAsset trans = Resources.Load<TextAsset>("XFiles/translations");
        Loc.instantiate(trans.text);
		Init.tryCreateReporter();
		
		// The two coroutines run side by side; in the editor the perf coroutine forces High
		// quality instead of measuring.
		StartCoroutine(Startup_LoadDatabase(true));        
		StartCoroutine (Startup_AutomaticPerfTest(true));
	}
	/// <summary>
	/// Local score job for the last level of each theme, overwritten per theme, so it ends up
	/// holding the final theme's last level job.
	/// </summary>
	public Database.Job lastInitJobDoneFollowUp = null;
	
	/// <summary>
	/// The order of steps matters: device defaults are ensured before settings load, the account is
	/// picked before user defaults are ensured, and the user is selected before user settings are
	/// read. Init is told DatabaseLoaded at the end even when no DatabaseEscape exists.
	/// </summary>
	public IEnumerator Startup_LoadDatabase(bool editorHack)
	{
		if (DatabaseEscape.instance != null)
		{
			// Polls once per frame until the database reports that its own startup has finished.
			while (!DatabaseEscape.instance.startupDone)
				yield return null;
			
			// make sure we have every keyvalue we need in device settings
			makeSureKeyValuesExistDevice();
			
			// load all key values
			// settings are loaded on database startup
			DatabaseEscape.instance.settingsDevice.load();

			// load timezone diff
			if (!Int64.TryParse(Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.timezone), out PacketHandlerEscape.instance.timezoneDiff))
				PacketHandlerEscape.instance.timezoneDiff = 0;

            // make sure an account is selected!
            loadAccount();
			
			// load client configs
			Database.Job jobClientConfigs = DatabaseEscape.instance.LoadClientConfig();
			
			// execute
			DatabaseEscape.instance.execute(jobClientConfigs);
			// Runs after the client config job has executed, because loadTranslations reads the
			// translations config through getConfig.
			loadTranslations();

            // make sure user got all needed key values
            makeSureKeyValuesExistUser(Settings.instance.currentUserID, false);
            
            // Selecting the user after its defaults are ensured means every user key read below
            // already has a value.
            DatabaseEscape.instance.selectUser(Settings.instance.currentUserID);

			// load user
			userDataLoaded = true;
			
			// update volume
			if (AudioLoading.instance != null)
				AudioLoading.instance.updateMusicAndEffectVolume();
			
			// start music if needed
			if (Settings.getSettingUser(DatabaseEscape.KeyValueUser.cartoonWatched) == "1")
			{
				// The volume stays 0 when the setting does not parse. Because 0 passes the >= 0
				// test, music starts whenever the cartoon is marked watched, unless the stored
				// volume is negative.
				float musicVol = 0;
				string sMusicVol = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.musicVol);
				Single.TryParse(sMusicVol, out musicVol);
				
				if (musicVol >= 0 && AudioLoading.instance != null)
					AudioLoading.instance.changeMusicState(true);
			}
			
			// Reads the boost positions that makeSureKeyValuesExistDevice stored in device
			// settings.
			loadBoostButtonPositions();
			
			// load scores
			for (int i = 0; i < ResLoad.instance.themeInfos.Length; i++)
			{
				// Every level of every theme queues one local score load and one online score
				// load, both asynchronous.
				ThemeInfo theme = ResLoad.instance.themeInfos[i];
				for (int l = 0; l < theme.levels.Length; l++)
				{
					// This local score job is kept so the last level of each theme can be
					// remembered in lastInitJobDoneFollowUp.
					Database.Job jobLoadScore = DatabaseEscape.instance.loadLocalScores(theme.theme, theme.levels[l].levelID);
					DatabaseEscape.instance.executeAsync(jobLoadScore);
					DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.loadOnlineScores(theme.theme, theme.levels[l].levelID));
						
					// search for last level database operation
					if (l == (theme.levels.Length - 1))
						lastInitJobDoneFollowUp = jobLoadScore;
				}
			}
            // Saves user settings asynchronously, including any defaults written for a new user.
            Settings.saveSettingsUserAsync();
			
			// load map path positions
			int levelLastUnlocked = getlastUnlockedLevel(ThemeInfo.THEME.FOREST);
			// getlastUnlockedLevel returns 0 when no level of the theme is unlocked, and then no
			// path is drawn.
			if (levelLastUnlocked > 0)
				mapPathController.drawMapPath(ThemeInfo.THEME.FOREST, levelLastUnlocked, true);
			
			levelLastUnlocked = getlastUnlockedLevel(ThemeInfo.THEME.WILDWEST);
			if (levelLastUnlocked > 0)
				mapPathController.drawMapPath(ThemeInfo.THEME.WILDWEST, levelLastUnlocked, true);
			
			levelLastUnlocked = getlastUnlockedLevel(ThemeInfo.THEME.ARCTIC);
			if (levelLastUnlocked > 0)
				mapPathController.drawMapPath(ThemeInfo.THEME.ARCTIC, levelLastUnlocked, true);
			
			levelLastUnlocked = getlastUnlockedLevel(ThemeInfo.THEME.ORIENTAL);
			if (levelLastUnlocked > 0)
				mapPathController.drawMapPath(ThemeInfo.THEME.ORIENTAL, levelLastUnlocked, true);
			

			// load gateways
			Database.Job job = DatabaseEscape.instance.LoadGateways();
			// Gateways must be in listGateways before Startup_CheckLoadBalancer snapshots the
			// list.
			DatabaseEscape.instance.execute(job);		


            // wait for all jobs done (timeout 10 s)
            float safety = 10;
            // Waits for outstanding database jobs for at most about 10 seconds of frame time, then
            // goes on whether or not they finished.
            while (!DatabaseEscape.instance.allJobsDone && safety > 0)
            {
                yield return null;
                safety -= Time.deltaTime;
            }
            // Notifies listeners that database loading is complete, after the wait finishes or
            // times out.
            DatabaseDoneSender.databaseLoaded();
		}


		// Reported even when no DatabaseEscape instance exists, so Init's progress can still
		// advance.
		if (Init.instance != null)
			Init.instance.loadDone(Init.LoadProgress.DatabaseLoaded);
	}
	
	/// <summary>
	/// In the editor, an Automatic quality setting is replaced by High with 8x antialiasing and
	/// applied, and the coroutine ends without calling Init.loadDone. Elsewhere, Automatic runs the
	/// timed test and any other value is applied directly.
	/// </summary>
	public IEnumerator Startup_AutomaticPerfTest(bool editorHack)
	{
		// is perf test needed
		Gval.Quality quality = Gval.Quality.Automatic;
		// Reads the stored quality from device settings; an unparsable value falls back to 0
		// before the cast to Gval.Quality.
		String sQuality = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.quality);
		int iQuality = 0;
		
		if (!Int32.TryParse(sQuality, out iQuality))
			iQuality = 0;

		quality = (Gval.Quality)iQuality;
		
		// hack: force performance settings in editor
		if (editorHack)
		{
			if (quality == Gval.Quality.Automatic)
			{
				// The forced values are written to device settings, so loadQualitySettings below
				// applies them as it would applies any stored choice.
				Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.quality, DataUtils.intToString((int)Gval.Quality.High));
				Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing, "8");
			}
		
			// load quality settings
            loadQualitySettings();
			
			// Editor builds stop here and never reach the PerfTestDone report at the end.
			yield break;
		}
		
		// Waits for the whole measurement to finish; autodetectPerformanceSettings stores and
		// applies the chosen level itself.
		if (quality == Gval.Quality.Automatic)
			yield return StartCoroutine(autodetectPerformanceSettings());
		else 
			loadQualitySettings();
		
		// Reported after either the measured or the stored settings are in place.
		if (Init.instance != null)
			Init.instance.loadDone(Init.LoadProgress.PerfTestDone);
	}
	
	/// <summary>
	/// Counts as resolved once hostDNS no longer ends with the domain suffix checked here;
	/// Startup_ResolveDNS replaces it with an address string.
	/// </summary>
	public bool isDNSResolved()
	{
		return !Network.NetworkClient.instance.hostDNS.EndsWith("gameserver.example");
	}
	
	/// <summary>
	/// Flow: a development host may be swapped in, DNS is resolved if needed, and the resolved host
	/// is put first among the gateways. The list is snapshotted and a load-balancer request is sent
	/// to each gateway about once a second until an answer arrives. If anything was received and a
	/// gateway has the right version, the gateways are pinged, sorted, saved and one is picked.
	/// </summary>
	public IEnumerator Startup_CheckLoadBalancer(bool initLoad)
	{
		// May swap in the development host before the DNS check below runs.
		checkDevelopmentServerSettings();
		
		// no network reachable at all, so precheck it
		if (initLoad && Application.internetReachability == NetworkReachability.NotReachable)
		{
			// On the first load with no network at all, only the attempt time is stored and the
			// whole check is skipped.
			Network.LoadBalancerConnection.ticksLastTry = GloFu.getTicks();
			yield break; // break startup loop
		}
		
		// Waits for up to two lookups of five seconds each.
		if (!isDNSResolved())
			yield return StartCoroutine(Startup_ResolveDNS());
		
		// it could happen, that dns have no ip translated
		if (!string.IsNullOrEmpty(Network.NetworkClient.instance.hostDNS) && isDNSResolved())
		{
			// add dns gw as first
			bool gotDefault = false;
			// The list is also filled from other threads, so the search and the insert happen
			// under its lock.
			lock (DatabaseEscape.instance.listGateways)
			{
			for (int i = 0; i < DatabaseEscape.instance.listGateways.Count; i++)
			{
				PacketHandlerEscape.GatewayServerInfo gw = DatabaseEscape.instance.listGateways[i];
				// The default counts as present only when both the address and the game port
				// match.
				if (gw.ip == Network.NetworkClient.instance.hostDNS && gw.port == Network.NetworkClient.instance.hostGamePort)
				{
					gotDefault = true;
					break;
				}
			}
			
			// if default not in list, add it
			if (!gotDefault)
			{
				// A missing default is built from the resolved IPv4 and IPv6 hosts and the game
				// port.
				PacketHandlerEscape.GatewayServerInfo gw = new PacketHandlerEscape.GatewayServerInfo(Network.NetworkClient.instance.hostDNS, 
                                                                                                    Network.NetworkClient.instance.hostGamePort, 
                                                                                                    0, 
                                                                                                    0,
                                                                                                    Network.NetworkClient.instance.hostDNS6);
				// Inserted at index 0 so the resolved host is asked first.
				DatabaseEscape.instance.listGateways.Insert(0, gw);
			}
			}
		}
		
		// copy gateways under lock because we receive from different threads
		List<PacketHandlerEscape.GatewayServerInfo> listTemp = new List<PacketHandlerEscape.GatewayServerInfo>(DatabaseEscape.instance.listGateways.Count);
		
		// The snapshot lets the sending loop below yield across frames without holding the lock.
		lock (DatabaseEscape.instance.listGateways)	
		{
			listTemp.AddRange(DatabaseEscape.instance.listGateways);
		}
		
		// check load balancer to select best gateway
		Network.LoadBalancerConnection lbc = gameObject.AddComponent<Network.LoadBalancerConnection>();
			
		// Starting at 1 sends to the first gateway on the first frame; later gateways wait until
		// about one more second has passed. For example, with three gateways the requests go out
		// at roughly 0 s, 1 s and 2 s unless an answer arrives first.
		float elapsed = 1f;
		for (int i = 0; i < listTemp.Count; i++)
		{
			while (elapsed <= 1f)
			{
				if (Network.LoadBalancerConnection.done)
					break;
				
				elapsed += Time.deltaTime;
				if (elapsed >= 1f)
				{
					elapsed = 0f;
					PacketHandlerEscape.GatewayServerInfo currGw = listTemp[i];
					if (!string.IsNullOrEmpty(currGw.ip))
					{
						// check ipv4
						if (Network.NetworkClient.isIPv4Available())
						{
							// The load balancer is contacted on the gateway port plus one,
							// truncated to ushort.
							lbc.beginSend(currGw.ip, (ushort)(currGw.port+1));
						}
					}
					
					if (!string.IsNullOrEmpty(currGw.ipv6))
					{
						// check ipv6
						if (Network.NetworkClient.isIPv6Available())
						{
							// Both address families are tried for the same gateway when both are
							// present and available.
							lbc.beginSend(currGw.ipv6, (ushort)(currGw.port+1));
						}
					}
					
					break;
				}
				
				yield return null;
			}
			
			// Stops sending to further gateways once an answer has arrived.
			if (Network.LoadBalancerConnection.done)
					break;
			yield return null;
		}
			
		// wait until load balancer is done or timeout
		float safety = 10;
		// Gives the answers up to about 10 more seconds after the last request. After that, the
		// ping, sort, save and select steps below run only if something was received and Init
		// finds a gateway with the right version; when initLoad is false the network check is
		// restarted.
		while (!Network.LoadBalancerConnection.done)
		{
			safety -= Time.deltaTime;
			
			if (safety <= 0)
				break;
			
			yield return null;
		}
		
		// switch to best server
		if (Network.LoadBalancerConnection.receivedSomething)
		{						
			// we got a gateway of same version
			if (Init.gotGatewayWithRightVersion())
			{		
				// ping gateways for load balancing
				yield return StartCoroutine(Startup_PingGateways());
				
				// sort gateways
				DatabaseEscape.instance.sortGatewayListBasedOnPing();
				
				// save gateways
				DatabaseEscape.instance.saveGatewaysAsync();
				
				// try gateways to connect to
	            getGatewayWithLeastPing();
				
				// start connect attempt in background
				if (!initLoad)
				   Network.NetworkClient.instance.startCheckingNetwork();
			}
		}
	}
	
	/// <summary>
	/// Makes up to two lookup attempts, each polled every frame for about five seconds. The first
	/// finished lookup that has any address replaces hostDNS and hostDNS6 and ends the coroutine.
	/// If both attempts fail, hostDNS is left unchanged and isDNSResolved stays false.
	/// </summary>
	IEnumerator Startup_ResolveDNS()
	{
		DNSLookup lookupper = new DNSLookup();
		
		int maxTries = 2;
		while (maxTries > 0)
		{
			lookupper.startLookup(Network.NetworkClient.instance.hostDNS);
			
			float timeout = 5;
			while (timeout > 0)
			{
				DNSLookup.Lookup lookup = lookupper.getFinishedLookup();
				if (lookup != null)
				{
					string ip = lookup.getIP();
					string ipv6 = lookup.getIPv6();
					// The network client's translated-IPv4 and prefix/suffix fields are changed
					// only while holding its lockIPv6.
					lock (Network.NetworkClient.instance.lockIPv6)
					{
						// clear
						Network.NetworkClient.instance.possibleTranslatedIPv4 = null;
						
						// check if ipv6 is ipv4 translated
						IPAddress ipv6Addr;
						// On a null or unparsable string TryParse returns false and leaves
						// ipv6Addr null, which the check below handles.
						IPAddress.TryParse(ipv6, out ipv6Addr);
						
						// translated ipv6 in this case
						if (!string.IsNullOrEmpty(ipv6) && ipv6Addr != null && ipv6Addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
						{
							// Stores the raw 16 bytes of the IPv6 address returned by the lookup.
							Network.NetworkClient.instance.possibleTranslatedIPv4 = ipv6Addr.GetAddressBytes();
						}
						
					
						// clear cached network prefix and suffix
						Network.NetworkClient.instance.networkIPv6Prefix = null;
						// The cached prefix and suffix are cleared so they are worked out again
						// for the new address.
						Network.NetworkClient.instance.networkIPv6Suffix = null;
					}
					
					// A finished lookup with neither address does not end the attempt; polling
					// goes on until the attempt's timeout.
					if (!string.IsNullOrEmpty(ip) || !string.IsNullOrEmpty(ipv6))
					{
						// hostDNS can become empty when only an IPv6 address came back, and then
						// Startup_CheckLoadBalancer does not add a default gateway.
						Network.NetworkClient.instance.hostDNS = ip;
						Network.NetworkClient.instance.hostDNS6 = ipv6;
						yield break;
					}
				}
				
				timeout -= Time.deltaTime;
				yield return null;
			}
			
			maxTries--;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Ranking needs at least two gateways. Pings start in batches of up to five every 0.25 s,
	/// finished ones update the gateway list, and the wait lasts at most about five seconds. It
	/// ends early once every ping finished, or once all pings started, at least 0.4 s passed since
	/// the last batch, and the fastest reply is under that time.
	/// </summary>
	public IEnumerator Startup_PingGateways()
	{
		if (DatabaseEscape.instance.listGateways.Count < 2)
			yield break;
		
		int index = 0;
		
		List<Ping> listPings = new List<Ping>(DatabaseEscape.instance.listGateways.Count);
		
		float elapsedTotal = 0;
		// Starting above 0.25 makes the first batch go out on the first frame.
		float elapsed = 5f;
		bool allPingsStarted = false;
		// Fastest finished ping in milliseconds; 5000 means no ping has finished yet.
		int lowest = 5000;
		
		while (elapsedTotal < 5)
		{
			elapsedTotal += Time.deltaTime;
			elapsed += Time.deltaTime;
			
			if (!allPingsStarted && elapsed > 0.25f)
			{
				elapsed = 0f;
				// index is passed by ref, so each batch continues where the previous one stopped.
				startPinging(ref index, listPings);
				
				if (index >= DatabaseEscape.instance.listGateways.Count)
					allPingsStarted = true;
			}
			
			int count = listPings.Count;
			// Walking backwards keeps RemoveAt from skipping the element after the one removed.
			for (int i = count - 1; i >= 0; i--)
			{
				Ping currPing = listPings[i];
				if (currPing.isDone)
				{
					pingFinished(currPing);
					
					if (currPing.time < lowest)
						lowest = currPing.time;
					
					listPings.RemoveAt(i);
				}
			}
			
			// The early-exit limit is the time since the last batch in milliseconds, capped at
			// 400. For example, at 0.3 s it is 300, but the elapsed >= 0.4 test still blocks
			// exiting; from 0.4 s on it is 400, so any reply under 400 ms ends the wait.
			int lowestToCheck = (int)(elapsed * 1000);
			if (lowestToCheck > 400)
				lowestToCheck = 400;
			
			// exit waiting for pings
			if (allPingsStarted && listPings.Count == 0)
				break;
			
			if (lowest < lowestToCheck && elapsed >= 0.4f && allPingsStarted)
				break;
			
			yield return null;
		}	
	}
	
	/// <summary>
	/// Starts pings for up to five gateways from currentIndex onward, using each gateway's IPv4
	/// address. It advances the caller's index past every gateway it started.
	/// </summary>
	private void startPinging(ref int currentIndex, List<Ping> list)
	{
		for (int i = 0; i < 5; i++)
		{
			PacketHandlerEscape.GatewayServerInfo gw = null;
			if (currentIndex >= DatabaseEscape.instance.listGateways.Count)
				break;
			
			gw = DatabaseEscape.instance.listGateways[currentIndex];
			currentIndex++;
			// Only the IPv4 address is pinged; IPv6-only entries still get a Ping with their ip
			// field.
			Ping p = new Ping(gw.ip);
			list.Add(p);
		}
	}
	
	/// <summary>
	/// Every gateway whose address matches the finished ping is updated, so duplicate addresses
	/// share the result.
	/// </summary>
	private void pingFinished(Ping p)
	{
		int count = DatabaseEscape.instance.listGateways.Count;
		for (int i = 0; i < count; i++)
		{
			PacketHandlerEscape.GatewayServerInfo gw = DatabaseEscape.instance.listGateways[i];
			// The cheap length check runs before the string comparison.
			if (gw.ip.Length == p.ip.Length && String.Compare(gw.ip, p.ip) == 0)
			{
				// Takes the first result, or a faster one, plus a random 1 to 99 ms; for example a
				// 30 ms reply is stored as 31 to 129, which mixes equal-ping gateways when they
				// are sorted.
				if (gw.pingMS == 0 || gw.pingMS > p.time)
					gw.pingMS = p.time + UnityEngine.Random.Range(1, 100);
			}
		}
	}
	
	// set hardcoded development server if dns is not resolvable
	void checkDevelopmentServerSettings()
	{
		// A resolved address is kept; the development host is used only while DNS is unresolved.
		if (isDNSResolved())
			return;
		
		if (Settings.instance.features.developmentServer)
			Network.NetworkClient.instance.hostDNS = Settings.instance.features.developmentServerDNS;
	}
	
	/// <summary>
	/// Starting at currentGatewayIndex and wrapping to 0, it checks at most count entries. It skips
	/// gateways already tried or whose version is not 14, and connects to the first usable one. The
	/// game uses the gateway port and the secondary port is the gateway port plus 2. When none
	/// qualifies it resets the index and falls back to the first gateway.
	/// </summary>
	void getGatewayWithLeastPing()
	{
		lock (DatabaseEscape.instance.listGateways)
		{
			int count = DatabaseEscape.instance.listGateways.Count;
			
			PacketHandlerEscape.GatewayServerInfo gw = null;
			
			for (int i = 0; i < count; i++)
			{
				// Only true when the stored index was already beyond the list at entry, because
				// the increment below wraps to 0.
				if (DatabaseEscape.instance.currentGatewayIndex >= count)
					break;
				
				gw = DatabaseEscape.instance.listGateways[DatabaseEscape.instance.currentGatewayIndex];
				
				// Entries skipped here move the index forward and wrap it, so the search continues
				// round the list.
				if (gw.triedConnecting || gw.version != 14)
				{
					DatabaseEscape.instance.currentGatewayIndex++;
					if (DatabaseEscape.instance.currentGatewayIndex >= count)
						DatabaseEscape.instance.currentGatewayIndex = 0;
				}
				else
				{
					Network.NetworkClient.instance.setNewServer(gw.ip, gw.port, gw.ipv6, (ushort)(gw.port+2));
					DatabaseEscape.instance.currentGatewayIndex = i;
					
					// Marking the gateway makes the next call move on to another gateway.
					gw.triedConnecting = true;
					return;
				}
			}
			
			// No untried gateway of version 14 was found, so the search starts again from the top.
			DatabaseEscape.instance.currentGatewayIndex = 0;
			
			// set this to 1st gateway and retry
			if (count > 0)
			{
				gw = DatabaseEscape.instance.listGateways[DatabaseEscape.instance.currentGatewayIndex];
				Network.NetworkClient.instance.setNewServer(gw.ip, gw.port, gw.ipv6, (ushort)(gw.port+2));
			}
		}
	}
	
	/// <summary>
	/// With the network feature on, starts the network check and waits until the current account is
	/// logged in. The 5 s budget counts down only while the packet handler has no solver, and Init
	/// is told AccountCreated only when that budget runs out.
	/// </summary>
	public IEnumerator Startup_CreateAccount()
	{
		if (Settings.instance.features.network)
		{		
			Network.NetworkClient.instance.startCheckingNetwork();
		
			float timeoutAccountCreated = 5;
			while (!Settings.instance.currentAccount.logged_in && timeoutAccountCreated > 0)
			{		
				if (PacketHandlerEscape.instance.solver == null)
					timeoutAccountCreated -= Time.deltaTime;
				yield return null;
			}
			
			if (timeoutAccountCreated <= 0 && Init.instance != null)
				Init.instance.loadDone (Init.LoadProgress.AccountCreated);
		}
	}
	
	
	
	public IEnumerator Startup_LinkGoogle()
	{
			// Yields one frame and does nothing else.
			yield return null;
	}
	
	/// <summary>
	/// The theme enum value minus 1 indexes themeInfos, so a theme whose value is 1 reads index 0.
	/// The result is the highest unlocked level ID of that theme, or 0 if none is unlocked.
	/// </summary>
	public int getlastUnlockedLevel(ThemeInfo.THEME theme)
	{
		int lastLevelUnlocked = 0;
			
		ThemeInfo info = ResLoad.instance.themeInfos[(int)(theme-1)];
		 
		for (int l = 0; l < info.levels.Length; l++)
		{
			int currLevelID = info.levels[l].levelID;
			if (currLevelID > lastLevelUnlocked && ProgressPanelsV2.isLevelUnlocked((int)info.theme, currLevelID))
				lastLevelUnlocked = currLevelID;
		}
		return lastLevelUnlocked;
	}
	
	/// <summary>
	/// True from the start of LoadSceneAsync until load is set back to null after activation.
	/// </summary>
	public bool isLoadingLevel { get { return (load != null); } }
	
	// load and save start and end of areas
	private IEnumerator StartLevelLoading(String level)
	{		
		// Frees unused assets before the next scene's assets are loaded.
		Resources.UnloadUnusedAssets();
		
		if (GlobalController.pressedRestart)
			levelLoadSpeedup = 3;
		else
			levelLoadSpeedup = 1;
		
		// create start animation
	    if (ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.CharacterSelect)
		{						
			// Leaving character select plays the fly-and-fade animation; any other screen skips
			// straight to Done.
			currStartAnimState = StartAnimState.BlockingScreen;
			
			// enable fullscreen quad for character anim display
			screenBlockRend = characterDisplayCamera.GetChild(0).GetComponent<Renderer>();
			screenBlockRend.enabled = true;
			
			// transform character
			charInst = ProgressPanelsV2.instance.getCharDisplayCharacter().GetComponent<MainCharacterController>();
			Renderer charInstRend = charInst.GetComponent<ObjectGlobalInfo>().myModel;
			Texture       oldTex   = charInstRend.material.mainTexture;
			charInstRend.material = new Material(matCharacterHole);
			charInstRend.material.mainTexture = oldTex;
			
			listAnimatedMaterials = new List<Material>(5);
			listAnimatedMaterials.Add(charInstRend.material);
			
			// Accessories get the same material treatment, and their materials are added to
			// listAnimatedMaterials so they fade together.
			AccessoryEquipper accEq = charInst.GetComponent<AccessoryEquipper>();
			if (accEq != null)
			   accEq.setNewMaterialForAllAccessorys(matCharacterHole, listAnimatedMaterials);
						
			// calc where to fly to
			Camera cam = characterDisplayCamera.GetComponent<Camera>();
			Vector3 center = charInst.GetComponent<MainCharacterController>().centerWorld;
			
			// Keeping the current viewport depth means the fly moves the character across the
			// screen without moving it toward or away from the camera.
			Vector3 currViewportPos = cam.WorldToViewportPoint(center);
			posFlyTo = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, currViewportPos.z));
			
			// fix position error
			Vector3 diff = center - charInst.myTransform.position;
			posFlyTo    -= diff;
			
			// unparent so we can animate him independently
			charInst.myTransform.SetParent(null, true);
			
			// Kept alive across the scene change so the animation can finish after the new level
			// activates.
			DontDestroyOnLoad(charInst.gameObject);
			
			// Runs the first animation step at once; the per-frame guard stops the loop below from
			// stepping again in the same frame.
			checkStartAnim();
			
			// deactive colliders so characters won't hurt player while animating
			Collider[] cols = charInst.GetComponentsInChildren<Collider>();
			// Colliders on the character and all its children are disabled for the length of the
			// animation.
			int count = 0;
			if (cols != null)
				count = cols.Length;
			for (int i = 0; i < count; i++)
				cols[i].enabled = false;
		}
		else // standard start animation
		{
			// With no character animation, the UI is restored as soon as loading finishes.
			currStartAnimState = StartAnimState.Done;
		}
		
		
		ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.Game);
		// Game assets load alongside the scene; the wait below also waits for them.
		ResLoad.instance.startLoading_ingameAssets();

		// start loading
		load = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(level);
		// With activation held back, the async progress stops near 0.9, so the loop waits for 0.88
		// and not 1.
		load.allowSceneActivation = false;


        // Waits until the scene is almost loaded, the game assets are done, and the blocker fade
        // and the fly have both finished.
        while (load.progress < 0.88f || ResLoad.instance.stillLoading_ingameAssets() || currStartAnimState == StartAnimState.BlockingScreen || currStartAnimState == StartAnimState.Animating_Move)
        {
            checkStartAnim();
            yield return null;
        }

        // restore gameplay mode
        ObjectGlobalInfo.gameplayId = 2;
		
		// wait until full loaded
		load.allowSceneActivation = true;
		
		// Gives activation at most 60 frames to reach full progress.
		int safety = 60;
		while (load.progress < 1)
		{
			checkStartAnim();
			
			safety--;
			if (safety <= 0)
				break;
			
            yield return null;
        }
		
		// Waits a short fixed time before marking the load as finished.
		yield return GloFu.wait_50ms;

		// Clearing load lets checkStartAnim leave WaitingLoadToFinish and lets Update resume its
		// audio and darken work.
		load = null;
		
		// restore ui controls
		if (currStartAnimState == StartAnimState.Done)
		{
			// On the standard path the UI is hidden and darkening cleared here; on the character
			// path this happens when the fade-out ends.
			hide.SetActive(false);
	        setDarkenEnabled(false);
		}
		
		// wait until animation done
		while (currStartAnimState != StartAnimState.Done)
		{
			// Runs the fade-out and zoom to the end, one step per frame.
			checkStartAnim();
			yield return null;
		}
		
		// destroy blocker
		if (screenBlockRend != null)
		    screenBlockRend.enabled = false;

        // destroy character inst if needed
        if (characterDisplayCamera != null)
            characterDisplayCamera.gameObject.SetActive(false);
			
		// The character survived the scene change through DontDestroyOnLoad, so it is destroyed
		// here.
		if (charInst != null)
		{
		    Destroy(charInst.gameObject);
			charInst = null;
		}
		
		// Drops the material references once the character is gone.
		listAnimatedMaterials = null;
	}
	
	// do_create_level_start
	void checkStartAnim()
	{
		// only once per frame
		if (lastFrameChecked == Time.frameCount)
			return;
		// Later calls in the same frame return at once.
		lastFrameChecked = Time.frameCount;
		
		if (currStartAnimState == StartAnimState.BlockingScreen)
		{
			Material matBlocker = screenBlockRend.material;
			Color blockerColor = matBlocker.color;
			// Alpha rises by 2 per real second times levelLoadSpeedup; from 0, the blocker is
			// opaque after about 0.5 s, or about 0.17 s after a restart.
			blockerColor.a += Time.unscaledDeltaTime * 2 * levelLoadSpeedup;
			if (blockerColor.a >= 1)
			{
				blockerColor.a = 1;
				currStartAnimState = StartAnimState.Animating_Move;
			}
			matBlocker.color = blockerColor;
		}
		else if (currStartAnimState == StartAnimState.Animating_Move)
		{
			// fly character to center
			Vector3 newPos = Vector3.MoveTowards(charInst.myTransform.position, posFlyTo, 3 * Time.unscaledDeltaTime * levelLoadSpeedup);
			charInst.myTransform.position = newPos;
			
			float dist = Vector3.Distance(newPos, posFlyTo);
			// Within 1 cm the move is treated as finished.
			if (dist <= 0.01f)
				currStartAnimState = StartAnimState.WaitingLoadToFinish;
		}
		else if (currStartAnimState == StartAnimState.WaitingLoadToFinish)
		{
			// Waits until StartLevelLoading clears load after activation.
			if (load == null)
				currStartAnimState = StartAnimState.FadingOutChar;
		}
		else if (currStartAnimState == StartAnimState.FadingOutChar)
		{
			// Nothing is faded when the character no longer exists.
			if (charInst == null)
				return;
			
			Renderer charRend = charInst.GetComponent<ObjectGlobalInfo>().myModel;
			Material matChar = charRend.material;
			Color charColor = matChar.color;
			// Alpha drops by 1 per real second times the speedup; reaching 0 also hides the UI
			// root and turns darkening off.
			charColor.a -= Time.unscaledDeltaTime * levelLoadSpeedup;
			if (charColor.a <= 0)
			{
				charColor.a = 0;
				currStartAnimState = StartAnimState.Animating_Zoom;
				hide.SetActive(false);
				setDarkenEnabled(false);
			}
			
			// fade out animated materials
			for (int i = 0, iL = listAnimatedMaterials.Count; i < iL; i++)
			{
				Material currMat = listAnimatedMaterials[i];
				currMat.color = charColor;
			}
		}
		else if (currStartAnimState == StartAnimState.Animating_Zoom)
		{
			// animate camera zoom
			Camera cam = characterDisplayCamera.GetComponent<Camera>();
			
			// Narrows the field of view by 60 degrees per real second times the speedup; a 60
			// degree view reaches the floor of 1 in about one second.
			cam.fieldOfView -= Time.unscaledDeltaTime * 60 * levelLoadSpeedup;
			if ( cam.fieldOfView < 1)
			{
				cam.fieldOfView = 1;
				currStartAnimState = StartAnimState.Done;
			}
		}
	}
	
	// call this to set level to load
	public void LoadLevel(String id)
	{
		// A second request is ignored while a load is running.
		if (load != null)
			return;
		
		StartCoroutine(StartLevelLoading(id));
	}
	
	// update
	void Update()
	{	
		// While a level loads, listener tracking, canvas size checks and darken animation all
		// pause.
		if (load == null)
		{
            if (!GloFu.isMenuScene)
            {
				// Outside the menu, audio is heard from the player's position.
				audioListener.position = Gval.player.position;
			}
			else
			{
				// In the menu, audio is heard from the active camera.
				audioListener.position = GlobalController.activeCamera.position;
				
				// check for changed canvas size
				Vector3 nowSize = new Vector3(menuCanvas.rect.width, menuCanvas.rect.height, 1);
				// Keeps the shared static canvasSize up to date with the menu canvas rect.
				if (nowSize != canvasSize)
					canvasSize = nowSize;
				
				// Only records the current screen size.
				checkScreenSize();
			}
			
			// animate darkening
			if (darkening == DarkeningStatus.DarkeningIn || darkening == DarkeningStatus.DarkeningOut)
			{
				// Resting states need no per-frame update.
				checkAnimateDarken();
			}
		}
		
		// sometimes things happen and we have to keep them updated		
		for (int i = 0; i < listToChangeUIElem.Count; i++)
		{
			// Destroyed elements compare equal to null; they are removed, and i is stepped back so
			// the next element is not skipped.
			if (listToChangeUIElem[i] == null)
			{
				listToChangeUIElem.RemoveAt(i);
				i--;
				continue;
			}
				
			listToChangeUIElem[i].changeComponentTo(LocalizationUIElement.TEXT_COMPONENT_TYPE.TEXTMESHPRO);
		}
		// Every element in this list was converted or removed above, so it can be emptied.
		listToChangeUIElem.Clear();
		
		// update here for updating in same frame
		if (listToBeChangedTMPRO.Count > 0)
		{
			// Queued elements are moved over and converted on the next Update.
			listToChangeUIElem.AddRange(listToBeChangedTMPRO);
			listToBeChangedTMPRO.Clear();
		}
	}
	
	// vars to save last width/height
	int lastScreenWidth = 0;
	int lastScreenHeight = 0;
	
	/// <summary>
	/// Static, so other code reads the menu canvas size without a MainMenu reference.
	/// </summary>
	public static Vector3 canvasSize;
	
	// update to debug last changes of resolution
	public void checkScreenSize()
	{
		// Stores the new size only when the screen width or height changed.
		if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight)
		{
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
		}
	}
	
	// play animating dialog
	public void checkAnimateDarken()
	{
		// Uses scaled time, unlike the start animation, so the fade follows timeScale.
		smoothDarkenElapsed += Time.deltaTime;
		float fraction;
		
		if (darkening == DarkeningStatus.DarkeningIn)
		{
			// A zero or negative duration jumps straight to full darkness.
			if (smoothDarkenDuration <= 0)
				fraction = 1;
			else
				fraction = smoothDarkenElapsed/smoothDarkenDuration;
			
			if (fraction >= 1)
			{ 
				fraction = 1;
				darkening = DarkeningStatus.Darkened;
			}
		}
		else if (darkening == DarkeningStatus.DarkeningOut)
		{
			if (smoothDarkenDuration <= 0)
				fraction = 0;
			else
				fraction = 1 - smoothDarkenElapsed/smoothDarkenDuration;
			
			if (fraction <= 0)
			{ 
				fraction = 0;
				darkening = DarkeningStatus.NotDarkened;
				// Reaching zero restores every excluded object's shader and empties the list; the
				// overlay itself stays enabled with alpha 0.
				clearAllDarken();
			}
		}
		else if (darkening == DarkeningStatus.Darkened)
		{
			// Resting states still produce a color, which setDarkenEnabled relies on when it
			// applies an instant change.
			fraction = 1;
		}
        else
        {
            fraction = 0;
        }
		
		// screen darken
		// this lerp may do wrong results since color space lerping not linear
		Color newColor = Color.Lerp(colorStart, colorFullDarken, fraction);
		imageDarken.material.color = newColor;
	}

    // set ui hide to deactive
    public void showUI()
    {
        // Shows the UI root again.
        hide.SetActive(true);
    }

    // show startup animation
    public void showAnimation(int index)
    {
        // Loads the start animation prefab and parents it under the menu canvas;
        // worldPositionStays false keeps the prefab's local layout.
        Transform animationPrefab = Resources.Load<Transform>("Prefabs/Menu/Animation_Start");

        Transform inst = UnityEngine.Object.Instantiate(animationPrefab);
        inst.SetParent(menuCanvas, false);
    }

	// ~clearAllDarken
	void clearAllDarken()
	{
		// Restores each excluded object's shader; entries that never got a material or shader are
		// skipped.
		int count = listDarkenExcluded.Count;
		for (int i = 0; i < count; i++)
		{
			DarkenObjectInfo doi = listDarkenExcluded[i];
			
			if (doi.matBefore == null || doi.shaderBefore == null)
				continue;
			
			doi.matBefore.shader = doi.shaderBefore;
		}
		
		// The list is emptied, so objects must be added again for the next darkening.
		listDarkenExcluded.Clear();
	}
		
	// darkeninclude object
	public void addToDarkenExcludeList(Transform target)
	{
		// The entry is filled through ref and then copied into the list, so the list holds the
		// finished values.
		DarkenObjectInfo doi = new DarkenObjectInfo();			
		doi.target = target;
		
		fillObjectInfo(ref doi);
		listDarkenExcluded.Add(doi);
	}
	
	// ~createDefaultMat
	Material createDefaultUIMat()
	{
		// Fresh material with the UI exclude shader, used when a UI target has no material of its
		// own.
		Material mat = new Material(screendarkenExcludeUI);
		return mat;
	}
	
	// ~fillObjectInfo
	void fillObjectInfo(ref DarkenObjectInfo doi)
	{
		// Only the first matching component is used, in this order: RawImage, Image,
		// SpriteRenderer, MeshRenderer, SkinnedMeshRenderer, then LocalizationUIElement.
		UnityEngine.UI.RawImage dRaw = doi.target.GetComponent<UnityEngine.UI.RawImage>();
		UnityEngine.UI.Image dImg = doi.target.GetComponent<UnityEngine.UI.Image>();
		SpriteRenderer dSprRend = doi.target.GetComponent<SpriteRenderer>();
		MeshRenderer dMeshRend = doi.target.GetComponent<MeshRenderer>();
		SkinnedMeshRenderer dSkinMeshRend = doi.target.GetComponent<SkinnedMeshRenderer>();
		LocalizationUIElement dTMPRO = doi.target.GetComponent<LocalizationUIElement>();
		
		if (dRaw != null)
		{
			doi.matBefore = dRaw.material;
			
			// use own material instance
			if (doi.matBefore == null || doi.matBefore.shader != null)
			{
				doi.matBefore = doi.matBefore == null ? createDefaultUIMat() : new Material(doi.matBefore);
				dRaw.material = doi.matBefore;
			}
			
			// The shader is recorded before the swap so clearAllDarken can put it back.
			doi.shaderBefore = doi.matBefore.shader;
			doi.matBefore.shader = screendarkenExcludeUI;
		}
		else if (dImg != null)
		{
			doi.matBefore = dImg.material;
			
			// use own material instance
			if (doi.matBefore == null || doi.matBefore.shader != null)
			{
				doi.matBefore = doi.matBefore == null ? createDefaultUIMat() : new Material(doi.matBefore);
				dImg.material = doi.matBefore;
			}
			
			doi.shaderBefore = doi.matBefore.shader;
			doi.matBefore.shader = screendarkenExcludeUI;
		}
		else if (dSprRend != null)
		{
			doi.matBefore = dSprRend.material;
				
			// if default ui material
			if (doi.matBefore == null)
			{
				doi.matBefore = createDefaultUIMat();
				dSprRend.material = doi.matBefore;
			}
				
			doi.shaderBefore = doi.matBefore.shader;
			doi.matBefore.shader = screendarkenExcludeUI;
		}
		else if (dMeshRend != null)
		{
			// 3D renderers use the vertex-lit exclude shader instead of the UI one.
			doi.matBefore = dMeshRend.material;
			doi.shaderBefore = doi.matBefore.shader;
			doi.matBefore.shader = screenDarkenExcludeVertexLit;
		}
		else if (dSkinMeshRend != null)
		{
			doi.matBefore = dSkinMeshRend.material;
			doi.shaderBefore = doi.matBefore.shader;
			doi.matBefore.shader = screenDarkenExcludeVertexLit;
		}
		else if (dTMPRO != null) 
		{
			// Text elements always get a new default-font material and keep its shader, so
			// restoring changes nothing for them.
			doi.matBefore = null;
			
			if (doi.matBefore == null)
			{
				doi.matBefore = new Material(defaultFontShader);	
				dTMPRO.material = doi.matBefore;
			}
			
			doi.shaderBefore = doi.matBefore.shader;
		}		
		
		// Every excluded material that was set up gets stencil reference 5, op Replace, and read
		// and write masks of 5 through the shader properties named here.
		if (doi.matBefore != null)
		{
			doi.matBefore.SetInt("_Stencil", 5);
			doi.matBefore.SetInt("_StencilOp", (int)UnityEngine.Rendering.StencilOp.Replace);
			doi.matBefore.SetInt("_StencilWriteMask", 5);
			doi.matBefore.SetInt("_StencilReadMask", 5);
		}
	}
	
	// ~setDarkenEnabled
	public void setDarkenEnabled(bool enabled)
	{
		// Applies the change instantly, with no fade.
		setDarkenEnabled(enabled, 0);
	}
	
	// ~setDarkenEnabled
	public void setDarkenEnabled(bool enabled, float duration)
	{
		// Every call restarts the fade timer, even when a fade is already running.
		smoothDarkenDuration = duration;
		smoothDarkenElapsed = 0;

		if (!enabled)
		{
            // A timed fade-out keeps the overlay visible until checkAnimateDarken reaches
            // NotDarkened.
            if (duration > 0)
            {
                imageDarken.enabled = true;	
                darkening = DarkeningStatus.DarkeningOut;
            }
            else
            {
                // Turning off instantly sets the alpha-0 color and restores shaders at once. The
                // overlay is then disabled.
                darkening = DarkeningStatus.NotDarkened;
                checkAnimateDarken();
                clearAllDarken();
                imageDarken.enabled = false;
            }
		}
		else
		{
			// Turning on enables the overlay before the first color is applied.
			imageDarken.enabled = enabled;
            if (duration > 0)
            {
                // The immediate step applies the first fraction, so darkening starts in the same
                // frame.
                darkening = DarkeningStatus.DarkeningIn;
                checkAnimateDarken();
            }
            else
            {
                // An instant darken applies the full color right away.
                darkening = DarkeningStatus.Darkened;
                checkAnimateDarken();
            }
		}		
	}
	
	/// <summary>
	/// Builds the device default key values, including boost button positions chosen by the
	/// physical screen size, and passes them to DatabaseEscape.makeSureKeyValuesDeviceExist.
	/// </summary>
	private void makeSureKeyValuesExistDevice()
	{
		List<KeyValuePair<string, string>> defaultVals = new List<KeyValuePair<string, string>>(9);
		defaultVals.Add(new KeyValuePair<string, string>("lang", "0"));				// current lang
		defaultVals.Add(new KeyValuePair<string, string>("musicVol", "0" ));		// musicVol
		defaultVals.Add(new KeyValuePair<string, string>("effectVol", "0" ));		// effectvol
		defaultVals.Add(new KeyValuePair<string, string>("antialiasing", "0" ));		// antialias
        defaultVals.Add(new KeyValuePair<string, string>("screenShake", "1"));		// screenshake
		defaultVals.Add(new KeyValuePair<string, string>("quality", DataUtils.intToString(0) ));		// quality
		defaultVals.Add(new KeyValuePair<string, string>("selectedAccount", "0" ));	// last played account
		
		// Local minus UTC in 100-ns ticks; for example UTC+1 gives 36,000,000,000.
		long nowTimeZoneDiff = DateTime.Now.Ticks - DateTime.UtcNow.Ticks;
		defaultVals.Add(new KeyValuePair<string, string>("timezone", ""+nowTimeZoneDiff));	// timezone difference
		defaultVals.Add(new KeyValuePair<string, string>("timezoneSave", "0"));				// time when timezone got saved
		
        // recalc boost buttons positions depending on screen size
        float screenDiag = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
        screenDiag = screenDiag / Screen.dpi;
        // Up to 7 in, the buttons sit closer to the middle of the screen; larger screens move them
        // outward.
        if (screenDiag <= 7)
        {
            defaultVals.Add(new KeyValuePair<string, string>("boostPos1", "0.7044155,0.1819655,1.5"));
            defaultVals.Add(new KeyValuePair<string, string>("boostPos2", "0.30689,0.1819655,1.5"));
        }
        else if (screenDiag > 7 && screenDiag < 8)
        {
            defaultVals.Add(new KeyValuePair<string, string>("boostPos1", "0.7544155,0.1819655,1.5"));
            defaultVals.Add(new KeyValuePair<string, string>("boostPos2", "0.25689,0.1819655,1.5"));
        }
        else
        {
            defaultVals.Add(new KeyValuePair<string, string>("boostPos1", "0.8144155,0.1819655,1.5"));
            defaultVals.Add(new KeyValuePair<string, string>("boostPos2", "0.19689,0.1819655,1.5"));
        }

        // The whole list goes to the database in one call.
        DatabaseEscape.instance.makeSureKeyValuesDeviceExist(defaultVals);
	}
	
	/// <summary>
	/// With copyFromCurrent, the currently loaded user's values for the same keys are used as the
	/// defaults; without loaded user settings it falls back to the fixed defaults. The list is then
	/// passed to DatabaseEscape for the given user.
	/// </summary>
	public void makeSureKeyValuesExistUser(long userID, bool copyFromCurrent)
    {
		List<KeyValuePair<string, string>> defaultVals1 = new List<KeyValuePair<string, string>>(11);

        // Copying needs a loaded user settings store; without one the fixed defaults are used.
        if (copyFromCurrent && DatabaseEscape.instance.settingsUser == null)
            copyFromCurrent = false;

        if (copyFromCurrent)
        {
            defaultVals1.Add(new KeyValuePair<string, string>("lastThemeID", Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastThemeID)));
            defaultVals1.Add(new KeyValuePair<string, string>("lastLevelID", Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastLevelID)));
            defaultVals1.Add(new KeyValuePair<string, string>("lastCharacterID", Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastCharacterID)));
            defaultVals1.Add(new KeyValuePair<string, string>("koins", Settings.getSettingUser(DatabaseEscape.KeyValueUser.koins)));
            defaultVals1.Add(new KeyValuePair<string, string>("energy", Settings.getSettingUser(DatabaseEscape.KeyValueUser.energy)));
            defaultVals1.Add(new KeyValuePair<string, string>("energyCheck", Settings.getSettingUser(DatabaseEscape.KeyValueUser.energyCheck)));
            defaultVals1.Add(new KeyValuePair<string, string>("numPlays", Settings.getSettingUser(DatabaseEscape.KeyValueUser.numPlays)));
            defaultVals1.Add(new KeyValuePair<string, string>("tutorialsEnabled", Settings.getSettingUser(DatabaseEscape.KeyValueUser.tutorialsEnabled)));
            defaultVals1.Add(new KeyValuePair<string, string>("saveTimeStamp", Settings.getSettingUser(DatabaseEscape.KeyValueUser.saveTimeStamp)));
            defaultVals1.Add(new KeyValuePair<string, string>("cartoonWatched", Settings.getSettingUser(DatabaseEscape.KeyValueUser.cartoonWatched)));
            defaultVals1.Add(new KeyValuePair<string, string>("diamonds", Settings.getSettingUser(DatabaseEscape.KeyValueUser.diamonds)));
            defaultVals1.Add(new KeyValuePair<string, string>("claimedLevel", Settings.getSettingUser(DatabaseEscape.KeyValueUser.claimedLevel)));
            defaultVals1.Add(new KeyValuePair<string, string>("playsOnLevel", Settings.getSettingUser(DatabaseEscape.KeyValueUser.playsOnLevel)));
            defaultVals1.Add(new KeyValuePair<string, string>("medals", Settings.getSettingUser(DatabaseEscape.KeyValueUser.medals)));
            defaultVals1.Add(new KeyValuePair<string, string>("selectedAccessorys", Settings.getSettingUser(DatabaseEscape.KeyValueUser.selectedAccessorys)));
			defaultVals1.Add(new KeyValuePair<string, string>("multiplayerEnergy", Settings.getSettingUser(DatabaseEscape.KeyValueUser.multiplayerEnergy)));
			defaultVals1.Add(new KeyValuePair<string, string>("multiplayerEnergyCheck", Settings.getSettingUser(DatabaseEscape.KeyValueUser.multiplayerEnergyCheck)));
			defaultVals1.Add(new KeyValuePair<string, string>("selectedGeneralBoost", Settings.getSettingUser(DatabaseEscape.KeyValueUser.selectedGeneralBoost)));
			defaultVals1.Add(new KeyValuePair<string, string>("cameraAngle", Settings.getSettingUser(DatabaseEscape.KeyValueUser.cameraAngle)));
			defaultVals1.Add(new KeyValuePair<string, string>("freeCharUpDate", Settings.getSettingUser(DatabaseEscape.KeyValueUser.freeCharUpDate)));
			defaultVals1.Add(new KeyValuePair<string, string>("freeCharUpCount", Settings.getSettingUser(DatabaseEscape.KeyValueUser.freeCharUpCount)));		
        }
        else
        {
			defaultVals1.Add(new KeyValuePair<string, string>("lastThemeID", "1"));
			defaultVals1.Add(new KeyValuePair<string, string>("lastLevelID", "1"));
			defaultVals1.Add(new KeyValuePair<string, string>("lastCharacterID", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("koins", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("energy", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("energyCheck", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("numPlays", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("tutorialsEnabled", "1")); // 0 = false, else true
			defaultVals1.Add(new KeyValuePair<string, string>("saveTimeStamp", "0"));   // timestamp when koins got saved last
			defaultVals1.Add(new KeyValuePair<string, string>("cartoonWatched", "0"));   // cartoon watched
			defaultVals1.Add(new KeyValuePair<string, string>("diamonds", "0"));   // diamonds
			defaultVals1.Add(new KeyValuePair<string, string>("claimedLevel", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("playsOnLevel", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("medals", "2000"));
			defaultVals1.Add(new KeyValuePair<string, string>("selectedAccessorys", string.Empty));
			// Formatted with the current culture, so the decimal separator follows the device
			// locale.
			defaultVals1.Add(new KeyValuePair<string, string>("multiplayerEnergy", (100.0f).ToString("#.000")));
			defaultVals1.Add(new KeyValuePair<string, string>("multiplayerEnergyCheck", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("selectedGeneralBoost", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("cameraAngle", "0"));
			defaultVals1.Add(new KeyValuePair<string, string>("freeCharUpDate", string.Empty));
			defaultVals1.Add(new KeyValuePair<string, string>("freeCharUpCount", "0"));
		}
        // User defaults are tied to the given user ID, not to the current user.
        DatabaseEscape.instance.makeSureKeyValuesUserExist(defaultVals1, userID);
    }
	
	private void loadTranslations()
    {
        // load translations
        string currLang = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.lang);

        // Sets up a perf counter and fetches the translations config and the translation text.
        PerfCounter pc = new PerfCounter();

        ClientConfig cfg = DatabaseEscape.instance.getConfig(ClientConfig.translations);

        // normal translations
        TextAsset transText = Resources.Load<TextAsset>("XFiles/translations");

        pc.reset();

        // old hack for chinese
        if (currLang == "Chinese" || currLang == "ChineseTraditional")
            currLang = "ChineseSimplified";

        // When getLangId returns 0, the system language ID is used instead.
        int iCurrLang = Loc.instance.getLangId(currLang);
        if (iCurrLang == 0)
            iCurrLang = Loc.instance.getSystemLanguageId();
        Loc.instance.loadLang(iCurrLang);
        // Loads the font asset named after the language Loc actually loaded, which may differ from
        // the stored setting.
        Settings.instance.loadFontAsset(Loc.instance.getLangName(Loc.instance.loadedLang));
    }
	
	/// <summary>
	/// Parses the two stored positions from device settings; a zero result leaves the built-in
	/// default in its slot.
	/// </summary>
	private void loadBoostButtonPositions()
    {
        Vector3 pos0 = Settings.Vector3FromString(Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.boostPos1));
        Vector3 pos1 = Settings.Vector3FromString(Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.boostPos2));

        if (pos0 != Vector3.zero)
            boostButtonPositions[1] = pos0;

        if (pos1 != Vector3.zero)
            boostButtonPositions[2] = pos1;
    }
	
	/// <summary>
	/// Applies the stored quality and antialiasing, each falling back to 0 when unparsable; Gval
	/// maps the game's quality value to a Unity quality level.
	/// </summary>
	public void loadQualitySettings()
    {
		// load quality settings
        String sQuality = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.quality);
        int iQuality = 0;
        if (!Int32.TryParse(sQuality, out iQuality))
            iQuality = 0;

        QualitySettings.SetQualityLevel(Gval.QualityToUnityQuality((Gval.Quality)iQuality));
        Settings.instance.qualitySetting = iQuality;

        // antialias
        String sAA = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing);
        int iAA = 0;
        if (!Int32.TryParse(sAA, out iAA))
            iAA = 0;

        // Unity takes this as the MSAA sample count.
        QualitySettings.antiAliasing = iAA;
    }
	
	/// <summary>
	/// Loads all accounts and picks the one stored as selected, using user 1 when none is stored.
	/// If the ID is not found, a new account object with ID 1 is used.
	/// </summary>
	void loadAccount()
    {
		// load first
        Database.Job jobLoadAccounts = DatabaseEscape.instance.loadAccounts();
        DatabaseEscape.instance.execute(jobLoadAccounts);

        // select last played account
        String sUserID = Settings.getSettingDevice(DatabaseEscape.KeyValueDevice.selectedAccount);
        long userID = 0;
		
        // Unparsable or missing values fall back to 0, which is then treated as user 1.
        if (!Int64.TryParse(sUserID, out userID))
            userID = 0;

        // no account selected = no account played = first time
        if (userID == 0)
            userID = 1;

        DatabaseEscape.Account acc;
        // acc stays null when the ID is not in dictAccounts, which leads to the creation branch
        // below.
        if (!DatabaseEscape.instance.dictAccounts.TryGetValue(userID, out acc))
            acc = null;

        if (acc == null)
        {
            // create account
            acc = new DatabaseEscape.Account();
            acc.name = "您";
            acc.userID = 1;
            // Account 1 is written to the database only if it does not exist yet. Otherwise only
            // the cartoon-watched flag is stored, from foxGuide's state, and currentAccount still
            // gets the new object.
            if (!DatabaseEscape.instance.dictAccounts.ContainsKey(acc.userID))
            {
                List<Database.Job> jobs = DatabaseEscape.instance.addAccount(acc.userID, acc, false);
                DatabaseEscape.instance.execute(jobs.ToArray());
            }
            else
            {
				// set start is played flag
                string savedVal = "0";
                
                if (!foxGuide.instance.cartoonNotWatched)
                    savedVal = "1";

                Settings.setSettingUser(DatabaseEscape.KeyValueUser.cartoonWatched, savedVal);
            }

            // set account to user1
            Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.selectedAccount, 1.ToString());
            Settings.saveSettingsUserBlocking();
        }

        // account selected by user
        Settings.instance.currentAccount = acc;
	}
	
	/////////////////////////////////////////////////////////////
	// cartoon
	/////////////////////////////////////////////////////////////
	
	public bool showCartoon(int id)
	{
        // Only one cartoon at a time; returns false when one is already playing.
        if (cartoonInstance != null)
            return false;

        StartCoroutine(coroutine_cartoon(id));
        return true;
    }
	
	/// <summary>
	/// Plays the Cartoon prefab with the given id over the menu. It saves the background camera
	/// depth, the enabled state of the background image and of two cameras, and restores them once
	/// the cartoon reports done. Cartoon 1 ends by raising the fox guide's start-button dialog.
	/// </summary>
	IEnumerator coroutine_cartoon(int id)
    {
        AudioLoading.instance.stopPlaying(true);

        // The prefab path is built from the id; for example id 2 loads Cartoon2.
        Transform prefCartoon = Resources.Load<Transform>("Prefabs/GeneralPrefabs/Cartoon" + id);

        // set camera
        if (id == 1)
        {
            // Cartoon 1 switches to menu screen 13; every other cartoon uses the cartoon camera.
            ProgressPanelsV2.instance.changeMenuScreen(13, true);
        }
        else
        {
            GlobalController.setCartoonCamera();
        }

        Transform inst = UnityEngine.Object.Instantiate(prefCartoon, prefCartoon.position, Quaternion.identity);
        cartoonInstance = inst.GetComponent<CartoonPage>();
        // Parented under the UI root, then given the prefab's local position again.
        inst.SetParent(hide.transform, false);
        inst.localPosition = prefCartoon.localPosition;
		
		prefCartoon = null;

        // The background camera's depth is saved and raised to 100 so it draws after lower-depth
        // cameras.
        float origDepth = instance.backgroundCam.depth;
        instance.backgroundCam.depth = 100;

		// The background image's current state is saved before it is hidden.
		bool bgImageEnabled = ProgressPanelsV2.instance.backgroundImages[0].GetComponent<MeshRenderer>().enabled;
        ProgressPanelsV2.instance.backgroundImages[0].GetComponent<MeshRenderer>().enabled = false;
        // The cartoon's background color is made fully opaque.
        cartoonInstance.bgMatColor.a = 1;
        cartoonInstance.bgMaterial.color = cartoonInstance.bgMatColor;

        // wait for camera render
        yield return null;

        // trigger camera render
        cartoonInstance.triggerFirstPage();

        // The menu camera's state is saved so it can be restored afterwards.
        bool camMainMenuEnabled = instance.cameraMainMenu.GetComponent<Camera>().enabled;
        instance.cameraMainMenu.GetComponent<Camera>().enabled = false;

        // The table map camera is also saved and turned off for the cartoon.
        bool camTableMapEnabled = ProgressPanelsV2.instance.tableMap.myCam.enabled;
        ProgressPanelsV2.instance.tableMap.myCam.enabled = false;

        // Waits until the cartoon reports done.
        while (!cartoonInstance.done)
            yield return null;

        UnityEngine.Object.Destroy(inst.gameObject);
		cartoonInstance = null;
		
		// Frees the cartoon's assets once its instance is destroyed.
		Resources.UnloadUnusedAssets();

        // Every saved camera and background state is restored and music resumes.
        instance.backgroundCam.depth = origDepth;

        instance.cameraMainMenu.GetComponent<Camera>().enabled = camMainMenuEnabled;
        ProgressPanelsV2.instance.tableMap.myCam.enabled = camTableMapEnabled;
        ProgressPanelsV2.instance.backgroundImages[0].GetComponent<MeshRenderer>().enabled = bgImageEnabled;
        AudioLoading.instance.changeMusicState(true);

        if (id == 1)
        {
            // trigger fox guide dialog with play button
            if (foxGuide.instance.cartoonNotWatched)
                foxGuide.instance.cartoonNotWatched = false;

            // Selects menu screen 12 before the fox guide gets the start-button event.
            ProgressPanelsV2.instance.selectedMenuScreenIndex = 12;
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_start, string.Empty);
        }
    }
	
	/////////////////////////////////////////////////////////////
	// Automatic performance test
	/////////////////////////////////////////////////////////////
	
	IEnumerator autodetectPerformanceSettings()
	{
		// Both flags are false here, so the choice rests entirely on the measurements.
		bool forceQualityMax = false;
		bool forceQualityMed = false;
		
		// Shows the loading panel in measuring mode while the test runs.
		LoadingPanel.loadingType = LoadingPanel.LoadingType.MeasurePerf;
        ProgressPanelsV2.instance.showLoadingView(true);
		
		bool done = false;
		
		// sets camera so table is visible (intel hd quality only seems to register in view)
        Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.quality, DataUtils.intToString((int)Gval.Quality.High));
        Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing, "2");
		loadQualitySettings();

		// try and wait for panel to be active, might be already active
		while (!MenuPanels.instance.isPanelActive(Gval.MENUPANEL.LoadingPanel))
			yield return null;
		
		// focus on last level
		ProgressPanelsV2.instance.tableMap.lookAtLastLevel();
        // Gives the camera one second to settle on the last level before measuring.
        yield return new WaitForSeconds(1);
		
		// ~HighQuality
		ProgressPanelsV2.instance.tableMap.timeElapsed = 0;
		// Takes two one-second snapshots at High and keeps them for analytics.
		yield return StartCoroutine(measurePerf(2));
		ProgressPanelsV2.instance.tableMap.timeElapsed = 0;
		
		float fpsAtMaxSettings = avgFPS;
		float rendertimeAtMaxSettings = avgRenderTime;
				
		// High is kept when the lowest render time is at most 4.5 and the average FPS is above 50.
		// The antialiasing setting is then stored as 0 without loadQualitySettings being called
		// again, so the 2x level stays applied until settings are next loaded.
		if (forceQualityMax || (minRenderTime <= 4.5f && avgFPS > 50))
		{
			// high and slow enough
            Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing, "0");
			done = true;
		}
		else
		{
			// try medium
            Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.quality, DataUtils.intToString((int)Gval.Quality.Med));
            Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing, "0");
			loadQualitySettings();
		}
		
		// ~MediumQuality
		if (!done)
		{	
			yield return GloFu.wait_500ms;

			ProgressPanelsV2.instance.tableMap.timeElapsed = 0;
			yield return StartCoroutine(measurePerf(2));
			ProgressPanelsV2.instance.tableMap.timeElapsed = 0;

            // Medium is kept with the looser limits of 6.0 render time and above 45 FPS; otherwise
            // Low is applied and no further test runs.
            if (forceQualityMed || (minRenderTime <= 6.0f && avgFPS > 45))
			{
				// medium and slow enough
				done = true;
			}
			else
			{
				// try low
                Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.quality, DataUtils.intToString((int)Gval.Quality.Low));
                Settings.setSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing, "0");
				loadQualitySettings();
			}
		}
		
        //save settings
        Settings.saveSettingsDeviceAsync();

		
		// show specific menu
        ProgressPanelsV2.instance.showLoadingView(false);
		// The loading panel is restored to its default type before any screen change.
		LoadingPanel.loadingType = LoadingPanel.LoadingType.Default;
		
        if (Settings.instance.features.startScreen)
			ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.StartScreen);
			
		// testlog
		if (!Application.isEditor)
		{
			string eventName = "DevicePerf";
    		Dictionary<string, object> parameters = new Dictionary<string, object>() {
        	{ "FPS", (int)fpsAtMaxSettings},
        	{ "RenderTime", (int)rendertimeAtMaxSettings },
    		};
			
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
		}
	}

	/// <summary>
	/// Results written by measurePerf and read by autodetectPerformanceSettings after each run.
	/// </summary>
	float avgRenderTime = 0;
	float avgFPS = 0;
	float minRenderTime = 0;
	/// <summary>
	/// Resets the table camera's render time collector and turns off its auto reset. It takes
	/// numSnaps one-second snapshots of average render time and FPS, resetting after each, and
	/// averages them. For example, snapshots of (4.0, 58) and (5.0, 52) give 4.5 and 55. The
	/// collector's lowest render time becomes minRenderTime, and auto reset is turned back on.
	/// </summary>
	IEnumerator measurePerf(int numSnaps)
	{
        List<KeyValuePair<float, float>> snaps = new List<KeyValuePair<float, float>>(numSnaps);

        RenderTimeCollector rtc = ProgressPanelsV2.instance.tableMap.myCam.GetComponent<RenderTimeCollector>();
        rtc.reset(true);
        rtc.resetFPS();
        // Auto reset is off so the collector holds values for each full second; it is turned back
        // on at the end.
        rtc.autoReset = false;
        for (int i = 0; i < numSnaps; i++)
        {
            yield return new WaitForSeconds(1);

            // Forces the FPS figure to be computed before the snapshot is read.
            rtc.forceFPSCalc();
            snaps.Add(new KeyValuePair<float, float>(rtc.avgRenderTime, rtc.fps));

            rtc.reset(false);
            rtc.resetFPS();
        }

        // These locals hold only the sums; the averages are stored on the singleton's fields
        // below.
        float avgRenderTime = 0;
        float avgFPS = 0;
        for (int i = 0; i < numSnaps; i++)
        {
            KeyValuePair<float, float> kvp = snaps[i];
            avgRenderTime += kvp.Key;
            avgFPS += kvp.Value;
        }

        instance.avgRenderTime = avgRenderTime / numSnaps;
        instance.avgFPS = avgFPS / numSnaps;
        // minRenderTime is the lowest render time the collector saw during the run, not an
        // average.
        instance.minRenderTime = rtc.renderTimeLowest;
        rtc.autoReset = true;
	}
}
