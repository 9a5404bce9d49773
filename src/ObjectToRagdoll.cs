/*
 * Static helpers that swap a live character for a physics ragdoll. They find or create a ragdoll
 * of the same global type, copy the pose bone by bone, apply a launch force, and then pool or
 * deactivate the original. A coroutine hosted on the MonoBehaviour captured in Awake later waits
 * for the body to settle, hides and sinks it, then pools or destroys it. An instance must have run
 * Awake before ragdolls with delayed disabling are requested.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectToRagdoll : MonoBehaviour {
    /// <summary>
    /// Static, so the latest Awake wins; it serves only as the host for StartCoroutine.
    /// </summary>
    public static MonoBehaviour myMono ;


    void Awake(){
        myMono = transform.GetComponent<MonoBehaviour>();
    }

    /// <summary>
    /// Also parents a stars effect to the ragdoll's head; the ragdoll lookup must succeed, or
    /// reading its components throws.
    /// </summary>
    public static Transform TurnObjectToRagdoll(Transform t,Vector3 extraForce){
        Transform r = DeterminePoolingAndCallRagdollSetting(t,extraForce,null,null);
        Transform head = r.GetComponent<ObjectGlobalInfo>().head ;
		Transform star = Transform.Instantiate(ResLoad.instance.stars.transform,head.position,Quaternion.identity);
		star.SetParent(head);
        return r;
    }
    
    public static Transform TurnObjectToRagdoll(Transform t,Vector3 extraForce,string deathYell,Collider ignoreCollisionCollider){
        Transform r = DeterminePoolingAndCallRagdollSetting(t,extraForce,deathYell,ignoreCollisionCollider);
		return r;
	}
	/// <summary>
	/// Picks the ragdoll from one of three sources. Without pooling, a fresh copy of the prefab in
	/// ragdollsDict is made and later destroyed. With pooling, an unused pooled ragdoll is moved
	/// into place, reactivated and later returned to the pool. If the pool has none, a fresh copy
	/// is marked Managed, so cleanup triggers and destroyOrReturnToPool skip it, and is destroyed
	/// later.
	/// </summary>
	private static Transform DeterminePoolingAndCallRagdollSetting(Transform t,Vector3 extraForce,string deathYell,Collider ignoreCollisionCollider){
        t.GetComponent<Rigidbody>().velocity = Vector3.zero;
        t.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        bool newInstance = false ;
        Transform r = null ;
        if(!ResLoad.instance.useObjectPool)
        {
            GGval.ragdollsDict.TryGetValue(t.GetComponent<ObjectGlobalInfo>().globalType, out r);
            if(r != null){
                r = Transform.Instantiate(r,t.position,t.rotation );
                r.localScale = t.localScale ;
            }
            newInstance = true ;
        }
        else if( (r = ResLoad.instance.returnUnusedRagdoll(t.GetComponent<ObjectGlobalInfo>().globalType)) != null){
            r.position = t.position ;
            ObjectGlobalInfo info = r.GetComponent<ObjectGlobalInfo>() ;
            info.reActivate( );
        }
        else{// need to create new
		    GGval.ragdollsDict.TryGetValue(t.GetComponent<ObjectGlobalInfo>().globalType, out r);
            if(r != null){
		        r = Transform.Instantiate(r,t.position,t.rotation );
                ObjectGlobalInfo info = r.GetComponent<ObjectGlobalInfo>() ;
                info.myPoolType = Gval.POOLTYPE.Managed ;
                r.localScale = t.localScale ;
            }
            newInstance = true ;
        }
		setRagdollBones(r,t,extraForce,newInstance,deathYell,true,ignoreCollisionCollider);
        return r ;
    }

	/// <summary>
	/// Always makes a fresh copy, ignoring the pool, and starts no settle coroutine. The original
	/// is simply deactivated rather than pooled.
	/// </summary>
	public static Transform TurnObjectToRagdollNoDisable(Transform t, string deathYell,Vector3 extraForce,bool starsEnabled){
		t.GetComponent<Rigidbody>().velocity = Vector3.zero;
		t.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		bool newInstance = false ;
		Transform r = null ;

		GGval.ragdollsDict.TryGetValue(t.GetComponent<ObjectGlobalInfo>().globalType, out r);
		r = Transform.Instantiate(r,t.position,t.rotation );
		if(starsEnabled){
			Transform head = r.GetComponent<ObjectGlobalInfo>().head ;
			Transform star = Transform.Instantiate(ResLoad.instance.stars.transform,head.position,Quaternion.identity);
			star.SetParent(head);
		}
		setRagdollBones(r,t,extraForce,newInstance,deathYell,false,null);
		return r ;
    }

	/// <summary>
	/// Copies the pose only when both bone lists have the same length, optionally telling physics
	/// to ignore contacts with one collider. For non-players the vertical force is quartered and
	/// the result doubled before a randomised push. For example, (100, 400, 0) becomes (100, 100,
	/// 0) and then (200, 200, 0). Players get the raw force on the spine.
	/// </summary>
	private static void setRagdollBones(Transform r,Transform rO,Vector3 extraForce,bool destroyAfter,string deathYell,bool disableRagdollAfterSet,Collider ignoreCollisionCollider){
		bool forceEnemy = true;
		if(rO.CompareTag("Player")){
			forceEnemy = false;
		}
        if(r != null){

			bool ignoreCollisions = false;
			if(ignoreCollisionCollider != null){
				ignoreCollisions = true;
			}
			ObjectGlobalInfo r_ogi = r.GetComponent<ObjectGlobalInfo>() ;
			ObjectGlobalInfo rO_ogi = rO.GetComponent<ObjectGlobalInfo>() ;
			Transform spine = r.GetComponent<ObjectGlobalInfo>().spine;
			if(r_ogi.bones.Count != rO_ogi.bones.Count){
			}
			else{
				for(int i = 0 ; i < rO_ogi.bones.Count ; i++){
					r_ogi.bones[i].transform.position = rO_ogi.bones[i].position;
					r_ogi.bones[i].transform.rotation = rO_ogi.bones[i].rotation;

					// ignore player/ragdoll collisions...
					if(ignoreCollisions){
						Collider c = r_ogi.bones[i].GetComponent<Collider>();
						if(c != null){
							Physics.IgnoreCollision(c,ignoreCollisionCollider);
						}
					}
				}
			}

			if(forceEnemy){
				extraForce = new Vector3(extraForce.x,extraForce.y*0.25f,extraForce.z) ;
				GloFu.randomRagdollForce(spine,r,extraForce*2);
			}
			else{
				spine.GetComponent<Rigidbody>().AddForce(extraForce);
			}

			if(disableRagdollAfterSet){
				// With no coroutine host, the method returns here, leaving sticky children and the
				// original object as they are.
				if(myMono == null){
					return ;
				}
                myMono.StartCoroutine(disableRagdoll(r_ogi.bones,spine,destroyAfter,deathYell,extraForce,!forceEnemy));
            }

			// Children tagged sticky move onto the ragdoll's spine so they travel with the body.
			for(int i = 0, count = rO.childCount ; i < count ; i++){
				if(rO.GetChild(i).CompareTag("sticky")){
					Transform st = rO.GetChild(i);
					st.SetParent(spine);
					st.localScale = st.localScale ;
				}
			}
		}

		// Enemies with delayed disabling go back through their ObjectGlobalInfo; everything else
		// is just deactivated.
		if(forceEnemy){
			if(disableRagdollAfterSet){
				ObjectGlobalInfo ogi = rO.GetComponent<ObjectGlobalInfo>();
				ogi.destroyOrReturnToPool();
			}
			else{
				rO.gameObject.SetActive(false) ;
			}
		}
		else{
			rO.gameObject.SetActive(false) ;
		}
    }

	/// <summary>
	/// On excavator and madam boss levels, player ragdolls go to the boss controller to be thrown.
	/// Other ragdolls are polled every 100 ms for up to 2 s, ending early after 6 polls in which
	/// spine speed is below 1.
	/// </summary>
	public static IEnumerator disableRagdoll(List<Transform> ragdollBones,Transform spine,bool destroyAfter,string deathYell,Vector3 extraForce,bool isPlayerRagdoll){
		Transform rootT = ragdollBones[0].root ;
		Rigidbody spineRigid = spine.GetComponent<Rigidbody>();


		if(isPlayerRagdoll){
			if(Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.EXCAVATOR){
				Gval.levelController.extraTransforms[1].GetComponent<CS.Boss.excavatorMainControl>().setRagdollForThrow(spine.root,true);
				
			}
			else if(isPlayerRagdoll && Gval.levelController.bossLevelType == LevelController.BOSSLEVEL.MADAM){
				Gval.levelController.extraTransforms[1].GetComponent<CS.Boss.MadamLevelControl>().setRagdollForThrow(spine.root,true) ;
			}
		}
		else{
			float stopCheckTime = Time.time + 2;
			
			bool screammmmmmm = false ;
			int index = 0 ;
			int maxCount = 0 ;
			if(deathYell != null){
				if(extraForce.magnitude > 15000f){
					if(UnityEngine.Random.Range(0,2) == 1){
						screammmmmmm = true ;
						maxCount = deathYell.Length ;
					}
				}
			}
			float scaleDec = 0f ;
			float scaleDecrement = 0.27f/maxCount ;
			
			bool write = false;
			int airHangCounter = 0 ;
			while(!isPlayerRagdoll && airHangCounter < 6 && stopCheckTime > Time.time ){
				if(screammmmmmm){
					if(write || spine.position.y >2){
						if(index < maxCount){
							write = true ;
							index++ ;
							scaleDec += scaleDecrement ;
						}
					}
				}
				if(!isPlayerRagdoll){
					if(spineRigid.velocity.magnitude < 1){
						airHangCounter++ ;
					}
				}
				yield return GloFu.wait_100ms;
			}
		}
		// Fewer active enemies means a longer wait. For example, with 3 active enemies the wait is
		// 2 + 12/4 = 5 s. Half of it passes first, then up to six 0.5 s polls wait for the spine
		// to slow below 0.5, then the second child is hidden and the body sinks for the other
		// half.
		float hideWaitTime = 2f+12f/(ResLoad.instance.activeEnemies.Count+1);

		yield return new WaitForSeconds(hideWaitTime/2);
		float finallyDisableRagdollTime = 3f ;
		while(spineRigid.velocity.magnitude > 0.5f && finallyDisableRagdollTime > 0) {
			finallyDisableRagdollTime -=0.5f ;
			yield return GloFu.wait_500ms;
		}

		if(rootT.childCount > 1){
			rootT.GetChild(1).gameObject.SetActive(false);
		}
		float dragUnderGroundTime = Time.time +hideWaitTime/2 ;
		while(Time.time < dragUnderGroundTime){
			// Sinks at 3 units per second only while the root is below a height of 2.
			if(rootT.position.y < 2){
				rootT.Translate(Vector3.down*Time.deltaTime*3,Space.World);
			}
			yield return null;
		}
		ObjectGlobalInfo ogi = rootT.GetComponent<ObjectGlobalInfo>() ;
		// destroyAfter is true for ragdolls made fresh, so only pooled ones are returned.
		if(!destroyAfter){
			ogi.destroyOrReturnToPool() ;
		}
		else{
			Destroy(rootT.gameObject) ;
		}
	}
    
    /// <summary>
    /// Once the originator moves faster than 8, the index advances every 50 ms until it reaches the
    /// yell length. Ten slow polls before that end it early, and an empty yell skips the loop.
    /// </summary>
    public static IEnumerator spawnTexts(Transform originator,string yell ){
        int index = 0 ;
        int maxCount = yell.Length;
        float scaleDec = 0f ;
        float scaleDecrement = 0.27f/maxCount ;

        bool write = false;
        int exitCounter = 0 ;// small anim detection, not really spotted
		Rigidbody rb = originator.GetComponent<Rigidbody>() ;
        while(index < maxCount && exitCounter < 10){
            float speed = rb.velocity.magnitude ;
            if(speed > 8 || write){
                write = true ;
                index++ ;
                scaleDec += scaleDecrement ;
            }
            else{
                exitCounter++ ;
            }
            yield return GloFu.wait_50ms;
       }
		yield return null;
    }

	/// <summary>
	/// Turns the root back on along with the second child that disableRagdoll hid.
	/// </summary>
	public static void ObjectGlobalInfo_reActivate(Transform rag){
		rag.gameObject.SetActive(true) ;
		if(rag.childCount > 1){
			rag.GetChild(1).gameObject.SetActive(true) ;
		}
	}
	/// <summary>
	/// Parks the ragdoll off screen and zeroes every bone's velocity before deactivating it, so
	/// reuse starts at rest.
	/// </summary>
	public static void ObjectGlobalInfo_returnToPool(Transform rag){
		rag.position = Vector3.up* ResLoad.instance.getOutSideScreenSpot() ;
		ObjectGlobalInfo ogi = rag.GetComponent<ObjectGlobalInfo>();
		List<Transform>  bones = ogi.bones ;
		int count = bones.Count ;
		for(int i = 0 ; i < count ; i ++){
			Rigidbody r = bones[i].GetComponent<Rigidbody>() ;
			if(r != null){
				r.velocity = Vector3.zero;
				r.angularVelocity = Vector3.zero;
			}
		}

		rag.gameObject.SetActive(false) ;
    }
}
