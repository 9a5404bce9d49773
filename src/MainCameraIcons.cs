using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the in-game HUD prefab, parented under the in-game camera (HospitalMainCamera.icons).
/// Holds the references of the HUD parts, keeps the camera-space elements (NonCanvasUIElement,
/// which register themselves in listElems) in place, and sets the health, boss and goal bars.
/// The bars are radial/fill materials with a "_fillAmount" in radians, like the boost buttons.
/// </summary>
public class MainCameraIcons : MonoBehaviour
{
	[System.NonSerialized]
	public List<NonCanvasUIElement> listElems = new List<NonCanvasUIElement>();
	[System.NonSerialized]
	public Transform myTransform;

	public Transform fog;
	public Material fogMaterial;
	public SpriteRenderer face;               // player health meter
	public Transform bossIcons;               // boss card and health bar; child 0 holds the card
	public Renderer hpBarBoss;
	public Transform leftArrowIndication;
	public Transform rightArrowIndication;
	public Transform middleLineIndication;
	public Transform goalProgressIcons;
	public ParticleSystem goalDoneEffect;
	public Transform goalInfo;                // FloatingText_ingame
	public SpriteBatcher goalSpriteBatcher;   // goal icon and goal bar material
	public Transform pauseButton;
	public Transform giveupButton;
	public Transform continueButton;
	public Renderer continueTimerSprite;
	public Transform battleBar;               // BattleController
	public Transform boostFrame;
	public Transform boostFrameGeneral;
	public SpriteRenderer boostIcon;
	public Material boostIconMat;
	public Material boostIconMatGeneral;
	public GameObject boostFlash;
	public LocalizationUIElement textClock;
	public AutoAtlasManager atlasManager;

	const float goalIndicatorShowTime = 3f;

	void Awake()
	{
		myTransform = transform;
	}

	// reposition every camera-space element, e.g. after the screen size changed
	public void updateAll(Camera cam)
	{
		for (int i = 0; i < listElems.Count; i++)
		{
			if (listElems[i] != null)
				listElems[i].updatePosAndScale(cam);
		}
	}

	public void setPlayerHp(float hp)
	{
		if (face != null)
			face.material.SetFloat("_fillAmount", Mathf.Clamp01(hp) * Mathf.PI * 2f);
	}

	public void setBossHp(float hp)
	{
		if (bossIcons == null || hpBarBoss == null)
			return;
		hpBarBoss.material.SetFloat("_fillAmount", Mathf.Clamp01(hp) * Mathf.PI * 2f);
	}

	public void updateChallengeBar(ThemeInfo.Challenge challenge)
	{
		if (goalSpriteBatcher == null || goalSpriteBatcher.myMaterial == null)
			return;
		goalSpriteBatcher.myMaterial.SetFloat("_fillAmount", Mathf.Clamp01(challenge.getFillAmount_goal()) * Mathf.PI * 2f);
	}

	// the run has started: the goal indicators shown during the intro go away after a moment
	public void startHidingGoalIndicators()
	{
		StartCoroutine(hideGoalIndicators());
	}

	IEnumerator hideGoalIndicators()
	{
		yield return new WaitForSeconds(goalIndicatorShowTime);
		if (goalProgressIcons == null || goalProgressIcons.childCount == 0)
			yield break;
		Animation anim = goalProgressIcons.GetChild(0).GetComponent<Animation>();
		if (anim != null && !anim.isPlaying && anim.GetClip("Game_Goal_Completion") != null)
		{
			anim.clip = anim.GetClip("Game_Goal_Completion");
			anim.Play();
		}
	}

	public void setActiveAllButFog(bool active)
	{
		for (int i = 0; i < myTransform.childCount; i++)
		{
			Transform child = myTransform.GetChild(i);
			if (child != fog)
				child.gameObject.SetActive(active);
		}
	}
}
