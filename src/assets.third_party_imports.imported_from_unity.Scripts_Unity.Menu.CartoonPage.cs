/*
 * Plays a click-driven sequence of cartoon pages, each a set of mesh parts toggled by renderer and
 * driven by an Animator whose triggers are named after 1-based page numbers. Clicks fire the
 * current page's "_off" trigger, its animation end event calls animationEnd, and the next Update
 * hides the old page, shows the new one and fires its "_on" trigger. updateScale refits background
 * and parts to the camera width when the screen size changes. Audio events play one-shot clips
 * here and hand looping clips to AudioLoading.
 */
using UnityEngine;
using System;

public class CartoonPage : MonoBehaviour
{
    public const float cartoonScaleX = 16f;
    public const float cartoonScaleY = 9f;

    public Transform background;
    public Transform[] pages;
    public MouseDownMethodCall nextButton;
    public AudioClip[] audioClips;

    public bool noPositionChanges;

    [NonSerialized]
    public Material bgMaterial;
    [NonSerialized]
    public Color bgMatColor;
    [NonSerialized]
    public Camera orthoCam;

    /// <summary>
    /// 1-based; page N lives at pages[N - 1] and drives the "pageN_on"/"pageN_off" triggers.
    /// </summary>
    int currentPage = 1;
    bool _done = false;
    [NonSerialized]
    Animator animator;
    /// <summary>
    /// Zero means nothing pending; otherwise the 1-based page to show on the next Update.
    /// </summary>
    int triggerPageOnUpdate;
    int lastScreenWidth, lastScreenHeight;
    AudioSource menuAudioSource;


    public bool done
    {
        get
        {
            return _done;
        }
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        // Rebinds an uninitialized animator so it is bound before Start and the first triggers.
        if(!animator.isInitialized)
        {
            animator.Rebind();
        }

            menuAudioSource = GetComponent<AudioSource>();

        bgMaterial = background.GetComponent<MeshRenderer>().material;
        bgMatColor = bgMaterial.color;
        nextButton.target = foxGuide.instance.gameObject;

    }


    void Start()
    {
        orthoCam = MainMenu.instance.backgroundCam;
        orthoCam.ResetAspect();
        updateScale();

        for (int i = 0, l = pages.Length; i < l; i++)
        {
            if (i == currentPage - 1)
            {
                setPageEnabled(i, true);
            }
            else
            {
                setPageEnabled(i, false);
            }
        }


    }


	void Update ()
    {
	    // Rescales only when the screen size differs from the size updateScale last stored.
	    if(Screen.width != lastScreenWidth || Screen.height != lastScreenHeight)
        {
            orthoCam.ResetAspect();
            updateScale();
        }

        if (triggerPageOnUpdate != 0)
        {

            // With triggerPageOnUpdate 3, this hides pages[1] (page 2) and shows pages[2] (page 3)
            // before "page3_on" fires.
            setPageEnabled(triggerPageOnUpdate - 2, false);
            setPageEnabled(triggerPageOnUpdate - 1, true);

            string triggerName = "page" + (triggerPageOnUpdate) + "_on";
            animator.SetTrigger(triggerName);
            // Steps the animator by a small amount at once so the new trigger is evaluated this
            // frame rather than the next.
            animator.Update(0.01f);

            triggerPageOnUpdate = 0;
        }
	}

    public void updateScale()
    {
        if(orthoCam == null)
        {
            return;
        }
        // Visible world width of the orthographic camera; e.g. size 4.5 at 4:3 gives 12, at 16:9
        // gives 16.
        float widthAtD = orthoCam.orthographicSize * 2f * orthoCam.aspect;
        float heightAtD = orthoCam.orthographicSize * 2;

        // The extra 0.1 makes the background overlap the screen edges slightly.
        background.localScale = new Vector3(widthAtD + 0.1f, heightAtD + 0.1f, 1f);

        if (!noPositionChanges)
        {
            // Capped at 1 so screens wider than 16:9 never stretch parts; at width 12, scale is
            // 0.75.
            float scale = widthAtD / cartoonScaleX;

            if (scale > 1)
            {
                scale = 1;
            }

            for (int pi = 0, l = pages.Length; pi < l; pi++)
            {
                Transform page = pages[pi];
                for (int ti = 0, ll = page.childCount; ti < ll; ti++)
                {
                    // Expects each page child to be a holder whose first child is the part; parts
                    // without CartoonPagePart are skipped.
                    Transform part = page.GetChild(ti).GetChild(0);
                    CartoonPagePart cpp = part.GetComponent<CartoonPagePart>();
                    if(cpp == null)
                    {
                        continue;
                    }
                    part.localPosition = new Vector3(cpp.localPosOrig.x * scale, cpp.localPosOrig.y, cpp.localPosOrig.z);
                    if (cpp.noClipOrScale)
                    {
                        continue;
                    }

                    part.localScale = new Vector3(cpp.localScaleOrig.x * scale, cpp.localScaleOrig.y, 1);
                    // At scale 0.75, a part at x = 4 gets 0.25 * 4 / 16 = 0.0625.
                    float xOffset = (1f - scale) * (cpp.localPosOrig.x / cartoonScaleX);

                    if(cpp.myMaterial == null)
                    {
                        continue;
                    }

                    cpp.myMaterial.mainTextureScale = new Vector2(scale, 1);
                // Shows the middle fraction of the texture, shifted by the part's position; the
                // example above gives offset 0.125 + 0.0625 = 0.1875.
                cpp.myMaterial.mainTextureOffset = new Vector2((1f - scale) * 0.5f + xOffset, 0);
                }
            }
        }
        lastScreenWidth = Screen.width;
        lastScreenHeight = Screen.height;
    }

    public void enableAnimator()
    {
        animator.enabled = true;
    }

    public void disableAnimator()
    {
        animator.enabled = false;
    }

    /// <summary>
    /// Toggles only the parts' MeshRenderers, so every holder's first child needs one; objects and
    /// animations stay active.
    /// </summary>
    public void setPageEnabled(int pageIndex, bool enabled)
    {
        Transform page = pages[pageIndex];

        for (int j = 0, m = page.childCount; j < m; j++)
        {
            Transform part = page.GetChild(j).GetChild(0);
            MeshRenderer mr = part.GetComponent<MeshRenderer>();
            mr.enabled = enabled;
        }
    }

    public void clicked()
    {
        if (currentPage > pages.Length)
        {
            return;
        }

        // Fires the current page's exit; the page advances only when its animation calls
        // animationEnd.
        string triggerName = "page" + (currentPage) + "_off";
        animator.SetTrigger(triggerName);
    }

    public void triggerFirstPage()
    {
        animator.SetTrigger("page1_on");
    }

    public void animationEnd(int page)
    {
        // Ignores events from pages already passed, so a repeated end event does not skip a page.
        if (page < currentPage)
        {
            return;
        }

        // Ending the last page sets done instead of scheduling another page.
        if (page >= pages.Length)
        {
            _done = true;
            return;
        }

        // With 3 pages, animationEnd(1) schedules page 2 for the next Update and makes it current.
        triggerPageOnUpdate = page + 1;
        currentPage = page + 1;
    }

    public void playAudioAnimatorEvent(int clipIndex)
    {
        // Event 3 also stops AudioLoading playback before its clip plays here.
        if (clipIndex == 3)
        {
            AudioLoading.instance.stopPlaying();
        }

        if (audioClips == null)
        {
            return;
        }
        // Out-of-range indices and empty slots play nothing.
        if (clipIndex < audioClips.Length)
        {
            AudioClip clip = audioClips[clipIndex];

            if (clip != null)
            {
                menuAudioSource.clip = clip;
                menuAudioSource.Play();
            }
        }
    }

    public void playAudioAnimatorEventLoopingSound(int clipIndex)
    {
        // -1 marks the cartoon as watched on foxGuide and changes AudioLoading's music state
        // instead of playing a clip.
        if(clipIndex == -1)
        {
            foxGuide.instance.cartoonNotWatched = false;
            AudioLoading.instance.changeMusicState(startOrDuck: true);
            return;
        }
        if (audioClips == null)
        {
            return;
        }
        if (clipIndex < audioClips.Length)
        {
            AudioClip clip = audioClips[clipIndex];

            if (clip != null)
            {
                // Looping clips go to AudioLoading, not to this object's AudioSource.
                AudioLoading.instance.changeClip(clip);
            }
        }
    }

}
