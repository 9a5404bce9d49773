/*
 * Component with empty Start and Update, carrying no behaviour.
 */
using UnityEngine;

public class excattackarm : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
