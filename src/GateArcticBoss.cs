/*
 * Provides a gate that moves in a single physics step. OpenGate and CloseGate only record the new
 * state and the target, and the next FixedUpdate places the rigidbody on position_main's position
 * and settles to OPEN or CLOSED. init must run first, because it caches the transform, rigidbody
 * and position transform that the other methods use.
 */
using UnityEngine;

public class GateArcticBoss : GateBase {

	void FixedUpdate () 
	{
		if (inTransition)
		{
			if (gatePosition == GATEPOSITION.OPENING)
			{
				myRigidbody.position = targetPosition;
				gatePosition = GATEPOSITION.OPEN;
				inTransition = false;
			}			
			else if (gatePosition == GATEPOSITION.CLOSING)
			{
				myRigidbody.position = targetPosition;
				gatePosition = GATEPOSITION.CLOSED;
				inTransition = false;
			}
		}
	}

	public override void OpenGate()
	{
		inTransition = true;
		gatePosition = GATEPOSITION.OPENING;
		targetPosition = position_main.position;
	}

	public override void CloseGate()
	{
		inTransition = true;
		gatePosition = GATEPOSITION.CLOSING;
		targetPosition = position_main.position;
	}

	public override void init(Transform positionTransform, GATEPOSITION gatePos)
	{
		myTransform = transform;
		myRigidbody = GetComponent<Rigidbody>();
		myTransform.rotation = positionTransform.rotation;
		position_main = positionTransform;
		
		if (gatePos == GATEPOSITION.OPEN)
		{
			// Both states start at the same position. Any other value leaves the object where it
			// is.
			myTransform.position = positionTransform.position;
		}
		else if (gatePos == GATEPOSITION.CLOSED)
		{
			myTransform.position = positionTransform.position;
		} 
	
		gatePosition = gatePos;	
	}
}
