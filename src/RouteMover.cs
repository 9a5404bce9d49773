/*
 * Follows an object's progress along a route's points, forward or backward. setRoute must run
 * first; it picks the start end from the direction and can snap and turn the object onto the
 * route. checkDestinationDist reports the next point and advances the index when close enough;
 * Update is empty, so the caller does the moving.
 */
using UnityEngine;

public class RouteMover : MonoBehaviour {
	const float minDistBeforeNextDestination = 2f;

	Transform myTransform;

	#region public vars
	[HideInInspector] public LevelController.Route myRoute			 {get;private set;}
	[HideInInspector] public int route_index 		{get;private set;}
	[HideInInspector] public int route_numNodes 	{get;private set;}
	[HideInInspector] public int route_startIndex 	{get;private set;}
	[HideInInspector] public int route_direction 	{get;private set;}
	[HideInInspector] public int route_currIndex 	{get;private set;}
	#endregion

	#region public methods
	#endregion

	#region main methods
	void Awake() {
		myTransform = transform;
	}

	void Update() {
	}

	#endregion

	#region public procedural methods
	public void setRoute(LevelController.Route route, int direction, bool teleportToRoute)
	{
		myRoute = route;
		route_direction = direction;
		route_numNodes = route.points.Length;
		// Direction 1 starts at the first point, any other value at the last: five points with -1
		// start at index 4.
		route_startIndex = (direction == 1) ? 0 : (route_numNodes-1);
		route_currIndex = route_startIndex;

		Transform nextTrans = route.points[route_startIndex];

		if(teleportToRoute){
			// set the position
			transform.position = nextTrans.position;

			// set face direction
			// haxx: look only on 2 axes
			Vector3 lookVec = route.points[getNextIndex()].position;
			// Copying y keeps LookAt from tilting, so only yaw changes.
			lookVec.y = nextTrans.position.y;
			myTransform.LookAt(lookVec);
		}
	}

	private int getNextIndex(){
		int nextIndex = route_currIndex + route_direction;
	
		// At either end the current index comes back: with five nodes, index 4 and direction 1
		// gives 5, which is out of range, so 4 is returned.
		if(nextIndex >= route_numNodes || nextIndex < 0){
			return route_currIndex;
		}

		return nextIndex;
	}

	public bool checkDestinationDist(out Vector3 nextPos){
		// other points
		int nextIndex = getNextIndex();
		nextPos = myRoute.points[nextIndex].position;

		// current dist
		float dist = Vector2.Distance(new Vector2(myTransform.position.x, myTransform.position.z), new Vector2(nextPos.x, nextPos.z) );
		// Only x and z count; within 2 units the index moves on, and true is returned when no
		// further point exists, with nextPos then the final point.
		if(dist <= minDistBeforeNextDestination){
			// set new inside route_index
			route_currIndex = nextIndex;

			nextIndex = getNextIndex();
			nextPos = myRoute.points[nextIndex].position;

			if(nextIndex == route_currIndex){
				return true;
			}
		} 

		// true if done
		return false;
	}
	#endregion
}
