using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// This is an UI element that doesn't use the Canvas UI system, but rather
/// a camera system that handles the positioning. This element registers
/// itself on MainCameraIcons, which keeps track of when things
/// should be repositioned.
/// </summary>
public class NonCanvasUIElement : MonoBehaviour {
    //the original position at the MainCamera's view space
    public Vector3 originalScreenPos;
    //the original size at the MainCamera's view space
    public Vector2 originalScreenSize;

    [System.Serializable]
    public enum ScaleMode : byte {
        None,
    }

    // Rescaling/Movement mode
    public ScaleMode scaleMode;

    [Header("0 - 1. Requires Sprite renderer(set before saving)")]
    public Vector2 pivot = new Vector2(0.5f, 0.5f);

    //Elements that move propably want to check this
    [Tooltip("Elements that move propably want to check this")]
    public bool noAutoUpdates;

    // My internal refences (shouldn't be set manually)
    MainCameraIcons myRoot;
    [System.NonSerialized]
    public GameObject myGameObject;
    
    void Awake() {
        this.myGameObject = this.gameObject;
        if(!this.noAutoUpdates)
            this.registerToMainCamIcons();
    }

    public Vector3 getCurrentViewportPos(Camera cam) {
        return cam.WorldToViewportPoint(this.transform.position);
    }

    public void updatePosAndScale(Camera cam) {
        switch (this.scaleMode) {
            case ScaleMode.None:
                Vector2 size2D = new Vector2(0f, 0f);
                {
                    SpriteRenderer tryGetSR = this.GetComponent<SpriteRenderer>();
                    if(tryGetSR != null) {
                        if(tryGetSR.sprite == null)
                            return;
                        // if one one sprite renderer then we get the size from the spriterenderer
                        // converted into view space.
                        size2D = GloFu.spriteViewportSize(tryGetSR.sprite.bounds.size, tryGetSR.transform.lossyScale, GloFu.cameraViewportSize(cam.fieldOfView, cam.aspect, this.originalScreenPos.z));
                    }
                }

                Vector3 pos = this.originalScreenPos;
                pos.x -= (size2D.x) * (this.pivot.x-0.5f);
                pos.y -= (size2D.y) * (this.pivot.y-0.5f);
                if (this.myGameObject != null && cam != null)
                    this.myGameObject.transform.position = cam.ViewportToWorldPoint(pos);
                break;
        }
    }

    void registerToMainCamIcons() {
        for(Transform curParent = this.myGameObject.transform.parent;curParent != null;curParent = curParent.parent) {
            MainCameraIcons parentIcons = curParent.GetComponent<MainCameraIcons>();
            if(parentIcons != null) {
                parentIcons.listElems.Add(this);
                this.myRoot = parentIcons;
                break;
            }
        }
    }

    void OnDestroy() {
        if(this.myRoot == null)
            return;
        if(this.myRoot.listElems == null)
            return;
        this.myRoot.listElems.Remove(this);
    }
}
