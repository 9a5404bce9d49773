/*
 * On click, calls a method chosen by name on a named component of the target object, passing this
 * button's GameObject as the only argument.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;


public class ButtonClick : MonoBehaviour, IPointerClickHandler
{
	public GameObject target;
	public string script;
	public string method;
	object[] args;
	Component component;

	// Use this for initialization
	void Start () {

		args = new object[] {gameObject};
	}

	public virtual void OnPointerClick(PointerEventData eventData)
	{
		component = target.GetComponent(script);

		Type type = component.GetType();
		System.Reflection.MethodInfo info= type.GetMethod(method);
		info.Invoke(component, args);
	}
}
