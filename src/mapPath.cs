/*
 * Reveals one theme's world-map path node by node, up to a given level. Awake hides every node
 * except those tagged "random", which get the locked texture. drawPath either combines the meshes
 * of all segments up to the level at once, or sets a target node and turns on the controller's
 * shared pathDrawingEnabled flag. While that flag is on, Update shows one node every 0.07 seconds
 * and keeps the map camera on it. At each node that ends a level's segment, it combines that
 * segment, updates the stars and plays the unlock effect. When the target node is reached, it
 * clears the flag. fullPathShown stops all further drawing once the last level is reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class mapPath : MonoBehaviour {

    public ThemeInfo.THEME myTheme;

    public bool trimAndSetListIds;

    public Texture unlockedTexture;
    public Texture lockedTexture;
    public Texture nextUnlockTexture;
    /// <summary>
    /// The node index at which the timed reveal stops. It is the nodeIndex plus one of the target
    /// level's entry.
    /// </summary>
    int currentPointindexOnPath = 0;

    //these will hold all level path nodes (they need to be drawn in the proper order aswell)
    public List<Transform> pathNodes;
    /// <summary>
    /// The position in this list is the level. nodeIndex is the last node of that level's segment.
    /// </summary>
    public List<LevelNodeInfo> pathLevelNodePoints = new List<LevelNodeInfo>();
    /// <summary>
    /// The number of nodes already revealed, which is also the index of the next node to reveal.
    /// </summary>
    int currentDrawnLevelInd = 0;

    [TooltipAttribute("little trick, set this enabled and positios are updated based on transform objects on pathLevelNodePoints")]
    public bool setPathNodeTransformPositions;

    /// <summary>
    /// The first reveal comes after 0.04 seconds. Later reveals are 0.07 seconds apart.
    /// </summary>
    float pathDrawInterval = 0.04f;
    float startWaitToDrawMap = 0.5f;
    int levelId;

    int itemsMax;

    bool fullPathShown;

    [System.Serializable]
    public class LevelNodeInfo
    {
        public int nodeIndex;
        public int levelId;
        public Transform levelProgressSignPositionObj;
        public Vector3 position;
        public Vector3 levelProgressSignPosition;

        public LevelNodeInfo(int nodeIndex, int levelId, Transform levelProgressSignPositionObj, Vector3 position, Vector3 levelProgressSignPosition)
        {
            this.nodeIndex = nodeIndex;
            this.levelId = levelId;
            this.levelProgressSignPositionObj = levelProgressSignPositionObj;
            this.position = position;
            this.levelProgressSignPosition = levelProgressSignPosition;
        }
    }

	void Start ()
    {
	}

	void Awake ()
    {
        itemsMax = pathNodes.Count;
        for (int i = 0; i < itemsMax; i++)
        {
            if (pathNodes[i].CompareTag("random"))
            {
                // Accessing .material gives each node its own material instance, so the texture
                // change stays on that node.
                pathNodes[i].GetComponent<Renderer>().material.mainTexture = lockedTexture;
            }
            else
            {
                pathNodes[i].gameObject.SetActive(false);
            }
        }
	}
	
    void Update()
    {
        // The flag lives on the shared controller. While this path animates, the controller's
        // blink effect and drawPathImmediately on every path are skipped.
        if (mapPathController.instance.pathDrawingEnabled)
        {
            startWaitToDrawMap -= Time.deltaTime;
            if (startWaitToDrawMap < 0)
            {
                pathDrawInterval -= Time.deltaTime;
                if (currentPointindexOnPath > currentDrawnLevelInd && pathDrawInterval < 0)
                {
                    pathNodes[currentDrawnLevelInd].gameObject.SetActive(true);
                    ProgressPanelsV2.instance.tableMap.lookAtMap(pathNodes[currentDrawnLevelInd].position + new Vector3(0, 0, 5));
                    currentDrawnLevelInd++;
                    pathDrawInterval = 0.07f;
                    bool found = false;
                    int currentLevelInPath = 0;
                    int count = pathLevelNodePoints.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // A match means the node just shown ends a level's segment. For example,
                        // if entry 2 has nodeIndex 7, revealing node 7 raises the count to 8,
                        // which equals 7 + 1, so i is 2.
                        if (currentDrawnLevelInd == pathLevelNodePoints[i].nodeIndex + 1)
                        {
                            found = true;
                            currentLevelInPath = i;
                            break;
                        }
                    }
                    // Segment work also runs when the target node is reached without a match. In
                    // that case currentLevelInPath stays 0.
                    if (currentPointindexOnPath <= currentDrawnLevelInd || found)
                    {
                        if (currentPointindexOnPath <= currentDrawnLevelInd)
                        {
                            // Clearing the shared flag ends the timed reveal for this and every
                            // other path.
                            mapPathController.instance.pathDrawingEnabled = false;
                        }
                        // For the first level, both bounds are the first entry's end. Later levels
                        // combine the range from the previous level's end to this level's end.
                        if (currentLevelInPath < 1)
                        {
                            GetComponent<combineMeshesDynamically>().combineMeshes(pathLevelNodePoints[0].nodeIndex + 1, pathLevelNodePoints[0].nodeIndex + 1, pathNodes);
                        }
                        else
                        {
                            GetComponent<combineMeshesDynamically>().combineMeshes(pathLevelNodePoints[currentLevelInPath - 1].nodeIndex + 1, pathLevelNodePoints[currentLevelInPath].nodeIndex + 1, pathNodes);
                        }

                        mapPathController.instance.updateStarCount(myTheme, pathLevelNodePoints[currentLevelInPath].levelId, 0);
                        // The unlock effect plays at the node that was just revealed.
                        int tryIndex = currentDrawnLevelInd - 1;
                        if (tryIndex > -1)
                        {
                            triggerOpenEffect(pathNodes[tryIndex].position);
                        }
                        // levelId is a list index, so adding one compares a level number. For
                        // example, index 4 becomes 5, which matches a list of five entries and
                        // marks the path complete.
                        checkIsPathFullyDrawn(levelId + 1);
                    }
                }
            }
            else
            {
                // During the start delay, the camera is held on the next node to be revealed.
                if (currentPointindexOnPath > currentDrawnLevelInd)
                {
                    ProgressPanelsV2.instance.tableMap.lookAtMap(pathNodes[currentDrawnLevelInd].position + new Vector3(0, 0, 5));
                }
            }
        }
    }

    void drawPathOverTime(int levelId)
    {
        if (!fullPathShown)
        {
            // Converts the level number to a list index. For example, drawPath(3, false) gives
            // index 2, and the reveal runs up to entry 2's nodeIndex + 1.
            this.levelId = levelId - 1;
            if (this.levelId < pathLevelNodePoints.Count)
            {
                currentPointindexOnPath = pathLevelNodePoints[this.levelId].nodeIndex + 1;
                // Stores the level number in the entry, and Update later passes it to
                // updateStarCount.
                pathLevelNodePoints[levelId - 1].levelId = levelId;
                mapPathController.instance.pathDrawingEnabled = true;
            }
        }
    }

    public void drawPath(int levId, bool immediately)
    {
        if (immediately)
        {
            drawPathImmediately(levId);
        }
        else
        {
            drawPathOverTime(levId);
        }
    }

    void checkIsPathFullyDrawn(int levelId)
    {
        if (levelId == pathLevelNodePoints.Count)
        {
            fullPathShown = true;
        }
    }

    void drawPathImmediately(int levelId)
    {
        if (mapPathController.instance == null)
        {
            return;
        }
        // Skipped while any path is animating or once this path is complete.
        if (!mapPathController.instance.pathDrawingEnabled && !fullPathShown)
        {
            int startIndex = 0;
            // Resumes from the stored levelId. For example, a first call with level 3 combines the
            // first node and then segments 1 and 2, and stores 3. A later call with level 5 then
            // starts at entry 3 and adds segments 3 and 4.
            if (this.levelId > 0)
            {
                startIndex = this.levelId;
            }
            this.levelId = levelId - 1;
            for (int i = startIndex; i < (this.levelId + 1); i++)
            {
                if (i == 0)
                {
                    GetComponent<combineMeshesDynamically>().combineMeshes(0, 0, pathNodes);
                    currentDrawnLevelInd = 1;
                }
                else
                {
                    GetComponent<combineMeshesDynamically>().combineMeshes(pathLevelNodePoints[i - 1].nodeIndex + 1, pathLevelNodePoints[i].nodeIndex + 1, pathNodes);
                }
            }

            this.levelId++;
            // Sets the revealed count past this level's last node, so a later timed reveal starts
            // from the next node.
            currentDrawnLevelInd = pathLevelNodePoints[this.levelId - 1].nodeIndex + 1;
            // Passes the level number, so the path counts as complete when it equals the entry
            // count.
            checkIsPathFullyDrawn(levelId);
        }
    }

    void triggerOpenEffect(Vector3 pos)
    {
        // Plays the sound at the menu's audio listener position, at half volume.
        GloFu.playAudioInSpot(MainMenu.instance.audioListener.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.map_unlock_levelbuff), 0.5f);
        Transform effect = Instantiate(ResLoad.instance.effAssets.levelOpenEffect, pos, Quaternion.Euler(-90, 0, 0));
        // Spawns the effect rotated -90 degrees about x and removes it after 4 seconds.
        Destroy(effect.gameObject, 4);
    }
}
