/*
 * Stores two inspector-editable numbers, turnRequ and speed, with no behaviour of its own.
 */
using UnityEngine;

public class TurnRequ : MonoBehaviour {

	public float turnRequ = 1;
	public float speed = 5;
}
