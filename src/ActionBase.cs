/*
 * Base for actions with optional delegate overrides, an object[] payload, done and clean-up flags
 * and a creation time; subclasses supply the default behaviours.
 */
using UnityEngine;

public abstract class ActionBase
{
	private static int m_id = 1;
	public delegate bool CustomAction(ActionBase a);
	public delegate bool CustomDone(ActionBase a);
	public delegate bool CustomClean(ActionBase a);
	
	public CustomAction customAction = null;
	public CustomDone customDone = null;
	public CustomClean customClean = null;
	
	public float creationTime;
	public bool done;
	public bool canClean;
	public bool onDoneCalled = false;
	public bool onCleanCalled = false;
	public int id = 0;
	public object[] data = null;
	
	public ActionBase() {
		resetBase();
	}
	
	public static int getId() {
		return m_id++;
	}
	
	/// <summary>
	/// Clears every flag, stamps Time.time and draws a new id from the static counter that all
	/// subclasses share, so a reset action gets a fresh id.
	/// </summary>
	public void resetBase() {
		done = false;
        canClean = false;
        creationTime = Time.time;
        onDoneCalled = false;
        onCleanCalled = false;
        id = getId();
	}
	
	public abstract void defaultAction();
	public abstract void defaultDone();
	public abstract void defaultClean();
}
