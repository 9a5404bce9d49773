/*
 * Eases the object each frame toward a point above its parent, whose height bounces between
 * startPingPongPosition and 1.5 times it (3 to 4.5 by default), keeping rotation level.
 */
using UnityEngine;

public class PingPongPosition : MonoBehaviour
{
	Transform	myTransform;
	Transform	myParent;
	[System.NonSerialized]
	public float	startPingPongPosition = 3;
	float		pingpongdistance = 2.5f;

	void Awake()
	{
		myTransform = transform;
	}

	void Start()
	{
		myParent = myTransform.parent;
	}

	void Update()
	{
		float y = startPingPongPosition + Mathf.PingPong(Time.time * 3, startPingPongPosition * 0.5f);
        
        myTransform.position = Vector3.Lerp(myTransform.position, new Vector3(myParent.position.x, y, myParent.position.z), Time.deltaTime * 2);
        myTransform.rotation = Quaternion.identity;
	}
}
