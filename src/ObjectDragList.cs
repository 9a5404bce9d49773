/*
 * Tracks up to maxTouchCount dragged objects in fixed slots. A touchId of badFingerId marks a free
 * slot, and numDraggingObjects counts the used ones. setNewTouch fills a slot, removeTouch frees
 * it and findWithId returns the stored slot object.
 */
using UnityEngine;

[System.Serializable]
public class ObjectDragList {
	public const int badFingerId = -1;
	public const int fingerIdMouse = -2;
	public int maxTouchCount;
	public int numDraggingObjects = 0;
	public bool hasRoom{
		get{
			return numDraggingObjects < maxTouchCount;
		}
	}
	public TouchInfo[] dragList;

	public ObjectDragList(int maxTouchCount){
		this.maxTouchCount = maxTouchCount;
		this.dragList = new TouchInfo[maxTouchCount];
		for (int t = 0; t < maxTouchCount; t++) {
			dragList[t] = new TouchInfo (null, badFingerId, 0, Vector3.zero);
		}
	}

	public void setNewTouch(Transform target, int fingerId, Vector3 startPos){
		TouchInfo entry;
		int count = maxTouchCount;
		for (int t = 0; t < count; t++) {
			entry = dragList [t];
			// A mouse drag found before any free slot is released first, so the check below reuses
			// that same slot for the new touch.
			if(entry.touchId == fingerIdMouse){
				removeTouch (fingerIdMouse);
			}
			if(entry.touchId == badFingerId){
				entry.target = target;
				entry.touchId = fingerId;
				entry.lastPos = startPos;
				entry.timeLast = Time.unscaledTime;
				entry.timeLastLast = Time.unscaledTime;
				entry.startPos = startPos;
				numDraggingObjects ++;
				// With no free slot the touch is not stored and the count stays unchanged.
				break;
			}
		}
	}

	public void removeTouch(int fingerId){
		TouchInfo entry;
		int count = maxTouchCount;
		for (int t = 0; t < count; t++) {
			entry = dragList [t];
			if(entry.touchId == fingerId){
				entry.reset ();
				numDraggingObjects --;
				break;
			}
		}
	}

	public TouchInfo findWithId(int fingerId){
		TouchInfo entry;
		int count = maxTouchCount;
		for (int t = 0; t < count; t++) {
			entry = dragList [t];
			if(entry.touchId == fingerId){
				return entry;
			}
		}
		// Returns null when no slot has the id. Changes made to a returned entry persist in the
		// list.
		return null;
	}

	public class TouchInfo{
		public Transform target;
		public int touchId;
		public float timeLast, timeLastLast;
		public Vector3 lastPos, startPos;
		public TouchInfo(Transform target, int touchId, float timeBegin, Vector3 lastPos){
			this.target = target;
			this.touchId = touchId;
			this.timeLast = timeBegin;
			this.timeLastLast = timeBegin;
			this.lastPos = lastPos;
			this.startPos = lastPos;
		}

		/// <summary>
		/// Only the target and id are cleared here; setNewTouch overwrites the times and positions
		/// when the slot is reused.
		/// </summary>
		public void reset(){
			target = null;
			touchId = badFingerId;
		}
	}
}
