/*
 * Holds the boost type a button represents, plus touch and canvas position fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;



public class BoostMouseClick : MonoBehaviour
{

	public const int numBoostButtonTypes = 4;
	public Gval.BOOSTTYPE buttonBoostType;
	private int touchId;
	private Vector2 canvasPos;

	void Awake(){
	}

}
