/*
 * Invokes a named public method by reflection on a named component of target whenever a collider
 * on a layerToReact layer enters. The lookup happens once in Awake, and the method is called with
 * no arguments.
 */
using UnityEngine;
using System.Reflection;

public class ObjectTrigger : MonoBehaviour {

    public GameObject target;
    public string script;
    public string method;
    public LayerMask layerToReact;
    private Component component;
    private MethodInfo theMethod;

	// Use this for initialization
    void Awake()
    {
        component = target.GetComponent(script);

        System.Type t = component.GetType();
        theMethod = t.GetMethod(method);
    }

	void Start () {
	
	}
	
    void OnTriggerEnter(Collider other)
    {
        // The layer index becomes a single bit; for example, layer 8 gives 256 to match against
        // the mask.
        if (((1 << other.gameObject.layer) & layerToReact.value) != 0)
        {
            theMethod.Invoke(component, null);
        }
    }
}
