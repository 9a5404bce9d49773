/*
 * Trigger volume that reacts to colliders entering it according to its drop type. Water plays a
 * splash effect and sound at most once per half second, using a cooldown that Update counts down
 * every frame. Cleanup sends an object back through its ObjectGlobalInfo unless its pool type is
 * Managed or Ragdoll. Pit does nothing. A collider tagged Vehicle is destroyed whatever the type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectDrop : MonoBehaviour {

	public enum DROPTYPE {WATER,PIT,CLEANUP};
	public DROPTYPE dropType ;
	private float effectCoolDownTime = 0.5f;
	[System.NonSerialized]
	int layer_ragdoll;
	void Awake () {
		layer_ragdoll = LayerMask.NameToLayer("Ragdoll");
	}
	
	void Start () {
	}
	

	void Update () {
		// Goes negative 0.5 s after the last splash; OnTriggerEnter resets it, so entries closer
		// together than that make no effect or sound.
		effectCoolDownTime -= Time.deltaTime;
	}

	void triggerSplashEffect(Vector3 pos){
		GloFu.playOneInstanceEffect(ResLoad.EspecialEffects.ToonWatersplash,pos,Vector3.up);
	}

	void OnTriggerEnter(Collider collider) {
		Transform t = collider.transform ;
		ObjectGlobalInfo ogi = t.GetComponent<ObjectGlobalInfo>() ;

		if(dropType == DROPTYPE.WATER){
			if(effectCoolDownTime < 0f){
				triggerSplashEffect(collider.transform.position);
				GloFu.playAudioInSpot(collider.transform.position,ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_fall_water),1f);
				effectCoolDownTime = 0.5f;
			}
		}
		else if(dropType == DROPTYPE.PIT){
			// do nothing
		}
		else if(dropType == DROPTYPE.CLEANUP){
			if(ogi != null){
				if(ogi.myPoolType != Gval.POOLTYPE.Managed && ogi.myPoolType != Gval.POOLTYPE.Ragdoll ){
					ogi.destroyOrReturnToPool();
				}
			}
		}
		
		if(collider.tag == "Vehicle"){
			Destroy(collider.gameObject);
		}
	}
	
	IEnumerator decreaseSize(Transform t){
		float dec = t.localScale.x/5 ;
		float current = t.localScale.x ;
		if(t != null){
			while(t.localScale.x > 0.5f){
				t.localScale = new Vector3(current,current,current);
				current -= dec* Time.deltaTime ;
				if(t == null){
					break;
				}
				yield return null;
			}
		}
	}
}
