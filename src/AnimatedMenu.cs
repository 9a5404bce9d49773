using UnityEngine;

/// <summary>
/// A group of AnimatedMenuElements shown and hidden together: one per menu screen
/// (ProgressPanelsV2.menuScreens) and one for everything that can be hidden.
/// When no elements are assigned, the elements below this object are used.
/// </summary>
public class AnimatedMenu : MonoBehaviour
{
	public AnimatedMenuElement[] elements;

	AnimatedMenuElement[] getElements()
	{
		if (elements == null || elements.Length == 0)
		{
			elements = GetComponentsInChildren<AnimatedMenuElement>(true);
		}
		return elements;
	}

	// whilePaused: called with true when Time.timeScale is ~0; the elements run on unscaled time,
	// so both cases snap the same way.
	public void hideAllImmediate(bool whilePaused = false)
	{
		AnimatedMenuElement[] elems = getElements();
		for (int i = 0; i < elems.Length; i++)
		{
			if (elems[i] != null)
				elems[i].hideImmediate();
		}
	}

	public void hideAllAnimated()
	{
		AnimatedMenuElement[] elems = getElements();
		for (int i = 0; i < elems.Length; i++)
		{
			if (elems[i] != null)
				elems[i].hideAnimated();
		}
	}

	public void showAllImmediate()
	{
		AnimatedMenuElement[] elems = getElements();
		for (int i = 0; i < elems.Length; i++)
		{
			if (elems[i] != null)
				elems[i].showImmediate();
		}
	}

	public void showAllAnimated()
	{
		AnimatedMenuElement[] elems = getElements();
		for (int i = 0; i < elems.Length; i++)
		{
			if (elems[i] != null)
				elems[i].showAnimated();
		}
	}
}
