/*
 * Holds a single public integer, Hunting, and has no behaviour of its own.
 */
using UnityEngine;

public class EnemySkills : MonoBehaviour {
	public int Hunting; 
	
}
