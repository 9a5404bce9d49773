/*
 * Keeps local position and canvasPos in sync, even in the editor; canvasPos is a fraction of
 * MainMenu.canvasSize on each axis. Editing canvasPos moves the object, and moving the object
 * rewrites canvasPos.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PositionCanvas : MonoBehaviour
{
	Transform		myTransform;

	public Vector3	canvasPos;
	Vector3			storedCanvasPos;
	Vector3			storedLocalPos;	
	
	void Awake()
	{
		myTransform = transform;
		storedCanvasPos = canvasPos;
		storedLocalPos = myTransform.localPosition;
	}

	public void Update()
	{
		if(canvasPos != storedCanvasPos)
		{
			storedCanvasPos = canvasPos;
			// For example, canvasPos (0.5, 0.25, 0) on an 800 by 600 canvas gives a local position
			// of (400, 150, 0).
			storedLocalPos = new Vector3(canvasPos.x * MainMenu.canvasSize.x, canvasPos.y * MainMenu.canvasSize.y, canvasPos.z * MainMenu.canvasSize.z);
			myTransform.localPosition = storedLocalPos;
		}
		else if(myTransform.localPosition != storedLocalPos)
		{
			storedLocalPos = myTransform.localPosition;
			storedCanvasPos = new Vector3(storedLocalPos.x / MainMenu.canvasSize.x, storedLocalPos.y / MainMenu.canvasSize.y, storedLocalPos.z / MainMenu.canvasSize.z);
			canvasPos = storedCanvasPos;
		}
	}
}
