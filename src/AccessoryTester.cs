/*
 * Empty component that adds no fields or behavior to a GameObject.
 */
using UnityEngine;

public class AccessoryTester : MonoBehaviour {
   
}
