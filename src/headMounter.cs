/*
 * Waits about one second, then spawns the head-mount prefab that matches the player's character
 * type at this object's position, and destroys itself.
 */
using UnityEngine;

public class headMounter : MonoBehaviour {

    public Transform[] headMounts;


    /// <summary>
    /// Counted down in Update. When it drops below zero, mountHead runs and the object is destroyed
    /// in the same frame, so the head is spawned once.
    /// </summary>
    float dumbStartWait = 1;
	// Use this for initialization
	void Start () {
	}

    void mountHead()
    {
        Gval.GLOBALTYPE mytype = Gval.playerController.myGlobInfo.myCharacterInfo.myType;
        // headMounts needs at least five entries in the case order below. Any character type not
        // listed spawns nothing.
        switch (mytype)
        {
            case Gval.GLOBALTYPE.Character_Alligator:
                // The mount is spawned with identity rotation and no parent, so it does not follow
                // this object.
                Instantiate(headMounts[0],transform.position, Quaternion.identity);
                break;
            case Gval.GLOBALTYPE.Character_Bear:
                Instantiate(headMounts[1],transform.position, Quaternion.identity);
                break;
            case Gval.GLOBALTYPE.Character_Fox:
                Instantiate(headMounts[2],transform.position, Quaternion.identity);
                break;
            case Gval.GLOBALTYPE.Character_Moose:
                Instantiate(headMounts[3],transform.position, Quaternion.identity);
                break;
            case Gval.GLOBALTYPE.Character_Wild_boar:
                Instantiate(headMounts[4],transform.position, Quaternion.identity);
                break;
        }
    }

	// Update is called once per frame
	void Update () {
        dumbStartWait -= Time.deltaTime;
        if (dumbStartWait < 0)
        {
            mountHead();
            Destroy(this.gameObject);
        }
	}
}
