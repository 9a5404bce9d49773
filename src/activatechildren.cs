/*
 * Records the children present at Start and switches them all on or off together; children added
 * later are left untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class activatechildren : MonoBehaviour {

    private List<GameObject> children = new List<GameObject>();
	void Start ()
	{
	      for(int i=0; i<transform.childCount; i++)
	      {
            children.Add(transform.GetChild(i).gameObject);
	      }
	}
    public void enableChildren(bool enable)
    {
        foreach(GameObject o in children)
        {
            o.SetActive(enable);
        }
    }
}
