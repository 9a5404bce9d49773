/*
 * Describes a horizontal circular area around this object. It provides random points in a ring or
 * an inner disc, an inside test, and a bounce off the centre direction.
 */
using UnityEngine;

public class rangedPosition : MonoBehaviour
{
	[System.NonSerialized]
	public Transform myTransform;
	[Range(0, 200)]
	public float maxRange = 50;
	[Range(0, 100)]
	public float minRange = 10;
	[System.NonSerialized]
	public Vector3 myCachedPos;
	
	void Awake()
	{
		myTransform = transform;
		myCachedPos = myTransform.position;
	}

	public Vector3 getRandomPositionInsideArch() {
		float halfCirclePos = Random.Range( 0.0f, 360.0f );
		// The angle covers the full circle. A uniform distance clusters points toward the inner
		// edge of the ring.
		float distance = Random.Range( minRange, maxRange );
		var x = Mathf.Cos( Mathf.Deg2Rad * halfCirclePos ) * distance;
		var z = Mathf.Sin( Mathf.Deg2Rad * halfCirclePos ) * distance;
		Vector3 vec = myTransform.position + new Vector3( x, 0, z );
		return vec;
	}

	public Vector3 getRandomPositionInsideMinimumArch() {
		float halfCirclePos = Random.Range( 0.0f, 360.0f );
		float distance = Random.Range( 0f, minRange );
		var x = Mathf.Cos( Mathf.Deg2Rad * halfCirclePos ) * distance;
		var z = Mathf.Sin( Mathf.Deg2Rad * halfCirclePos ) * distance;
		Vector3 vec = myTransform.position + new Vector3( x, 0, z );
		return( vec );
	}

	public bool isPositionInsideMaxRange( Vector3 pos ) {
		float deltaX  = pos.x - myCachedPos.x;
		float deltaZ = pos.z  - myCachedPos.z;
		// Uses the position cached in Awake, so moving this object later does not move the tested
		// area. The bound is strict.
		float deltaRange = Mathf.Sqrt( deltaX * deltaX + deltaZ * deltaZ );
		return( deltaRange < maxRange );
	}

	public Vector3 getReflection2D( Vector3 pos, Vector3 vel ) {
		Vector3 normal = pos - myTransform.position;
		Vector3 directionAhead = -normal.normalized;
		// Reflecting across the centre direction flips the radial part of the velocity: with the
		// centre at the origin, pos (10,0,0) and vel (1,0,0) give (-1,0,0).
		Vector3 returnVel = Vector3.Reflect( vel, directionAhead );
		returnVel.y = vel.y;			// do not change y velocity
		return( returnVel );
	}
}
