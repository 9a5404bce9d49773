using UnityEngine;
using System.Collections.Generic;

public class ObjectAnimator : MonoBehaviour
{
	List<ActionBase> listActions;
	int numActions;

	// Pool
	List<ActionMoveToPosLinear> pool_moveToPosLinear;
	List<ActionMoveToPosWobbleSideways> pool_moveToPosWobbleSideways;
	List<ActionMoveToPosWobbleCircular> pool_moveToPosWobbleCircular;
	List<ActionFade> pool_fade;
	List<ActionScale> pool_scale;

	void add(ActionBase action)
	{
		listActions.Add(action);
		numActions++;
	}

	/// <summary>
	/// Add a transform action which will move this object in a straight line to endPos at velocity.
	/// </summary>
	/// <returns>The created action, which can be used for defining behaviour/cleaning up.</returns>
	public ActionMoveToPosLinear add_moveToPosLinear(
		Transform target,
		Vector3 endPos,
		float velocity)
	{
		ActionMoveToPosLinear action;
		if (pool_moveToPosLinear.Count > 0)
		{
			action = pool_moveToPosLinear[pool_moveToPosLinear.Count - 1];
			pool_moveToPosLinear.RemoveAt(pool_moveToPosLinear.Count - 1);
			action.resetBase();
			action.reset(target, endPos, velocity);
		}
		else
			action = new ActionMoveToPosLinear(target, endPos, velocity);
		add(action);
		return action;
	}

	/// <summary>
	/// Add a transform action which will move this object towards endPos at velocity, wobbling sideways.
	/// </summary>
	/// <returns>The created action, which can be used for defining behaviour/cleaning up.</returns>
	public ActionMoveToPosWobbleSideways add_moveToPosWobbleSideways(
		Transform target,
		Vector3 endPos,
		float velocity,
		float wobbleFrequency,
		float wobbleMagnitude)
	{
		ActionMoveToPosWobbleSideways action;
		if (pool_moveToPosWobbleSideways.Count > 0)
		{
			action = pool_moveToPosWobbleSideways[pool_moveToPosWobbleSideways.Count - 1];
			pool_moveToPosWobbleSideways.RemoveAt(pool_moveToPosWobbleSideways.Count - 1);
			action.resetBase();
			action.reset(target, endPos, velocity, wobbleFrequency, wobbleMagnitude);
		}
		else
			action = new ActionMoveToPosWobbleSideways(target, endPos, velocity, wobbleFrequency, wobbleMagnitude);
		add(action);
		return action;
	}

	/// <summary>
	/// Add a transform action which will move this object towards endPos at velocity, wobbling in a circular fashion.
	/// </summary>
	/// <returns>The created action, which can be used for defining behaviour/cleaning up.</returns>
	public ActionMoveToPosWobbleCircular add_moveToPosWobbleCircular(
		Transform target,
		Vector3 endPos,
		float velocity,
		float wobbleFrequency,
		float wobbleMagnitude)
	{
		ActionMoveToPosWobbleCircular action;
		if (pool_moveToPosWobbleCircular.Count > 0)
		{
			action = pool_moveToPosWobbleCircular[pool_moveToPosWobbleCircular.Count - 1];
			pool_moveToPosWobbleCircular.RemoveAt(pool_moveToPosWobbleCircular.Count - 1);
			action.resetBase();
			action.reset(target, endPos, velocity, wobbleFrequency, wobbleMagnitude);
		}
		else
			action = new ActionMoveToPosWobbleCircular(target, endPos, velocity, wobbleFrequency, wobbleMagnitude);
		add(action);
		return action;
	}

	/// <summary>
	/// Add an action which changes the opacity of the target to the endOpacity in a linear fashion
	/// for specified time.
	/// </summary>
	/// <returns>The created action, which can be used for defining behaviour/cleaning up.</returns>
	public ActionFade add_fade(Transform target, float startOpacity, float endOpacity, float time)
	{
		ActionFade action;
		if (pool_fade.Count > 0)
		{
			action = pool_fade[pool_fade.Count - 1];
			pool_fade.RemoveAt(pool_fade.Count - 1);
			action.resetBase();
			action.reset(target, startOpacity, endOpacity, time);
		}
		else
			action = new ActionFade(target, startOpacity, endOpacity, time);
		add(action);
		return action;
	}

	/// <summary>
	/// Add an action which changes the scale of the target to the endScale in a linear fashion
	/// for specified time.
	/// </summary>
	/// <returns>The created action, which can be used for defining behaviour/cleaning up.</returns>
	public ActionScale add_scale(Transform target, float startScale, float endScale, float time)
	{
		ActionScale action;
		if (pool_scale.Count > 0)
		{
			action = pool_scale[pool_scale.Count - 1];
			pool_scale.RemoveAt(pool_scale.Count - 1);
			action.resetBase();
			action.reset(target, startScale, endScale, time);
		}
		else
			action = new ActionScale(target, startScale, endScale, time);
		add(action);
		return action;
	}

	// Use this for initialization
	void Awake()
	{
		listActions = new List<ActionBase>(100); // Arbitrary starting space
		pool_moveToPosLinear = new List<ActionMoveToPosLinear>(5);
		pool_moveToPosWobbleSideways = new List<ActionMoveToPosWobbleSideways>(5);
		pool_moveToPosWobbleCircular = new List<ActionMoveToPosWobbleCircular>(5);
		pool_fade = new List<ActionFade>(5);
		pool_scale = new List<ActionScale>(30);
		numActions = 0;
	}

	// Update is called once per frame
	void Update()
	{
		ActionBase action;
		for (int i = numActions - 1; i >= 0; --i)
		{
			action = listActions[i];
			// Perform
			if (action.customAction != null)
			{
				if (action.customAction(action))
					action.defaultAction();
			}
			else
				action.defaultAction();
			// Done
			if (action.done && action.onDoneCalled == false)
			{
				action.onDoneCalled = true;
				if (action.customDone != null)
				{
					if (action.customDone(action))
						action.defaultDone();
				}
				else
					action.defaultDone();
			}
			// Clean
			if (action.canClean && action.onCleanCalled == false)
			{
				action.onCleanCalled = true;
				if (action.customClean != null)
				{
					if (action.customClean(action))
						action.defaultClean();
				}
				else
					action.defaultClean();
				moveActionToPool(action);
				listActions.RemoveAt(i);
				numActions--;
			}
		}
	}

	void moveActionToPool(ActionBase action)
	{
		System.Type type = action.GetType();
		if (type == typeof(ActionScale))
			pool_scale.Add((ActionScale)action);
		else if (type == typeof(ActionMoveToPosLinear))
			pool_moveToPosLinear.Add((ActionMoveToPosLinear)action);
		else if (type == typeof(ActionMoveToPosWobbleSideways))
			pool_moveToPosWobbleSideways.Add((ActionMoveToPosWobbleSideways)action);
		else if (type == typeof(ActionMoveToPosWobbleCircular))
			pool_moveToPosWobbleCircular.Add((ActionMoveToPosWobbleCircular)action);
		else if (type == typeof(ActionFade))
			pool_fade.Add((ActionFade)action);
	}
}
