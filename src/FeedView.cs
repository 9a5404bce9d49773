using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main-menu feed of event notifications. Each tile under FeedLayout is a NotificationObject
/// with a MouseDownMethodCall; the feed's background is shown only while it has tiles.
/// </summary>
public class FeedView : MonoBehaviour
{
	public RectTransform FeedLayout;

	// recount the tiles: the feed's background shows only while it has tiles (objects stay
	// active, the notification listeners that add tiles live below it)
	public void checkFeedCount()
	{
		bool hasTiles = FeedLayout.childCount > 0;
		Image background = GetComponent<Image>();
		if (background != null)
		{
			background.enabled = hasTiles;
		}
	}

	// back on the level-select screen: show every tile again
	public void tryShowFeed()
	{
		int count = FeedLayout.childCount;
		for (int i = 0; i < count; i++)
		{
			Transform tile = FeedLayout.GetChild(i);
			tile.gameObject.SetActive(true);
			AnimatedMenuElement anim = tile.GetComponent<AnimatedMenuElement>();
			if (anim != null)
			{
				anim.showAnimated();
			}
		}
		checkFeedCount();
	}
}
