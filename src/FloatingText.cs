using UnityEngine;

/// <summary>
/// Menu floating text (Resources/Prefabs/Menu/FloatingText): after startToRiseTime it rises and
/// fades out; the owner destroys it. Menu twin of FloatingText_ingame.
/// </summary>
public class FloatingText : MonoBehaviour
{
	public float risingSpeed = 0.1f;
	public byte alphaChangerSpeed = 5;
	public float startToRiseTime = 1f;

	LocalizationUIElement label;
	bool running;

	void Awake()
	{
		label = GetComponent<LocalizationUIElement>();
	}

	public void setText(string text)
	{
		setText(text, Color.white, -1f);
	}

	// fontSize -1 keeps the prefab's size
	public void setText(string text, Color fontColor, float fontSize)
	{
		if (label == null)
			label = GetComponent<LocalizationUIElement>();
		if (fontSize > 0f)
			label.fontSize = fontSize;
		label.color = fontColor;
		label.text = text;
		running = true;
	}

	void Update()
	{
		if (!running)
			return;

		// menus may run while the game is paused
		float dt = Time.unscaledDeltaTime;
		if (startToRiseTime > 0f)
		{
			startToRiseTime -= dt;
			return;
		}

		// risingSpeed 0.1 rises about 100 canvas units a second
		transform.localPosition += Vector3.up * risingSpeed * 1000f * dt;

		Color c = label.color;
		c.a = Mathf.Max(0f, c.a - alphaChangerSpeed / 10f * dt);
		label.color = c;
		if (c.a <= 0f)
		{
			running = false;
			gameObject.SetActive(false);
		}
	}
}
