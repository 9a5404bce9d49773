using UnityEngine;

/// <summary>
/// Slides a menu object between a hidden and a shown position.
/// With a canvas the positions are normalised to it (x, y times the canvas size and scale, added to
/// the canvas position, as MenuPanelBase.setDarkening reads them); without one they are local
/// positions. Runs on unscaled time so it also works in the pause menu (timeScale 0).
/// A hidden element is deactivated when it reaches its hide position.
/// </summary>
public class AnimatedMenuElement : MonoBehaviour
{
	public Vector3 showPos;
	public Vector3 hidePos;
	public RectTransform canvas;

	[System.NonSerialized]
	public bool animating;

	const float slideSpeed = 8f;     // fraction of the remaining way per second
	const float snapDistance = 0.01f; // in canvas-normalised or local units

	bool showing;

	public void showAnimated()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		showing = true;
		animating = true;
	}

	public void hideAnimated()
	{
		if (!gameObject.activeInHierarchy)
		{
			hideImmediate();
			return;
		}
		showing = false;
		animating = true;
	}

	public void showImmediate()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		showing = true;
		animating = false;
		setPos(showPos);
	}

	public void hideImmediate()
	{
		showing = false;
		animating = false;
		setPos(hidePos);
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (!animating)
			return;

		Vector3 target = showing ? showPos : hidePos;
		Vector3 current = Vector3.Lerp(getPos(), target, Mathf.Clamp01(Time.unscaledDeltaTime * slideSpeed));
		if (Vector3.Distance(current, target) < snapDistance)
		{
			current = target;
			animating = false;
		}
		setPos(current);

		if (!animating && !showing)
		{
			gameObject.SetActive(false);
		}
	}

	// position in the units of showPos/hidePos
	Vector3 getPos()
	{
		if (canvas == null)
			return transform.localPosition;

		Vector3 scale = canvasScale();
		Vector3 offset = transform.position - canvas.position;
		return new Vector3(scale.x != 0f ? offset.x / scale.x : 0f, scale.y != 0f ? offset.y / scale.y : 0f, offset.z);
	}

	void setPos(Vector3 pos)
	{
		if (canvas == null)
		{
			transform.localPosition = pos;
			return;
		}
		Vector3 scale = canvasScale();
		transform.position = canvas.position + new Vector3(pos.x * scale.x, pos.y * scale.y, pos.z);
	}

	Vector3 canvasScale()
	{
		return new Vector3(canvas.rect.width * canvas.localScale.x, canvas.rect.height * canvas.localScale.y, 1f);
	}
}
