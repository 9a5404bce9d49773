/*
 * Abstract base for menu panels. Awake caches the transform and AnimatedMenuElement, registers the
 * panel in MenuPanels' activation order, and then calls the subclass init. close deregisters and
 * unloads the panel at most once before calling closeMe; OnDestroy notifies MenuPanels and then
 * calls destroyed. The class also provides shared helpers: a fading darkening backdrop, an
 * info-layout switch driven by animator triggers, and a builder for the accessory bonus list.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MenuPanelBase : MonoBehaviour {
	[System.NonSerialized]
	public string arg = string.Empty;
	public Gval.MENUPANEL myPanel;
	[System.NonSerialized]
	public Transform myTransform;
	[System.NonSerialized]
	public AnimatedMenuElement animatedMenuElement;
	[System.NonSerialized]
	public bool inOrderList; // in MenuPanels.instance.listPanelActivationOrder;
	[System.NonSerialized]
	public Transform darkeningObj; // null if not. assigned in setDarkening
	[System.NonSerialized]
	public Vector3 darkeningMiddlePosition;
	[System.NonSerialized]
	public Image darkeningImage;
	[System.NonSerialized]
	public bool fadingBackGround; // fade the back ground of darkening to visible, non visibility is false
	[System.NonSerialized]
	public Animator anim; // transform switch ( layout ) animation
	[System.NonSerialized]
	public Transform infoButton;
	[System.NonSerialized]
	public int layoutId = 0;
	[System.NonSerialized]
	public bool callClearUnusedAssets;

	private void Awake() {
		myTransform = transform;
		animatedMenuElement = GetComponent<AnimatedMenuElement> ();
		// Registration happens before init, so subclasses can rely on the panel already being
		// listed.
		MenuPanels.instance.listPanelActivationOrder.Add (myPanel);
		inOrderList = true;
		init ();
	}

	private void OnDestroy() {
		MenuPanels.instance.panelDestroyed (this);
		destroyed ();
	}

	/// <summary>
	/// Closes first; Unity then runs OnDestroy, which calls destroyed.
	/// </summary>
	public void destroy() {
		close ();
		Destroy (gameObject);
	}

	public void close() {
		// The inOrderList flag makes repeat calls return early, so deregistration and closeMe run
		// only once.
		if (!inOrderList)
			return;
		
		MenuPanels.instance.removePanelFromActivationList (this);
		MenuPanels.instance.unloadPanelPrefab (myPanel);
		MenuPanels.instance.currentActivePanelInfo = new MenuPanels.PanelInfo ();
		inOrderList = false;
		closeMe ();
	}

	/// <summary>
	/// showPos is scaled by canvas size and scale. For example, 0.5 × 800 width × scale 1 = 400
	/// units from the canvas position. The backdrop starts fully transparent.
	/// </summary>
	public void setDarkening() {
		darkeningObj = transform.GetChild (0);
		Vector3 animShowPos = animatedMenuElement.showPos;
		animShowPos.x = animShowPos.x * animatedMenuElement.canvas.rect.width * animatedMenuElement.canvas.transform.localScale.x;
		animShowPos.y = animShowPos.y * animatedMenuElement.canvas.rect.height * animatedMenuElement.canvas.transform.localScale.y;
		darkeningMiddlePosition = animatedMenuElement.canvas.transform.position + animShowPos;
		darkeningImage = darkeningObj.GetComponent<Image> ();
		darkeningImage.color = new Color (0.0f, 0.0f, 0.0f, 0.0f);
		fadingBackGround = false;
	}

	/// <summary>
	/// Called each frame. Fading in eases toward alpha 0.7 at deltaTime × 2; fading out eases
	/// toward 0 three times faster. At deltaTime 0.016, a fade-in covers 3.2% of the remaining gap
	/// per frame.
	/// </summary>
	public void updateDarkening() {
		if (darkeningObj == null)
			return;
		if (fadingBackGround == false) {
			darkeningObj.position = darkeningMiddlePosition;
			darkeningImage.color = Color.Lerp (darkeningImage.color, new Color (0.0f, 0.0f, 0.0f, 0.7f), (Time.deltaTime * 2.0f));
		} else {
			darkeningObj.position = darkeningMiddlePosition;
			darkeningImage.color = Color.Lerp (darkeningImage.color, new Color (0.0f, 0.0f, 0.0f, 0.0f), (Time.deltaTime * 6.0f));
		}
	}

	public void switchInfoUILayout(string arg) {
		if (anim == null)
			return;
		// Advances the animator by two seconds so pending transitions finish before a new trigger
		// is set.
		anim.Update (2.0f);

		if (arg == layoutId.ToString())
			return;
		// "0" and "1" select a layout directly and "switch" toggles it; any other argument changes
		// nothing.
		if (arg == "0" && layoutId != 0 /*inforight*/ ) {
			layoutId = 0;
			if (infoButton != null)
				infoButton.GetComponent<Image> ().sprite = GloFu.getMenuImage (ResLoad.EMenuImages.UI_BUTTON_Lore);
			anim.SetTrigger ("inforight");
		} else if (arg == "1" && layoutId != 1 /*infoleft*/ ) {
			layoutId = 1;
			if (infoButton != null)
				infoButton.GetComponent<Image> ().sprite = GloFu.getMenuImage (ResLoad.EMenuImages.UI_BUTTON_Cancel_Yellow);
			anim.SetTrigger ("infoleft");
		} else if (arg == "switch") {
			if (layoutId == 0) {
				layoutId = 1;
				if (infoButton != null)
					infoButton.GetComponent<Image> ().sprite = GloFu.getMenuImage (ResLoad.EMenuImages.UI_BUTTON_Cancel_Yellow);
				anim.SetTrigger ("infoleft");
			} else {
				layoutId = 0;
				if (infoButton != null)
					infoButton.GetComponent<Image> ().sprite = GloFu.getMenuImage (ResLoad.EMenuImages.UI_BUTTON_Lore);
				anim.SetTrigger ("inforight");
			}
		}
	}

	public void setAnimator(Animator anim) {
		this.anim = anim;
	}

	public abstract void init();
	public abstract void show();
	protected abstract void closeMe(); 
	protected abstract void destroyed();
	// for special nfo, like skill names, need to be specified
	protected abstract void setupInfo(string arg);

	public void setInfo(string arg) {
		setupInfo (arg);
	}

	// general handling of a four, three, two, one sliders option
	public void calcAndShowAllBonuses(RectTransform instanceTemplate, RectTransform holder) {
		InfoPanelReferences refs = holder.GetComponent<InfoPanelReferences>();
		GloFu.destroyChildren(refs.sliders_layout_group);

		int accEffectsAmt = ResLoad.instance.accessoryManager.infos.Length;
		for (int i = 0; i < accEffectsAmt; i++) {
			if (ResLoad.instance.accessoryManager.infos [i].descriptionId == 0)
				continue;
			RectTransform rTransform = Instantiate(instanceTemplate, Vector3.zero, Quaternion.identity);
			rTransform.SetParent (refs.sliders_layout_group, false);
			Sprite sprite = ResLoad.instance.getAccessoryEffectSprite ((Gval.ACCESSORYEFFECTTYPE)i);
			if (sprite != null) {
				rTransform.GetChild (0).GetComponent<Image> ().sprite = sprite;
			} else {
				rTransform.GetChild (0).gameObject.SetActive (false);
			}
			rTransform.GetChild (1).GetComponent<LocalizationUIElement> ().text = 
				GloFu.returnAccessoryEffectString(ResLoad.instance.accessoryManager.infos[i]);
			rTransform.GetComponent<NotificationEventListener> ().arg_custom = ResLoad.instance.accessoryManager.infos[i].descriptionId.ToString();
			rTransform.gameObject.SetActive (true);
		}
	}

}
