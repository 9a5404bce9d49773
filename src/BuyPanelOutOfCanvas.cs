/*
 * Defines a component type that adds no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuyPanelOutOfCanvas : MonoBehaviour {

}
