/*
 * Finds walking routes across a square grid laid on the XZ plane, where a cell counts as walkable
 * only when a downward ray from a fixed height first hits a collider tagged Terrain. Both public
 * entry points set the shared ray height, ray length and diagonal threshold, then clear the shared
 * closed list. Each then rejects the request if the start or end spot sits on a non-terrain
 * collider, and runs a best-first search that closes one node at a time and records each node's
 * predecessor. The route is rebuilt by walking those predecessor links backwards through the
 * closed list and ends at the exact end position. The coroutine version spreads the search over
 * frames and reports through a callback; the instant version runs it in one call and, after a
 * failed or skipped result, refuses new searches for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;


public class PathFinding : MonoBehaviour
{

    /// <summary>
    /// Physics layers the downward probes can hit; the tag of the first collider hit on these
    /// layers decides whether a spot is walkable.
    /// </summary>
    public LayerMask layerMask;

    /// <summary>
    /// Adjacency threshold, set to gridOffset × 1.424 by each entry point. It sits just above the
    /// diagonal step of about 1.414 × gridOffset, so all eight neighbours count as adjacent: with
    /// gridOffset 1, a diagonal at 1.414 passes the &lt; 1.424 test.
    /// </summary>
    float calcGridOffset = 0;

    /// <summary>
    /// Time.time of the last failed instant request; the instant entry point searches again only
    /// once more than one second has passed since then.
    /// </summary>
    float instantPathFindingFailCoolDownTime = 0;


    [System.NonSerialized]
    private bool pathFindingLogs;

    public bool pathFindingRays = false;

    /// <summary>
    /// Closed nodes in the order they were taken, shared by both searches and by the route rebuild;
    /// every entry point clears it first, so it holds one request's data at a time.
    /// </summary>
    List<HexVariables> closedList = new List<HexVariables>();

    private GRIDTYPE GridType;

    /// <summary>
    /// Y from which every probe ray is cast down; it is replaced from MainController on each
    /// request, so pathRayCastingGRID relies on an entry point having run first.
    /// </summary>
    float rayCastHeight = 12f;

    /// <summary>
    /// Maximum probe distance, computed per request from the ray height and the start's height.
    /// </summary>
    float rayCastLength = 20f;

    /// <summary>
    /// World size of one grid cell; every neighbour step, adjacency threshold and cost estimate is
    /// measured in it.
    /// </summary>
    public float gridOffset = 1f;

    //pattern 
    //{x,y}
    //{-1,1} {0, 1}  {1, 1}
    //{-1,0} {0, 0}  {1, 0}
    //{-1,-1} {0, -1}  {1, -1}
    int[] rayCastGrid = {0,1,1,1,0,-1,-1,-1,
                      1,1,0,-1,-1,-1,0,1 };

    public IEnumerator pathFindingCoroutine(Vector3 startPosition, Vector3 endposition, Transform pathfind_caller, int targetID, AIMover.MyPathCallbackDelegate myPathcallbackDel)
    {
        calcGridOffset = gridOffset * 1.424f;

        rayCastHeight = Gval.mainController.GetComponent<MainController>().LevelRayCastHeight;
        // The ray reaches from rayCastHeight down to one unit below the start's depth. Example:
        // height 12 and start y −3 gives 12 + 3 + 1 = 16; near zero the signed y is used, which
        // differs by less than 0.2.
        if (Mathf.Abs(startPosition.y) < 0.2f)
        {
            rayCastLength = rayCastHeight + startPosition.y + 1f;
        }
        else
        {
            rayCastLength = rayCastHeight + Mathf.Abs(startPosition.y) + 1f;
        }

        // y = z
        Vector2 endpositionVec2 = new Vector2(endposition.x, endposition.z);

        List<Vector3> finalPathList = new List<Vector3>();

        closedList.Clear();

        // Only a hit on a non-Terrain collider rejects a spot; a ray that hits nothing leaves the
        // spot accepted.
        bool goodSpot = true;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(new Vector3(startPosition.x, rayCastHeight, startPosition.z), Vector3.down), out hit, rayCastLength, layerMask))
        {
            if (!hit.transform.CompareTag("Terrain"))
            {
                goodSpot = false;
            }

        }
        // end position spot check
        if (Physics.Raycast(new Ray(new Vector3(endpositionVec2.x, rayCastHeight, endpositionVec2.y), Vector3.down), out hit, rayCastLength, layerMask))
        {
            if (!hit.transform.CompareTag("Terrain"))
            {
                goodSpot = false;
            }

        }

        if (goodSpot)
        {

            // Waits until the search coroutine has finished filling closedList before reading it.
            yield return (StartCoroutine(this.pathFindingAlgorithm(new Vector2(startPosition.x, startPosition.z), endpositionVec2)));

            //find path
            HexVariables pathNode = new HexVariables(0, 0, new Vector2(0, 0), new Vector2(0, 0));
            // Among closed nodes within twice the adjacency threshold of the end, the one with the
            // lowest costFactor is picked. The scan runs from newest to oldest with a strict
            // comparison, so ties keep the newest. If none qualifies, pathNode stays the
            // placeholder at the origin and the walk starts from index 0.
            int bestCF = 100000;
            int startnodeindex = 0;

            //find node closetest to end
            int maxCount = closedList.Count - 1;
            // x 2 for save side
            float offset = calcGridOffset * 2f;

            for (int i = maxCount; i > -1; i--)
            {
                if (Vector2.Distance(closedList[i].position, endpositionVec2) < offset && closedList[i].costFactor < bestCF)
                {
                    pathNode = closedList[i];
                    bestCF = pathNode.costFactor;
                    startnodeindex = i;
                }
            }


            //go through closed list for path
            for (int i = startnodeindex; i > -1; i--)
            {
                // Walks predecessor links backwards. Each time an older closed node sits at the
                // current node's prevHex, the current cell is put at the front of the route and
                // the walk moves on to that predecessor. This only moves to lower indexes, which
                // works because a predecessor is closed before its successor; the start, at index
                // 0, is never inserted itself.
                if (Vector2.Distance(closedList[i].position, pathNode.prevHex) < 0.2f)
                {
                    // Intermediate points take the start's height; only the final end point keeps
                    // its own y.
                    finalPathList.Insert(0, new Vector3(pathNode.position.x, startPosition.y, pathNode.position.y));
                    pathNode = closedList[i];
                    if (Vector2.Distance(pathNode.position, new Vector2(startPosition.x, startPosition.z)) < 0.2f)
                    {
                        break;
                    }
                }
            }


            // The exact end position is always appended, so a route with at least one grid step
            // has two or more points.
            finalPathList.Add(new Vector3(endposition.x, endposition.y, endposition.z));
            yield return null;

        }//goodspot

        yield return null;

        // Success means at least one grid step besides the end point; a rejected spot gives an
        // empty list and false.
        if (finalPathList.Count > 1)
        {
            myPathcallbackDel.Invoke(finalPathList, true);
        }
        else
        {
            myPathcallbackDel.Invoke(finalPathList, false);
        }

        // Stops every coroutine this component started, including the search and any other request
        // still running on it.
        this.StopAllCoroutines();

    }

    /// <summary>
    /// Best-first search from startPosition toward endposition, taking one node per frame. Each
    /// round probes the current node's walkable neighbours and opens those not yet closed or open.
    /// It then picks the cheapest open node, closes it, and may re-parent it to a cheaper adjacent
    /// closed node. It stops when a node within calcGridOffset of the end is picked, when no open
    /// node qualifies, when the open list runs dry, or when the round cap is used up.
    /// </summary>
    IEnumerator pathFindingAlgorithm(Vector2 startPosition, Vector2 endposition)
    {

        List<HexVariables> openList = new List<HexVariables>();

        bool findingBetterPath = true;

        closedList.Add(new HexVariables(0, 0, new Vector2(startPosition.x, startPosition.y), new Vector2(0, 0)));

        //place first node into hex find
        HexVariables exploreNode = new HexVariables(0, 0, startPosition, new Vector2(0, 0));

        int bestCostFactor = calculateMovementDistanceBetweenTwoPointsGRID(startPosition, endposition);
        int currentCostFactor = 100000;

        int tempBestCF = bestCostFactor * 10000;
        // Caps the rounds at ten times the estimated cost; for a start three straight cells from
        // the end with gridOffset 1, the estimate is 30 and the cap is 300.
        int safetycounter1 = bestCostFactor * 10;

        bool inClosedList = false;
        bool inOpenList = false;
        int maxIndex = 0;
        while (findingBetterPath)
        {
            try
            {

                // A neighbour within 0.2 units of a closed or open node is treated as the same
                // cell and skipped; both scans run from the newest entry backwards.
                foreach (Vector2 node in pathRayCastingGRID(exploreNode.position))
                {
                    inClosedList = false;
                    inOpenList = false;
                    maxIndex = closedList.Count - 1;


                    // backwards!!! 
                    for (int i = maxIndex; i > -1; i--)
                    {
                        if (Vector2.Distance(closedList[i].position, node) < 0.2f)
                        {
                            inClosedList = true;
                            break;
                        }
                    }
                    if (!inClosedList)
                    {
                        //not in CLosed list
                        maxIndex = openList.Count - 1;
                        for (int i = maxIndex; i > -1; i--)
                        {
                            if (Vector2.Distance(openList[i].position, node) < 0.2f)
                            {
                                inOpenList = true;
                                break;
                            }
                        }
                        if (!inOpenList)
                        {
                            // costFactor is the parent's costFactor plus the step cost (10
                            // straight, 14 diagonal) plus the estimated cost to the end. Example:
                            // from the start (0), a diagonal step to a node 2 straight cells from
                            // the end gives 0 + 14 + 20 = 34.
                            openList.Add(new HexVariables(exploreNode.costFactor + costValueDiagonalOrNot(exploreNode.position, node) + calculateMovementDistanceBetweenTwoPointsGRID(node, endposition),
                                calculateMovementDistanceBetweenTwoPointsGRID(node, endposition), node, exploreNode.position));
                        }

                    }

                }//near reighors foreach


                //loop for best node for next search
                tempBestCF = 100000;
                // Stays false unless some open node is below currentCostFactor and no higher than
                // the best seen so far; with >= and a backwards scan, ties go to the older entry.
                findingBetterPath = false;
                int index = 0;

                maxIndex = openList.Count - 1;
                for (int i = maxIndex; i > -1; i--)
                {
                    if (openList[i].costFactor < currentCostFactor && tempBestCF >= openList[i].costFactor)
                    {
                        findingBetterPath = true;
                        tempBestCF = openList[i].costFactor;
                        index = i;

                        // A candidate within one step of the end ends the search at once and
                        // becomes the last node closed.
                        if (Vector2.Distance(openList[i].position, endposition) < calcGridOffset)
                        {
                            currentCostFactor = openList[i].costFactor;
                            findingBetterPath = false;
                            break;
                        }
                    }
                }

                // With an empty open list this index throws, and the catch below turns that into
                // the end of the search; if nothing qualified but the list is not empty, the node
                // at index 0 is still taken and closed.
                exploreNode = openList[index];
                closedList.Add(exploreNode);
                openList.RemoveAt(index);


                //give current position the cheapest costfactor from neighbours in closedlist
                foreach (HexVariables explored in closedList)
                {
                    // HexVariables is a class, so changing exploreNode here also changes the entry
                    // just added to closedList, which the route rebuild later follows. Any
                    // adjacent closed node whose cost plus the step is lower becomes the
                    // predecessor, and that sum becomes the new costFactor.
                    if (explored.costFactor + costValueDiagonalOrNot(explored.position, exploreNode.position) < exploreNode.costFactor && (Vector3.Distance(explored.position, exploreNode.position) < (calcGridOffset)))
                    {
                        exploreNode.costFactor = explored.costFactor + costValueDiagonalOrNot(explored.position, exploreNode.position);
                        exploreNode.prevHex = explored.position;
                    }
                }

                safetycounter1--;
                if (safetycounter1 == 0)
                {
                    break;
                }

            }catch{
                // Any exception, including the empty open list above, ends the search with
                // closedList as it stands.
                findingBetterPath = false;
            }


            // One expansion per frame.
            yield return null;
        }//while


        yield return null;
    }//end of pathfining

    /// <summary>
    /// Step cost scaled by 10: a move longer than one cell (a diagonal, about 1.414 cells) costs
    /// 14, and a straight move costs 10.
    /// </summary>
    int costValueDiagonalOrNot(Vector2 startPosition, Vector2 endposition)
    {

        //if its diagonal
        if (Vector2.Distance(startPosition, endposition) > gridOffset)
        {
            return 14;
        }
        else
        {
            return 10;
        }
    }

    /// <summary>
    /// Estimated cost on the eight-way grid: the shared part of the two offsets is taken as
    /// diagonal length (×1.414) and the rest as straight moves, each rounded to cells and scaled by
    /// 10. Example with gridOffset 1, dx 3, dz 1: the diagonal 1 × 1.414 rounds to 1, the straight
    /// part is 3 − 1 = 2, so (1 + 2) × 10 = 30.
    /// </summary>
    int calculateMovementDistanceBetweenTwoPointsGRID(Vector2 startPosition, Vector2 endposition)
    {
        float x1 = Math.Abs(endposition.x - startPosition.x);
        float y1 = Math.Abs(endposition.y - startPosition.y);
        float temp = y1;
        y1 = Math.Max(x1, y1) - Math.Min(x1, y1);
        x1 = Math.Min(x1, temp) * 1.414f;

        return ((int)Mathf.Round(x1 / gridOffset) + (int)Mathf.Round(y1 / gridOffset)) * 10;
    }

    /// <summary>
    /// Cell-count estimate for a hexagon layout. It takes absolute offsets, reduces x by half a
    /// cell for each row of y and clamps it at zero, then rounds both to cells and adds them
    /// without scaling. Example with gridOffset 1, dx 3, dy 2: x becomes 3 − 0.5 × 2 = 2, giving 2
    /// + 2 = 4.
    /// </summary>
    int calculateMovementDistanceBetweenTwoPointsHEXAGON(Vector2 startPosition, Vector2 endposition)
    {

        float x1 = endposition.x - startPosition.x;
        float y1 = endposition.y - startPosition.y;



        if (Mathf.Sign(x1) == -1)
        {
            x1 *= -1;
        }

        if (Mathf.Sign(y1) == -1)
        {
            y1 *= -1;
        }

        x1 -= ((gridOffset / 2) * (y1 / gridOffset));

        if (Mathf.Sign(x1) == -1)
        {
            x1 = 0;
        }

        return (int)Mathf.Round(x1 / gridOffset) + (int)Mathf.Round(y1 / gridOffset);
    }

    //class for finding costPath and bestpath

    private class HexVariables
    {
        /// <summary>
        /// Ordering cost: accumulated step costs plus the estimate to the end; the search closes
        /// the qualifying open node with the lowest value.
        /// </summary>
        public int costFactor;
        public int distanceToEnd;
        public Vector2 position;

        /// <summary>
        /// Position of the node this one was reached from; the route is rebuilt by matching this
        /// against closed positions within 0.2 units.
        /// </summary>
        public Vector2 prevHex;

        public HexVariables(int cF, int dTE, Vector2 p, Vector2 pH)
        {
            costFactor = cF;
            distanceToEnd = dTE;
            position = p;
            prevHex = pH;
        }
    }

    //for raycasting the path
    //pattern 
    //{x,y}
    //{-1,1} {0, 1}  {1, 1}
    //{-1,0} {0, 0}  {1, 0}
    //{-1,-1} {0, -1}  {1, -1}

    public List<Vector2> pathRayCastingGRID(Vector2 startPosition)
    {
        float x = startPosition.x;
        float y = startPosition.y;

        RaycastHit hit;
        List<Vector2> possiblePath = new List<Vector2>();
        // rayCastGrid holds x offsets in its first eight entries and z offsets in its last eight.
        // Together they give (0,1), (1,1), (1,0), (1,−1), (0,−1), (−1,−1), (−1,0), (−1,1): the
        // eight neighbours clockwise from +z.
        for (int i = 0; i < 8; i++)
        {
            if (Physics.Raycast(new Vector3(x + rayCastGrid[i] * gridOffset, rayCastHeight, y + rayCastGrid[i + 8] * gridOffset), Vector3.down, out hit, rayCastLength, layerMask))
            {
                // A neighbour is kept only when the first hit is tagged Terrain; a miss or any
                // other collider leaves it out, and the returned positions are the unsnapped
                // neighbour coordinates.
                if (hit.transform.CompareTag("Terrain"))
                {
                    possiblePath.Add(new Vector2(x + rayCastGrid[i] * gridOffset, y + rayCastGrid[i + 8] * gridOffset));
                }

            }
        }

        return possiblePath;
    }


    void Start(){


    }

    void Awake()
    {


    }

    public enum GRIDTYPE
    {
        GRID,
        HEXAGON
    }

    // instant pathfinding calls for simple behaviors
    public List<Vector3> pathFindingCoroutine(Vector3 startPosition, Vector3 endposition, Transform pathfind_caller, int targetID)
    {

        // Same setup and spot checks as the coroutine version, but the search runs in one call and
        // the route is returned directly.
        calcGridOffset = gridOffset * 1.424f;

        rayCastHeight = Gval.mainController.GetComponent<MainController>().LevelRayCastHeight;
        if (Mathf.Abs(startPosition.y) < 0.2f)
        {
            rayCastLength = rayCastHeight + startPosition.y + 1f;
        }
        else
        {
            rayCastLength = rayCastHeight + Mathf.Abs(startPosition.y) + 1f;
        }

        // y = z
        Vector2 endpositionVec2 = new Vector2(endposition.x, endposition.z);

        List<Vector3> finalPathList = new List<Vector3>();

        closedList.Clear();

        RaycastHit hit;
        bool goodSpot = true;

            if (Physics.Raycast(new Ray(new Vector3(startPosition.x, rayCastHeight, startPosition.z), Vector3.down), out hit, rayCastLength, layerMask))
            {
                if (!hit.transform.CompareTag("Terrain"))
                {
                    goodSpot = false;
                }

            }

            //same as start check
            if (Physics.Raycast(new Ray(new Vector3(endpositionVec2.x, rayCastHeight, endpositionVec2.y), Vector3.down), out hit, rayCastLength, layerMask))
            {
                if (!hit.transform.CompareTag("Terrain"))
                {
                    goodSpot = false;
                }
            }

            // Searches only if more than one second has passed since the last failed or skipped
            // request.
            float coolDown = Time.time - instantPathFindingFailCoolDownTime;
            if (goodSpot && coolDown > 1f)
            {
                pathFindingAlgorithmInstant(new Vector2(startPosition.x, startPosition.z), endpositionVec2);

                //find path
                HexVariables pathNode = new HexVariables(0, 0, new Vector2(0, 0), new Vector2(0, 0));
                int bestCF = 100000;
                int startnodeindex = 0;

                //find node closetest to end
                int maxCount = closedList.Count - 1;
                // x 2 for save side
                float offset = calcGridOffset * 2f;

                for (int i = maxCount; i > -1; i--)
                {
                    if (Vector2.Distance(closedList[i].position, endpositionVec2) < offset && closedList[i].costFactor < bestCF)
                    {
                        pathNode = closedList[i];
                        bestCF = pathNode.costFactor;
                        startnodeindex = i;
                    }
                }


                //go through closed list for path
                for (int i = startnodeindex; i > -1; i--)
                {
                    if (Vector2.Distance(closedList[i].position, pathNode.prevHex) < 0.2f)
                    {
                        finalPathList.Insert(0, new Vector3(pathNode.position.x, startPosition.y, pathNode.position.y));
                        pathNode = closedList[i];
                        if (Vector2.Distance(pathNode.position, new Vector2(startPosition.x, startPosition.z)) < 0.2f)
                        {
                            break;
                        }
                    }
                }//for

                // The end point is added only when the walk found at least one step, so a failed
                // search returns an empty list.
                if (finalPathList.Count > 0)
                {
                    finalPathList.Add(endposition);
                }

            }//goodspot

        if (finalPathList.Count > 1)
        {
            return finalPathList;
        }
        else
        {
            // Any result under two points restarts the one-second wait, including one skipped for
            // a bad spot or the cooldown. Calls made more often than once a second therefore keep
            // being skipped until a call finds a route.
            instantPathFindingFailCoolDownTime = Time.time;
            return finalPathList;
        }

    }




    /// <summary>
    /// Same search as pathFindingAlgorithm, but every round runs in a single call with no yields,
    /// still bounded by the round cap.
    /// </summary>
    void pathFindingAlgorithmInstant(Vector2 startPosition, Vector2 endposition)
    {

        List<HexVariables> openList = new List<HexVariables>();

        bool findingBetterPath = true;

        closedList.Add(new HexVariables(0, 0, new Vector2(startPosition.x, startPosition.y), new Vector2(0, 0)));

        //place first node into hex find
        HexVariables exploreNode = new HexVariables(0, 0, startPosition, new Vector2(0, 0));

        int bestCostFactor = calculateMovementDistanceBetweenTwoPointsGRID(startPosition, endposition);
        int currentCostFactor = 100000;

        int tempBestCF = bestCostFactor * 10000;
        int safetycounter1 = bestCostFactor * 10;

        bool inClosedList = false;
        bool inOpenList = false;
        int maxIndex = 0;
        while (findingBetterPath)
        {
            try
            {

                foreach (Vector2 node in pathRayCastingGRID(exploreNode.position))
                {
                    inClosedList = false;
                    inOpenList = false;
                    maxIndex = closedList.Count - 1;


                    // backwards!!! 
                    for (int i = maxIndex; i > -1; i--)
                    {
                        if (Vector2.Distance(closedList[i].position, node) < 0.2f)
                        {
                            inClosedList = true;
                            break;
                        }
                    }
                    if (!inClosedList)
                    {
                        //not in CLosed list
                        maxIndex = openList.Count - 1;
                        for (int i = maxIndex; i > -1; i--)
                        {
                            if (Vector2.Distance(openList[i].position, node) < 0.2f)
                            {
                                inOpenList = true;
                                break;
                            }
                        }
                        if (!inOpenList)
                        {
                            openList.Add(new HexVariables(exploreNode.costFactor + costValueDiagonalOrNot(exploreNode.position, node) + calculateMovementDistanceBetweenTwoPointsGRID(node, endposition),
                                calculateMovementDistanceBetweenTwoPointsGRID(node, endposition), node, exploreNode.position));
                        }

                    }

                }//near reighors foreach



                //loop for best node for next search
                tempBestCF = 100000;
                findingBetterPath = false;
                int index = 0;

                maxIndex = openList.Count - 1;
                for (int i = maxIndex; i > -1; i--)
                {
                    if (openList[i].costFactor < currentCostFactor && tempBestCF >= openList[i].costFactor)
                    {
                        findingBetterPath = true;
                        tempBestCF = openList[i].costFactor;
                        index = i;

                        if (Vector2.Distance(openList[i].position, endposition) < calcGridOffset)
                        {
                            currentCostFactor = openList[i].costFactor;
                            findingBetterPath = false;
                            break;
                        }
                    }
                }

                exploreNode = openList[index];
                closedList.Add(exploreNode);
                openList.RemoveAt(index);


                //give current position the cheapest costfactor from neighbours in closedlist
                foreach (HexVariables explored in closedList)
                {
                    if (explored.costFactor + costValueDiagonalOrNot(explored.position, exploreNode.position) < exploreNode.costFactor && (Vector3.Distance(explored.position, exploreNode.position) < (calcGridOffset)))
                    {
                        exploreNode.costFactor = explored.costFactor + costValueDiagonalOrNot(explored.position, exploreNode.position);
                        exploreNode.prevHex = explored.position;
                    }
                }

                safetycounter1--;
                if (safetycounter1 == 0)
                {
                    break;
                }

            }
            catch
            {
                findingBetterPath = false;
            }

        }//while

    }//end of pathfining




    /// <summary>
    /// Holds its own list, filled with the elements of the list given at construction; later adds
    /// or removes on either list do not affect the other.
    /// </summary>
    private class ListCopier
    {
        public List<Vector3> theList = new List<Vector3>();

        public ListCopier(List<Vector3> l)
        {
            theList.AddRange(l);
        }
    }



}//main class
