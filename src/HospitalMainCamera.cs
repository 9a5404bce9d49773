/*
 * Moves the camera rig after the player, and spawns and lays out the on-screen icon set that is
 * parented to the camera. Awake applies the saved view mode. Start then creates the icons and
 * applies the level's night or mirrored settings. FixedUpdate follows the player once the opening
 * pan delay has counted past zero, in either a third-person mode or a fixed-height bird's-eye
 * mode. Update fades the red damage fog, lays the icons out again when the screen size changes,
 * and records player position snapshots for the predictor. The public methods drive the boost
 * buttons and icon states from other scripts.
 */
using UnityEngine;
using System.Collections;

public class HospitalMainCamera : MonoBehaviour
{
    /// <summary>
    /// Update records a player position snapshot at most once every 0.1 seconds.
    /// </summary>
    private const float timeBetweenSnaps = 0.1f;

	public float startMovementSpeed = 2f;
	public float movementSpeed = 3f;
	public float rotationSpeed = 2f;
	[Range(0f, 1f)]
	public float fogDensity = 1f;
	[Range(10f, 40f)]
	public float yPosition = 20f;
	[Range(-10f, 0f)]
	public float zAxelOffsetGoingUp = -4f;
	[Range(0f, 40f)]
	public float zAxelOffsetGoingDown = 12.5f;
	[Range(0f, 40f)]
	public float zAxelOffsetMiddle = 12.5f;
	[Range(1f, 10f)]
	public float cameraMovementSpeed = 1.7f;
	public Texture fogTexture;
	public Transform startPanPosition;
	public Transform sun;

	[System.NonSerialized]
	public bool boostHidden = false;
	[System.NonSerialized]
	public MainCameraIcons icons;
	[System.NonSerialized]
	public bool nightPlayMode;
	[System.NonSerialized]
	public Camera myCamera;
	private int screenWidth, screenHeight;
	[System.NonSerialized]
	public bool cameraIsFacingUp = true;
	/// <summary>
	/// The bird's-eye rotation the rig settles into. rotateCamera180Degrees refreshes it, so it
	/// follows any mirroring.
	/// </summary>
	private Quaternion cameraSetPanrotation;
	private Transform myTransform;
	[System.NonSerialized]
	public bool startUpDone = false;
	[System.NonSerialized]
	public PlayerPosPredictor posPredictor;
	private float timeLastSnap;
	[System.NonSerialized]
	public Vector3 pers_camera_default_rotation = Vector3.zero;
	[System.NonSerialized]
	public Vector3 pers_camera_default_position = Vector3.zero;
	/// <summary>
	/// The transform that is actually moved: the parent if there is one, so the camera's local pose
	/// set by setCameraViewSettings stays independent of the follow motion.
	/// </summary>
	private Transform posTransform;
	private float zOffset = 10f;
	private float xOffset = 5f;
	private float xOffsetGoingRight = -5f;
	private float xOffsetGoingLeft = 5f;
	/// <summary>
	/// Counts down in FixedUpdate. Following begins below 0, and startup ends below -2, about two
	/// seconds later.
	/// </summary>
	private float panStartTime = 5f;
	private float currentMovementSpeed = 1f;
	private Color fogStartColor;
	private Color fogDmgColor = Color.red;
	[System.NonSerialized]
	public float fogDiff = 0f;

	private void Awake() {
		myTransform = transform;
		myCamera = myTransform.GetComponent<Camera>();
		posPredictor = new PlayerPosPredictor();
		panStartTime = GlobalController.startWaitTime;
		currentMovementSpeed = startMovementSpeed;
		if (myTransform.parent != null) {
			posTransform = myTransform.parent;
		}else {
			posTransform = myTransform;
		}
		
		// Applies the stored view mode without toggling it, before Start spawns the icons.
		setCameraViewSettings(false);
	}

	private void Start() {
		cameraSetPanrotation = startPanPosition.rotation;
		timeLastSnap = Time.time;
		posPredictor.reset();
		// The icon set is created here, so methods that touch icons must not run before Start.
		Transform newIcons = Instantiate(IngameAssets.getPrefab(IngameAssets.IngameAsset_Prefab.MainCameraIcons));
		icons = newIcons.GetComponent<MainCameraIcons>();
	
		newIcons.SetParent(myTransform, false);

		if (fogTexture != null) {
			icons.fogMaterial.mainTexture = fogTexture;
		}
		Color newColor = icons.fogMaterial.GetColor("_Color");
		// Keeps the material's colour and only replaces its alpha with fogDensity.
		icons.fogMaterial.SetColor("_Color", new Color(newColor.r, newColor.g, newColor.b, fogDensity));
		icons.face.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_HealthMeterIcon);

		// Boss icons are kept only for boss levels other than MECHAS; otherwise they are
		// unparented, destroyed and cleared.
		if (Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.NONE 
			&& Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.MECHAS) {
			updateBossIconAndPositions();
		}else {
			icons.bossIcons.SetParent(null);
			Destroy(icons.bossIcons.gameObject);
			icons.bossIcons = null;
		}

		fogStartColor = Color.white;
		
		// Arrow hints show during the first ten plays. After that they are destroyed, which makes
		// characterIsMovingDestroyArrowIndicators do nothing.
		if (ScoreCounter.instance.numPlays < 10) {
			icons.leftArrowIndication.gameObject.SetActive(true);
			icons.rightArrowIndication.gameObject.SetActive(true);
		}else {
			Destroy(icons.leftArrowIndication.gameObject);
			Destroy(icons.rightArrowIndication.gameObject);
		}
		Destroy(icons.middleLineIndication.gameObject);
		
		if (GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE) {
			Destroy(Gval.mainCamScript.icons.goalProgressIcons.gameObject);
		}

		if (ChallengeUpdater.instance != null) {
			ResLoad.MapLevelChallengeSet challengeSet = ChallengeUpdater.instance.returnChallengeSet
				(GlobalController.currentThemeIndexValue, GlobalController.currentLevelIndexValue);
			ThemeInfo.ChallengeBasedLevelSetting levelSetting = 
				ResLoad.instance.themeInfos[GlobalController.currentThemeIndexValue].levels[GlobalController.currentLevelIndexValue].getCorrectChallengeBasedLevelSetting
					(challengeSet.challengeId);
			// Night mode and mirroring exclude each other, and night mode takes precedence.
			if (levelSetting.gameMode == GlobalController.GAMEMODE.GAMEMODE_NIGHT) {
				setNightMode();
			}else if (levelSetting.mirrored_playmode) {
				rotateCamera180Degrees();
			}
			RenderSettings.ambientLight = levelSetting.returnedAmbientColor;
			RenderSettings.ambientIntensity = 1f;
			Gval.levelController.setPolyShadowColor(levelSetting.returnedShadowColor);
		}
		// On a restart the countdown is set to -4, which skips both the pan and the startup phase,
		// and the rig is placed straight at its bird's-eye follow spot.
		if (GlobalController.pressedRestart) {
			panStartTime = -4f;
			posTransform.rotation = cameraSetPanrotation;
			startUpDone = true;
			currentMovementSpeed = movementSpeed;
			posTransform.position = new Vector3(Gval.player.position.x - xOffset, yPosition, Gval.player.position.z - zOffset);
		}		
	}

	public void setCameraViewSettings(bool switchView) {
        if (switchView) {
		    // An unset value (0) is treated like bird's-eye, so the first toggle switches to
		    // third-person.
		    if (GlobalController.cameraViewSetting == GlobalController.CAMERAVIEWSETTING.BIRDSEYEVIEW || GlobalController.cameraViewSetting == 0) {
			    GlobalController.cameraViewSetting = GlobalController.CAMERAVIEWSETTING.THIRDPERSON;
		    }else {
			    GlobalController.cameraViewSetting = GlobalController.CAMERAVIEWSETTING.BIRDSEYEVIEW;
		    }
        }

		// Third-person puts the camera 1.5 units below and 5 behind the rig and pitches it by -10
		// degrees. Bird's-eye zeroes that local offset.
		if (GlobalController.cameraViewSetting == GlobalController.CAMERAVIEWSETTING.THIRDPERSON) {
			pers_camera_default_rotation = new Vector3(-10f, 0f, 0f); 
			pers_camera_default_position = new Vector3(0f, -1.5f, -5f);
			transform.localRotation = Quaternion.Euler(pers_camera_default_rotation);
			transform.localPosition = pers_camera_default_position;
		}else {
		    // Any value other than THIRDPERSON is normalised to BIRDSEYEVIEW before it is saved.
		    GlobalController.cameraViewSetting = GlobalController.CAMERAVIEWSETTING.BIRDSEYEVIEW;
			pers_camera_default_rotation = Vector3.zero; 
			pers_camera_default_position = Vector3.zero;
			transform.localRotation = Quaternion.Euler(pers_camera_default_rotation);
			transform.localPosition = pers_camera_default_position;
			if (startUpDone) {
				// After startup the rig snaps back to the pan rotation, because third-person may
				// have turned it toward the player.
				posTransform.rotation = cameraSetPanrotation;
			}
		}
		// Saves the mode as an integer string, so the next Awake restores it.
		Settings.setSettingUser(DatabaseEscape.KeyValueUser.cameraAngle, DataUtils.intToString((int)GlobalController.cameraViewSetting));
	}

	/// <summary>
	/// Toggles night mode, and a second call undoes the first: a yPosition of 20 becomes 17, then
	/// 17 / 0.85 gives 20 again. zAxelOffsetGoingDown is left unchanged.
	/// </summary>
	public void setNightMode() {
		if (!nightPlayMode) {
			zAxelOffsetGoingUp = zAxelOffsetGoingUp * 0.5f;
			zAxelOffsetMiddle = zAxelOffsetMiddle * 0.5f;
			cameraMovementSpeed = cameraMovementSpeed * 2f;
			if (fogTexture != null) {
				icons.fogMaterial.mainTexture = ResLoad.instance.effAssets.fog_dark_texture;
			}
			yPosition = yPosition * 0.85f;
		}else {
			zAxelOffsetGoingUp = zAxelOffsetGoingUp * 2f;
			zAxelOffsetMiddle = zAxelOffsetMiddle * 2f;
			cameraMovementSpeed = cameraMovementSpeed / 2f;
			if (fogTexture != null) {
				icons.fogMaterial.mainTexture = fogTexture;
			}
			yPosition = yPosition / 0.85f;
		}
		nightPlayMode = !nightPlayMode;
	}

	public void rotateCamera180Degrees() {
		// Turns the pan start pose around the world Y axis and snaps the rig to it at once.
		startPanPosition.Rotate(new Vector3(0f, 180f, 0f), Space.World);
		posTransform.rotation = startPanPosition.rotation;
		
		// Mirrors the depth offsets for the opposite heading. With up -4, down 12.5 and middle
		// 12.5, the result is up -12.5, down 4 and middle -12.5.
		zAxelOffsetMiddle = zAxelOffsetMiddle * (-1);
		float tmpFloat = zAxelOffsetGoingUp;
		zAxelOffsetGoingUp = zAxelOffsetGoingDown * (-1);
		zAxelOffsetGoingDown = tmpFloat * (-1);
		
		cameraIsFacingUp = !cameraIsFacingUp;
		
		// Each time the camera turns to face down, one dim, shadowless clone of the sun is added,
		// rotated to the opposite side.
		if (!cameraIsFacingUp) {		
			Transform newSun = Instantiate(sun, sun.position, sun.rotation);
			newSun.Rotate(new Vector3(0f, 180f, 0f), Space.World);
			Light sunLight = newSun.GetComponent<Light>();
			sunLight.intensity = 0.25f;
			sunLight.cullingMask = 1024 | 4096;
			sunLight.shadows = LightShadows.None;
			newSun.SetParent(sun.parent);
		}
		
		cameraSetPanrotation = startPanPosition.rotation;
	}

	/// <summary>
	/// Starts the fade only while both arrows still exist.
	/// </summary>
	public void characterIsMovingDestroyArrowIndicators() {
		if (icons.leftArrowIndication != null && icons.rightArrowIndication != null) {
			StartCoroutine("fadeOutArrowIndications");
		}
	}

	private IEnumerator fadeOutArrowIndications() {
		// Alpha drops by deltaTime/8 per frame, so it reaches about zero at the eight-second end
		// time. The arrows are then destroyed one second later.
		float endTime = Time.time + 8f;
		float alphaValue = 1f;
		SpriteRenderer rightArrowSpriteRendComp = icons.rightArrowIndication.GetComponent<SpriteRenderer>();
		SpriteRenderer leftArrowSpriteRendComp = icons.leftArrowIndication.GetComponent<SpriteRenderer>();

		while (Time.time < endTime) {
			alphaValue -= Time.deltaTime / 8f;
			if (icons.leftArrowIndication != null) {
				rightArrowSpriteRendComp.color = new Color(rightArrowSpriteRendComp.color.r, rightArrowSpriteRendComp.color.g,
					 rightArrowSpriteRendComp.color.b, alphaValue);
			}
			if (icons.rightArrowIndication != null) {
				leftArrowSpriteRendComp.color = new Color(leftArrowSpriteRendComp.color.r, leftArrowSpriteRendComp.color.g,
					leftArrowSpriteRendComp.color.b, alphaValue);
			}
			yield return null;
		}
		
		if (icons.leftArrowIndication != null) {
			Destroy(icons.leftArrowIndication.gameObject, 1f);
		}
		if (icons.rightArrowIndication != null) {
			Destroy(icons.rightArrowIndication.gameObject, 1f);	
		}
	}

	/// <summary>
	/// Runs on the physics step. The countdown is shared by both view modes, so following starts at
	/// the same moment in each.
	/// </summary>
	private void FixedUpdate() {
		panStartTime -= Time.deltaTime;
		if (GlobalController.cameraViewSetting == GlobalController.CAMERAVIEWSETTING.THIRDPERSON) {
		    if (panStartTime < 0f && Gval.player != null) {
				// The depth and side offsets are eased here as well, so they stay current for the
				// bird's-eye branch, although the third-person position below is derived from the
				// player's heading.
				if (Gval.player.forward.z < 0f) {
					zOffset = Mathf.Lerp(zOffset, zAxelOffsetMiddle + zAxelOffsetGoingDown * Mathf.Abs(Gval.player.forward.z), Time.deltaTime * cameraMovementSpeed);
				}else {
					zOffset = Mathf.Lerp(zOffset, zAxelOffsetMiddle + zAxelOffsetGoingUp * Mathf.Abs(Gval.player.forward.z), Time.deltaTime * cameraMovementSpeed);
				}

				if (Gval.player.forward.x < 0f) {
					xOffset = Mathf.Lerp(xOffset, xOffsetGoingLeft * Mathf.Abs(Gval.player.forward.x), Time.deltaTime * cameraMovementSpeed);
				}else {
					xOffset = Mathf.Lerp(xOffset, xOffsetGoingRight * Mathf.Abs(Gval.player.forward.x), Time.deltaTime * cameraMovementSpeed);
				}
				
                float angle = Vector3.Angle(posTransform.forward, Gval.player.position - posTransform.position);
                // Follow speed falls as the player drifts off-centre or keeps turning. An angle of
                // 5 with no rotation time gives 0.65; an angle of 22 gives a negative value, which
                // stops movement.
                float sloTempVal = 0.85f - (angle / 25f) - (Gval.playerController.rotationTime / 7f);
                if (sloTempVal < 0.01f) {
                    sloTempVal = 0f;
                }
				Vector3 playerTemp = new Vector3(Gval.player.forward.x, Gval.player.forward.y, Gval.player.forward.z);
                // The target is 9 units behind the player along its heading, at yPosition minus 6
                // (14 for the default 20).
                Vector3 camTargetPos = Gval.player.position + (-playerTemp * 9f);
                camTargetPos = new Vector3(camTargetPos.x, yPosition - 6f, camTargetPos.z);
				posTransform.position = Vector3.Slerp(posTransform.position, camTargetPos, Time.deltaTime * GlobalController.timeScale * currentMovementSpeed * sloTempVal);
				Quaternion lookingRotation = Quaternion.LookRotation(Gval.player.position - posTransform.position);
                float rotSpeed = 3f;
                // The turn rate grows with the off-centre angle and shrinks with rotation time,
                // within the range 1 to 4. An angle of 10 gives 3.5 with no rotation time and 2.5
                // when rotation time is 2.
                rotSpeed = Mathf.Clamp(((angle / 10f) + (2.5f - Mathf.Clamp(Gval.playerController.rotationTime / 2f, 
                    0f, 2.5f))), 1f, 4f);
			    posTransform.rotation = Quaternion.Slerp(posTransform.rotation, lookingRotation, Time.deltaTime * GlobalController.timeScale * rotSpeed);
					
                
				// During startup the rig looks straight at the player. Two seconds after following
				// starts, it switches to the full movementSpeed.
				if (!startUpDone) {
					if (GlobalController.cameraViewSetting == GlobalController.CAMERAVIEWSETTING.THIRDPERSON) {
						posTransform.LookAt(Gval.player.position);
					}else {
						posTransform.rotation = Quaternion.Lerp(posTransform.rotation, cameraSetPanrotation, Time.deltaTime * rotationSpeed * 2f);
					}
					if (panStartTime < -2f) {
						startUpDone = true;
						currentMovementSpeed = movementSpeed;
					}
				}
			}
		}else {
			if (panStartTime < 0f && Gval.player != null) {
				// Depth behind the player depends on the heading. Facing fully up gives 12.5 +
				// (-4) = 8.5, and facing fully down gives 12.5 + 12.5 = 25 with the default
				// values.
				if (Gval.player.forward.z < 0f) {
					zOffset = Mathf.Lerp(zOffset, zAxelOffsetMiddle + zAxelOffsetGoingDown * Mathf.Abs(Gval.player.forward.z), Time.deltaTime * cameraMovementSpeed);
				}else {
					zOffset = Mathf.Lerp(zOffset, zAxelOffsetMiddle + zAxelOffsetGoingUp * Mathf.Abs(Gval.player.forward.z), Time.deltaTime * cameraMovementSpeed);
				}
			
				// Moving left puts the camera up to 5 units to the player's left, and moving right
				// up to 5 units to the right, scaled by the x heading.
				if (Gval.player.forward.x < 0f) {
					xOffset = Mathf.Lerp(xOffset, xOffsetGoingLeft * Mathf.Abs(Gval.player.forward.x), Time.deltaTime * cameraMovementSpeed);
				}else {
					xOffset = Mathf.Lerp(xOffset, xOffsetGoingRight * Mathf.Abs(Gval.player.forward.x), Time.deltaTime * cameraMovementSpeed);
				}
					
				// Height stays fixed at yPosition. Only x and z track the player minus the eased
				// offsets.
				posTransform.position = Vector3.Lerp(posTransform.position, new Vector3(Gval.player.position.x - xOffset, yPosition, 
					Gval.player.position.z - zOffset), Time.deltaTime * GlobalController.timeScale * currentMovementSpeed);
				if (!startUpDone) {
						// Bird's-eye rotation is eased toward the pan rotation only during
						// startup, and after that it is left alone.
						posTransform.rotation = Quaternion.Lerp(posTransform.rotation, cameraSetPanrotation, Time.deltaTime * rotationSpeed * 2f);
					
					if (panStartTime < -2f) {
						startUpDone = true;
						currentMovementSpeed = movementSpeed;
					}
				}
			}			
		}
	}

	private void Update() {
        // While fogDiff is positive, the fog blends from white toward red in proportion to it.
        // Afterwards it is reset to white once.
        if (fogDiff > 0f) {
            fogDiff -= 1f * Time.deltaTime;
            icons.fogMaterial.color = Color.Lerp(fogStartColor, fogDmgColor, fogDiff);
        }else {
            if (icons.fogMaterial.color != fogStartColor) {
                icons.fogMaterial.color = fogStartColor;
            }
        }

		// A resolution or window change lays out all icons again, including the atlas rebuild.
		if (Screen.width != screenWidth || Screen.height != screenHeight) {
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			updateIconPositions(true);
		}

		float timeSinceLastSnap = Time.time - timeLastSnap;
		if (timeSinceLastSnap >= timeBetweenSnaps) {
			// The predictor receives the real elapsed time, which can exceed 0.1 seconds on slow
			// frames.
			posPredictor.addSnapshot(Gval.player.position, timeSinceLastSnap);
			timeLastSnap = Time.time;
		}
		
	}

	public void setUiIconsVisibleOrHidden(bool visible) {
		if (visible) {
			icons.gameObject.SetActive(true);
		}else {
			icons.gameObject.SetActive(false);
		}
	}

	private void setMouseDownMehthodCallTarget(Transform t) {
		t.GetComponent<MouseDownMethodCall>().target = ResLoad.instance.gameObject;
	}
	
	public void updateCharacterIconAndPositions() {
		icons.face.sprite = GloFu.getMenuImage(ResLoad.EMenuImages.UI_HealthMeterIcon);
		updateIconPositions(true);		
	}

	public void updateBossIconAndPositions() {
		ObjectGlobalInfo boss = Gval.levelController.theBoss.GetComponent<ObjectGlobalInfo>();
		Transform bossIcon = icons.bossIcons.GetChild(0);
		bossIcon.GetComponent<SpriteRenderer>().sprite = boss.myCharacterInfo.card;
		Gval.mainCamScript.icons.setBossHp(boss.Health / boss.myCharacterInfo.health);
		updateIconPositions(true);
	}

	public void updateIconPositions() {
		updateIconPositions(false);
	}

	/// <summary>
	/// Places the world-space icons at viewport positions supplied by MainMenu. When atlasToo is
	/// true, every atlas group is rebuilt, so that path is used only on resize and icon changes.
	/// </summary>
	public void updateIconPositions(bool atlasToo) {
		if (Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.NONE
			&& Gval.levelController.bossLevelType != LevelController.BOSSLEVEL.MECHAS) {
			icons.bossIcons.gameObject.SetActive(true);
		}else {
			if (icons.bossIcons != null) {
				Destroy(icons.bossIcons.gameObject);
				icons.bossIcons = null;
				icons.hpBarBoss = null;
			}
		}
		
		Vector3 vpCoords = MainMenu.instance.boostButtonPositions[1];
		Vector3 wpCoords = myCamera.ViewportToWorldPoint(vpCoords);
		icons.boostFrame.position = wpCoords;
		
		// A viewport z that is 0.01 smaller is slightly nearer the camera, so the icon sits just
		// in front of its frame.
		Vector3 tmpVpCoords = vpCoords + new Vector3(0f, 0f, -0.01f);
		Vector3 wpCoords2 = myCamera.ViewportToWorldPoint(tmpVpCoords);
		icons.boostIcon.transform.position = wpCoords2;

		if (icons.boostFrameGeneral != null) {
			vpCoords = MainMenu.instance.boostButtonPositions[2];
			wpCoords = myCamera.ViewportToWorldPoint(vpCoords);
			icons.boostFrameGeneral.position = wpCoords;
		}
		
		// Scales the fog to cover the camera view at its distance from the camera, in the icon
		// root's scale, with a 0.02 margin.
		Vector2 size = GloFu.cameraViewportSize(myCamera.fieldOfView, myCamera.aspect, icons.fog.localPosition.z + icons.myTransform.localPosition.z);
		icons.fog.localScale = new Vector3(size.x / icons.myTransform.localScale.x + 0.02f, size.y / icons.myTransform.localScale.y + 0.02f, 1);

		icons.updateAll(myCamera);

		if (atlasToo) {
			icons.atlasManager.updateAll();
			int numAtlasGroups = icons.atlasManager.atlasGroups.Length;
			for (int i = 0; i < numAtlasGroups; i++) {
				AutoAtlasManager.AtlasGroup atlasGroup = icons.atlasManager.atlasGroups[i];
				icons.atlasManager.generateAtlas(atlasGroup);
			}
		}
	}

	public void changeImageEffectState() {
		// The empty catch ignores the failure when there is no Grayscale component.
		try {
			GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = !GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled;
		}catch {}
	}

	public void triggerBoostButtonEffect(Gval.BOOSTTYPE buttonType) {
		Transform target = returnCorrectBoostButtonTarget(buttonType);

		if (target == null)
			return;
		
		target.GetComponent<Animator>().SetTrigger ("shake");
	}

	public void BoostButtonReadyEffect(Gval.BOOSTTYPE buttonType) {
		Transform target = returnCorrectBoostButtonTarget(buttonType);
		
		if (target == null)
			return;		

		Transform newBtnEffect;
		// The general boost flash is nudged 0.05 units along x. Every flash is then moved 0.05
		// units against the button's forward and parented to it, keeping its world pose.
		if (buttonType == Gval.BOOSTTYPE.GENERALBOOST) {
			Vector3 posTemp = new Vector3(target.position.x + 0.05f, target.position.y, target.position.z);
			newBtnEffect = Instantiate(ResLoad.instance.effAssets.ButtonFlash, posTemp, Quaternion.identity);
		}else {
			newBtnEffect = Instantiate(ResLoad.instance.effAssets.ButtonFlash, target.transform.position, Quaternion.identity);
		}
		newBtnEffect.position = newBtnEffect.position + (-target.forward * 0.05f);
		newBtnEffect.SetParent(target, true);
	}

	public Transform returnCorrectBoostButtonTarget(Gval.BOOSTTYPE buttonType) {
		Transform target = null;

		if (buttonType == Gval.BOOSTTYPE.NORMALBOOST)
			target = icons.boostFrame;
		if (buttonType == Gval.BOOSTTYPE.GENERALBOOST)
			target = icons.boostFrameGeneral;

		return target;
	}

	public void setBoostActivation(float value, Gval.BOOSTTYPE buttonType) {
		// A full value is raised to 1.01, so the shader's fill angle (value × 2π, about 6.35 here)
		// passes one full turn. The flash is switched only when its state has to change.
		float val = Mathf.Clamp01(value);
		if (val >= 1f)
			val = 1.01f;
		if (buttonType == Gval.BOOSTTYPE.NORMALBOOST) {
			icons.boostIconMat.SetFloat("_fillAmount", val * Mathf.PI*2);
			if (val >= 1f && !icons.boostFlash.activeSelf)
				icons.boostFlash.SetActive(true);
			else if (val < 1f && icons.boostFlash.activeSelf)
				icons.boostFlash.SetActive(false);
		}else if (buttonType == Gval.BOOSTTYPE.GENERALBOOST) {
			icons.boostIconMatGeneral.SetFloat("_fillAmount", val * Mathf.PI * 2F);
		}else {
			return;
		}
	}

	public void setActiveAllButFog(bool active) {
		icons.setActiveAllButFog (active);
	}

	public void setBoostFrameActive(bool active) {
		icons.boostFrame.gameObject.SetActive(active);
	}

	public void setGeneralBoostFrameActive(bool active) {
		icons.boostFrameGeneral.gameObject.SetActive(active);
	}

	/// <summary>
	/// The boost is passed by ref, so the change to cameraValueInc below is seen by the caller.
	/// </summary>
	public void setPowerUpIndicators(ref BoostInfoAsset.Boost boost) {
		Gval.mainCamScript.setBoostActivation(boost.cameraValueInc, boost.boostButtonType);
					
		if (boost.boostButtonType == Gval.BOOSTTYPE.GENERALBOOST) {
			Gval.mainCamScript.icons.boostIconMatGeneral.SetTexture("_TexImage", boost.curr.icon.texture);
			Gval.mainCamScript.icons.boostFrameGeneral.GetChild(0).GetComponent<LocalizationUIElement>().text = Gval.mainContScript.gamePlayGeneralBoostCount.ToString();
			Gval.mainCamScript.icons.boostFrameGeneral.gameObject.SetActive(true);
		}else {
			Gval.mainCamScript.icons.boostIcon.sprite = boost.getBoostIcon();
		}
		
		// When the trigger score is below 0.1, the value is set only after the display has been
		// updated. setBoostActivation clamps it to full on any later call.
		if (boost.curr.triggerScore < 0.1f) {
			boost.cameraValueInc = 555f;
		}
	}

	public void updateVisibleGoal(bool completed) {		
	}

	public void updateVisibleGoalInfo() {		
	}
}
