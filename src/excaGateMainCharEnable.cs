/*
 * Receives trigger entries but does nothing with them.
 */
using UnityEngine;

public class excaGateMainCharEnable : MonoBehaviour
{
void OnTriggerEnter( Collider other )
	{
	}
}
