/*
 * Abstract base for gates. It holds transform and rigidbody references, main and offset position
 * data, speed, and the current GATEPOSITION state. Subclasses supply the opening, closing and
 * initialization logic.
 */
using UnityEngine;

public abstract class GateBase : MonoBehaviour {

	
	public enum GATEPOSITION
	{
		NONE,
		OPEN,
		CLOSED,
		OPENING,
		CLOSING
	}
	
	/// <summary>
	/// NonSerialized, so neither the inspector nor saved data fills this field; it is only assigned
	/// at runtime.
	/// </summary>
	[System.NonSerialized]
	public Transform myTransform;
	[System.NonSerialized]
	public Rigidbody myRigidbody;

	public Transform position_main;
	public Vector3 position_second_offset;
	public Vector3 targetPosition;
	public float speed;
	public GATEPOSITION gatePosition;  
	
	[System.NonSerialized]
	public bool inTransition;


	public abstract void OpenGate();
	public abstract void CloseGate();
	public abstract void init(Transform positionTransform, GATEPOSITION gatePos);
		
}
