/*
 * Turns touch, gamepad, keyboard/mouse and randomized test input into gameplay steering,
 * boost-icon clicks and main-menu taps and drags. Update picks handlers by game state. The gamepad
 * check runs first and can set inputUsedForFrame, which makes the later checks in the same frame
 * return early. LateUpdate clears that flag again. In game, every path ends in
 * determineInGameAction and handleTurningDirection, where a NaN x means stop and the screen half
 * gives the turn sign. In the menu, determineInMenuAction routes by the current menu screen and
 * uses dragList to follow each finger id from Began through Moved to Ended, with mouse and gamepad
 * posing as finger -2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// monitors touch, joystick and keyboard input for the game and the menu
/// </summary>
public class InputHandler: MonoBehaviour
{
    /// <summary>
    /// Raycasts from touches and cursors use this mask, and the hit transform goes to
    /// determineInGameAction or determineInMenuAction. Those two methods then dispatch on the hit
    /// object's tag ("uib", "Player", "MapLevelModel") or name.
    /// </summary>
    public LayerMask boostIconLayerMask;

    public float mousePinchSensitivity = 50f;
    /// <summary>
    /// Speed in screen fractions per second at or above which releasing a map drag becomes a flick
    /// in handle_dragTableMap. With the default 0.33333, a release moving a third of the screen
    /// width per second qualifies.
    /// </summary>
    public float flickTresholdScreenVel = 0.33333f;

    /// <summary>
    /// handle_mapLevelModel compares this against unscaled time. A tap on a level model also has to
    /// stay within 50 pixels of where it started.
    /// </summary>
    [Tooltip("how long can user slowpoke between mouseDown and mouseUp to have the mouseUp register as a click")]
    public float mouseClickMaxTime = 1.0f;

    /// <summary>
    /// Assigned in Awake. If several instances exist, the last one to awake is the one stored.
    /// </summary>
    public static InputHandler instance;

    /// <summary>
    /// Set by the gamepad handlers once they have consumed input, so every later handler that
    /// checks it returns early for the rest of the frame. LateUpdate resets it, so it never
    /// outlives one frame.
    /// </summary>
    [System.NonSerialized] public bool inputUsedForFrame = false;
    /// <summary>
    /// Time.time of the most recent input from any source. Awake seeds it, so the measured idle
    /// time starts at load rather than at zero.
    /// </summary>
    [System.NonSerialized] public float timeLastInput = 0f;
    /// <summary>
    /// Accumulates Time.deltaTime while steering input is held. It is reset to 0 on the first frame
    /// with no such input.
    /// </summary>
    [System.NonSerialized] public float timeHoldingInput;


    private Transform objectBeingDragged;

    /// <summary>
    /// holds the list of touches and objects that need to receive touch updates
    /// </summary>
    private ObjectDragList dragList;

    /// <summary>
    /// Single-bit layer mask built in Awake. The menu handlers use it to raycast for
    /// LevelSelectClickable objects before trying the boost-icon mask.
    /// </summary>
    int enemyLayer;

    /// <summary>
    /// Reused buffer for EventSystem.RaycastAll in the menu handlers. It is cleared whenever
    /// results were found, so it is empty again for the next call.
    /// </summary>
    List<RaycastResult> eventList;

    /// <summary>
    /// Steering sign from gamepads: -1 left, 0 none, +1 right. It persists across frames so that a
    /// direction pressed earlier keeps applying while the axis is only held.
    /// </summary>
    int joystickTurnDir;
    /// <summary>
    /// The direction whose rotation speed was last pushed to the player. The speed is only
    /// reapplied when a new press differs from it.
    /// </summary>
    int joystickLastTurnDir;
    /// <summary>
    /// Player rotation speed remembered from the last active or settled frame. It is restored on a
    /// quick re-press so that a brief neutral gap does not reset the turn speed.
    /// </summary>
    float joystickRotation;
    /// <summary>
    /// Seconds spent with no gamepad direction held. A press after less than 0.2 s counts as a
    /// quick re-press in checkGameInput_joystic.
    /// </summary>
    float joystickTimeNeutral;

    void Awake()
    {
        instance = this;

        // predefine  2 objects of hold
        this.dragList = new ObjectDragList(2);
        // NameToLayer returns a layer index, and the shift turns it into the bitmask
        // Physics.Raycast expects. For example, layer 9 gives 512.
        this.enemyLayer = (1 << LayerMask.NameToLayer("Enemy"));
        this.timeLastInput = Time.time;

        this.eventList = new List<RaycastResult>();
    }

    void Start()
    {

    }

	/// <summary>
	/// Joystick handlers run before touch so they can claim the frame through inputUsedForFrame.
	/// With automaticTesting on, the random fake handlers replace touch entirely. All three
	/// cinematic handlers have empty bodies.
	/// </summary>
	void Update()
    {
        if (this.inputUsedForFrame) return;
        switch (GloFu.gameState) {
            case GlobalController.CAMERASETTING.GAME:
                this.checkGameInput_joystic();
                if (Settings.instance.features.automaticTesting) this.checkGameInput_fakemousescript();
                else this.checkGameInput_touch();
                break;
            case GlobalController.CAMERASETTING.MAINMENU:
                this.checkMenuInput_joystic();
                if (Settings.instance.features.automaticTesting) this.checkMenuInput_fakemousescript();
                else this.checkMenuInput_touch();
                break;
            case GlobalController.CAMERASETTING.CINEMATIC:
                this.checkCinematicInput_touch();
                this.checkCinematicInput_joystic();
                break;
        }
	}

    /// <summary>
    /// LateUpdate runs after every Update of the frame. Clearing the flag here lets the next
    /// frame's handlers run again.
    /// </summary>
    void LateUpdate()
    {
        this.inputUsedForFrame = false;
    }

    /// <summary>
    /// converts a screen position to a position relative to the screen center, clamped to [-0.5, 0.5]
    /// </summary>
    /// <param name="pressedPosition"></param>
    /// <returns></returns>
    private Vector3 getCanvasPosition(Vector2 pressedPosition)
    {
        // Maps pixels to fractions of the screen centred on zero. For example, on a 1920x1080
        // screen, (1440, 270) becomes (0.25, -0.25). A position left of the screen, x = -10, gives
        // -0.505, which the clamp below pulls to -0.5.
        Vector2 temp = pressedPosition;
        Vector2 rpos = new Vector2((temp.x / Screen.width) - .5f, (temp.y / Screen.height) - .5f);
        if (rpos.x < -0.5f) rpos.x = -0.5f;
        else if (rpos.x > +0.5f) rpos.x = +0.5f;

        if (rpos.y < -0.5f) rpos.y = -0.5f;
        else if (rpos.y > +0.5f) rpos.y = +0.5f;
        return rpos;
    }



    /// <summary>
    /// Handles at most two fingers. A new finger first tries a boost icon within 30 units;
    /// otherwise it steers toward its screen half. A lifted finger hands steering to any finger
    /// still down, or stops turning. Each new finger also counts a left or right press for
    /// analytics and the press achievement.
    /// </summary>
    private void checkGameInput_touch()
    {
        if (this.inputUsedForFrame) return;
        int numTouches = Input.touchCount;
        // Only the first two touches are read, which matches the two drag slots created in Awake.
        if (numTouches > 2) numTouches = 2;
        if (numTouches > 0)
        {
            this.timeLastInput = Time.time;
            this.timeHoldingInput += Time.deltaTime;
        }
        else {
            // With no finger down, steering is zeroed here directly rather than through
            // handleTurningDirection. That keeps the player from turning on after the last finger
            // lifts.
            this.timeHoldingInput = 0f;
            if (Gval.playerController.isActiveAndEnabled)
                Gval.playerController.turnDir = 0;
        }


        for (int i = 0; i < numTouches; i++)
        {

            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                RaycastHit hit;
                Ray ray = GlobalController.activeCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, 0));
                // Only boost icons within 30 units of the camera count. A miss passes null, which
                // makes determineInGameAction steer instead.
                if (Physics.Raycast(ray, out hit, 30, boostIconLayerMask))
                {
                    this.determineInGameAction(hit.transform, touch.position);
                }
                else {
                    this.determineInGameAction(null, touch.position);
                }

                // Press analytics use the same screen-half split as steering. Exactly half the
                // width counts as right.
                if(touch.position.x < Screen.width/2f){
                    ScoreCounter.instance.analytic.num_pressLeft++;
                } else {
                    ScoreCounter.instance.analytic.num_pressRight++;
                }
                ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.PressInput, 1f, false);
            }
            else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {

            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                // NaN is the sentinel for no finger left, which handleTurningDirection turns into
                // turnDir 0. For example, if the left finger lifts while a right finger stays
                // down, otherFinger takes the right finger's position and turnDir becomes +1.
                Vector2 otherFinger = new Vector2(float.NaN, float.NaN);
                // The loop also visits the finger that is ending, but the phase check skips it. It
                // also skips any other finger that lifts in the same frame.
                for (int u = 0; u < numTouches; u++)
                {
                    Touch utouch = Input.GetTouch(u);
                    if (utouch.phase != TouchPhase.Ended && utouch.phase != TouchPhase.Canceled)
                    {
                        otherFinger = utouch.position;
                        break;
                    }
                }

                this.determineInGameAction(null, otherFinger);
            }
        }
    }

    /// <summary>
    /// A NaN x gives 0, an x below half the screen width gives -1, and anything else gives +1. On a
    /// 1080-wide screen, x = 200 gives -1 and x = 540 gives +1. Callers pass ±2000 to force a side:
    /// -2000 is always left, and +2000 is right on any screen up to 4000 pixels wide. Every branch
    /// first checks isActiveAndEnabled, so a disabled player is left untouched.
    /// </summary>
    private void handleTurningDirection(Vector2 inputPosition)
    {
        if (float.IsNaN(inputPosition.x))
        {
            if (Gval.playerController.isActiveAndEnabled)
                Gval.playerController.turnDir = 0;
        }
        else if (inputPosition.x < (Screen.width / 2f))
        {
            if (Gval.playerController.isActiveAndEnabled)
                Gval.playerController.turnDir = -1;
        }
        else
        {
            if (Gval.playerController.isActiveAndEnabled)
                Gval.playerController.turnDir = 1;
        }
    }

    /// <summary>
    /// Null or unrecognised hits fall back to steering by position. Outside boss levels, only "uib"
    /// objects are clicked. In boss levels, "Player" hits go to handle_playerClicked first. Clicks
    /// call MouseDownMethodCall.OnPointerClick with a null event, so the target object has to carry
    /// that component.
    /// </summary>
    private void determineInGameAction(Transform objectPressed, Vector2 inputPosition)
    {
        if (objectPressed == null)
        {
            // if player is not busy
            // determine the direction to turn
            handleTurningDirection(inputPosition);
        }
        else
        {

            if(Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.NONE){
                if (objectPressed.CompareTag("uib"))
                {
                    objectPressed.GetComponent<MouseDownMethodCall>().OnPointerClick(null);
                }
                else
                {
                    this.handleTurningDirection(inputPosition);
                }
            }
            else{
                if (objectPressed.CompareTag("Player"))
                {
                    this.handle_playerClicked(objectPressed, inputPosition);
                }
                else if (objectPressed.CompareTag("uib"))
                {
                    objectPressed.GetComponent<MouseDownMethodCall>().OnPointerClick(null);
                }
                else
                {
                    this.handleTurningDirection(inputPosition);
                }
            }
        }

    }


    /// <summary>
    /// fingerId ties phases together through dragList. Touch passes real ids, while the mouse and
    /// gamepad pass -2. Moved calls always arrive with a null objectPressed, so only Began and
    /// Ended carry a raycast hit.
    /// </summary>
    private void determineInMenuAction(Transform objectPressed, Vector2 inputPos, int fingerId, TouchPhase phase)
    {

        switch (ProgressPanelsV2.instance.currentMenuScreen)
        {
            case ProgressPanelsV2.MenuScreen.LevelSelect:
                {
                    // ignore if using special panels
                    if (MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.UnlockPanel) ||
                        MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.BuyPanel) ||
                        MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.LoginPanel) ||
                        MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.MultiPlayerPanel)
                    ) return;

                    // Empty space or an untagged hit starts a map drag under this finger. A level
                    // model gets its own drag entry so its release can be tested as a tap. A "uib"
                    // object is clicked at once and gets no drag entry.
                    if (phase == TouchPhase.Began)
                    {
                        if (objectPressed == null)
                        {
                            dragList.setNewTouch(ProgressPanelsV2.instance.tableMap.myTransform, fingerId, inputPos);
                        }
                        else if (objectPressed.CompareTag("MapLevelModel"))
                        {
                            dragList.setNewTouch(objectPressed, fingerId, inputPos);
                        }
                        else if (objectPressed.CompareTag("uib"))
                        {
                            objectPressed.GetComponent<MouseDownMethodCall>().OnPointerClick(null);
                        }
                        else
                        {
                            dragList.setNewTouch(ProgressPanelsV2.instance.tableMap.myTransform, fingerId, inputPos);
                        }
                    }
                    else if (phase == TouchPhase.Moved)
                    {
                        // Only fingers that began a drag are followed. Every followed drag pans
                        // the map, even one whose target is a level model, so dragging off a model
                        // still scrolls.
                        ObjectDragList.TouchInfo info = dragList.findWithId(fingerId);
                        if (info != null)
                        {
                            this.handle_dragTableMap(info, inputPos, false);
                        }
                    }
                    else if (phase == TouchPhase.Ended)
                    {
                        ObjectDragList.TouchInfo info = dragList.findWithId(fingerId);

                        if (info != null)
                        {
                            bool handled = false;
                            // Instance ids identify the map's transform. A drag that started on
                            // the map is finished with released = true, which allows a flick.
                            if (ProgressPanelsV2.instance.tableMap.myTransform.GetInstanceID() == info.target.GetInstanceID())
                            {
                                this.handle_dragTableMap(info, inputPos, true);
                                handled = true;
                            }
                            else
                            {
                                // A model drag counts as a tap only if the release lands on the
                                // same model while path drawing is off. handle_mapLevelModel can
                                // still refuse it for being too slow or too far, and in that case
                                // the release is handled as a map drag.
                                if (objectPressed != null && objectPressed.CompareTag("MapLevelModel") && !mapPathController.instance.pathDrawingEnabled)
                                {
                                    if (info.target.GetInstanceID() == objectPressed.GetInstanceID())
                                    {
                                        handled = this.handle_mapLevelModel(info, inputPos);
                                    }
                                }

                                if (!handled)
                                {
                                    this.handle_dragTableMap(info, inputPos, true);
                                }
                            }

                            // The entry is removed after handling, so the finger id can start a
                            // new drag later.
                            dragList.removeTouch(fingerId);
                        }
                    }

                    break;
                }

            case ProgressPanelsV2.MenuScreen.ShowSettings:
                {
                    // In settings, a Began on a "uib" object registers it for dragging. Moved then
                    // places that object under the finger on the menu canvas, and Ended drops the
                    // entry.
                    if (phase == TouchPhase.Moved)
                    {
                        ObjectDragList.TouchInfo info = dragList.findWithId(fingerId);
                        if (info != null && info.target != null)
                        {
                            Vector2 posPercent = getCanvasPosition(inputPos);
                            // Canvas size in world units. For example, an 800x600 rect at
                            // lossyScale 0.01 is 8x6. A finger at fraction (0.25, -0.25) then sits
                            // 2 right and 1.5 below the canvas position.
                            Vector2 canvasWidthHeight = new Vector2(
                                    MainMenu.instance.menuCanvas.rect.width * MainMenu.instance.menuCanvas.transform.lossyScale.x,
                                    MainMenu.instance.menuCanvas.rect.height * MainMenu.instance.menuCanvas.transform.lossyScale.y
                                );
                            Vector3 newPos = new Vector3(canvasWidthHeight.x * posPercent.x, canvasWidthHeight.y * posPercent.y, 0) + MainMenu.instance.menuCanvas.position;
                            info.target.position = newPos;
                        }
                    }
                    else if (phase == TouchPhase.Began)
                    {

                        if (objectPressed != null)
                        {
                            if (objectPressed.CompareTag("uib"))
                            {
                                dragList.setNewTouch(objectPressed, fingerId, inputPos);
                            }
                        }
                    }
                    else if (phase == TouchPhase.Ended)
                    {
                        dragList.removeTouch(fingerId);
                    }

                    break;
                }

            case ProgressPanelsV2.MenuScreen.Cartoon:
                {
                    // Any new touch on the cartoon screen forwards the cartoon-button event to the
                    // guide, whatever was hit.
                    if (phase == TouchPhase.Began)
                    {
                        foxGuide.instance.foxGuideEventReceived(Loc.ID.button_cartoon);
                    }
                    break;
                }

            case ProgressPanelsV2.MenuScreen.BoostInfo:
                {
                    // There is no phase check here, so the fox is clicked on every call that
                    // carries a hit object. For touch, mouse and gamepad, that means on both Began
                    // and Ended.
                    if (objectPressed != null && objectPressed.name == "fox")
                    {
                        objectPressed.GetComponent<MouseDownMethodCall>().OnPointerClick(null);

                    }
                    break;
                }

            case ProgressPanelsV2.MenuScreen.GameOver:
                {
                    // On game over, a touch only forwards the cartoon event while a cartoon
                    // instance exists.
                    if (MainMenu.instance.cartoonInstance != null && phase == TouchPhase.Began)
                    {
                        foxGuide.instance.foxGuideEventReceived(Loc.ID.button_cartoon);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Casts from the active camera through the screen point, with z 0 putting the origin on the
    /// near plane. It returns the nearest hit's transform within dist on the given layer mask, or
    /// null.
    /// </summary>
    private Transform fireRay(Vector2 inputPos, float dist, int layer)
    {
        RaycastHit hit;
        Ray ray = GlobalController.activeCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(inputPos.x, inputPos.y, 0));
        if (Physics.Raycast(ray, out hit, dist, layer))
        {
            return hit.transform;
        }
        return null;
    }

    /// <summary>
    /// Mouse and arrow-key counterpart of checkGameInput_touch, plus keyboard shortcuts: Space
    /// toggles invulnerability, B forces both boosts and toggles darkening, and keypad plus/minus
    /// step anti-aliasing. A Fire1 press raycasts boost icons within 25 units; a miss steers by
    /// mouse side.
    /// </summary>
    private void checkGameInput_editor()
    {
        if (this.inputUsedForFrame) return;

        bool triggerDown = Input.GetButtonDown("Fire1");

        if (triggerDown)
        {
            Vector2 inputPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            Transform hit = fireRay(inputPos, 25f, boostIconLayerMask);
            this.determineInGameAction(hit, inputPos);
            this.timeLastInput = Time.time;
        }

        bool turnLeft = Input.GetKeyDown(KeyCode.LeftArrow);
        bool turnRight = Input.GetKeyDown(KeyCode.RightArrow);
        if (turnLeft || turnRight) {
            // On the press frame GetKey is also true, so the ±2000 call below sets the real
            // direction. This NaN call only zeroes it first.
            this.determineInGameAction(null, new Vector2(float.NaN, float.NaN) );
            this.timeLastInput = Time.time;
            if (turnLeft)
            {
                ScoreCounter.instance.analytic.num_pressLeft++;
            }
            else
            {
                ScoreCounter.instance.analytic.num_pressRight++;
            }
            ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.PressInput, 1f, false);
        }

        // After releasing one arrow while the other is still held, the held branch below restores
        // the remaining direction in the same frame.
        if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow)) {
            this.determineInGameAction(null, new Vector2(float.NaN, float.NaN));
            this.timeLastInput = Time.time;
        }

        // A held left arrow wins over a held right arrow because of the else-if.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            this.determineInGameAction(null, new Vector2(-2000f, 0f));
            this.timeLastInput = Time.time;
            timeHoldingInput += Time.deltaTime;
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            this.determineInGameAction(null, new Vector2(+2000f, 0f));
            this.timeLastInput = Time.time;
            timeHoldingInput += Time.deltaTime;
        }
        else
        {
            this.timeHoldingInput = 0f;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            Gval.playerController.invulnerable = !Gval.playerController.invulnerable;
        }

		if(Input.GetKeyDown(KeyCode.B))
		{
			// Boost is forced here, and the second B check further down toggles darkening in the
			// same keypress.
			GlobalController.currentCharacterBoost.cameraValueInc = 1f;
			Gval.mainCamScript.setBoostActivation(1f, Gval.BOOSTTYPE.NORMALBOOST);
			Gval.mainCamScript.setBoostActivation(1f, Gval.BOOSTTYPE.GENERALBOOST);
		}

		if(Input.GetKeyDown(KeyCode.KeypadPlus))
		{
            Settings.instance.increaseAntiAliasing();
		}

        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            this.decreaseAntiAliasing();
        }

        if (Input.GetKeyDown(KeyCode.B)) {
            this.testingInGameBlackening();
        }

    }

    /// <summary>
    /// Sorts one axis into down, hold or release using a ±0.1 dead zone, adding counts into structs
    /// shared across all axes and gamepads. For example: last 0 and current -0.8 gives left.down;
    /// last -0.8 and current -0.9 gives left.hold; last -0.8 and current 0.05 gives left.release.
    /// Jumping from -0.8 straight to +0.8 counts nothing, because the dead zone was never crossed.
    /// </summary>
    private void checkTurning(
            float current, float last,
            ref InputHoldInfo left,
            ref InputHoldInfo right
        )
    {
        if (current != 0 && (last > -0.1f && last < +0.1f))
        {
            if (current < -0.1f)
            {
                left.down++;
            }
            else if (current > +0.1f)
            {
                right.down++;
            }
        }

        if (current < -0.1f && last < -0.1f)
        {
            left.hold++;
        }
        else if (current > +0.1f && last > +0.1f)
        {
            right.hold++;
        }

        if (current > -0.1f && current < +0.1f)
        {
            if (last < -0.1f || last > +0.1f)
            {
                if (last < -0.1f)
                {
                    left.release++;
                }
                else if (last > +0.1f)
                {
                    right.release++;
                }
            }
        }
    }

    /// <summary>
    /// Merges the d-pad and both sticks of all connected gamepads into one steering decision. The
    /// shoulder buttons send boost events. While a boss fight is paused behind a popup, the sticks
    /// move a cursor instead and button A clicks boost icons under it.
    /// </summary>
    private void checkGameInput_joystic()
    {
        if (this.inputUsedForFrame) return;
        JoystickData[] listJoys = JoysticManager.instance.listJoys;
        int numJoystics = listJoys.Length;
        if (JoysticManager.instance.numJoystics == 0)
        {
            return;
        }

        InputHoldInfo left = default(InputHoldInfo);
        InputHoldInfo right = default(InputHoldInfo);

        bool fireBoost0 = false;
        bool fireBoost1 = false;
        bool cursorPress = false;
        bool cursorHold = false;
        bool cursorRelease = false;

        for (int i = 0; i < numJoystics; i++)
        {
            if (listJoys[i] == null) continue;

            // The second argument is the axis value from the previous frame, which checkTurning
            // compares against the current value.
            this.checkTurning(
                listJoys[i].getButton(JoystickData.JoystickButtons.Dpad_X), listJoys[i].arrDataLast[11],
                    ref left, ref right
                );

            this.checkTurning(
                listJoys[i].getButton(JoystickData.JoystickButtons.StickLeft_X), listJoys[i].arrDataLast[15],
                    ref left, ref right
                );

            this.checkTurning(
                listJoys[i].getButton(JoystickData.JoystickButtons.StickRight_X), listJoys[i].arrDataLast[17],
                    ref left, ref right
                );

            if (listJoys[i].getButtonDown(JoystickData.JoystickButtons.Button_ShoulderL)) {
                fireBoost0 = true;
            }

            if (listJoys[i].getButtonDown(JoystickData.JoystickButtons.Button_ShoulderR))
            {
                fireBoost1 = true;
            }

            // A Button_A value of exactly 1 is treated as the press frame, and any value above 1
            // as held.
            if (listJoys[i].getButton(JoystickData.JoystickButtons.Button_A) == 1) {
                cursorPress = true;
            }

            if (listJoys[i].getButton(JoystickData.JoystickButtons.Button_A) > 1)
            {
                cursorHold = true;
            }

            if (listJoys[i].getButtonUp(JoystickData.JoystickButtons.Button_A))
            {
                cursorRelease = true;
            }

        }

        if (fireBoost0)
        {
            foxGuide.instance.foxGuideEventReceived(Loc.ID.goal_useGeneralBoost_target);
        }

        if(fireBoost1){
            foxGuide.instance.foxGuideEventReceived(Loc.ID.goal_useCharacterBoost_char);
        }

        // pointerPos is a 0-to-1 fraction with y flipped relative to Unity screen space. On
        // 1920x1080, (0.5, 0.25) becomes (960, 810).
        Vector2 cursorPos = new Vector2(
            JoysticManager.instance.pointerPos.x * Screen.width,
            JoysticManager.instance.pointerPos.y * Screen.height
        );
        cursorPos.y = Screen.height - cursorPos.y;
        bool cursorHandled = false;
        // if uiPopup is active and hiding the boss fight, then do cursor detection
        if (Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.NONE && Gval.levelController.bossFightOnHold && ScoreCounter.instance.clockPaused)
        {
            Vector2 inputCursor = Vector2.zero;
            for (int i = 0; i < numJoystics; i++)
            {
                if (listJoys[i] == null) continue;

                inputCursor.x += listJoys[i].getButton(JoystickData.JoystickButtons.StickLeft_X);
                inputCursor.y += listJoys[i].getButton(JoystickData.JoystickButtons.StickLeft_Y);
                inputCursor.x += listJoys[i].getButton(JoystickData.JoystickButtons.StickRight_X);
                inputCursor.y += listJoys[i].getButton(JoystickData.JoystickButtons.StickRight_Y);
            }
            // Both sticks of every pad are summed, then clamped, so two pads pushing the same way
            // move the cursor no faster than one.
            inputCursor.x = Mathf.Clamp(inputCursor.x, -1, +1);
            inputCursor.y = Mathf.Clamp(inputCursor.y, -1, +1);
            JoysticManager.instance.moveCursor(inputCursor);

            if (cursorPress)
            {
                RaycastHit hit;
                Ray ray = GlobalController.activeCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(cursorPos.x, cursorPos.y, 0));
                if (Physics.Raycast(ray, out hit, 30, boostIconLayerMask))
                {
                    this.determineInGameAction(hit.transform, cursorPos);
                    cursorHandled = true;
                }
            }
            return;
        }

        if (!cursorHandled)
        {

            // When left and right presses tie, the press is counted as right for analytics.
            if (left.down > 0 || right.down > 0)
            {
                this.timeLastInput = Time.time;

                if (left.down > right.down)
                {
                    ScoreCounter.instance.analytic.num_pressLeft++;
                }
                else
                {
                    ScoreCounter.instance.analytic.num_pressRight++;
                }
                ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.PressInput, 1f, false);
            }

            // Presses on opposite sides cancel. With no press but some hold, the previous
            // direction is kept. Only when nothing is active at all does the direction reset to 0.
            if (left.down > 0 && right.down > 0)
            {
                joystickTurnDir = 0;
            }
            else if (left.down > 0)
            {
                joystickTurnDir = -1; //left
            }
            else if (right.down > 0)
            {
                joystickTurnDir = +1; //right
            }
            else
            {
                if (left.hold == 0 && right.hold == 0 && left.down == 0 && right.down == 0)
                {
                    joystickTurnDir = 0;
                }
            }

            // This covers a hold with no stored direction, such as the first frame after
            // cancelling presses. Left holds take precedence.
            if (joystickTurnDir == 0)
            {
                if (left.hold > 0)
                {
                    joystickTurnDir = -1; //left
                }
                else if (right.hold > 0)
                {
                    joystickTurnDir = +1; //right
                }
            }

            // NaN is the default so that a zero direction becomes a stop in
            // handleTurningDirection.
            Vector2 inputPos;
            inputPos.x = float.NaN;
            inputPos.y = float.NaN;
            if (joystickTurnDir != 0)
            {
                inputPos.x = 2000f * joystickTurnDir;
            }
            if (left.hold > 0 || left.down > 0 || right.down > 0 || right.hold > 0)
            {
                this.determineInGameAction(null, inputPos);
                this.timeLastInput = Time.time;
                timeHoldingInput += Time.deltaTime;

                if (left.down > 0 || right.down > 0)
                {
                    // For a re-press within 0.2 s of neutral that changes direction, the player's
                    // rotation speed is reset to the remembered speed, but no lower than
                    // rotationSpeedDefault.
                    if (this.joystickTimeNeutral < 0.2f)
                    {
                        if (this.joystickRotation < Gval.playerController.rotationSpeedDefault)
                        {
                            this.joystickRotation = Gval.playerController.rotationSpeedDefault;
                        }
                        if (this.joystickLastTurnDir != this.joystickTurnDir)
                        {
                            this.joystickLastTurnDir = this.joystickTurnDir;
                            Gval.playerController.rotationSpeed = this.joystickRotation;
                        }
                    }
                }
                // While input is active, the remembered speed follows the player's live rotation
                // speed every frame.
                this.joystickRotation = Gval.playerController.rotationSpeed;
                this.joystickTimeNeutral = 0;
            }
            else
            {

                // A release sends NaN, stopping the turn, and resets hold time.
                if (left.release > 0 || right.release > 0)
                {
                    this.determineInGameAction(null, inputPos);
                    this.timeLastInput = Time.time;
                    this.timeHoldingInput = 0;
                }

                this.joystickTimeNeutral += Time.deltaTime;
                // Once neutral has lasted 0.2 s, the remembered speed follows the live value, so
                // later presses count as fresh.
                if (this.joystickTimeNeutral >= 0.2f)
                {
                    this.joystickRotation = Gval.playerController.rotationSpeed;
                }
            }
            // This is reached whenever any gamepad is reported connected and no boss fight is
            // paused. It makes checkGameInput_touch skip the rest of the frame.
            this.inputUsedForFrame = true;
        }
    }

	private void checkGameInput_fakemousescript(){

		if(Settings.instance.features.automaticTesting){
            this.checkMenuInput_fakemousescript();

			bool turnLeft = false;
			bool turnRight = false;
			bool turnLeftPress = false;
			bool turnRightPress = false;
			bool turnLeftRelease = false;
			bool turnRightRelease = false;

			bool useBoost = false;
			Vector2 cursorPos = Vector2.zero;

			// Looked up every call. It requires a scene object named "EventSystem" carrying a
			// MouseRandomizer; otherwise GetComponent is called on null and throws.
			MouseRandomizer mr = GameObject.Find("EventSystem").GetComponent<MouseRandomizer>();

			float i1 = UnityEngine.Random.Range(-1f, 1f);
			float i2 = UnityEngine.Random.Range(-1f, 1f);
			if (i1 != 0 && i2 == 0)
			{
				if (i1 < -0.1f)
				{
					turnLeftPress = true;
				}
				else if (i1 > +0.1f)
				{
					turnRightPress = true;
				}
			}

			if (i1 < -0.1f && i2 < -0.1f)
			{
				turnLeft = true;
			}
			else if (i1 > 0.1f && i2 > 0.1f)
			{
				turnRight = true;
			}

			if (i1 == 0 && i2 != 0)
			{
				if (i2 < -0.1f)
				{
					turnLeftRelease = true;
				}
				else if (i2 > +0.1f)
				{
					turnRightRelease = true;
				}

				cursorPos.x += UnityEngine.Random.Range(-1f, 1f);
				cursorPos.y += UnityEngine.Random.Range(-1f, 1f);
				cursorPos.x += UnityEngine.Random.Range(-1f, 1f);
				cursorPos.y += UnityEngine.Random.Range(-1f, 1f);

				if (UnityEngine.Random.Range(0f, 1f) <= 0.5)
				{
					useBoost = true;
				}
			}

			cursorPos.x = Mathf.Clamp(cursorPos.x, -1, +1);
			cursorPos.y = Mathf.Clamp(cursorPos.y, -1, +1);


			Vector2 cursorScreen = new Vector2(
				mr.pointerPos.x * Screen.width,
				mr.pointerPos.y * Screen.height
			);
			// MouseRandomizer.pointerPos uses the same flipped-y 0-to-1 convention as the gamepad
			// cursor.
			cursorScreen.y = Screen.height - cursorScreen.y;
			bool cursorHandled = false;
            if (useBoost)
            {
                RaycastHit hit;
                Ray ray = GlobalController.activeCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(cursorScreen.x, cursorScreen.y, 0));
                if (Physics.Raycast(ray, out hit, 30, boostIconLayerMask))
                {
                    this.determineInGameAction(hit.transform, cursorScreen);
                    cursorHandled = true;
                }
            }

			if (!cursorHandled)
			{


				if (turnLeftPress || turnRightPress)
				{
					this.determineInGameAction(null, new Vector2(float.NaN, float.NaN));
					this.timeLastInput = Time.time;

                    if (turnLeftPress)
                    {
                        ScoreCounter.instance.analytic.num_pressLeft++;
                    }
                    else
                    {
                        ScoreCounter.instance.analytic.num_pressRight++;
                    }
                    ScoreCounter.instance.updateAchievement(Gval.CHALLENGETYPE.PressInput, 1f, false);
				}

				if (turnLeftRelease || turnRightRelease)
				{
					this.determineInGameAction(null, new Vector2(float.NaN, float.NaN));
					this.timeLastInput = Time.time;
				}

				// A held or freshly pressed side sends ±2000 after any NaN call above. Left is
				// checked first.
				if (turnLeft || turnLeftPress)
				{
					this.determineInGameAction(null, new Vector2(-2000f, 0f));
					this.timeLastInput = Time.time;
					timeHoldingInput += Time.deltaTime;
				}
				else if (turnRight || turnRightPress)
				{
					this.determineInGameAction(null, new Vector2(+2000f, 0f));
					this.timeLastInput = Time.time;
					timeHoldingInput += Time.deltaTime;
				}
				else
				{
					this.timeHoldingInput = 0f;
				}
			}
		}
	}

    /// <summary>
    /// Touch handling for the menu. With no touches, every drag slot is cleared so stale drags
    /// cannot survive. New touches are logged to the click heatmap. On level select, a touch is
    /// first checked against UI, then against LevelSelectClickable, and only then forwarded as
    /// Began. Ended raycasts again so the release target is known, and Moved forwards a null
    /// target. Stationary and Canceled touches are ignored.
    /// </summary>
    private void checkMenuInput_touch()
    {
        if (this.inputUsedForFrame) return;
        int numTouches = Input.touchCount;
        if (numTouches > 0)
        {
            this.timeLastInput = Time.time;
        }
        else
        {
            // Resetting the count and setting ids to -1 marks every slot free, so findWithId
            // cannot match an old finger.
            this.dragList.numDraggingObjects = 0;
            for (int i = 0, iL = this.dragList.dragList.Length; i < iL; ++i)
            {
                this.dragList.dragList[i].touchId = -1;
            }
        }

        for (int i = 0; i < numTouches; i++)
        {

            Touch touch = Input.GetTouch(i);
			Vector2 touchPos = touch.position;
            if (touch.phase == TouchPhase.Began)
            {

                // Heatmap positions are stored as 0-to-1 screen fractions, with the menu screen
                // cast to short. For example, a tap at (540, 960) on 1080x1920 logs (0.5, 0.5).
                // Taps under the gift and level-up panels are not logged.
                if(Settings.instance.features.network){
	                if (!(MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.OpenGiftPanel)
	                    || MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.LevelUpPanel)
	                ))
	                {
                        ScoreCounter.instance.heatmapSenderClicks.addSnapshotMenu((short)ProgressPanelsV2.instance.currentMenuScreen,
							touchPos.x / Screen.width,
                            touchPos.y / Screen.height
						);
                    }
                }

				bool handled = false;
				if(ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect){
                    // first check if the level select popup is clicked
                    // if yes, abort the rest of update

                    Ray rayForWorld = GlobalController.activeCamera.GetComponent<Camera>().ScreenPointToRay(touchPos);

                    PointerEventData eventForWorld = new PointerEventData(EventSystem.current);
					eventForWorld.button = PointerEventData.InputButton.Left;
					eventForWorld.position = touchPos;
                    // Any UI element under the finger ends the whole method, so touches later in
                    // the list are skipped for this frame too.
                    EventSystem.current.RaycastAll(eventForWorld, eventList);
					if (eventList.Count > 0)
					{
						eventList.Clear();
						return;
					}

					// check if the level select is clicked
					Transform hitTransform = fireRay(touchPos, 100, enemyLayer);
					if (hitTransform != null)
					{
						LevelSelectClickable lsc = hitTransform.GetComponent<LevelSelectClickable>();
						if (lsc != null)
						{
							lsc.clickMe();
							handled = true;
						}
					}

				}

                if (!handled)
                {
                    Transform hitTransform = fireRay(touch.position, 100, boostIconLayerMask);
                    this.determineInMenuAction(hitTransform, touch.position, touch.fingerId, TouchPhase.Began);
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
				Transform hitTransform = fireRay(touch.position, 100, boostIconLayerMask);
				this.determineInMenuAction(hitTransform, touch.position, touch.fingerId, TouchPhase.Ended);

            }
            else if (touch.phase == TouchPhase.Moved)
            {
                this.determineInMenuAction(null, touchPos, touch.fingerId, TouchPhase.Moved);
            }
        }
    }

    /// <summary>
    /// Mouse version of the menu handler. A Fire1 press maps to Began, a held button to Moved and a
    /// release to Ended, all as finger -2. The press frame sends no Moved because of the else-if.
    /// It also has debug keys for anti-aliasing, and D, which passes a random amount from -100 to
    /// -51 to payWithDiamonds and then saves settings asynchronously.
    /// </summary>
    private void checkMenuInput_editor()
    {
        if (this.inputUsedForFrame) return;
        bool triggerDown = Input.GetButtonDown("Fire1");
        if (triggerDown)
        {
			Vector2 inputPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            timeLastInput = Time.time;
			if(Settings.instance.features.network){
		        if (!(MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.OpenGiftPanel)
		            || MenuPanels.instance.isPanelActiveOrLoading(Gval.MENUPANEL.LevelUpPanel)
		        ))
		        {
                    ScoreCounter.instance.heatmapSenderClicks.addSnapshotMenu((short)ProgressPanelsV2.instance.currentMenuScreen, 
						inputPos.x / Screen.width,
						inputPos.y / Screen.height
					);
				}
			}

			bool handled = false;
            if(ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect){
                // first check if the level select popup is clicked
                // if yes, abort the rest of update

                Ray rayForWorld = GlobalController.activeCamera.GetComponent<Camera>().ScreenPointToRay(inputPos);

                PointerEventData eventForWorld = new PointerEventData(EventSystem.current);
                eventForWorld.button = PointerEventData.InputButton.Left;
                eventForWorld.position = inputPos;
                EventSystem.current.RaycastAll(eventForWorld, eventList);
                if (eventList.Count > 0)
                {
                    eventList.Clear();
                    return;
                }

                // check if the level select is clicked
                Transform hitTransform = fireRay(inputPos, 100, enemyLayer);
                if (hitTransform != null)
                {
                    LevelSelectClickable lsc = hitTransform.GetComponent<LevelSelectClickable>();
                    if (lsc != null)
                    {
                        lsc.clickMe();
                        handled = true;
                    }
                }
            }

            if (!handled)
            {
				Transform hitTransform = fireRay(inputPos, 100, this.boostIconLayerMask);
				this.determineInMenuAction(hitTransform, inputPos, -2, TouchPhase.Began);
            }
        }
        else if(Input.GetButton("Fire1")){
            Vector2 inputPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            this.determineInMenuAction(null, inputPos, -2, TouchPhase.Moved);
            timeLastInput = Time.time;
		}
        

        bool triggerUp = Input.GetButtonUp("Fire1");
        if (triggerUp)
        {
            this.timeLastInput = Time.time;
            Vector2 inputPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            Transform hitTransform = fireRay(inputPos, 100, boostIconLayerMask);
            this.determineInMenuAction(hitTransform, inputPos, -2, TouchPhase.Ended);
        }

        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            Settings.instance.increaseAntiAliasing();
        }

        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            Settings.instance.decreaseAntiAliasing();
        }

        if (Input.GetKeyDown(KeyCode.D)) {
            ScoreCounter.instance.payWithDiamonds(UnityEngine.Random.Range(-100,-50));
            Settings.saveSettingsUserAsync();
        }
    }

    /// <summary>
    /// Gamepad version of the menu handler. Button A from any pad is combined into press, hold and
    /// release, which act at the shared cursor as finger -2. Any A activity marks the frame used,
    /// so touch menu input is skipped that frame.
    /// </summary>
    private void checkMenuInput_joystic()
    {
        if (this.inputUsedForFrame) return;

        JoystickData[] listJoys = JoysticManager.instance.listJoys;
        int numJoystics = listJoys.Length;


        bool triggerDown = false;
        bool triggerHold = false;
        bool triggerUp = false;
        for (int i = 0; i < numJoystics; i++)
        {
            if (listJoys[i] == null) continue;

            if (listJoys[i].getButton(JoystickData.JoystickButtons.Button_A) == 1)
            {
                triggerDown = true;
            }

            if (listJoys[i].getButton(JoystickData.JoystickButtons.Button_A) > 1)
            {
                triggerHold = true;
            }

            if (listJoys[i].getButtonUp(JoystickData.JoystickButtons.Button_A))
            {
                triggerUp = true;
            }
        }



        // countSomeButtondown can only be 0 or 1. It records whether any A state was seen this
        // frame.
        int countSomeButtondown = 0;
        if (triggerDown || triggerHold || triggerUp) countSomeButtondown++;

        Vector2 cursorPos = new Vector2(
            JoysticManager.instance.pointerPos.x * Screen.width,
            JoysticManager.instance.pointerPos.y * Screen.height
        );
        cursorPos.y = Screen.height - cursorPos.y;
        if (triggerDown)
        {
            this.timeLastInput = Time.time;
            bool handled = false;
            // The same level-select order as touch: a UI hit aborts the method before the flag
            // below is set, then LevelSelectClickable is tried, then the normal menu dispatch.
            if(ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect){
                // first check if the level select popup is clicked
                // if yes, abort the rest of update

                Ray rayForWorld = GlobalController.activeCamera.GetComponent<Camera>().ScreenPointToRay(cursorPos);

                PointerEventData eventForWorld = new PointerEventData(EventSystem.current);
                eventForWorld.button = PointerEventData.InputButton.Left;
                eventForWorld.position = cursorPos;
                EventSystem.current.RaycastAll(eventForWorld, eventList);
                if (eventList.Count > 0)
                {
                    eventList.Clear();
                    return;
                }

                // check if the level select is clicked
                Transform hitTransform = fireRay(cursorPos, 100, enemyLayer);
                if (hitTransform != null)
                {
                    LevelSelectClickable lsc = hitTransform.GetComponent<LevelSelectClickable>();
                    if (lsc != null)
                    {
                        lsc.clickMe();
                        handled = true;
                    }
                }
            }

            if (!handled)
            {
                Transform hitTransform2 = fireRay(cursorPos, 100, boostIconLayerMask);
                this.determineInMenuAction(hitTransform2, cursorPos, -2, TouchPhase.Began);
            }
        }
        else if (triggerHold)
        {
            this.determineInMenuAction(null, cursorPos, -2, TouchPhase.Moved);
            this.timeLastInput = Time.time;
        }

        if (triggerUp)
        {
            this.timeLastInput = Time.time;
            Transform hitTransform = fireRay(cursorPos, 100, boostIconLayerMask);
            this.determineInMenuAction(hitTransform, cursorPos, -2, TouchPhase.Ended);
        }

        if (countSomeButtondown > 0) this.inputUsedForFrame = true;
    }

	/// <summary>
	/// Random menu clicks for automatic testing. Three independent coin flips may set press, hold
	/// and release. Then r forces one of them: below 0.33 press, below 0.66 hold, else release. So
	/// at least one is always set. Press wins over hold, and release is handled independently.
	/// Unlike the real handlers, this skips the UI check on level select.
	/// </summary>
	private void checkMenuInput_fakemousescript(){
		if(Settings.instance.features.automaticTesting){
			bool triggerDown = false;
			bool triggerHold = false;
			bool triggerUp = false;
			if (UnityEngine.Random.Range(0f, 1f) <= 0.5f)
			{
				triggerDown = true;
			}

			if (UnityEngine.Random.Range(0f, 1f) <= 0.5f)
			{
				triggerHold = true;
			}

			if (UnityEngine.Random.Range(0f, 1f) <= 0.5f)
			{
				triggerUp = true;
			}

			float r = UnityEngine.Random.Range(0f, 1f);
			if(r < 0.33f){
				triggerDown = true;
			}else if (r < 0.66f){
				triggerHold = true;
			}else{
				triggerUp = true;
			}


            MouseRandomizer mr = GameObject.Find("EventSystem").GetComponent<MouseRandomizer>();
            Vector2 cursorPos = new Vector2(
                mr.pointerPos.x * Screen.width,
                mr.pointerPos.y * Screen.height
            );
            cursorPos.y = Screen.height - cursorPos.y;
			if (triggerDown)
			{
				this.timeLastInput = Time.time;
				bool handled = false;
				if(ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect){
					// check if the level select is clicked
					Transform hitTransform = fireRay(cursorPos, 100, enemyLayer);
					if (hitTransform != null)
					{
						LevelSelectClickable lsc = hitTransform.GetComponent<LevelSelectClickable>();
						if (lsc != null)
						{
							lsc.clickMe();
							handled = true;
						}
					}
				}

				if (!handled)
				{
					Transform hitTransform2 = fireRay(cursorPos, 100, boostIconLayerMask);
					this.determineInMenuAction(hitTransform2, cursorPos, -2, TouchPhase.Began);
				}
			}
			else if (triggerHold)
			{
				this.determineInMenuAction(null, cursorPos, -2, TouchPhase.Moved);
				this.timeLastInput = Time.time;
			}

			if (triggerUp)
			{
				this.timeLastInput = Time.time;
				Transform hitTransform = fireRay(cursorPos, 100, boostIconLayerMask);
				this.determineInMenuAction(hitTransform, cursorPos, -2, TouchPhase.Ended);
			}
		}
	}

    private void checkCinematicInput_touch()
    {

    }

    private void checkCinematicInput_editor()
    {

    }

    private void checkCinematicInput_joystic()
    {

    }

    private void handle_playerClicked(Transform target, Vector3 clickPixelCoord) {
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="info"></param>
    /// <param name="inputPos"></param>
    /// <returns>TRUE if action is taken</returns>
    private bool handle_mapLevelModel(ObjectDragList.TouchInfo info, Vector2 inputPos){

		// check duration from dragStart to release, and the distance
		float tdif = Time.unscaledTime - info.timeLast;
		float dist = Vector2.Distance(inputPos, new Vector2(info.startPos.x, info.startPos.y));
		if(tdif > mouseClickMaxTime || dist > 50) return false;


		ObjectGlobalInfo temp = info.target.GetComponent<ObjectGlobalInfo>();

		string[] strParts = temp.stringData.Split(new char[1]{','});
		if(strParts.Length != 2){
            foxGuide.instance.foxGuideEventReceivedTarget(Loc.ID.event_show_roadblockinfo, temp.stringData, info.target);
            return true;
		}
		int c, l;
		// int.Parse throws on a non-numeric part, so stringData must hold plain integers.
		c = int.Parse(strParts[0]); 
		l = int.Parse(strParts[1]); 

		if (ProgressPanelsV2.isLevelUnlocked(c + 1, l + 1))
        {
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_select_level, temp.stringData);
        }
		else{
			int c2 = c;
			int l2 = l;
			l2 = l2 - 1;
			if (l2 < 0)
			{
				c2 = c2 - 1;
				l2 = 0;

				if (c2 < 0)
				{
					c2 = 0;
				}
			}
			// The theme name of entry c, followed by the one-based level number. For l = 0 this
			// gives the theme name followed by "1".
			string levelStr = ResLoad.instance.themeInfos[c].theme.ToString() + (l + 1).ToString();
            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.ui_restricted_clicked, info.target, levelStr);
			NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.ui_level_up, this.transform, string.Empty);

			// Locked first levels of an entry also show roadblock info and a floating text above
			// the model.
			if (l <= 0)
			{
				string temp3 = string.Empty;
				temp3 = Loc.getString(Loc.ID.ui_text_clear_roadblock);

                NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.event_show_roadblockinfo, info.target, c.ToString());
                ProgressPanelsV2.instance.showFloatingText(temp3, Color.white, -1f, info.target, 0.1f, 5,0, false);
            }
		}

        return true;
    }

	/// <summary>
	/// Pans the level-select map by the finger's movement since lastPos, measured in screen
	/// fractions. On release, a fast enough last step becomes a flick. Nothing happens while the
	/// guide waits for an event, and lastPos is not updated then either. With two fingers dragging,
	/// the map does not move, but lastPos still follows the finger.
	/// </summary>
	private void handle_dragTableMap(ObjectDragList.TouchInfo info, Vector2 inputPos, bool released){

		if(foxGuide.instance.waitEvent != Loc.ID.loc_none) return;
		Vector2 lastPos = new Vector2(info.lastPos.x / Screen.width, info.lastPos.y / Screen.height);
		Vector2 curPos = (Vector2) (new Vector3(inputPos.x / Screen.width, inputPos.y / Screen.height));

		float diffX = curPos.x - lastPos.x;
		float diffY = curPos.y - lastPos.y;

		// two touches on the map do not pan it
		if (this.dragList.numDraggingObjects != 2)
		{
			Camera cam = ProgressPanelsV2.instance.tableMap.myCam;

			float height, topViewRangeFromCam, topViewRangeFromCamCenter;
			// Viewport extents are computed at the ground height of the first map marker. The
			// result scales screen fractions into world distance.
			float y = ProgressPanelsV2.instance.tableMap.worldPosMarkers[0].y;

	        GloFu.cameraViewportSizeAtGroundLevel(
	                cam.transform.position,
	                y,
	                cam.fieldOfView,
	                cam.aspect,
	                cam.transform.rotation.eulerAngles.x,
	                out height,
	                out topViewRangeFromCam,
	                out topViewRangeFromCamCenter
	            );

			float rangeDiff = height - topViewRangeFromCam;
			// The horizontal world span depends on screen height. For example, with height 20 and
			// topViewRangeFromCam 30, a finger at the bottom (y = 0) gives 20, at the middle gives
			// 25, and at the top gives 30.
			float horzScale = topViewRangeFromCam + rangeDiff * (1f - curPos.y);
			bool flicked = false;

			if (released)
			{
				// When the two timestamps are equal there was no move since the touch began, so no
				// velocity can be computed.
				if (info.timeLastLast != info.timeLast)
				{
					// Velocity is the last step divided by half the time since the step before it.
					// For example, a step of (0.1, 0) with 0.2 s since timeLastLast gives timeDif
					// 0.1 and vel 1.0. That passes 0.33333, is not above 1, and so produces diffX
					// = 1 × 2 = 2.
					float timeDif = (Time.unscaledTime - info.timeLastLast) / 2f;
					Vector2 distVec = curPos - lastPos;
					Vector2 velVec = distVec / timeDif;
					float vel = velVec.magnitude;
					if (vel >= flickTresholdScreenVel)
					{
						// The speed is capped at 1 screen per second, with the vector normalized
						// to keep its direction.
						if (vel > 1)
						{
							// upper bound the speed
							vel = 1;
							velVec.Normalize();
							velVec *= 1.0f;
						}

						float sped = vel * 2;
						diffX = velVec.x * sped;
						diffY = velVec.y * sped;
						flicked = true;
					}
				}
			}
			else
			{
				// Only non-release moves advance the timestamps. On release they therefore still
				// describe the last two moves.
				info.timeLastLast = info.timeLast;
				info.timeLast = Time.unscaledTime;
			}

			// A flick passes the offset on its own with flicked = true. A normal drag adds the
			// offset to the current targetPos. In both cases the offset is negated relative to the
			// finger's movement.
			if (flicked)
			{
	            ProgressPanelsV2.instance.tableMap.setNewPos(
	                new Vector3( - horzScale * diffX, 0, - topViewRangeFromCamCenter * diffY), flicked);
			}
			else
			{
	            ProgressPanelsV2.instance.tableMap.setNewPos(ProgressPanelsV2.instance.tableMap.targetPos
	                + new Vector3(-horzScale * diffX, 0, - topViewRangeFromCamCenter * diffY), flicked);
			}
		}

		info.lastPos = inputPos;
	}

	/// <summary>
	/// Sends a water press only when the ray hits no terrain within 100 units and the pointer has
	/// stayed within 50 pixels of where the drag started.
	/// </summary>
	private void checkWaterClick(ObjectDragList.TouchInfo info, Vector2 inputPos){
		int layerTerrain = (1 << LayerMask.NameToLayer("Terrain"));
		Transform terrainCheck = fireRay(inputPos, 100, layerTerrain);
		if(terrainCheck != null){
			return;
		}

		float dist = Vector2.Distance(new Vector2(info.startPos.x, info.startPos.y), inputPos);
		if(dist > 50){
			return;
		}

        ProgressPanelsV2.instance.tableMap.worldMapWater.GetComponent<LiquidWebMesh>().waterPressed(inputPos);
	}

    /// <summary>
    /// Steps anti-aliasing through 0, 2, 4 and 8, staying at 8. Any other current value is written
    /// back unchanged.
    /// </summary>
    public void increaseAntiAliasing()
    {
        var aa = QualitySettings.antiAliasing;
        if (aa == 8)
        {
            aa = 8;
        }
        else if (aa == 4)
        {
            aa = 8;
        }
        else if (aa == 2)
        {
            aa = 4;
        }
        else if (aa == 0)
        {
            aa = 2;
        }
        QualitySettings.antiAliasing = aa;
    }

    /// <summary>
    /// Steps down through 8, 4, 2 and 0, staying at 0. Any other value is written back unchanged.
    /// </summary>
    public void decreaseAntiAliasing()
    {
        var aa = QualitySettings.antiAliasing;
        if (aa == 8)
        {
            aa = 4;
        }
        else if (aa == 4)
        {
            aa = 2;
        }
        else if (aa == 2)
        {
            aa = 0;
        }
        else if (aa == 0)
        {
            aa = 0;
        }
        QualitySettings.antiAliasing = aa;
    }

    /// <summary>
    /// Tracks whether testingInGameBlackening last switched darkening on, so the B key alternates
    /// between on and off.
    /// </summary>
    private bool testing_blackeningEnabled;
    private void testingInGameBlackening() {

        if (this.testing_blackeningEnabled)
        {
            this.testing_blackeningEnabled = false;
            MainMenu.instance.setDarkenEnabled(false,1f);
        }
        else
        {
            // add player so that player is not blackend
            MainMenu.instance.addToDarkenExcludeList(Gval.player.GetChild(0));
            MainMenu.instance.setDarkenEnabled(true, 1f);
            this.testing_blackeningEnabled = true;
        }
    }

    /// <summary>
    /// Builds a left-click pointer event at the position and raycasts all UI under it. It then
    /// calls OnPointerClick on each hit's MouseDownMethodCall in raycast order, stopping and
    /// returning true as soon as the event is marked used. It returns false if no handler used the
    /// event.
    /// </summary>
    private bool sendFakeClick(Vector2 inputPos)
    {
        PointerEventData eventForWorld = new PointerEventData(EventSystem.current);
        eventForWorld.clickCount = 1;
        eventForWorld.position = inputPos;
        eventForWorld.button = PointerEventData.InputButton.Left;
        eventForWorld.pressPosition = inputPos;
        List<RaycastResult> uiRaycastResultCache = new List<RaycastResult>(5);
        EventSystem.current.RaycastAll(eventForWorld, uiRaycastResultCache);
        for (int index = 0; index < uiRaycastResultCache.Count; ++index)
        {
            RaycastResult raycastResult = uiRaycastResultCache[index];
            MouseDownMethodCall comp = raycastResult.gameObject.GetComponent<MouseDownMethodCall>();
            if (comp != null)
                comp.OnPointerClick(eventForWorld);

            if (eventForWorld.used) return true;
        }
        return false;
    }

    /// <summary>
    /// Per-frame counts of axes that were newly pressed, held or released on one side. The default
    /// value is all zero, and byte counters suffice for a few axes per pad.
    /// </summary>
    private struct InputHoldInfo
    {
        public byte down;
        public byte hold;
        public byte release;
    }
}
