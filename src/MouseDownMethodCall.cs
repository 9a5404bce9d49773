using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The click component of menu buttons, HUD buttons ("uib" objects) and clickable objects: a click
/// sends the event arg2 with the argument arg1 (and the clicked object) to the fox guide, the menus'
/// event receiver, which turns it into the call on the panel it names.
/// target is the receiver's GameObject; when it holds no foxGuide the global one receives the event.
/// Added at runtime with a tutorialType it is a tutorial trigger instead: once the player comes near
/// (or at once, on the player itself) it sends arg2 to the fox guide.
/// </summary>
public class MouseDownMethodCall : MonoBehaviour, IPointerClickHandler
{
	public GameObject target;
	public string arg1 = string.Empty;
	public Loc.ID arg2;
	public Gval.TUTORIALINDTYPE tutorialType;

	const float tutorialTriggerDistance = 15f;

	MainCharacterController player;
	bool tutorialSent;

	// the tutorial trigger on the player character checks against that player
	public void playerLevelDistanceCheck(MainCharacterController controller)
	{
		player = controller;
	}

	// also called directly (with null or a made-up event) for 3-D buttons, so it checks enabled itself
	public void OnPointerClick(PointerEventData eventData)
	{
		if (!enabled)
			return;

		foxGuide receiver = null;
		if (target != null)
			receiver = target.GetComponent<foxGuide>();
		if (receiver == null)
			receiver = foxGuide.instance;
		if (receiver == null)
			return;

		receiver.foxGuideEventReceivedTarget(arg2, arg1, transform);

		if (eventData != null)
			eventData.Use();
	}

	void Update()
	{
		if (tutorialType == Gval.TUTORIALINDTYPE.NONE || tutorialSent || foxGuide.instance == null)
			return;

		Transform playerTransform = player != null ? player.transform : Gval.player;
		if (playerTransform == null)
			return;
		if ((playerTransform.position - transform.position).sqrMagnitude > tutorialTriggerDistance * tutorialTriggerDistance)
			return;

		tutorialSent = true;
		foxGuide.instance.foxGuideEventReceivedTarget(arg2, arg1, transform);
	}
}
