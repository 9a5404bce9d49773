/*
 * Shows a world-space text, holds it for a delay, then lets it drift upward and fade. Awake
 * records the start position and the original text colour. Each show call resets position, colour
 * and delay and activates the object. Update then fades the text and deactivates it once its alpha
 * falls to 0.01.
 */
using UnityEngine;

public class FloatingText_ingame : MonoBehaviour {
	Transform myTransform;
	Vector3 startPosition;
	Vector3 endPosition;
	Color endColor;
	Color originalColor;
	Color	endColorAllGoalsDone =  new Color(1,1,1,1);
	public byte alphaChangerSpeed = 1;
	public float risingSpeed = 0.1f;
	
	bool moveDone = true;
	/// <summary>
	/// Delay before the drift and fade start. Each show call overwrites it with 1, 2 or 3 seconds.
	/// </summary>
	float startMovingTime = 1.0f; //so that player can see that it was paused during a while, before this is on

	void Awake ()
    {
		myTransform = transform;
		startPosition = myTransform.localPosition;
		endPosition = new Vector3(startPosition.x, startPosition.y+1, startPosition.z);
		originalColor = myTransform.GetComponent<LocalizationUIElement>().color;
	}
	
	void Start ()
    {
	
	}
	
	void Update ()
    {
		if(!moveDone)
        {
			if(myTransform == null)
            {
				myTransform = transform;
			}
			startMovingTime -= Time.deltaTime;
			if(startMovingTime < 0)
            {
				// The colour blends 25 times faster than the position. Alpha reaches 0.01 after
				// about 0.9 s, by which point the text has risen only about 0.17 of its 1-unit
				// target.
				myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, endPosition, Time.deltaTime * 0.2f);
				myTransform.GetComponent<LocalizationUIElement>().color = Color.Lerp(myTransform.GetComponent<LocalizationUIElement>().color, endColor, Time.deltaTime * 5);
			}
			if(myTransform.GetComponent<LocalizationUIElement>().color.a <= 0.01f)
            {
				moveDone = true;
				myTransform.gameObject.SetActive(false);
			}
		}
	}

    public void showFloatingText(string s, bool allgoalsDone, bool changeRed)
    {
        if (myTransform == null)
        {
            myTransform = transform;
        }
        // Shows nothing until the main controller has finished its start wait.
        // showFloatingTextGoalsLeft has no such check.
        if (Gval.mainContScript != null && !Gval.mainContScript.doneStartWait)
        {
            return;
        }
        if (allgoalsDone)
        {
            myTransform.localScale = new Vector3(0.045f, 0.045f, 0.045f);
            myTransform.GetComponent<LocalizationUIElement>().color = endColorAllGoalsDone;//texts are printed in world pos so these settings stay totally wrong
            endColor = new Color(endColorAllGoalsDone.r, endColorAllGoalsDone.g, endColorAllGoalsDone.b, 0.0f);
            // When all goals are done, the text is opaque white and holds for 3 s instead of 1.
            startMovingTime = 3;
        }
        else
        {
            myTransform.localScale = new Vector3(0.045f, 0.045f, 0.045f);
            myTransform.GetComponent<LocalizationUIElement>().color = originalColor;//texts are printed in world pos so these settings stay totally wrong
            endColor = new Color(originalColor.r, originalColor.g, originalColor.b, 0.0f);
            startMovingTime = 1;
        }
        if (changeRed)
        {
            // Overrides both colour branches above with opaque white fading to transparent white.
            myTransform.GetComponent<LocalizationUIElement>().color = new Color(Color.white.r, Color.white.g, Color.white.g, 1);
            endColor = new Color(Color.white.r, Color.white.g, Color.white.g, 0.0f);
            endColor = new Color(Color.white.r, Color.white.g, Color.white.g, 0.0f);
        }
        // Returns to the start position recorded in Awake so repeated calls do not stack the rise.
        myTransform.localPosition = startPosition;
        myTransform.GetComponent<LocalizationUIElement>().text = s;
        moveDone = false;
        myTransform.gameObject.SetActive(true);
    }

    public void showFloatingTextGoalsLeft(string s, bool allgoalsDone, bool changeRed)
    {
        if (myTransform == null)
        {
            myTransform = transform;
        }
        {
            myTransform.GetComponent<LocalizationUIElement>().color = new Color(Color.white.r, Color.white.g, Color.white.g, 1);
            myTransform.localScale = new Vector3(0.045f, 0.045f, 0.045f);
            myTransform.GetComponent<LocalizationUIElement>().color = originalColor;//texts are printed in world pos so these settings stay totally wrong
            endColor = new Color(originalColor.r, originalColor.g, originalColor.b, 0.0f);
            // Always uses the original colour and a 2 s hold. The allgoalsDone and changeRed
            // arguments are ignored.
            startMovingTime = 2;
        }
        myTransform.localPosition = startPosition;
        myTransform.GetComponent<LocalizationUIElement>().text = s;
        moveDone = false;
        myTransform.gameObject.SetActive(true);
    }
}
