/*
 * Static helpers grouped in Tools, sharing state through static fields: layer masks and a scratch
 * buffer. Awake resets stopActions and builds the masks, which the downward raycasts need. The
 * other members cover effect spawning, rich-text colours, random directions, shot-intercept maths,
 * camera footprint sizes, hierarchy searches, scroll-rect sizing, string formatting and timing.
 * PerfCounter measures elapsed time from UTC ticks taken at construction or at reset().
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Tools : MonoBehaviour
{
    /// <summary>
    /// Static, so one value shared by every Tools instance; Awake sets it back to false.
    /// </summary>
    [NonSerialized]
    public static bool stopActions = false;

    public enum TOOLSRESPONSE
    {
        UNKNOWN,
        SUCCESS,
        FAILED,
        DONE
    }
    public delegate void ToolsCallPack(TOOLSRESPONSE response);

    /// <summary>
    /// Ten random force vectors written by reseedForceValues; they are zero vectors until it first
    /// runs.
    /// </summary>
    static Vector3[] bunchForceValues = new Vector3[10];
    static Vector3 heartRestScale;
    static Vector3 heartBumpScale;
    public static Transform heartObject;
    [NonSerialized]
    public static bool scaleHeartUp = false;
    [NonSerialized]
    public static Vector3 bumpedUpScale = new Vector3(1.1f, 1.1f, 1f);

    [NonSerialized]
    public static bool clockOnlyPaused = false;

    /// <summary>
    /// Shared WaitForSeconds objects that coroutines can yield repeatedly instead of allocating one
    /// per wait.
    /// </summary>
    public static WaitForSeconds wait_50ms = new WaitForSeconds(0.05f);
    public static WaitForSeconds wait_100ms = new WaitForSeconds(0.1f);
    public static WaitForSeconds wait_250ms = new WaitForSeconds(0.25f);
    public static WaitForSeconds wait_500ms = new WaitForSeconds(0.5f);

    /// <summary>
    /// Built in Awake from layer names; until Awake runs they are 0, a mask matching no layer, so
    /// raycastDown through these wrappers finds nothing.
    /// </summary>
    static int layermaskTerrain;
    static int layermaskTerrainWater;
    static int audioClipIndex;
    /// <summary>
    /// Scratch buffer for returnTimeInMinutesSecondsFormat; eight characters fit the longest
    /// result, "999m 59s".
    /// </summary>
    static char[] _cacheArr = new char[8];

    void Awake()
    {
        stopActions = false;
        layermaskTerrain = 1 << LayerMask.NameToLayer("Terrain");
        layermaskTerrainWater = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Water"));
        audioClipIndex = 0;
    }

    public static int textWidth(string s)
    {
        return (int)GUI.skin.label.CalcSize(new GUIContent(s)).x;
    }

    /// <summary>
    /// x and z are drawn from -4 to 4 and y from 2 to 4, so every vector has an upward component.
    /// </summary>
    public static void reseedForceValues()
    {
        int len = bunchForceValues.Length;
        for (int i = 0; i < len; i++)
        {
            bunchForceValues[i] = new Vector3(UnityEngine.Random.Range(-4.0f, 4.0f), UnityEngine.Random.Range(2.0f, 4.0f), UnityEngine.Random.Range(-4.0f, 4.0f));
        }
    }

    public static bool raycastDownTerrain(ref Vector3 pos, float rayLen)
    {
        return raycastDown(ref pos, rayLen, layermaskTerrain);
    }

    public static bool raycastDownTerrainWater(ref Vector3 pos, float rayLen)
    {
        return raycastDown(ref pos, rayLen, layermaskTerrainWater);
    }

    /// <summary>
    /// Casts straight down from pos for at most rayLen. On a hit, pos is overwritten with the hit
    /// point; on a miss it is left unchanged. Example: pos (0,10,0), rayLen 20, flat ground at y 2
    /// gives pos (0,2,0) and true.
    /// </summary>
    public static bool raycastDown(ref Vector3 pos, float rayLen, int layerMask)
    {
        RaycastHit hit;
        if (Physics.Raycast(pos, Vector3.down, out hit, rayLen, layerMask))
        {
            pos = hit.point;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes every MonoBehaviour and Collider, and the Rigidbody, from obj itself only, not from
    /// its children. Destroy is deferred to the end of the frame, so the components still exist
    /// when obj is returned.
    /// </summary>
    public static Transform StripDownPrefab(Transform obj)
    {
        MonoBehaviour[] mons = obj.GetComponents<MonoBehaviour>();
        int len = mons.Length;
        for (int i = 0; i < len; i++)
        {
            Destroy(mons[i]);
        }

        Collider[] cols = obj.GetComponents<Collider>();
        len = cols.Length;
        for (int i = 0; i < len; i++)
        {
            Destroy(cols[i]);
        }

        Rigidbody rig = obj.GetComponent<Rigidbody>();
        Destroy(rig);

        return obj;
    }

    /// <summary>
    /// Damage test: relative collision speed times the mass of the Rigidbody on collision.transform
    /// must strictly exceed damageLimit. Example: speed 5, mass 3 gives 15, which is true for limit
    /// 10 and false for limit 15.
    /// </summary>
    public static bool returnColDmgBasedOnSpeedAndMass(Collision collision, float damageLimit)
    {
        Rigidbody rigidb = collision.transform.GetComponent<Rigidbody>();
        if (collision.relativeVelocity.magnitude * rigidb.mass > damageLimit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spawns a copy of go at pos with go's own rotation and destroys it 3 seconds later.
    /// </summary>
    public static void PlayEffectAsset(Vector3 pos, Transform go)
    {
        Transform puff = Instantiate(go, pos, go.rotation);
        Destroy(puff.gameObject, 3.0f);
    }

    public static void PlayEffectAsset(Vector3 pos, Transform go, Transform followParent)
    {
        // SetParent keeps world position, so the effect stays at pos and then moves with
        // followParent.
        Transform puff = Instantiate(go, pos, go.rotation);
        if (followParent != null)
        {
            puff.SetParent(followParent);
        }

        Destroy(puff.gameObject, 3.0f);
    }

    public static void PlayEffectAsset(Vector3 pos, Transform go, Transform followParent, int maxParticles)
    {
        Transform puff = Instantiate(go, pos, go.rotation);
        // Needs a ParticleSystem on the root of go; the cap is applied before parenting.
        puff.GetComponent<ParticleSystem>().maxParticles = maxParticles;
        if (followParent != null)
        {
            puff.SetParent(followParent);
        }

        Destroy(puff.gameObject, 3.0f);
    }

    public static string returnColorHexValue(Color textColor)
    {
        // Each channel is scaled to 0–255 and truncated, and alpha is dropped. Example: (1, 0.5,
        // 0) gives 255, 127, 0, which is "#FF7F00".
        string hex = string.Format("#{0:X2}{1:X2}{2:X2}", (int)(textColor.r * 255f), (int)(textColor.g * 255f), (int)(textColor.b * 255f));
        return hex;
    }

    public static string changeStringColor(string s, Color textColor)
    {
        s = string.Format("<color={0}>{1}</color>", returnColorHexValue(textColor), s);
        return s;
    }

    public static string changeStringColor(string s, Color32 textColor)
    {
        // Color32 converts implicitly to Color, so both overloads produce the same tag.
        s = string.Format("<color={0}>{1}</color>", returnColorHexValue(textColor), s);
        return s;
    }

    public static Vector3 returnRandomFloatinPointBasedDirection(Vector3 deviationVector)
    {
        return new Vector3(UnityEngine.Random.Range(-deviationVector.x, deviationVector.x),
                    UnityEngine.Random.Range(-deviationVector.y, deviationVector.y),
                    UnityEngine.Random.Range(-deviationVector.z, deviationVector.z));
    }

    public static Vector3 returnRandomDir()
    {
        // Picks one axis; the integer Range(-1, 2) excludes 2, giving -1, 0 or 1. The result is a
        // unit step along that axis or zero, and since r is always 0 to 2 the final return is
        // never reached.
        int r = UnityEngine.Random.Range(0, 3);
        switch (r)
        {
            case 0:
                return new Vector3(UnityEngine.Random.Range(-1, 2), 0, 0);
            case 1:
                return new Vector3(0, UnityEngine.Random.Range(-1, 2), 0);
            case 2:
                return new Vector3(0, 0, UnityEngine.Random.Range(-1, 2));
        }
        return Vector3.zero;
    }

    public static Vector3 returnRandomZXDir()
    {
        // x and z are each -1, 0 or 1, so the result may be zero, axial, or diagonal with length
        // √2.
        return new Vector3(UnityEngine.Random.Range(-1, 2), 0, UnityEngine.Random.Range(-1, 2));
    }

    public static void changeAllObjectLayernamesBasedOnRenderComponent(Transform t, string layer)
    {
        // GetComponentsInChildren includes t itself; objects without a Renderer keep their layer.
        Renderer[] comp = t.GetComponentsInChildren<Renderer>();

        int len = comp.Length;
        for (int i = 0; i < len; i++)
        {
            comp[i].gameObject.layer = LayerMask.NameToLayer(layer);
        }
    }

    /// <summary>
    /// Predicts where a shot fired at shotSpeed meets a target moving with constant velocity,
    /// working in the shooter's frame. When the time solver returns 0, the result is simply
    /// targetPosition.
    /// </summary>
    public static Vector3 FirstOrderIntercept(Vector3 shooterPosition, Vector3 shooterVelocity, float shotSpeed, Vector3 targetPosition, Vector3 targetVelocity)
    {
        Vector3 targetRelativePosition = targetPosition - shooterPosition;
        Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
        float t = FirstOrderInterceptTime(shotSpeed, targetRelativePosition, targetRelativeVelocity);
        return targetPosition + t * (targetRelativeVelocity);
    }

    /// <summary>
    /// Solves |P + V·t| = shotSpeed·t, i.e. (V·V − s²)t² + 2(V·P)t + P·P = 0, for the smallest
    /// positive t. Example: P (10,0,0), V (0,5,0), s 13 gives a −144, b 0, d 57600; the roots are
    /// ±0.833, so 0.833 is returned.
    /// </summary>
    public static float FirstOrderInterceptTime(float shotSpeed, Vector3 targetRelativePosition, Vector3 targetRelativeVelocity)
    {
        float velocitySquared = targetRelativeVelocity.sqrMagnitude;
        // A near-zero relative velocity returns 0, meaning aim at the target's current position.
        if (velocitySquared < 0.001f)
            return 0f;

        float a = velocitySquared - shotSpeed * shotSpeed;

        // When shot speed matches the relative target speed, the quadratic becomes linear, bt + c
        // = 0, so t = −c/b; a negative t is clamped to 0.
        if (Mathf.Abs(a) < 0.001f)
        {
            float t = -targetRelativePosition.sqrMagnitude /
                    (2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition));
            return Mathf.Max(t, 0f);
        }

        float b = 2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
        float c = targetRelativePosition.sqrMagnitude;
        float d = b * b - 4f * a * c;

        // With two real roots the smallest positive one wins; if neither is positive, 0 is
        // returned.
        if (d > 0f)
        {
            float t1 = (-b + Mathf.Sqrt(d)) / (2f * a);
            float t2 = (-b - Mathf.Sqrt(d)) / (2f * a);
            if (t1 > 0f)
            {
                if (t2 > 0f)
                    return Mathf.Min(t1, t2);
                else
                    return t1;
            }
            else
                return Mathf.Max(t2, 0f);
        }
        else if (d < 0f) // No roots, meaning the Target is moving too fast for this interceptor
        {
            return 0f;
        }
        else
            return Mathf.Max(-b / (2f * a), 0f);
    }

    public static bool randBool()
    {
        // The integer range yields 0 or 1, so each outcome has even odds.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Measures the world-space width and height of the view at depth zOFfset by projecting
    /// viewport corners, using four ViewportToWorldPoint calls.
    /// </summary>
    public static Vector2 cameraViewportSize_slow(Camera c, float zOFfset)
    {
        return new Vector2(Vector3.Distance(c.ViewportToWorldPoint(new Vector3(0, 0, zOFfset)), c.ViewportToWorldPoint(new Vector3(1, 0, zOFfset))),
                      Vector3.Distance(c.ViewportToWorldPoint(new Vector3(0, 0, zOFfset)), c.ViewportToWorldPoint(new Vector3(0, 1, zOFfset))));
    }

    public static Vector2 cameraViewportSize(float fow, float aspect, float zOFfset)
    {
        // Treats fow as a vertical field of view in degrees. ycSize is the width and xc the
        // height, returned as (width, height). Example: fow 90, aspect 2, depth 10 gives (40, 20).
        float ycSize = (Mathf.Tan(fow * 0.5f * Mathf.Deg2Rad) * zOFfset) * aspect * 2.0f;

        float xc = ycSize / aspect;
        return new Vector2(ycSize, xc);
    }

    /// <summary>
    /// Orthographic footprint. width is 2·orthoSize·aspect. The returned point is where the view
    /// centre meets groundY, pushed along +z by tan(90 − camRotX) times the camera's height above
    /// ground. Example: camRotX 90 gives no shift, and height equals 2·orthoSize.
    /// </summary>
    public static Vector3 cameraViewportSizeAtGroundLevelOrtho(Vector3 camPos, float groundY, float orthoSize, float camAspect, float camRotX, out float height, out float width)
    {
        float cameraHeight = orthoSize * 2;
        width = cameraHeight * camAspect;
        float angle = 90 - camRotX;

        float y = camPos.y - groundY;
        float dz = Mathf.Tan(angle * Mathf.Deg2Rad) * y;
        height = Mathf.Cos(angle * Mathf.Deg2Rad) * cameraHeight;

        // Camera position
        Vector3 cPos = camPos;
        cPos.z += dz;
        cPos.y = groundY;
        return cPos;
    }

    public static Vector3 cameraViewportSizeAtGroundLevel(Vector3 camPos, float groundY, float camFoW, float camAspect, float camRotX, out float height, out float widthFar, out float widthNear)
    {
        float y = camPos.y - groundY;
        float angle = 90 - camRotX;

        // The two edge rays sit fov/2 either side of the tilt from vertical; height is the ground
        // depth between their hit points, and cPos is their midpoint.
        float dzFar = Mathf.Tan((angle - (camFoW / 2)) * Mathf.Deg2Rad) * y;
        float dzNear = Mathf.Tan((angle + (camFoW / 2)) * Mathf.Deg2Rad) * y;

        height = dzNear - dzFar;

        // Camera position
        Vector3 cPos = camPos + new Vector3(0, -y, dzFar + (height / 2));

        float distance = Mathf.Sqrt(y * y + dzNear * dzNear);
        float distanceHalfCenter = Mathf.Sqrt(y * y + dzFar * dzFar);

        // tan·cos reduces to sin(fov/2), so each width is 2·aspect·sin(fov/2) times the slant
        // distance to one edge. Example: camRotX 90, fov 60, y 10 gives dz ±5.77, height 11.55,
        // and both distances 11.55.
        widthFar = Mathf.Tan(camFoW * 0.5f * Mathf.Deg2Rad) * distance * Mathf.Cos(camFoW * 0.5f * Mathf.Deg2Rad) * camAspect * 2.0f;
        widthNear = Mathf.Tan(camFoW * 0.5f * Mathf.Deg2Rad) * distanceHalfCenter * Mathf.Cos(camFoW * 0.5f * Mathf.Deg2Rad) * camAspect * 2.0f;

        return cPos;
    }

    public static Vector2 spriteViewportSize(Vector3 size, Vector3 lossyScale, Vector2 viewportSize)
    {
        // Fraction of the view covered on each axis. Example: size 2, scale 3, viewport 12 gives
        // 0.5.
        return new Vector2((size.x * lossyScale.x / viewportSize.x),
                      (size.y * lossyScale.y / viewportSize.y));
    }

    /// <summary>
    /// Depth-first search that checks children in order before their parent. The first matching
    /// descendant wins, and parent is returned only if nothing below it matches. The length check
    /// cheaply rejects most tags before the ordinal compare.
    /// </summary>
    public static Transform findChildWithTag(Transform parent, string tag)
    {
        int numChildren = parent.childCount;

        if (numChildren == 0)
        {
            if (parent.tag.Length == tag.Length && string.CompareOrdinal(parent.tag, tag) == 0)
            {
                return parent;
            }
            return null;
        }

        for (int i = 0; i < numChildren; ++i)
        {
            Transform child = parent.GetChild(i);
            Transform foundChild = findChildWithTag(child, tag);
            if (foundChild != null)
            {
                return foundChild;
            }
        }

        if (parent.tag.Length == tag.Length && string.CompareOrdinal(parent.tag, tag) == 0)
        {
            return parent;
        }

        return null;
    }

    /// <summary>
    /// Toggles the first Collider on each transform and returns how many were changed; a null array
    /// returns 0.
    /// </summary>
    public static int setCollidersEnabled(Transform[] arr, bool enabled)
    {
        int count = 0;
        if (arr != null)
        {
            int len = arr.Length;
            for (int i = 0; i < len; i++)
            {
                Collider col = arr[i].GetComponent<Collider>();
                if (col == null)
                {
                    continue;
                }

                col.enabled = enabled;
                count++;
            }
        }

        return count;
    }

    public static Vector2 ViewportPosToCanvasAnchoredPos(Canvas canvas, Vector3 viewportPos)
    {
        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();
        Vector2 sizeDelta = CanvasRect.rect.size;
        // Gives an offset from the canvas centre. Example: an 800×600 canvas with viewport (1, 0)
        // gives (400, −300).
        Vector2 canvasTopLeftPos = new Vector2((viewportPos.x - 0.5f) * sizeDelta.x, (viewportPos.y - 0.5f) * sizeDelta.y);
        return canvasTopLeftPos;
    }

    public static void deactivateChildren(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        deactivateChildren(go.transform);
    }

    /// <summary>
    /// Only direct children are deactivated; deeper descendants keep their own active flag but
    /// become inactive in the hierarchy.
    /// </summary>
    public static void deactivateChildren(Transform parent)
    {
        if (parent == null)
        {
            return;
        }

        int len = parent.childCount;
        for (int i = len - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            child.gameObject.SetActive(false);
        }
    }

    public static void destroyChildren(Transform parent)
    {
        if (parent == null || parent.childCount < 1)
        {
            return;
        }

        // Iterates from the last index because each SetParent(null) removes the child at i, and
        // Destroy is deferred. Detaching makes childCount drop right away.
        int len = parent.childCount - 1;
        for (int i = len; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            child.SetParent(null);
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public static string timeString()
    {
        // Get the time
        return DateTime.Now.ToString("HH:mm:ss.FFF");
    }

    public static string getFullPath(Transform tr)
    {
        string s = "/" + tr.name;
        int maxTry = 1000;
        // Builds "/root/…/leaf" by prepending each ancestor; the walk stops after 1000 ancestors.
        for (Transform t = tr.parent; t != null && maxTry > 0; t = t.parent, maxTry--)
        {
            s = "/" + t.name + s;
        }

        return s;
    }

    public static long getTicks()
    {
        // UTC ticks of 100 ns; pass the result to timeSince later.
        return DateTime.UtcNow.Ticks;
    }

    // Returns millis since ticks
    public static int timeSince(long ticks)
    {
        // There are 10,000 ticks per millisecond, so 25,000 elapsed ticks give 2 ms; longer spans
        // are clamped to int.MaxValue.
        long dif = (Tools.getTicks() - ticks) / TimeSpan.TicksPerMillisecond;
        if (dif > int.MaxValue)
        {
            dif = int.MaxValue;
        }

        return (int)dif;
    }

    public static void setScrollRectPositionAndSize(RectTransform itemsHolder, ScrollRect scrollRect, float posIndex, int maxCount)
    {
        // Sizing resets the scroll to 0 first, so the position must be set after it. Example:
        // posIndex 2, maxCount 4 sizes the content for 5 items and scrolls to 0.5.
        setScrollRectSizeHorizontal(itemsHolder, scrollRect, maxCount + 1);
        scrollRect.horizontalNormalizedPosition = posIndex / maxCount;
    }

    public static void setScrollRectSizeHorizontal(RectTransform gridGroupRect, ScrollRect scrollRectRect, int itemCount)
    {
        GridLayoutGroup gg = gridGroupRect.GetComponent<GridLayoutGroup>();
        float width = gg.cellSize.x + gg.spacing.x;

        // Padding plus itemCount cells and gaps, minus the trailing gap. Example: cell 100,
        // spacing 10, padding 5 and 5, three items gives 330.
        float newWidth = gridGroupRect.GetComponent<GridLayoutGroup>().padding.left + gridGroupRect.GetComponent<GridLayoutGroup>().padding.right +
            (itemCount) * width - gg.spacing.x;

        Vector2 sizeDelta = gridGroupRect.sizeDelta;
        sizeDelta.x = newWidth;
        gridGroupRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeDelta.x);
        scrollRectRect.horizontalNormalizedPosition = 0f;
    }

    public static void setScrollRectSizeVertical(RectTransform gridGroupRect, ScrollRect scrollRectRect, int itemCount)
    {
        GridLayoutGroup gg = gridGroupRect.GetComponent<GridLayoutGroup>();
        float height = gg.cellSize.y + gg.spacing.y;

        float newHeight = gridGroupRect.GetComponent<GridLayoutGroup>().padding.top + gridGroupRect.GetComponent<GridLayoutGroup>().padding.bottom +
            (itemCount) * height - gg.spacing.y;

        Vector2 sizeDelta = gridGroupRect.sizeDelta;
        sizeDelta.y = newHeight;
        gridGroupRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeDelta.y);
        // ScrollRect treats 0 as the bottom.
        scrollRectRect.verticalNormalizedPosition = 0f;
    }

    public static string parsePrice(string stringToParse)
    {
        string whiteList = "0123456789,.";
        string str = string.Empty;
        int len = stringToParse.Length;
        for (int i = 0; i < len; i++)
        {
            // Keeps only digits, commas and periods, then turns commas into periods. Example:
            // "4,99 USD" becomes "4.99".
            if (whiteList.Contains(stringToParse[i].ToString()))
            {
                str += stringToParse[i].ToString();
            }
        }

        if (str.Contains(","))
        {
            // update pricing for float.Parse on mobile apps
            str = str.Replace(',', '.');
        }

        return str;
    }

    public static string returnTimeInMinutesSecondsFormat(int seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        // Hours are folded into minutes, so 3725 seconds gives 62; the 999 cap keeps the text
        // inside the 8-character buffer.
        int minutesPlusHoursAsMinutes = (int)t.TotalMinutes;
        if (minutesPlusHoursAsMinutes > 999)
        {
            minutesPlusHoursAsMinutes = 999;
        }


        // The result is built in the shared static buffer and copied into a new string at the end.
        int arrayIndex = DataUtils.intToStringCharArr(minutesPlusHoursAsMinutes, _cacheArr, 0);
        _cacheArr[arrayIndex++] = 'm';
        _cacheArr[arrayIndex++] = ' ';

        int tSeconds = DataUtils.intToStringCharArr(t.Seconds, _cacheArr, arrayIndex);
        if (tSeconds < 2)
        {
            _cacheArr[arrayIndex + 1] = _cacheArr[arrayIndex];
            _cacheArr[arrayIndex++] = '0';
        }
        else
        {
            arrayIndex += tSeconds;
        }

        _cacheArr[arrayIndex++] = 's';
        return new string(_cacheArr, 0, arrayIndex);
    }

    public static void debugDrawCircle(Vector3 center, float radius)
    {
        // Draws a red octagon in the XZ plane, raised 0.6 above center, visible for 4 seconds in
        // the Scene view.
        int numSegments = 8;
        float deltaDegrees = 360f / numSegments;

        for (int i = 0; i < numSegments; i++)
        {
            float degrees = i * deltaDegrees * Mathf.Deg2Rad;
            float degreesNext = (i + 1) * deltaDegrees * Mathf.Deg2Rad;
            Debug.DrawLine(center + new Vector3(Mathf.Cos(degrees) * radius, 0.6f, Mathf.Sin(degrees) * radius),
                           center + new Vector3(Mathf.Cos(degreesNext) * radius, 0.6f, Mathf.Sin(degreesNext) * radius), Color.red, 4.0f);
        }
    }

    /// <summary>
    /// Inserts a space before every group of three characters counted from the right. Example:
    /// "1234567" becomes "1 234 567"; strings shorter than 3 or already containing a space come
    /// back unchanged.
    /// </summary>
    public static string addNumberSpacing(string number)
    {
        if (number.Length < 3 || number.Contains(" "))
        {
            return number;
        }

        string result = string.Empty;
        int numChars = number.Length - 1;
        for (int i = numChars; i >= 0; i--)
        {
            if (((numChars - i) % 3) == 0 && i != numChars)
            {
                result = " " + result;
                result = number[i] + result;
            }
            else
            {
                result = number[i] + result;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the index of the single character between the first '{' and the '}' two places
    /// later, or -1 if there is none. Example: "Score: {0}" gives 8.
    /// </summary>
    public static int getArgumentIndexFromString(string s)
    {
        int idx = -1;
        int len = s.Length;
        for (int i = 0; i < len; i++)
        {
            if (s[i] == '{' && i + 2 < s.Length && s[i + 2] == '}')
            {
                return i + 1;
            }
        }

        return idx;
    }
}

/// <summary>
/// Stopwatch over UTC ticks that starts when constructed and restarts on reset().
/// </summary>
public class PerfCounter
{
    private long ticksStart;

    public PerfCounter()
    {
        reset();
    }

    public void reset()
    {
        ticksStart = System.DateTime.UtcNow.Ticks;
    }

    // Returns millis since the last reset().
    public long millis()
    {
        // Integer division truncates, so 25,000 ticks give 2; millisf and seconds divide as
        // doubles to keep the fraction.
        return (System.DateTime.UtcNow.Ticks - ticksStart) / System.TimeSpan.TicksPerMillisecond;
    }

    public float millisf()
    {
        return (float)((System.DateTime.UtcNow.Ticks - ticksStart) / (double)System.TimeSpan.TicksPerMillisecond);
    }

    public float seconds()
    {
        return (float)((System.DateTime.UtcNow.Ticks - ticksStart) / (double)System.TimeSpan.TicksPerSecond);
    }
}
