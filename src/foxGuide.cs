/*
 * Receives Loc.ID events, each with a string argument and an optional target Transform, and routes
 * them in two stages. tutorialTakesEvent hands each event first to the copied behaviour list of
 * the active tutorial; only an event that is not eaten there reaches dispatch, a switch that turns
 * it into calls on panels, controllers and settings. checkTutorialAsset runs every frame and on
 * every event, and swaps in the menu's or the level's asset once the database is loaded.
 * startBehaviour and finishCurrentBehaviour keep currentBehaviour, waitEvent, the game pause and
 * the hidden icons in step. A finished behaviour's triggerOnDone is sent again through the same
 * entry, either at once or after the fox's hide animation. Queued CameraEvents run one at a time
 * from Update on unscaled time and may send an event of their own when they end.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fox tutorial guide and the event receiver of the menus. Buttons (MouseDownMethodCall
/// arg2/arg1), panels and gameplay code send it Loc.ID events with a string argument.
/// An event first goes to the active tutorial (TutorialEventAsset of the menu or of the level): a
/// matching FoxEventBehaviour shows the fox with its text, may pause the game, block other clicks
/// until its behaviourTarget event arrives, and fire triggerOnDone when done. Events the tutorial
/// does not eat are then turned into the call on the panel or controller they name.
/// The fox itself is the Animator below this object (its triggers "show"/"hide" send the animation
/// events through itemHolder), its text the LocalizationUIElement below it.
/// </summary>
public class foxGuide : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; every other script reaches the fox through it, so if two foxGuides exist, the
	/// one that ran Awake last gets the events.
	/// </summary>
	public static foxGuide instance;

	/// <summary>
	/// A queued camera move done by the fox: look at target, then send eventOnDone with the target
	/// and go back to the camera setting settingAfter.
	/// </summary>
	public class CameraEvent
	{
		public Transform camera;
		/// <summary>
		/// Shown as floating text at target (or at the fox when target is null) on the frame the
		/// event starts.
		/// </summary>
		public Loc.ID textId;
		/// <summary>
		/// Sent through foxGuideEventReceivedTarget with target attached, so the tutorial sees it
		/// before dispatch does.
		/// </summary>
		public Loc.ID eventOnDone;
		/// <summary>
		/// Only LookAtMap does anything extra here: the table map is aimed at targetPos plus 5 on
		/// z.
		/// </summary>
		public GlobalController.CAMERAEVENTTYPE type;
		/// <summary>
		/// Passed to GlobalController.setActiveCamera once time has run out; cameraAfter, when set,
		/// then replaces the active camera.
		/// </summary>
		public GlobalController.CAMERASETTING settingAfter;
		public Transform cameraAfter;
		public Transform target;
		public Vector3 targetPos;
		/// <summary>
		/// Seconds of unscaled time, so the move also completes while Time.timeScale is 0.
		/// </summary>
		public float time;

		public CameraEvent(Transform camera, Loc.ID textId, Loc.ID eventOnDone, GlobalController.CAMERAEVENTTYPE type,
			GlobalController.CAMERASETTING settingAfter, Transform cameraAfter, Transform target, Vector3 targetPos, float time)
		{
			this.camera = camera;
			this.textId = textId;
			this.eventOnDone = eventOnDone;
			this.type = type;
			this.settingAfter = settingAfter;
			this.cameraAfter = cameraAfter;
			this.target = target;
			this.targetPos = targetPos;
			this.time = time;
		}
	}

	/// <summary>
	/// Stays true until the database is loaded; after that it is true unless the user setting
	/// cartoonWatched is exactly "1".
	/// </summary>
	[System.NonSerialized]
	public bool cartoonNotWatched = true;
	/// <summary>
	/// With loc_none the shown behaviour ends on the bubble timer or a fox press, not on a named
	/// event.
	/// </summary>
	[System.NonSerialized]
	public Loc.ID waitEvent = Loc.ID.loc_none;          // event the shown behaviour waits for
	/// <summary>
	/// Rebuilt by updateWaitEventList after every finish; once it is empty,
	/// markTutorialCompletedIfDone stores the tutorial as completed.
	/// </summary>
	[System.NonSerialized]
	public TutorialEventAsset.TutorialEventList waitEventList; // behaviours of the active tutorial not done yet
	/// <summary>
	/// Entries are marked done here; finishCurrentBehaviour writes the changed entry back into this
	/// list by index.
	/// </summary>
	[System.NonSerialized]
	public TutorialEventAsset.TutorialEventList tutorialEvents = new TutorialEventAsset.TutorialEventList();
	/// <summary>
	/// False until a tutorial with an enabled event list is activated, and false again once that
	/// tutorial is complete; while false, tutorialTakesEvent lets every event through to dispatch.
	/// </summary>
	[System.NonSerialized]
	public bool foxGuideActive;
	/// <summary>
	/// Its tutorialId is the key that is checked against and written to the completed-tutorials
	/// list.
	/// </summary>
	[System.NonSerialized]
	public TutorialEventAsset activeTutorialAsset;
	/// <summary>
	/// Raised only through Mathf.Max, so a later end time is never shortened. Because Time.time is
	/// scaled, this wait does not advance while a behaviour has paused the game.
	/// </summary>
	[System.NonSerialized]
	public float levelEndTime;                          // a level may not end before this Time.time
	/// <summary>
	/// Used as a FIFO queue: updateCameraEvents always takes element 0.
	/// </summary>
	[System.NonSerialized]
	public List<CameraEvent> cameraEvents = new List<CameraEvent>();
	public Transform vaultExplosionPrefab;              // played at the hunters' vault when the base is destroyed

	/// <summary>
	/// Backing list for uiFoxGuideObjects; indicateObjects matches its entries by GameObject name.
	/// </summary>
	List<Transform> foxGuideObjects = new List<Transform>();
	// in-level objects the fox may point at (FoxEventBehaviour.TypesToIndicate, matched by name)
	public List<Transform> uiFoxGuideObjects
	{
		get { return foxGuideObjects; }
		set
		{
			// A null assignment is turned into an empty list, so indicateObjects can loop over it
			// without a null check.
			foxGuideObjects = value ?? new List<Transform>();
			checkTutorialAsset(); // a level sets its objects in LevelController.Awake
		}
	}

	const float infoBubbleTime = 4f;     // an info behaviour without a target hides after this
	const float hideAnimationTime = 1.5f; // fallback when the hide animation event does not come
	const float koinCollectTime = 5f;     // time to pick up the koins thrown after a boss

	/// <summary>
	/// The three fox parts are looked up in Awake with includeInactive, so they are found even
	/// while the fox is hidden.
	/// </summary>
	Canvas foxCanvas;
	Animator foxAnimator;
	LocalizationUIElement foxText;

	/// <summary>
	/// Index into tutorialEvents.events of the behaviour now shown, or -1 when none is shown.
	/// </summary>
	int currentBehaviour = -1;
	float bubbleTimeLeft;
	float hideTimeLeft;
	/// <summary>
	/// Set by hideFox and cleared by showFox or by the first hide finish. This stops the animation
	/// event and the fallback timer from both running the hide finish.
	/// </summary>
	bool hiding;
	/// <summary>
	/// A triggerOnDone held back until the fox is hidden, then sent once and cleared.
	/// </summary>
	Loc.ID pendingOnDone = Loc.ID.loc_none;
	/// <summary>
	/// Restored by endCurrentBehaviourState, so a pause that starts at timeScale 0.5 ends at 0.5,
	/// not at 1.
	/// </summary>
	float timeScaleBeforePause = 1f;
	bool pausedByFox;
	bool iconsHiddenByFox;
	TutorialEventAsset checkedAsset;
	/// <summary>
	/// Tells "checked and found no asset" (checkedAsset null, assetChecked true) apart from "not
	/// checked yet".
	/// </summary>
	bool assetChecked;

	CameraEvent runningCameraEvent;
	/// <summary>
	/// Counts down only after the start frame of runningCameraEvent.
	/// </summary>
	float cameraEventTimeLeft;

	void Awake()
	{
		instance = this;
		foxCanvas = GetComponentInChildren<Canvas>(true);
		foxAnimator = GetComponentInChildren<Animator>(true);
		foxText = GetComponentInChildren<LocalizationUIElement>(true);
		// An empty list exists from the start, so events that arrive before any asset is activated
		// find no behaviours instead of a null list.
		tutorialEvents.events = new List<TutorialEventAsset.FoxEventBehaviour>();
	}

	void Start()
	{
		// If the database is already loaded, the setup runs at once; otherwise it waits for the
		// load callback.
		if (DatabaseEscape.instance != null && DatabaseEscape.instance.databaseIsLoaded)
		{
			DatabaseIsDoneEvent();
		}
		else
		{
			DatabaseDoneSender.DatabaseIsDoneEvent += new DatabaseDoneSender.DatabaseDoneDelegate(DatabaseIsDoneEvent);
		}
	}

	void DatabaseIsDoneEvent()
	{
		// Removing with a fresh delegate works because delegates compare equal by target and
		// method; when nothing was subscribed, the removal has no effect.
		DatabaseDoneSender.DatabaseIsDoneEvent -= new DatabaseDoneSender.DatabaseDoneDelegate(DatabaseIsDoneEvent);
		cartoonNotWatched = Settings.getSettingUser(DatabaseEscape.KeyValueUser.cartoonWatched) != "1";
		// Makes the next checkTutorialAsset activate the asset again even if it is unchanged, now
		// that listCompletedTutorials can be read.
		assetChecked = false;
		checkTutorialAsset();
	}

	void Update()
	{
		// Polling here picks up a new scene or a level's asset without any explicit call.
		checkTutorialAsset();

		// the level end waits for the fox (levelEndTime is pushed forward by the defence cinematic)
		if (!GloFu.isMenuScene && Gval.levelController != null)
		{
			// levelEndTime starts at 0, so waitForGameEnd stays false until a koin or level-passed
			// event pushes the end time forward.
			Gval.levelController.waitForGameEnd = Time.time < levelEndTime;
		}

		// Only behaviours that wait for no event and cannot be closed by a fox press count down;
		// their bubble closes itself after infoBubbleTime.
		if (currentBehaviour >= 0 && waitEvent == Loc.ID.loc_none && !currentPressFoxToHide())
		{
			// Unscaled, so the 4 seconds also pass while the fox has paused the game; showFinished
			// resets the count, so in effect it runs from the end of the show animation.
			bubbleTimeLeft -= Time.unscaledDeltaTime;
			if (bubbleTimeLeft <= 0f)
				finishCurrentBehaviour();
		}

		if (hiding)
		{
			// Fallback timer: if the hide animation event has not come within 1.5 seconds, the
			// hide is finished here.
			hideTimeLeft -= Time.unscaledDeltaTime;
			if (hideTimeLeft <= 0f)
				foxGuideAnimator_hideFinished();
		}

		// Camera events are advanced after the tutorial state, so a behaviour finished in this
		// frame can still react to an event a camera move sends.
		updateCameraEvents();
	}

	/////////////////////////////////////////////////////////////
	// event entry
	/////////////////////////////////////////////////////////////

	public void foxGuideEventReceived(Loc.ID ev, string arg = "")
	{
		// Entry used when the event has no related object; a click without a target is never
		// blocked by a waiting behaviour.
		foxGuideEventReceivedTarget(ev, arg, null);
	}

	public void foxGuideEventReceivedTarget(Loc.ID ev, string arg, Transform target)
	{
		// dispatch calls Split, TryParse and EndsWith on arg, so null is replaced by an empty
		// string before it gets there.
		if (arg == null)
			arg = string.Empty;

		// Ensures the event is judged against the current scene's tutorial, even when it arrives
		// before this frame's Update.
		checkTutorialAsset();
		if (tutorialTakesEvent(ev, target))
			return;

		dispatch(ev, arg, target);
	}

	// true when the tutorial eats the event
	bool tutorialTakesEvent(Loc.ID ev, Transform target)
	{
		// With no active tutorial every event goes straight on to dispatch.
		if (!foxGuideActive || tutorialEvents == null || tutorialEvents.events == null)
			return false;

		List<TutorialEventAsset.FoxEventBehaviour> events = tutorialEvents.events;

		// Stage one: the event may finish the shown behaviour, or be blocked by it.
		if (currentBehaviour >= 0)
		{
			TutorialEventAsset.FoxEventBehaviour cur = events[currentBehaviour];
			bool foxPressed = ev == Loc.ID.button_foxmenu || ev == Loc.ID.button_foxgame;
			// A behaviour ends when its awaited event comes, or when the fox button is pressed and
			// the behaviour allows closing by a fox press.
			if ((waitEvent != Loc.ID.loc_none && ev == waitEvent) || (cur.pressFoxToHide && foxPressed))
			{
				// The finishing event is eaten when the behaviour says so, or when it is a fox
				// press on a behaviour that awaits nothing. A behaviour waiting for button_start
				// without eatEventOnDone finishes, and button_start still reaches dispatch.
				bool eat = cur.eatEventOnDone || (foxPressed && waitEvent == Loc.ID.loc_none);
				// May re-enter foxGuideEventReceived through an immediate triggerOnDone before
				// this method returns.
				finishCurrentBehaviour();
				return eat;
			}
			// a behaviour with a target blocks every other click
			bool fromClick = target != null && target.GetComponent<MouseDownMethodCall>() != null;
			// Only events whose target carries a MouseDownMethodCall are blocked; events with no
			// target, or with another kind of target, still pass.
			if (waitEvent != Loc.ID.loc_none && fromClick)
				return true;
		}

		// Stage two: the first behaviour, in list order, that is not done, has this event as its
		// trigger and passes the checks below is started.
		for (int i = 0; i < events.Count; i++)
		{
			TutorialEventAsset.FoxEventBehaviour b = events[i];
			if (b.isDone != 0 || b.eventTrigger != ev || i == currentBehaviour)
				continue;
			// An ordered behaviour waits for the entry just before it: if events[1] is not done,
			// an ordered events[2] is skipped.
			if (b.ordered && i > 0 && events[i - 1].isDone == 0)
				continue;
			// 0 means any player level; any other value must equal the level exactly, and the
			// check is skipped when ScoreCounter is missing.
			if (b.playerLevelRestriction != 0 && ScoreCounter.instance != null && ScoreCounter.instance.playerLevel.level != b.playerLevelRestriction)
				continue;

			// Starting a new behaviour replaces the shown one without marking the old one done.
			startBehaviour(i);
			// With sendOverrideEvent set, the triggering event also goes on to dispatch.
			return !b.sendOverrideEvent;
		}
		return false;
	}

	bool currentPressFoxToHide()
	{
		// Used by Update to keep the bubble timer from closing a behaviour that waits for a fox
		// press.
		return currentBehaviour >= 0 && tutorialEvents.events[currentBehaviour].pressFoxToHide;
	}

	/////////////////////////////////////////////////////////////
	// tutorial
	/////////////////////////////////////////////////////////////

	// the menu uses MainMenu's tutorial asset, a level its LevelController's
	void checkTutorialAsset()
	{
		// The menu scene takes MainMenu's asset and a level takes LevelController's; when the
		// needed controller is missing, the wanted asset is null and the tutorial is cleared.
		TutorialEventAsset wanted = null;
		if (GloFu.isMenuScene)
		{
			if (MainMenu.instance != null)
				wanted = MainMenu.instance.levelTutorialAsset;
		}
		else if (Gval.levelController != null)
		{
			wanted = Gval.levelController.levelTutorialAsset;
		}

		// Nothing changes while the same asset stays in use, so isDone progress survives the
		// per-frame calls.
		if (assetChecked && wanted == checkedAsset)
			return;
		// Before the database loads, nothing is activated and assetChecked stays false, so the
		// check repeats every frame.
		if (DatabaseEscape.instance == null || !DatabaseEscape.instance.databaseIsLoaded)
			return;

		assetChecked = true;
		checkedAsset = wanted;
		activateTutorial(wanted);
	}

	void activateTutorial(TutorialEventAsset asset)
	{
		// Restores the time scale and the icons of a behaviour that is still shown before its list
		// is dropped.
		if (currentBehaviour >= 0)
			endCurrentBehaviourState();
		currentBehaviour = -1;
		waitEvent = Loc.ID.loc_none;
		pendingOnDone = Loc.ID.loc_none;
		activeTutorialAsset = asset;

		// Fresh list objects, so lists built for the previous asset are never reused.
		tutorialEvents = new TutorialEventAsset.TutorialEventList();
		tutorialEvents.events = new List<TutorialEventAsset.FoxEventBehaviour>();
		// Left null so that updateWaitEventList creates it again with the new enabled flag.
		waitEventList = null;
		foxGuideActive = false;

		if (asset == null || asset.tutorialEvents == null || asset.tutorialEvents.events == null)
			return;
		// A tutorial that is already completed leaves the fox inactive with an empty list.
		if (DatabaseEscape.instance.listCompletedTutorials.Contains(asset.tutorialId))
			return;

		// a copy, so isDone does not change the asset
		tutorialEvents.enabled = asset.tutorialEvents.enabled;
		// A new List of the same entries; the asset's own list is left as it was.
		tutorialEvents.events = new List<TutorialEventAsset.FoxEventBehaviour>(asset.tutorialEvents.events);
		foxGuideActive = tutorialEvents.enabled;
		updateWaitEventList();
	}

	void updateWaitEventList()
	{
		// The enabled flag is copied only when the list is created, not on later rebuilds.
		if (waitEventList == null)
		{
			waitEventList = new TutorialEventAsset.TutorialEventList();
			waitEventList.enabled = tutorialEvents.enabled;
		}
		waitEventList.events = new List<TutorialEventAsset.FoxEventBehaviour>();
		for (int i = 0; i < tutorialEvents.events.Count; i++)
		{
			// Only entries with isDone == 0 are kept; isDone set to 1 marks a finished entry.
			if (tutorialEvents.events[i].isDone == 0)
				waitEventList.events.Add(tutorialEvents.events[i]);
		}
	}

	void startBehaviour(int index)
	{
		// Restores the pause and the icons of the replaced behaviour before the new one may set
		// its own.
		if (currentBehaviour >= 0)
			endCurrentBehaviourState();

		TutorialEventAsset.FoxEventBehaviour b = tutorialEvents.events[index];
		currentBehaviour = index;
		waitEvent = b.behaviourTarget;
		bubbleTimeLeft = infoBubbleTime;

		// The bubble shows textOverride when one is set, otherwise the text of the triggering
		// event itself.
		showFox(b.textOverride != Loc.ID.loc_none ? b.textOverride : b.eventTrigger);

		// Pauses only in a level and only once; a second pausing behaviour keeps the timeScale
		// saved first.
		if (b.pauseGame && !GloFu.isMenuScene && !pausedByFox)
		{
			timeScaleBeforePause = Time.timeScale;
			Time.timeScale = 0f;
			pausedByFox = true;
		}
		// Hides the icons only in a level with a game camera, and remembers doing so so that only
		// this code shows them again.
		if (b.hideGameUiIcons && !GloFu.isMenuScene && Gval.mainCamScript != null)
		{
			Gval.mainCamScript.setUiIconsVisibleOrHidden(false);
			iconsHiddenByFox = true;
		}
		indicateObjects(b.TypesToIndicate);
	}

	/// <summary>
	/// The steps run in order: mark done, restore state, clear the current index, rebuild the
	/// waiting list, hide, check completion, then trigger the follow-up.
	/// </summary>
	void finishCurrentBehaviour()
	{
		if (currentBehaviour < 0)
			return;

		TutorialEventAsset.FoxEventBehaviour b = tutorialEvents.events[currentBehaviour];
		b.isDone = 1;
		// The changed copy b is written back into the list by index.
		tutorialEvents.events[currentBehaviour] = b;
		endCurrentBehaviourState();
		currentBehaviour = -1;
		waitEvent = Loc.ID.loc_none;
		// Must run before markTutorialCompletedIfDone, so that finishing the last open behaviour
		// empties the list and the tutorial is then stored as completed.
		updateWaitEventList();
		hideFox();
		markTutorialCompletedIfDone();

		if (b.triggerOnDone != Loc.ID.loc_none)
		{
			if (b.triggerOnDoneEventImmediately)
				foxGuideEventReceived(b.triggerOnDone, string.Empty);
			else
				pendingOnDone = b.triggerOnDone; // sent when the fox is hidden
		}
	}

	void endCurrentBehaviourState()
	{
		if (pausedByFox)
		{
			Time.timeScale = timeScaleBeforePause;
			pausedByFox = false;
		}
		if (iconsHiddenByFox)
		{
			if (Gval.mainCamScript != null)
				Gval.mainCamScript.setUiIconsVisibleOrHidden(true);
			iconsHiddenByFox = false;
		}
	}

	void indicateObjects(Loc.ID[] types)
	{
		if (types == null || NotificationEventDispatcher.instance == null)
			return;
		// An enum value is matched against object names, so a Loc.ID value bumps every listed
		// object whose name is exactly that value's name.
		for (int t = 0; t < types.Length; t++)
		{
			string typeName = types[t].ToString();
			for (int i = 0; i < foxGuideObjects.Count; i++)
			{
				if (foxGuideObjects[i] != null && foxGuideObjects[i].name == typeName)
				{
					NotificationEventDispatcher.instance.TriggerInstantIndictionEffect(foxGuideObjects[i], NotificationIndicator.NOTIFICATION_INDICATION_TYPE.UI_BUMP_UP_DOWN_SCALE_CODE);
				}
			}
		}
	}

	void markTutorialCompletedIfDone()
	{
		// Completion needs an active asset and a waiting list with no entries left.
		if (activeTutorialAsset == null || waitEventList == null || waitEventList.events.Count > 0)
			return;
		if (DatabaseEscape.instance.listCompletedTutorials.Contains(activeTutorialAsset.tutorialId))
			return;
		// The completion is written asynchronously for the current user's ID.
		DatabaseEscape.instance.executeAsync(DatabaseEscape.instance.markTutorialCompleted(Settings.instance.currentUserID, activeTutorialAsset.tutorialId));
		// Stops the tutorial from eating any more events in this scene.
		foxGuideActive = false;
	}

	// called when a level is started from the menu
	public void saveMenuCompletedTutorialsList()
	{
		// A level's tutorial does not go through here; only the menu's tutorial is saved when a
		// level is started.
		if (GloFu.isMenuScene)
			markTutorialCompletedIfDone();
	}

	/////////////////////////////////////////////////////////////
	// fox visuals
	/////////////////////////////////////////////////////////////

	void showFox(Loc.ID textId)
	{
		// Clears a pending hide, so a late hide-finished event from the previous bubble has no
		// effect.
		hiding = false;
		if (foxText != null)
			foxText.text = Loc.getString(textId);
		if (foxCanvas != null)
			foxCanvas.gameObject.SetActive(true);
		if (foxAnimator != null)
		{
			// The parent is activated as well, since foxGuideAnimator_hideFinished deactivates it
			// when no behaviour is shown.
			if (foxAnimator.transform.parent != null)
				foxAnimator.transform.parent.gameObject.SetActive(true);
			foxAnimator.gameObject.SetActive(true);
			foxAnimator.SetTrigger("show");
		}
	}

	void hideFox()
	{
		hiding = true;
		hideTimeLeft = hideAnimationTime;
		// When the animator is inactive, no animation event will come, so the hide finishes at
		// once.
		if (foxAnimator != null && foxAnimator.isActiveAndEnabled)
			foxAnimator.SetTrigger("hide");
		else
			foxGuideAnimator_hideFinished();
	}

	public void setRenderCamera(Camera cam)
	{
		if (foxCanvas != null)
			foxCanvas.worldCamera = cam;
	}

	// animation event in the middle of the show animation: point at the objects again
	public void foxGuideAnimatorEventReceived()
	{
		// Re-bumps only the objects of a behaviour that is still shown.
		if (currentBehaviour >= 0)
			indicateObjects(tutorialEvents.events[currentBehaviour].TypesToIndicate);
	}

	public void foxGuideAnimator_showFinished()
	{
		// Restarts the 4-second info timer from the end of the show animation.
		bubbleTimeLeft = infoBubbleTime;
	}

	public void foxGuideAnimator_hideFinished()
	{
		// Whichever of the animation event and the fallback timer comes first does the work; the
		// other returns here.
		if (!hiding)
			return;
		hiding = false;
		// The fox's parent is switched off only when no new behaviour was started while it was
		// hiding.
		if (currentBehaviour < 0 && foxAnimator != null && foxAnimator.transform.parent != null)
			foxAnimator.transform.parent.gameObject.SetActive(false);

		if (pendingOnDone != Loc.ID.loc_none)
		{
			Loc.ID ev = pendingOnDone;
			// Cleared before sending, so an event that hides the fox again cannot resend the same
			// follow-up.
			pendingOnDone = Loc.ID.loc_none;
			foxGuideEventReceived(ev, string.Empty);
		}
	}

	/////////////////////////////////////////////////////////////
	// camera events
	/////////////////////////////////////////////////////////////

	void updateCameraEvents()
	{
		if (runningCameraEvent == null)
		{
			// One event runs at a time; on the frame it starts, only its set-up happens.
			if (cameraEvents.Count == 0)
				return;
			runningCameraEvent = cameraEvents[0];
			cameraEvents.RemoveAt(0);
			cameraEventTimeLeft = runningCameraEvent.time;
			if (runningCameraEvent.type == GlobalController.CAMERAEVENTTYPE.LookAtMap)
				ProgressPanelsV2.instance.tableMap.lookAtMap(runningCameraEvent.targetPos + new Vector3(0, 0, 5));
			if (runningCameraEvent.textId != Loc.ID.loc_none)
				ProgressPanelsV2.instance.showFloatingText(Loc.getString(runningCameraEvent.textId), runningCameraEvent.target != null ? runningCameraEvent.target : transform);
			return;
		}

		cameraEventTimeLeft -= Time.unscaledDeltaTime;
		// For time = 2, the event ends on the first frame at least 2 real seconds after its start
		// frame.
		if (cameraEventTimeLeft > 0f)
			return;

		CameraEvent done = runningCameraEvent;
		runningCameraEvent = null;
		GlobalController.setActiveCamera(done.settingAfter);
		if (done.cameraAfter != null)
			GlobalController.activeCamera = done.cameraAfter;
		if (done.eventOnDone != Loc.ID.loc_none)
			foxGuideEventReceivedTarget(done.eventOnDone, string.Empty, done.target);
	}

	/////////////////////////////////////////////////////////////
	// events → calls
	/////////////////////////////////////////////////////////////

	void dispatch(Loc.ID ev, string arg, Transform target)
	{
		ProgressPanelsV2 pp = ProgressPanelsV2.instance;
		MenuPanels panels = MenuPanels.instance;

		// Events with no case here are ignored.
		switch (ev)
		{
		// ---- start, screens, navigation ----
		case Loc.ID.button_cartoon:
			if (MainMenu.instance.cartoonInstance != null)
				MainMenu.instance.cartoonInstance.clicked();
			break;
		case Loc.ID.button_start:
		case Loc.ID.button_goalview_continue:
		case Loc.ID.button_goal_go:
			// On the character screens the start button launches the level; from any other screen
			// it goes to the level map.
			if (pp.currentMenuScreen == ProgressPanelsV2.MenuScreen.CharacterSelect || pp.currentMenuScreen == ProgressPanelsV2.MenuScreen.CharacterLocked)
				pp.startLevel(false);
			else
				pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.LevelSelect, true);
			break;
		case Loc.ID.button_select_level:
			{
				// "theme,level", 0-based
				string[] parts = arg.Split(',');
				int theme, level;
				// For "1,4", theme 1 and level 4 are stored globally and shown; any other shape of
				// arg is ignored.
				if (parts.Length == 2 && int.TryParse(parts[0], out theme) && int.TryParse(parts[1], out level))
				{
					GlobalController.currentThemeIndexValue = theme;
					GlobalController.currentLevelIndexValue = level;
					pp.showThemeLevel(theme, level);
				}
			}
			break;
		case Loc.ID.button_back:
			pp.showPreviousMenuScreen();
			break;
		case Loc.ID.button_map:
			pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.LevelSelect, true);
			break;
		case Loc.ID.event_changemenuscreen:
			{
				int screen;
				// arg is the MenuScreen value as a number; a non-number arg does nothing.
				if (int.TryParse(arg, out screen))
					pp.changeMenuScreen(screen, true);
			}
			break;
		case Loc.ID.button_settings:
			pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.ShowSettings);
			break;
		// the settings screen's buttons
		case Loc.ID.ui_text_quality:
			Settings.instance.changeQuality();
			break;
		case Loc.ID.ui_text_language:
			Settings.instance.changeLanguage();
			break;
		case Loc.ID.ui_music:
			Settings.instance.toggleVolume(DatabaseEscape.KeyValueDevice.musicVol);
			break;
		case Loc.ID.ui_effects:
			Settings.instance.toggleVolume(DatabaseEscape.KeyValueDevice.effectVol);
			break;
		case Loc.ID.button_togglecamerashake:
			Settings.instance.toggleCameraShake();
			break;
		case Loc.ID.button_highscores:
			pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.Highscore);
			break;
		case Loc.ID.button_credits:
			pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.Credits);
			panels.showPanelAsync(Gval.MENUPANEL.CreditsPanel);
			break;
		case Loc.ID.button_account:
		case Loc.ID.ui_profile:
			pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.Profile);
			panels.showPanelAsync(Gval.MENUPANEL.ProfilePanel);
			break;
		case Loc.ID.button_exitGame:
			GlobalController.instance.StartCoroutine(GlobalController.instance.wantToQuitPopup());
			break;
		case Loc.ID.button_close:
			{
				// Closes the topmost panel; with no panel open, nothing happens.
				MenuPanelBase top = panels.getTopInstance();
				if (top != null)
					panels.closePanel(top.myPanel);
			}
			break;

		// ---- in the game ----
		case Loc.ID.ui_paused:
		case Loc.ID.ui_button_menu_paused:
			// Only in a level that is not paused yet, so a second press does not pause twice.
			if (!GloFu.isMenuScene && Gval.mainContScript != null && !Gval.mainContScript.paused)
			{
				pp.pauseButtonClick();
				panels.showPanelAsync(Gval.MENUPANEL.PausePanel);
			}
			break;
		case Loc.ID.button_resume:
			// The pause panel is closed in any case, but the game is unpaused only if it is
			// paused.
			panels.closePanel(Gval.MENUPANEL.PausePanel);
			if (!GloFu.isMenuScene && Gval.mainContScript != null && Gval.mainContScript.paused)
				Gval.mainContScript.changePauseState();
			break;
		case Loc.ID.button_menu:
			if (!GloFu.isMenuScene && GlobalController.instance != null)
			{
				// leave the run to the map
				panels.closePanel(Gval.MENUPANEL.PausePanel);
				// The pause may have left timeScale at 0, so it is set back before the run ends.
				Time.timeScale = 1f;
				GlobalController.instance.gameEnded(true);
				pp.menuScreenIndexWhilePaused = (int)ProgressPanelsV2.MenuScreen.LevelSelect;
				pp.changeMenuScreenWhilePausedEnabled = true; // ProgressPanelsV2 loads the menu scene
			}
			else
			{
				pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.LevelSelect, true);
			}
			break;
		case Loc.ID.ui_text_return_map:
			{
				// the pause panel's leave button: it asks first, then sends button_menu
				PausePanel pause = (PausePanel)panels.getInstance(Gval.MENUPANEL.PausePanel);
				if (pause != null)
					pause.StartCoroutine(pause.confirmPauseExit());
			}
			break;
		case Loc.ID.fox_level_progress_passed:
			// all goals done: the run ends once the koins the magnet gathers are in
			if (!GloFu.isMenuScene)
			{
				// Mathf.Max keeps a later end: if levelEndTime already lies 8 seconds ahead, it
				// stays.
				levelEndTime = Mathf.Max(levelEndTime, Time.time + koinCollectTime);
				GloFu.stopActions = true;
			}
			break;
		case Loc.ID.button_restart:
			pp.startLevel(true);
			break;
		case Loc.ID.goal_useCharacterBoost_char:
			if (Gval.mainContScript != null)
				Gval.mainContScript.activatePowerUp(Gval.BOOSTTYPE.NORMALBOOST);
			break;
		case Loc.ID.goal_useGeneralBoost_target:
			if (Gval.mainContScript != null)
				Gval.mainContScript.activatePowerUp(Gval.BOOSTTYPE.GENERALBOOST);
			break;
		case Loc.ID.event_continuegame:
		case Loc.ID.ui_continuegame:
			if (Gval.mainContScript != null && Gval.playerController != null)
			{
				// the price shown on the continue button, before GloFu raised it for the next time
				int price = (int)(Gval.mainContScript.continueAfterDeathDiamondsExpenceIncrease_value - ResLoad.instance.generalConfigsAsset.continueAfterDeathDiamondsExpenceIncrease);
				// The diamonds are taken only when payWithDiamonds succeeds; only then are the
				// buttons hidden and the character revived.
				if (ScoreCounter.instance.canPayWithDiamonds(price) && ScoreCounter.instance.payWithDiamonds(price))
				{
					hideContinueButtons();
					Gval.playerController.reviveCharacter();
					Gval.mainContScript.continueAfterDeath = true;
				}
			}
			break;
		case Loc.ID.event_giveup_game:
			if (Gval.mainContScript != null)
			{
				hideContinueButtons();
				Gval.mainContScript.giveUpAfterDeath = true;
			}
			break;
		case Loc.ID.fox_attack:
			if (Gval.levelController != null)
				Gval.levelController.attack();
			break;
		case Loc.ID.fox_boss_defeated_collect_koin:
			{
				int amount;
				// Needs both a target and a numeric arg; the koins are thrown from 2 units above
				// the target, and the level end is pushed 5 seconds ahead.
				if (target != null && int.TryParse(arg, out amount))
				{
					GloFu.throwOutKoins(amount, target.position + Vector3.up * 2f, null);
					levelEndTime = Mathf.Max(levelEndTime, Time.time + koinCollectTime);
				}
			}
			break;
		case Loc.ID.event_start_multiplayerbattle:
			GlobalController.currentGameMode = GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE;
			panels.closePanel(Gval.MENUPANEL.MultiPlayerPanel);
			pp.startLevel(false);
			break;

		// ---- popups and confirm panels ----
		case Loc.ID.button_ok:
		case Loc.ID.button_yeah:
			// OK and Yeah answer the popup with false; Cancel answers it with true.
			if (pp.popupPanel != null)
				pp.popupPanel.GetComponent<PopupPanel>().popupButtonPressed(false);
			break;
		case Loc.ID.button_cancel:
			// Without a popup, Cancel goes to the unlock panel if one is open.
			if (pp.popupPanel != null)
				pp.popupPanel.GetComponent<PopupPanel>().popupButtonPressed(true);
			else if (panels.getInstance(Gval.MENUPANEL.UnlockPanel) != null)
				((UnlockPanel)panels.getInstance(Gval.MENUPANEL.UnlockPanel)).cancel();
			break;
		case Loc.ID.button_unlock:
			if (panels.getInstance(Gval.MENUPANEL.UnlockPanel) != null)
				((UnlockPanel)panels.getInstance(Gval.MENUPANEL.UnlockPanel)).unlock();
			break;
		case Loc.ID.ui_text_nointernetconnection:
			pp.showPopup(PopupPanel.POPUPTYPE.INFO, Loc.getString(Loc.ID.ui_text_nointernetconnection), true);
			break;

		// ---- social ----
		case Loc.ID.button_fb_login:
			SocialMediaManager.instance.facebook.startAuthenticate();
			break;
		case Loc.ID.ui_login_google:
			SocialMediaManager.instance.gplay.startAuthenticate();
			break;
		case Loc.ID.button_twitter:
			pp.showTwitterPanel();
			break;

		// ---- shop ----
		case Loc.ID.button_buy_coins:
			// The number is the shop's start tab: 0 for coins, 2 for energy.
			openShop(0);
			break;
		case Loc.ID.button_buy_energy:
			openShop(2);
			break;
		case Loc.ID.button_openchest:
			{
				int startType;
				// On an unparsable arg TryParse leaves startType at 0, the same start as
				// button_buy_coins.
				int.TryParse(arg, out startType);
				openShop(startType);
			}
			break;
		case Loc.ID.button_buy:
			{
				ShopPanel shop = (ShopPanel)panels.getInstance(Gval.MENUPANEL.ShopPanel);
				int index;
				// arg is the shop item's index; a non-number arg does nothing.
				if (shop != null && int.TryParse(arg, out index))
					shop.buyItem(index);
			}
			break;
		case Loc.ID.button_buy_pack:
			{
				ShopPanel shop = (ShopPanel)panels.getInstance(Gval.MENUPANEL.ShopPanel);
				int eventId;
				if (shop != null && int.TryParse(arg, out eventId))
					shop.packItemBought(eventId);
			}
			break;

		// ---- world map ----
		case Loc.ID.button_worldMap_chest:
			if (target != null)
				pp.tableMap.chestClicked(target);
			break;
		case Loc.ID.event_show_roadblockinfo:
			{
				// The road block may sit on the clicked object itself or on one of its parents.
				RoadBlock roadBlock = findRoadBlock(target);
				if (roadBlock != null)
					roadBlock.showFloatingInfo();
			}
			break;
		case Loc.ID.event_clear_roadblock:
			{
				RoadBlock roadBlock = findRoadBlock(target);
				if (roadBlock != null)
					roadBlock.clearRoadBlock();
			}
			break;
		case Loc.ID.event_vault_explosion:
			Instantiate(vaultExplosionPrefab, pp.tableMap.huntersVaultPosition.position, Quaternion.identity);
			break;
		case Loc.ID.event_clientside:
		case Loc.ID.event_open_client_event_panel:
			feedItemClicked(arg, target);
			break;

		// ---- goal view, game over, profile ----
		case Loc.ID.event_switch_challenge_info:
			pp.infoView.switchChallengeInfo(arg);
			break;
		case Loc.ID.button_show_detailed_score:
			{
				GameOverPanel gameOver = (GameOverPanel)panels.getInstance(Gval.MENUPANEL.GameOverPanel);
				if (gameOver != null)
					gameOver.scoreInfoClicked();
			}
			break;
		case Loc.ID.ui_watch_ad:
		case Loc.ID.ui_text_doublekoins:
			{
				GameOverPanel gameOver = (GameOverPanel)panels.getInstance(Gval.MENUPANEL.GameOverPanel);
				if (gameOver != null)
					gameOver.watchAdToDoubleEarnedKoins();
			}
			break;
		case Loc.ID.button_take_result_pic:
			{
				GameOverPanel gameOver = (GameOverPanel)panels.getInstance(Gval.MENUPANEL.GameOverPanel);
				if (gameOver != null)
					gameOver.takeResultsPicture();
			}
			break;
		case Loc.ID.button_share_result:
			{
				GameOverPanel gameOver = (GameOverPanel)panels.getInstance(Gval.MENUPANEL.GameOverPanel);
				if (gameOver != null)
					gameOver.shareResultToFacebook();
			}
			break;
		case Loc.ID.button_close_result_pic:
			{
				GameOverPanel gameOver = (GameOverPanel)panels.getInstance(Gval.MENUPANEL.GameOverPanel);
				if (gameOver != null)
					gameOver.cancelFacebookShare();
			}
			break;
		case Loc.ID.button_next:
			{
				ChallengeDonePanel challengeDone = (ChallengeDonePanel)panels.getInstance(Gval.MENUPANEL.ChallengeCompleted);
				if (challengeDone != null)
					challengeDone.acceptListenerPressed();
			}
			break;
		case Loc.ID.ui_gift:
			{
				OpenGiftPanel gift = (OpenGiftPanel)panels.getInstance(Gval.MENUPANEL.OpenGiftPanel);
				if (gift != null)
					gift.giftClicked();
			}
			break;
		case Loc.ID.ui_text_claim:
			{
				ProfilePanel profile = (ProfilePanel)panels.getInstance(Gval.MENUPANEL.ProfilePanel);
				if (profile != null)
					profile.claimButtonClicked(arg, arg.EndsWith("_Double"));
			}
			break;

		// ---- multiplayer ----
		case Loc.ID.ui_text_multiplayer:
			panels.showPanelAsync(Gval.MENUPANEL.MultiPlayerPanel);
			break;
		case Loc.ID.event_search_multiplayer_opponent:
			{
				MultiPlayerBattlePanel mp = (MultiPlayerBattlePanel)panels.getInstance(Gval.MENUPANEL.MultiPlayerPanel);
				if (mp != null)
					mp.startOpponentSearch();
			}
			break;
		case Loc.ID.button_pay_for_battle:
			{
				MultiPlayerBattlePanel mp = (MultiPlayerBattlePanel)panels.getInstance(Gval.MENUPANEL.MultiPlayerPanel);
				if (mp != null)
					mp.payForBattle();
			}
			break;
		case Loc.ID.event_close_mulplayerbattleui:
			{
				MultiPlayerBattlePanel mp = (MultiPlayerBattlePanel)panels.getInstance(Gval.MENUPANEL.MultiPlayerPanel);
				if (mp != null)
					mp.cancelOpponentSearch();
				panels.closePanel(Gval.MENUPANEL.MultiPlayerPanel);
			}
			break;
		case Loc.ID.event_openmultiplayerinfo:
			panels.showPanelAsync(Gval.MENUPANEL.MultiplayerInfoPanel);
			break;
		case Loc.ID.event_closemultiplayerinfo:
			panels.closePanel(Gval.MENUPANEL.MultiplayerInfoPanel);
			break;

		// ---- loadout selection and the upgrade panels ----
		case Loc.ID.event_showselecobjinfo:
		case Loc.ID.button_selected_info:
			{
				int show;
				if (int.TryParse(arg, out show))
					pp.SelectObjectsPanel.infoButtonClicked(show);
			}
			break;
		case Loc.ID.event_selectionpanel:
			openSelectionPanel(arg);
			break;
		case Loc.ID.event_closeselectionpanel:
			panels.closePanel(Gval.MENUPANEL.SelectionPanel);
			// "c" means the panel was opened from the goal view or character select, and the
			// player returns there; otherwise to the level map.
			if (pp.SelectionPanelFromLevelOrGoalView == "c")
				pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.CharacterSelect, true);
			else
				pp.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.LevelSelect, true);
			break;
		case Loc.ID.event_select_item:
		case Loc.ID.event_select_hat:
			selectItem(arg, target);
			break;
		case Loc.ID.event_upgradepanel:
			upgradePanelEvent(arg);
			break;
		case Loc.ID.event_switchinfoui:
			{
				MenuPanelBase top = panels.getTopInstance();
				if (top != null)
					top.switchInfoUILayout(arg);
			}
			break;
		case Loc.ID.ui_restricted_clicked:
			// first click on "unlock": ask for confirmation
			setTopPanelInfo(arg == "player_char_locked" ? "confirm_unlock" : arg);
			break;
		case Loc.ID.ui_upgrade_character:
			// first click on "upgrade": ask for confirmation
			setTopPanelInfo(arg == "unlock_upgrade_item" ? "confirm_upgrade" : arg);
			break;
		case Loc.ID.event_unlockitem:
			// the confirm click
			if (arg == "confirm_unlock")
				setTopPanelInfo("unlock_item");
			else if (arg == "confirm_upgrade")
				setTopPanelInfo("unlock_upgrade_item");
			else
				setTopPanelInfo(arg);
			break;
		case Loc.ID.ui_character_unlock:
			// the character locked screen's unlock button: the unlock panel asks, its OK sends button_unlock
			pp.unlockCharacter();
			break;
		case Loc.ID.ui_text_usediamondswakeup:
			// the sleeping character's wake-now button: the diamonds end its rest, the regen check wakes and saves it
			if (ScoreCounter.instance.payWithDiamonds(ResLoad.instance.generalConfigsAsset.fillCharacterEnergyCost))
			{
				Settings.saveSettingsUserAsync(); // so the diamonds paid are not lost
				GlobalController.selectedCharacter.timestampLastStaminaRegen = 0;
				ScoreCounter.instance.checkCharacterStaminaRegen(GlobalController.selectedCharacter, true);
			}
			break;
		case Loc.ID.button_free_upgrade:
			{
				MenuPanelBase p = panels.getInstance(Gval.MENUPANEL.CharacterUpgradePanel);
				// Switches the open character upgrade panel to its ad-paid upgrade state; nothing
				// happens when that panel is not open.
				if (p != null)
					p.setInfo("unlock_upgrade_item_ad");
			}
			break;
		}
	}

	void hideContinueButtons()
	{
		// Does nothing without a game camera or its icons.
		if (Gval.mainCamScript == null || Gval.mainCamScript.icons == null)
			return;
		Gval.mainCamScript.icons.giveupButton.gameObject.SetActive(false);
		Gval.mainCamScript.icons.continueButton.gameObject.SetActive(false);
	}

	void openShop(int startType)
	{
		// Set before the panel is shown, so it opens at the requested tab.
		ShopPanel.startType = startType;
		ProgressPanelsV2.instance.openBuyMenuToBuyCoins();
		MenuPanels.instance.showPanelAsync(Gval.MENUPANEL.ShopPanel);
	}

	RoadBlock findRoadBlock(Transform target)
	{
		if (target == null)
			return null;
		RoadBlock roadBlock = target.GetComponent<RoadBlock>();
		if (roadBlock == null)
			roadBlock = target.GetComponentInParent<RoadBlock>();
		return roadBlock;
	}

	void setTopPanelInfo(string info)
	{
		// Does nothing when no panel is open.
		MenuPanelBase top = MenuPanels.instance.getTopInstance();
		if (top != null)
			top.setInfo(info);
	}

	// feed tile codes (NotificationCreator): "3" starter pack, "4" daily event, "5" free upgrade,
	// "6" hunters' vault alert, "-1" unlock notice
	void feedItemClicked(string arg, Transform target)
	{
		// Code "5" opens the character selection list and "3" opens shop tab 3; every other code,
		// the "4", "6" and "-1" tiles included, goes to the level map.
		if (arg == "5")
		{
			openSelectionPanel("1");
		}
		else if (arg == "3")
		{
			openShop(3);
		}
		else
		{
			ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.LevelSelect, true);
		}

		if (target != null)
		{
			NotificationObject note = target.GetComponent<NotificationObject>();
			// Removes the clicked tile from the feed when it has a positive event id.
			if (note != null && note.eventId > 0)
				ProgressPanelsV2.instance.destroyFeedViewItem(note.eventId);
		}
	}

	// arg "1" characters, "2" helpers, "3" accessories, optionally followed by the screen it was
	// opened from ("c" = goal view / character select)
	void openSelectionPanel(string arg)
	{
		// Closed first, so a list that is already open is loaded again with the new arg.
		MenuPanels.instance.closePanel(Gval.MENUPANEL.SelectionPanel);
		ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.SelectionScreen, true);
		MenuPanels.instance.loadPanelPrefab(Gval.MENUPANEL.SelectionPanel, false, MenuPanels.ActionOnLoadDone.InstantiateShowAnimated, arg);
	}

	void openUpgradePanel(Gval.MENUPANEL panel, string arg)
	{
		// The upgrade panels are shown on the platform display screen, and arg tells the panel
		// where its cancel returns.
		ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.PlatformDisplay, true);
		MenuPanels.instance.loadPanelPrefab(panel, false, MenuPanels.ActionOnLoadDone.InstantiateShowAnimated, arg);
	}

	// upgrade button of the loadout screen ("1c", "2c", "3", "3c") and cancel of the upgrade panels
	// ("1c_back".. when opened from the loadout screen, else the selection list index)
	void upgradePanelEvent(string arg)
	{
		MenuPanels panels = MenuPanels.instance;
		switch (arg)
		{
		case "1c":
			GlobalController.updgradeCharacter = GlobalController.selectedCharacter;
			openUpgradePanel(Gval.MENUPANEL.CharacterUpgradePanel, arg);
			break;
		case "2c":
			// Without a chosen general boost the helper button does nothing.
			if (GlobalController.currentGeneralBoost != null)
			{
				GlobalController.currentGeneralUpgradeBoost = GlobalController.currentGeneralBoost;
				openUpgradePanel(Gval.MENUPANEL.HelperUpgradePanel, arg);
			}
			break;
		case "3":
			GlobalController.currentUpgradeAccessory = GlobalController.currentAccessory;
			GlobalController.updgradeCharacter = GlobalController.selectedCharacter; // the platform shows the hat on it
			// The accessory panel gets "3c", so its cancel follows the loadout route.
			openUpgradePanel(Gval.MENUPANEL.AccessoryPanel, "3c");
			break;
		case "3c":
			openSelectionPanel(arg);
			break;
		case "1c_back":
		case "2c_back":
		case "3c_back":
			// Every upgrade panel is closed, whichever of them is open, and the player goes back
			// to character select.
			panels.closePanel(Gval.MENUPANEL.CharacterUpgradePanel);
			panels.closePanel(Gval.MENUPANEL.HelperUpgradePanel);
			panels.closePanel(Gval.MENUPANEL.AccessoryPanel);
			ProgressPanelsV2.instance.changeMenuScreen((int)ProgressPanelsV2.MenuScreen.CharacterSelect, true);
			break;
		default:
			// cancel of a panel opened from the selection list: back to that list
			panels.closePanel(Gval.MENUPANEL.CharacterUpgradePanel);
			panels.closePanel(Gval.MENUPANEL.HelperUpgradePanel);
			panels.closePanel(Gval.MENUPANEL.AccessoryPanel);
			// For arg "2" the helper selection list opens again.
			openSelectionPanel(arg);
			break;
		}
	}

	// a SelectionItemTemplate was clicked; arg tells which list it belongs to
	void selectItem(string arg, Transform target)
	{
		// Needs a clicked SelectionItemTemplate; anything else is ignored.
		if (target == null)
			return;
		SelectionItemTemplate item = target.GetComponent<SelectionItemTemplate>();
		if (item == null)
			return;

		if (arg == "SelectionPanel")
		{
			SelectionPanel selection = (SelectionPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.SelectionPanel);
			if (selection != null)
			{
				selection.globalType = item.globalType;
				selection.id = item.id;
				MenuPanels.instance.closePanel(Gval.MENUPANEL.SelectionPanel); // its closeMe opens the upgrade panel
			}
			return;
		}

		// An item's caller panel takes priority; without a caller, ProgressPanelsV2's own panel is
		// used.
		SelectObjectsPanel objects = item.caller != null ? item.caller.GetComponent<SelectObjectsPanel>() : ProgressPanelsV2.instance.SelectObjectsPanel;
		switch (arg)
		{
		case "SelectObjectsPanel_character":
			objects.changeCharacter(item.globalType, item);
			break;
		case "SelectObjectsPanel_helper":
			objects.changeHelper(item.globalType, item);
			break;
		case "SelectObjectsPanel_accessory":
			objects.changeAccessory(item.globalType, item);
			break;
		case "SelectObjectsPanel_locked_character":
		case "SelectObjectsPanel_locked_premium_character":
			// A locked character or helper opens its upgrade panel with the loadout return code,
			// so cancel goes back to character select.
			GlobalController.updgradeCharacter = ResLoad.instance.findCharacterInfoAsset_all(item.globalType);
			openUpgradePanel(Gval.MENUPANEL.CharacterUpgradePanel, "1c");
			break;
		case "SelectObjectsPanel_locked_helper":
			GlobalController.currentGeneralUpgradeBoost = ResLoad.instance.returnHelperAsset(item.globalType);
			openUpgradePanel(Gval.MENUPANEL.HelperUpgradePanel, "2c");
			break;
		case "SelectObjectsPanel_locked_accessory":
			GlobalController.currentUpgradeAccessory = ResLoad.instance.findAccessoryInfoAsset(item.id);
			GlobalController.updgradeCharacter = GlobalController.selectedCharacter;
			openUpgradePanel(Gval.MENUPANEL.AccessoryPanel, "3c");
			break;
		}
	}
}
