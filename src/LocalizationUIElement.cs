/*
 * Keeps a label in the current language by writing Loc's string for its id into the first text
 * component found on the same GameObject, checked as TextMeshPro, TextMeshProUGUI, UI.Text, then
 * TextMesh. At Start, a legacy TextMesh or UI.Text is marked for replacement by its TextMeshPro
 * counterpart. changeComponentType copies the old component's size, color, sizing range,
 * alignment, outline and render queue into the non-serialized fields. During play it then adds
 * this element to MainMenu.instance.listToBeChangedTMPRO; in the editor it calls
 * changeComponentTo, which destroys the old component, adds the new one and applies those values.
 * refresh rewrites text only when Loc's loaded language differs from currentLang, unless forced.
 */
using UnityEngine;
using TMPro;

public class LocalizationUIElement : MonoBehaviour {

    /// <summary>
    /// Names a kind of text component; changeComponentType and changeComponentTo take it as the
    /// conversion target, getAligment as the source.
    /// </summary>
    public enum TEXT_COMPONENT_TYPE {
        NONE = 0,
        TEXT = 1,
        TEXTMESH = 2,
        TEXTMESHPROUI = 3,
        TEXTMESHPRO = 4,
    }
    /// <summary>
    /// The three placements the alingment setter maps onto TextMeshPro and UI.Text values; all of
    /// them are vertically centred.
    /// </summary>
    public enum Alignment {
        MiddleCenter = 0,
        MiddleLeft,
        MiddleRight
    }

    /// <summary>
    /// Localization key; loc_none makes refresh reuse the text already on the component instead of
    /// looking up a string.
    /// </summary>
    public Loc.ID id;
    /// <summary>
    /// Language index last written by refresh; when it equals Loc.instance.loadedLang an unforced
    /// refresh returns early, so with language 0 loaded and this still at 0 only a forced refresh
    /// writes anything.
    /// </summary>
    public int currentLang;
    /// <summary>
    /// When set, the text setter passes every string through GloFu.addNumberSpacing before writing
    /// it.
    /// </summary>
    public bool isANumber;
    
    /// <summary>
    /// Cached component references; refresh and the properties call GetComponent again rather than
    /// relying on them, since conversions destroy and add components.
    /// </summary>
    private UnityEngine.UI.Text textComponent;
    private TextMesh textMeshComponent;
    private TextMeshProUGUI textMeshProUIComponent;
    private TextMeshPro textMeshProComponent;
    
    /// <summary>
    /// Snapshot of the source component's settings, filled by changeComponentType and applied by
    /// changeComponentTo; NonSerialized keeps Unity from saving them with the scene or prefab.
    /// </summary>
    [System.NonSerialized] public TMP_FontAsset fontAsset;
    [System.NonSerialized] public Font font;
    [System.NonSerialized] public string textString;
    [System.NonSerialized] public float fontSize;
    [System.NonSerialized] public Color fontColor;
    [System.NonSerialized] public bool autoSize;
    [System.NonSerialized] public float fontMinSize;
    [System.NonSerialized] public float fontMaxSize;
    /// <summary>
    /// aligmentAnchor serves a UI.Text target, while aligmentOptions and containerAnchors serve
    /// TextMeshPro targets; getAligment fills whichever side the source needs.
    /// </summary>
    [System.NonSerialized] public TextAnchor aligmentAnchor;
    [System.NonSerialized] public TextAlignmentOptions aligmentOptions;
    [System.NonSerialized] public TextContainerAnchors containerAnchors;
    /// <summary>
    /// Width in TextMeshPro terms; a UI Outline's effectDistance.x is divided by 5 on capture and
    /// multiplied by 5 on restore, so a distance of 1 becomes 0.2 and back.
    /// </summary>
    [System.NonSerialized] public float outlineWidth;
    [System.NonSerialized] public Color outlineColor;
    [System.NonSerialized] public Material fontMaterial;
    /// <summary>
    /// -1 until a material's queue is captured; a UI.Text capture only ever raises it.
    /// </summary>
    [System.NonSerialized] public int renderQueue;
    
    /// <summary>
    /// Awake runs before OnEnable and Start, so these defaults are in place before
    /// changeComponentType overwrites some of them; a TextMesh source never sets autoSize, so it
    /// stays true.
    /// </summary>
    void Awake () {
        textString = string.Empty;
        fontSize = 24;
        fontColor = Color.white;
        autoSize = true;
        fontMinSize = 10;
        fontMaxSize = 32;
        outlineWidth = 0;
        outlineColor = Color.white;
        renderQueue = -1;
    }
    
    void Start () {
        // A TextMesh is looked for first; UI.Text is only checked when no TextMesh exists.
        textMeshComponent = GetComponent<TextMesh>();
        if (textMeshComponent != null) {
        	// A world-space TextMesh is converted to a TextMeshPro mesh component.
        	changeComponentType(TEXT_COMPONENT_TYPE.TEXTMESHPRO, textMeshComponent.gameObject);
        } else {
            textComponent = GetComponent<UnityEngine.UI.Text>();
            if (textComponent != null) {
            	// A UI.Text is converted to a TextMeshProUGUI.
            	changeComponentType(TEXT_COMPONENT_TYPE.TEXTMESHPROUI, textComponent.gameObject);
            }
        }
        
        // Asks Settings to load the font asset named after the loaded language only while ResLoad
        // has no default font asset; ResLoad.instance is read without a null check, so it must
        // exist before Start.
        if (ResLoad.instance.defaultFontAsset == null && Loc.instance != null) {
            Settings.instance.loadFontAsset(Loc.instance.getLangName(Loc.instance.loadedLang));
        }
        // Unforced, so text is rewritten only if the language changed since the forced refresh in
        // OnEnable.
        refresh();
    }
    
    /// <summary>
    /// OnEnable runs before Start on first activation, so this forced refresh writes text before
    /// any conversion, and re-enabling always re-applies text even when the language is unchanged.
    /// </summary>
    void OnEnable ()
    {
        refresh(true);
    }
    
    public void refresh ()
    {
        refresh(false);
    }
    
    public void refresh (bool force)
    {
        // Without a Loc instance nothing is written and currentLang keeps its value.
        if (Loc.instance == null) {
            return;
        }
        int setLang = Loc.instance.loadedLang;
        if (setLang == currentLang && !force) {
            return;
        }
        currentLang = setLang;
        
        string makeStr = string.Empty;
        // With no id, makeStr is whatever the text getter reads from the current component, so the
        // authored text stays but the default font is still applied below.
        if (id == Loc.ID.loc_none) {
        	makeStr = text;
        } else {
            makeStr = Loc.getString (id);
        }
        
        // The first component found receives the string and the method returns, so only one
        // component is ever updated per call.
        textMeshProComponent = GetComponent<TextMeshPro>();
        if (textMeshProComponent != null) {
            // Assigning a new font asset replaces the font material, so the old queue is read
            // first and written back onto the new material; a queue of 3100 on the old material
            // stays 3100 after the swap.
            if (textMeshProComponent.font != ResLoad.instance.defaultFontAsset) {
                renderQueue = textMeshProComponent.fontMaterial.renderQueue;
                textMeshProComponent.font = ResLoad.instance.defaultFontAsset;
                textMeshProComponent.fontMaterial.renderQueue = renderQueue;
            }
            textMeshProComponent.text = makeStr;
            return;
        }
        
        textMeshProUIComponent = GetComponent<TextMeshProUGUI>();
        if (textMeshProUIComponent != null) {
            if (textMeshProUIComponent.font != ResLoad.instance.defaultFontAsset) {
                renderQueue = textMeshProUIComponent.fontMaterial.renderQueue;
                textMeshProUIComponent.font = ResLoad.instance.defaultFontAsset;
                textMeshProUIComponent.fontMaterial.renderQueue = renderQueue;
            }
            textMeshProUIComponent.text = makeStr;
            return;
        }
        
        // Legacy components only receive the text; their fonts are left as they are.
        textComponent = GetComponent<UnityEngine.UI.Text>();
        if (textComponent != null) {
            textComponent.text = makeStr;
            return;
        }
    
        TextMesh textMesh = GetComponent<TextMesh>();
        if (textMesh != null) {
            textMesh.text = makeStr;
            return;
        }
    }
    
    /// <summary>
    /// The source is chosen in order TextMesh, UI.Text, TextMeshProUGUI, and only the first match
    /// is captured and converted.
    /// </summary>
    public void changeComponentType (TEXT_COMPONENT_TYPE typeTo, GameObject gObject)
    {
        // For TextMeshPro targets the legacy references are re-read from gObject; for other
        // targets whatever is already cached is used.
        if (typeTo == TEXT_COMPONENT_TYPE.TEXTMESHPROUI || typeTo == TEXT_COMPONENT_TYPE.TEXTMESHPRO) {
            textMeshComponent = gObject.GetComponent<TextMesh>();
            if (textMeshComponent == null) {
                textComponent = gObject.GetComponent<UnityEngine.UI.Text>();
            }
        }

        if (textMeshComponent != null) {
            textString = textMeshComponent.text;
            fontSize = textMeshComponent.fontSize;
            fontColor = textMeshComponent.color;
            // A TextMesh has no size range, so both bounds become 0.
            fontMinSize = 0;
            fontMaxSize = 0;
            // Fills aligmentOptions and containerAnchors from the TextMesh anchor; the raw anchor
            // is also kept in aligmentAnchor.
            getAligment (TEXT_COMPONENT_TYPE.TEXTMESH, gObject);
            aligmentAnchor = textMeshComponent.anchor;
            // The render queue is read from the MeshRenderer's material, since TextMesh exposes no
            // material of its own.
            fontMaterial = textMeshComponent.GetComponent<MeshRenderer>().material;
            renderQueue = fontMaterial.renderQueue;
            
            // During play the conversion is left to whatever processes MainMenu's list; in the
            // editor it happens immediately.
            if (Application.isPlaying) {
                MainMenu.instance.listToBeChangedTMPRO.Add(this);
            } else {
                changeComponentTo(typeTo);
            }
        } else if (textComponent != null) {
            textString = textComponent.text;
            fontSize = textComponent.fontSize;
            fontColor = textComponent.GetComponent<UnityEngine.UI.Text>().color;
            autoSize = textComponent.resizeTextForBestFit;
            fontMinSize = textComponent.resizeTextMinSize;
            fontMaxSize = textComponent.resizeTextMaxSize;
            getAligment (TEXT_COMPONENT_TYPE.TEXT, gObject);
            fontMaterial = textComponent.material;
            // Keeps the higher queue, so an earlier captured 3000 is not lowered by a UI material
            // at 2000, while the Awake default of -1 always gives way.
            if (renderQueue < fontMaterial.renderQueue)
                renderQueue = fontMaterial.renderQueue;
            
            
            // An enabled UI Outline is folded into outlineWidth and outlineColor and destroyed at
            // once, in play mode and in the editor alike.
            UnityEngine.UI.Outline outline = gObject.GetComponent<UnityEngine.UI.Outline>();
            if (outline != null && gObject.GetComponent<UnityEngine.UI.Outline>().enabled == true)
            {
                outlineWidth = outline.effectDistance.x/5f;
                outlineColor = outline.effectColor;
                if (Application.isPlaying) {
                    DestroyImmediate (outline);
                } else {
                    DestroyImmediate (outline);
                }
                outline = null;
            }
        
            if (Application.isPlaying) {
                MainMenu.instance.listToBeChangedTMPRO.Add(this);
                // The UI.Text is disabled right away so it stops drawing while it waits in the
                // list.
                textComponent.enabled = false;
            } else {
                changeComponentTo(typeTo);
            }
            // Returning here keeps the TextMeshProUGUI branch below from running for the same
            // call.
            return;
        }
        
        // A TextMeshProUGUI is looked up only for TEXT or TEXTMESH targets, making this the
        // reverse conversion path.
        if (typeTo == TEXT_COMPONENT_TYPE.TEXT || typeTo == TEXT_COMPONENT_TYPE.TEXTMESH) {
            textMeshProUIComponent = gObject.GetComponent<TextMeshProUGUI>();
        } 
        if (textMeshProUIComponent != null) {
            textString = textMeshProUIComponent.text;
            fontSize = textMeshProUIComponent.fontSize;
            fontColor = textMeshProUIComponent.color;
            autoSize = textMeshProUIComponent.enableAutoSizing;
            fontMinSize = textMeshProUIComponent.fontSizeMin;
            fontMaxSize = textMeshProUIComponent.fontSizeMax;
            getAligment (TEXT_COMPONENT_TYPE.TEXTMESHPROUI, gObject);
            // TextMeshPro's outline values are kept so a UI.Text target can recreate them as an
            // Outline component.
            outlineWidth = textMeshProUIComponent.outlineWidth;
            outlineColor = textMeshProUIComponent.outlineColor;
            if (Application.isPlaying) {
                MainMenu.instance.listToBeChangedTMPRO.Add(this);
            } else {
                changeComponentTo(typeTo);
            }
            // Clears the legacy references so a later call does not act on components this path
            // did not convert.
            textComponent = null;
            textMeshComponent = null;
            return;
        }
    }
    
    /// <summary>
    /// A TEXTMESHPRO target converts from a cached TextMesh if there is one, otherwise from a
    /// cached UI.Text; a TEXT target replaces a TextMeshProUGUI with a UI.Text. Each branch applies
    /// the snapshot fields to the new component.
    /// </summary>
    public void changeComponentTo (TEXT_COMPONENT_TYPE typeTo)
    {
        if (typeTo == TEXT_COMPONENT_TYPE.TEXTMESHPRO) {
            if (textMeshComponent != null) {
                // Destroyed immediately rather than at frame end so the replacement can be added
                // to the same GameObject in the same call.
                DestroyImmediate (textMeshComponent);
                // Stops if this element or its transform is gone, or a TextMeshPro was already
                // created.
                if (this == null || transform == null || textMeshProComponent != null)
                    return;
                textMeshProComponent = transform.gameObject.AddComponent<TextMeshPro>();
                if (!Application.isPlaying) {
                    // Outside play mode the font comes from the ResLoad on the object named
                    // GlobalController instead of ResLoad.instance.
                    ResLoad resLoad = GameObject.Find ("GlobalController").GetComponent<ResLoad>();
                    textMeshProComponent.font = resLoad.defaultFontAsset;
                } else {
                    if (textMeshProComponent != null)
                        textMeshProComponent.font = ResLoad.instance.defaultFontAsset;
                }
                
                // Assigning through the text property stores the string in textString, applies
                // number spacing if isANumber, and writes it into the new component.
                text = textString;
                textMeshProComponent.fontSize = fontSize;
                textMeshProComponent.color = fontColor;
                textMeshProComponent.alignment = aligmentOptions;
                textMeshProComponent.GetComponent<TextContainer>().anchorPosition = containerAnchors;
                // Auto sizing and word wrapping are switched on whatever autoSize holds.
                textMeshProComponent.enableAutoSizing = true;
                textMeshProComponent.enableWordWrapping = true;
                // A copy of the font material is made so the render queue and vertex offset change
                // only this label, not everything sharing the font's material.
                Material material = new Material (textMeshProComponent.fontMaterial);
                material.renderQueue = renderQueue;
                material.SetFloat ("_VertexOffsetY", 0.7f);
                textMeshProComponent.fontMaterial = material;
                textMeshProComponent.RecalculateMasking();
                textMeshProComponent.raycastTarget = false;

                textMeshProComponent.richText = true;
                // The forced refresh replaces the restored text with the localized string for id.
                refresh(true);
                return;
            }//end of change from textmesh to textmeshpro
            else if (textComponent != null) {
                // Destroyed immediately because a GameObject holds only one Graphic, so the
                // TextMeshProUGUI could not be added while the UI.Text remains.
                DestroyImmediate (textComponent);
                if (this == null || transform == null || textMeshProUIComponent != null)
                    return;
                textMeshProUIComponent = transform.gameObject.AddComponent<TextMeshProUGUI>();
                if (!Application.isPlaying) {
                    ResLoad resLoad = GameObject.Find ("GlobalController").GetComponent<ResLoad>();
                    textMeshProUIComponent.font = resLoad.defaultFontAsset;
                } else {
                    if (textMeshProUIComponent != null)
                        textMeshProUIComponent.font = ResLoad.instance.defaultFontAsset;
                }
                
                text = textString;
                textMeshProUIComponent.fontSize = fontSize;
                textMeshProUIComponent.color = fontColor;
                textMeshProUIComponent.alignment = aligmentOptions;
                // Unlike the TextMesh path, the captured autoSize is honoured here.
                textMeshProUIComponent.enableAutoSizing = autoSize;
                
                
                if (textMeshProUIComponent != null) {
                    Material material = new Material (textMeshProUIComponent.fontMaterial);
                    material.renderQueue = renderQueue;
                    textMeshProUIComponent.fontMaterial = material;
                    textMeshProUIComponent.RecalculateMasking();
                }
                
                // Bounds are copied only with auto sizing on; a UI.Text with best fit off leaves
                // TextMeshPro's own bounds.
                if (autoSize) {
                    textMeshProUIComponent.fontSizeMin = fontMinSize;
                    textMeshProUIComponent.fontSizeMax = fontMaxSize;
                }
                textMeshProUIComponent.enableWordWrapping = true;
                textMeshProUIComponent.raycastTarget = false;
                textMeshProUIComponent.richText = true;
                // Spacing, truncation and outline color are set only when a default font asset
                // exists; the color goes onto the font asset's own material, so every label using
                // that font sees it.
                if (ResLoad.instance != null && ResLoad.instance.defaultFontAsset != null) {
                    textMeshProUIComponent.lineSpacing = -24;
                    textMeshProUIComponent.characterSpacing = -2f;
                    textMeshProUIComponent.OverflowMode = TextOverflowModes.Truncate;
                    textMeshProUIComponent.font.material.SetColor ("_OutlineColor", new Color32(69, 34, 8, 255));
                }
                refresh(true);
                return;
            }//end of change from text to textmeshpro
        }//end of typeto textmeshpro type
        else if (typeTo == TEXT_COMPONENT_TYPE.TEXT) {
            // Reverse path: any TextMeshProUGUI is removed before the UI.Text is added, since both
            // are Graphics.
            if (textMeshProUIComponent != null)
                DestroyImmediate (textMeshProUIComponent);
            textComponent = transform.gameObject.AddComponent<UnityEngine.UI.Text>();
            if (!Application.isPlaying) {
                ResLoad resLoad = GameObject.Find ("GlobalController").GetComponent<ResLoad>();
                textComponent.font = resLoad.defaultFont;
            } else {
                textComponent.font = ResLoad.instance.defaultFont;
            }
            text = textString;
            // Casting truncates, so a size of 24.7 becomes 24.
            textComponent.fontSize = (int)fontSize;
            textComponent.color = fontColor;
            textComponent.alignment = aligmentAnchor;
            textComponent.resizeTextForBestFit = autoSize;
            if (autoSize) {
                textComponent.resizeTextMinSize = (int)fontMinSize;
                textComponent.resizeTextMaxSize = (int)fontMaxSize;
            }
            // Reuses the material captured from the source component.
            textComponent.material = fontMaterial;
            
            // An Outline is recreated only for a positive width; a width of 0.2 gives an
            // effectDistance of (1, 1).
            if (outlineWidth > 0) {
                transform.gameObject.AddComponent<UnityEngine.UI.Outline>();
                transform.gameObject.GetComponent<UnityEngine.UI.Outline>().effectDistance = new Vector2(outlineWidth*5, outlineWidth*5);
                transform.gameObject.GetComponent<UnityEngine.UI.Outline>().effectColor = outlineColor;
            }
            return;
        }
    }
    
    /// <summary>
    /// Converts the source component's alignment into the other system's values; alignments with no
    /// matching case leave the previously stored fields unchanged.
    /// </summary>
    void getAligment (TEXT_COMPONENT_TYPE typeFrom, GameObject gObject)
    {
        if (typeFrom == TEXT_COMPONENT_TYPE.TEXT || typeFrom == TEXT_COMPONENT_TYPE.TEXTMESH) {
            int alignment = 0;
            if (typeFrom == TEXT_COMPONENT_TYPE.TEXT) {
                alignment = (int)gObject.GetComponent<UnityEngine.UI.Text>().alignment;
            } else if (typeFrom == TEXT_COMPONENT_TYPE.TEXTMESH) {
                alignment = (int)gObject.GetComponent<TextMesh>().anchor;
            }
            
            // TextMesh.anchor is a TextAnchor like UI.Text.alignment, so both sources share this
            // table through their int values.
            switch (alignment) {
                case (int)TextAnchor.UpperLeft:
                    aligmentOptions = TextAlignmentOptions.TopLeft;
                    containerAnchors = TextContainerAnchors.TopLeft;
                break;
                case (int)TextAnchor.UpperCenter:
                    aligmentOptions = TextAlignmentOptions.Top;
                    containerAnchors = TextContainerAnchors.Top;
                break;
                case (int)TextAnchor.UpperRight:
                    aligmentOptions = TextAlignmentOptions.TopRight;
                    containerAnchors = TextContainerAnchors.TopRight;
                break;
                case (int)TextAnchor.MiddleLeft:
                    // Middle rows map to the Midline alignments together with the side or middle
                    // container anchor.
                    aligmentOptions = TextAlignmentOptions.MidlineLeft;
                    containerAnchors = TextContainerAnchors.Left;
                break;
                case (int)TextAnchor.MiddleCenter:
                    aligmentOptions = TextAlignmentOptions.Midline;
                    containerAnchors = TextContainerAnchors.Middle;
                break;
                case (int)TextAnchor.MiddleRight:
                    aligmentOptions = TextAlignmentOptions.MidlineRight;
                    containerAnchors = TextContainerAnchors.Right;
                break;
                case (int)TextAnchor.LowerLeft:
                    aligmentOptions = TextAlignmentOptions.BottomLeft;
                    containerAnchors = TextContainerAnchors.BottomLeft;
                break;
                case (int)TextAnchor.LowerCenter:
                    aligmentOptions = TextAlignmentOptions.Bottom;
                    containerAnchors = TextContainerAnchors.Bottom;
                break;
                case (int)TextAnchor.LowerRight:
                    aligmentOptions = TextAlignmentOptions.BottomRight;
                    containerAnchors = TextContainerAnchors.BottomRight;
                break;
            }
        } else if (typeFrom == TEXT_COMPONENT_TYPE.TEXTMESHPROUI) {
            // Only the nine listed TextMeshPro alignments are matched; any other value leaves
            // aligmentAnchor as it was.
            TextAlignmentOptions alignment = gObject.GetComponent<TextMeshProUGUI>().alignment;
            switch ((int)alignment) {
                case (int)TextAlignmentOptions.TopLeft:
                    aligmentAnchor = TextAnchor.UpperLeft;
                break;
                case (int)TextAlignmentOptions.Top:
                    aligmentAnchor = TextAnchor.UpperCenter;
                break;
                case (int)TextAlignmentOptions.TopRight:
                    aligmentAnchor = TextAnchor.UpperRight;
                break;
                case (int)TextAlignmentOptions.Left:
                    aligmentAnchor = TextAnchor.MiddleLeft;
                break;
                case (int)TextAlignmentOptions.Center:
                    aligmentAnchor = TextAnchor.MiddleCenter;
                break;
                case (int)TextAlignmentOptions.Right:
                    aligmentAnchor = TextAnchor.MiddleRight;
                break;
                case (int)TextAlignmentOptions.BottomLeft:
                    aligmentAnchor = TextAnchor.LowerLeft;
                break;
                case (int)TextAlignmentOptions.Bottom:
                    aligmentAnchor = TextAnchor.LowerCenter;
                break;
                case (int)TextAlignmentOptions.BottomRight:
                    aligmentAnchor = TextAnchor.LowerRight;
                break;
            }
        }
    }
    
    /// <summary>
    /// Reads from the first component present, in the same order refresh writes to them, and gives
    /// an empty string when none exists.
    /// </summary>
    public string text {
        get {
            TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
                return textMeshPro.text;
            
            TextMeshProUGUI textMeshProT = GetComponent<TextMeshProUGUI>();
            if (textMeshProT != null)
                return textMeshProT.text;
            
            UnityEngine.UI.Text textText = GetComponent<UnityEngine.UI.Text>();
            if (textText != null)
                return textText.text;
                
            TextMesh text = GetComponent<TextMesh>();
            if (text != null)
                return text.text;
            
            return string.Empty;
        }
        // Stores the final string in textString and writes it to one component, skipping the write
        // when it already matches; TextMesh is checked before UI.Text here, the opposite of the
        // getter.
        set {
            textString = value;
            if (isANumber) {
                textString = GloFu.addNumberSpacing (textString);
            }
            
            TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
            // When a TextMeshPro already shows this string the setter does not return, but goes on
            // to check the other components.
            if (textMeshPro != null && textMeshPro.text != textString) {
                textMeshPro.text = textString;
                return;
            }
            
            TextMeshProUGUI textMeshProT = GetComponent<TextMeshProUGUI>();
            if (textMeshProT != null) {
                if (textMeshProT.text != textString) {
                    textMeshProT.text = textString;
                }
            } else {
                TextMesh text = GetComponent<TextMesh>();
                if (text != null) {
                    if (text.text != textString) {
                        text.text = textString;
                    }
                    return;
                }
                
                UnityEngine.UI.Text textText = GetComponent<UnityEngine.UI.Text>();
                if (textText != null) {
                    if (textText.text != textString) {
                        textText.text = textString;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// TextMesh is not handled; with no supported component the getter returns white and the setter
    /// does nothing.
    /// </summary>
    public Color color {
        get {
            TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
                return textMeshPro.color;
            
            TextMeshProUGUI textMeshProT = GetComponent<TextMeshProUGUI>();
            if (textMeshProT != null)
                return textMeshProT.color;
        
            UnityEngine.UI.Text textText = GetComponent<UnityEngine.UI.Text>();
            if (textText != null)
                return textText.color;
        
            return Color.white;
        }
        set {
            TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null && textMeshPro.color != value) {
                textMeshPro.color = value;
                return;
            }
            
            TextMeshProUGUI textMeshProT = GetComponent<TextMeshProUGUI>();
            if (textMeshProT != null) {
                if (textMeshProT.color != value) {
                    textMeshProT.color = value;
                }
            } else {
                UnityEngine.UI.Text textText = GetComponent<UnityEngine.UI.Text>();
                if (textText != null) {
                    if (textText.color != value) {
                        textText.color = value;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The getter covers only the two TextMeshPro components and returns null otherwise, although
    /// the setter also writes to a UI.Text.
    /// </summary>
    public Material material {
        get {
            TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
                return textMeshPro.material;
            
            TextMeshProUGUI textMeshProT = GetComponent<TextMeshProUGUI>();
            if (textMeshProT != null)
                return GetComponent<TextMeshProUGUI>().material;
            
            return null;
        }
        set {
            TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null && textMeshPro.material != value) {
                textMeshPro.material = value;
                return;
            }
            
            TextMeshProUGUI textMeshProT = GetComponent<TextMeshProUGUI>();
            if (textMeshProT != null) {
                if (textMeshProT.material != value) {
                    textMeshProT.material = value;
                }
            } else {
                UnityEngine.UI.Text textText = GetComponent<UnityEngine.UI.Text>();
                if (textText != null) {
                    if (textText.material != value) {
                        textText.material = value;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Setter only: TextMeshPro components get the Midline alignments and a UI.Text gets the Middle
    /// anchors, while a TextMesh is ignored.
    /// </summary>
    public Alignment alingment {
        set {
            TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null) {
                TextAlignmentOptions toAlingment = TextAlignmentOptions.Midline;
                if (value == Alignment.MiddleCenter) {
                    toAlingment = TextAlignmentOptions.Midline;
                } else if (value == Alignment.MiddleLeft) {
                    toAlingment = TextAlignmentOptions.MidlineLeft;
                } else if (value == Alignment.MiddleRight) {
                    toAlingment = TextAlignmentOptions.MidlineRight;
                }
                textMeshPro.alignment = toAlingment;
                return;
            }
            
            TextMeshProUGUI textMeshProT = GetComponent<TextMeshProUGUI>();
            if (textMeshProT != null) {
                TextAlignmentOptions toAlingment = TextAlignmentOptions.Midline;
                if (value == Alignment.MiddleCenter) {
                    toAlingment = TextAlignmentOptions.Midline;
                } else if (value == Alignment.MiddleLeft) {
                    toAlingment = TextAlignmentOptions.MidlineLeft;
                } else if (value == Alignment.MiddleRight) {
                    toAlingment = TextAlignmentOptions.MidlineRight;
                }
                textMeshProT.alignment = toAlingment;
            } else {
                UnityEngine.UI.Text textText = GetComponent<UnityEngine.UI.Text>();
                if (textText != null) {
                    TextAnchor toAlingment = TextAnchor.MiddleCenter;
                    if (value == Alignment.MiddleCenter) {
                        toAlingment = TextAnchor.MiddleCenter;
                    } else if (value == Alignment.MiddleLeft) {
                        toAlingment = TextAnchor.MiddleLeft;
                    } else if (value == Alignment.MiddleRight) {
                        toAlingment = TextAnchor.MiddleRight;
                    }
                    textText.alignment = toAlingment;
                }
            }
        }
    }
}
