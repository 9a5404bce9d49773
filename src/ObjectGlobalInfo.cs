/*
 * Per-object gameplay record for characters, enemies, projectiles and ragdolls: it holds health,
 * type, skeleton bones and pooling kind, and forwards kill, knockout and boost requests to sibling
 * components that implement the nested interfaces. Each activation takes a new id from a static
 * counter, and an id of zero marks the object inactive. destroyOrReturnToPool zeroes the id and
 * dispatches on the pool type; reActivate issues a fresh id and dispatches again. Awake resolves
 * the interface components and starting health, and Start registers tutorial triggers and
 * challenge goal indicators.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectGlobalInfo : MonoBehaviour {
    public Renderer myModel;
    public float Health = 100;

    [System.NonSerialized]
    public Transform myTransform;
    public CharacterInfoAsset myCharacterInfo;
    public Gval.GLOBALTYPE globalType;

    public string prefabPath; 

    public List<Transform> bones = new List<Transform>();
    public float ragdollMass = 50f;
    public Transform spine;
    public Transform head;
	public Transform[] extraTransforms ;
    public string stringData;

    [System.NonSerialized]
    public ObjectGlobalInfo.IKillableEnemy ikillable;
    [System.NonSerialized]
    public ObjectGlobalInfo.IBoostEffectEnemy ibooseffect;

    public Gval.TUTORIALINDTYPE tutorialType;
    public Gval.CHALLENGETYPE highlightChallengeType;
    [System.NonSerialized]
    public Transform goalIndicatorInstance ;

    public interface IKillableEnemy
    {
        Transform killWithBoost(Vector3 worldPosKill,float velocity,bool generalBoost,Gval.DEATHEFFECTTYPE deathEffectTYpe,Gval.GLOBALTYPE globalType) ;
        Transform knockout(bool playeffect,float extraRagdollForce,Vector3 forceDirection,float collisionForce,Gval.DEATHEFFECTTYPE dType) ;
    }
    
    public interface IBoostEffectEnemy
    {
		Gval.GLOBALTYPE getActiveBoostEffect();
		bool handleBoostEffect(Gval.GLOBALTYPE boost,Transform sender,float effect,float extraValue) ;
	}

    /// <summary>
    /// Shared by all instances; it starts at 2 and increments on each Awake and reActivate, so an
    /// issued id stays nonzero until the counter wraps.
    /// </summary>
    public static int gameplayId = 2 ;
    public int _id ;
    /// <summary>
    /// Zero is reserved for inactive: destroyOrReturnToPool sets it, and the kill, knockout and
    /// boost methods return without acting while it holds.
    /// </summary>
    public bool active{
        get{
            return (_id == 0) ? false : true ;
        }
    }

    public int id{
        get{
            return _id ;
        }
    }

    [Header("Don't set...ask Sam B")]
    public Gval.POOLTYPE myPoolType;


    void Awake(){
		myTransform = transform;
        _id = gameplayId++ ;
        ikillable = GetComponent<ObjectGlobalInfo.IKillableEnemy>();
		ibooseffect = GetComponent<ObjectGlobalInfo.IBoostEffectEnemy>();
        // Health comes from the character asset: its flat health value when there are no per-level
        // values, otherwise the entry at currLevelIndex, which must be in range. The asset's type
        // also overrides globalType.
        if(myCharacterInfo != null ){
            if(myCharacterInfo.characterLevelValues == null){
                Health = myCharacterInfo.health ;
            }
            else if(myCharacterInfo.characterLevelValues.Length == 0){
                Health = myCharacterInfo.health ;
            }
            else{
                Health = myCharacterInfo.characterLevelValues[myCharacterInfo.currLevelIndex].Health ;
            }
            globalType = myCharacterInfo.myType ;
        }

        if(!GloFu.isMenuScene){
            // the tutorial stuff in the menu scene alters the trigger groups of characters and boosts someplaces
            if(!transform.CompareTag("Player")){
                checkFoxGuideActivation() ;
            }
        }
    }


    public void setiKillable(ObjectGlobalInfo.IKillableEnemy ikillable){
        this.ikillable = ikillable ;
    }

    void Start () {
		// While a tutorial is running, player-layer Player objects other than ghosts and
		// horseshoes get a MouseDownMethodCall trigger set up with the controller, name id and
		// tutorial type.
		if(foxGuide.instance.tutorialEvents.enabled){
			if(foxGuide.instance.foxGuideActive && foxGuide.instance.activeTutorialAsset != null){
				if(transform.CompareTag("Player")){
					if(gameObject.layer == Gval.layer_player){
						if(globalType != Gval.GLOBALTYPE.PlayerGhost && globalType != Gval.GLOBALTYPE.Horseshoe){
							transform.gameObject.AddComponent<MouseDownMethodCall>();
							MouseDownMethodCall tutoTrigger = GetComponent<MouseDownMethodCall>();
							tutoTrigger.playerLevelDistanceCheck(GetComponent<MainCharacterController>());
							tutoTrigger.arg2 = myCharacterInfo.charNameId;
							tutoTrigger.tutorialType = tutorialType;
						}
					}
				}
			}
		}
		// Objects with a challenge highlight join the level's goal indicator list, provided a
		// level controller and list exist.
		if(highlightChallengeType != Gval.CHALLENGETYPE.NONE){
			if(Gval.levelController != null && Gval.levelController.goalIndicatorList != null){
				Gval.levelController.goalIndicatorList.Add(this) ;
			}
		}
    }

    public void showRigidBodyVelocities(){
        int count = bones.Count ;
        for(int i = 0 ; i < count ; i++){
            Rigidbody r = bones[i].GetComponent<Rigidbody>() ;
            if(r != null){
            }
        }
    }

    /// <summary>
    /// Rebuilds bones from every transform under the second child (index 1). The loop starts at 1
    /// because GetComponentsInChildren lists that child itself first. ragdollMass becomes the
    /// summed mass of those with a Rigidbody, but bones also keeps transforms without one.
    /// ObjectToRagdoll copies poses by list index, so source and ragdoll hierarchies must line up.
    /// </summary>
    public void fillBones(){
        ragdollMass = 0 ;
        bones.Clear();
        Transform[] allTransforms = transform.GetChild(1).gameObject.GetComponentsInChildren<Transform>();
        int tAll = allTransforms.Length ;
        for(int i = 1 ; i < tAll ; i++){
            Rigidbody r = allTransforms[i].GetComponent<Rigidbody>() ;
            if(r != null){
                ragdollMass += r.mass;
            }
            bones.Add(allTransforms[i]);
        }
    }
    
    /// <summary>
    /// Adds a tutorial trigger only when none exists yet and the character has a name id other than
    /// loc_none.
    /// </summary>
    void checkFoxGuideActivation(){
        if(foxGuide.instance.tutorialEvents.enabled){
            if(foxGuide.instance.foxGuideActive && foxGuide.instance.activeTutorialAsset != null){
                if(tutorialType != Gval.TUTORIALINDTYPE.NONE){
                    MouseDownMethodCall thetrigger = GetComponent<MouseDownMethodCall>() ;
                    if(thetrigger == null){
                        if(myCharacterInfo != null){
                            if(myCharacterInfo.charNameId != Loc.ID.loc_none){
                                gameObject.AddComponent<MouseDownMethodCall>();
                                thetrigger = GetComponent<MouseDownMethodCall>();
                                thetrigger.arg2 = myCharacterInfo.charNameId;
                                thetrigger.tutorialType = tutorialType;
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Returns false without changes if already active. Otherwise it issues a new id and lets the
	/// pool-specific owner restore the object. Koin objects are destroyed rather than revived, and
	/// None needs nothing.
	/// </summary>
	public bool reActivate(){
		if(active){
			return false ;
		}
		_id = gameplayId++;
        switch(myPoolType){
            case Gval.POOLTYPE.None:
                break;
            case Gval.POOLTYPE.Ragdoll:
                ObjectToRagdoll.ObjectGlobalInfo_reActivate(transform) ;
                break;
            case Gval.POOLTYPE.Enemy:
                Enemy enemy = GetComponent<Enemy>() ;
                enemy.ObjectGlobalInfo_reactivate();
                break;
            case Gval.POOLTYPE.Projectile:
                ProjectileController proj = GetComponent<ProjectileController>() ;
                proj.ObjectGlobalInfo_reActivate();
                break;
            case Gval.POOLTYPE.Koin:
                Destroy(gameObject) ;
                break;
        }
        return true;
    }

    /// <summary>
    /// A second call finds id 0 and returns at once. The id is zeroed before any handler runs, so
    /// the object already counts as inactive. Managed objects only lose their id; ObjectToRagdoll
    /// destroys the managed ragdolls it creates itself.
    /// </summary>
    public void destroyOrReturnToPool(){
		if(id == 0){
			return;
		}
		_id = 0;
		if(goalIndicatorInstance != null){
			destroyGoalIndicator();
		}
        switch(myPoolType){
            case Gval.POOLTYPE.None:
                Destroy(gameObject) ;
                break;
            case Gval.POOLTYPE.Managed:
                break ;
            case Gval.POOLTYPE.Ragdoll:
                ObjectToRagdoll.ObjectGlobalInfo_returnToPool(transform) ;
                break;
            case Gval.POOLTYPE.Enemy:
            {
                // Running effects are stopped before the enemy is handed back to its pool.
                EffectHandler e = GetComponent<EffectHandler>();
                if(e != null){
                    e.deactivateAllEffects();
                }

                Enemy enemy = GetComponent<Enemy>() ;
                enemy.ObjectGlobalInfo_returnToPool();
            }break;
            case Gval.POOLTYPE.Projectile:
                ProjectileController proj = GetComponent<ProjectileController>() ;
                proj.ObjectGlobalInfo_returnToPool();
                break;
            case Gval.POOLTYPE.Koin:
                Destroy(gameObject);
                break;
        }
    }

    /// <summary>
    /// Returns null when there is no killable component or the object is inactive, so pooled
    /// objects are ignored. The boost type moves to the last argument because the interface orders
    /// its parameters differently.
    /// </summary>
    public Transform killWithBoost(Gval.GLOBALTYPE boostType,Vector3 worldPosKill,float velocity,bool generalBoost,Gval.DEATHEFFECTTYPE deathEffectType){
        if(ikillable == null){
            return null ;
        }

		if(!active){
			return null;
		}
        return ikillable.killWithBoost(worldPosKill,velocity,generalBoost,deathEffectType,boostType) ;
    }

    public Transform knockout(bool playeffect,float extraRagdollForce,Vector3 forceDirection,float collisionForce,Gval.DEATHEFFECTTYPE dType){
        if(ikillable == null){
            return null ;
        }
		if(!active){
			return null;
		}
        return ikillable.knockout(playeffect,extraRagdollForce, forceDirection,collisionForce,dType);
    }

    public bool handleBoostEffect(Gval.GLOBALTYPE boost,Transform sender,float effect,float extraValue){
        if(ibooseffect == null){
            return false ;
        }
		if(!active){
			return false;
		}
        return ibooseffect.handleBoostEffect(boost,sender,effect,extraValue);
    }

	/// <summary>
	/// Unlike handleBoostEffect, this does not check active, so it also answers for pooled objects.
	/// </summary>
	public Gval.GLOBALTYPE getActiveBoostEffect(){
		if(ibooseffect == null){
			return Gval.GLOBALTYPE.None ;
		}
		return ibooseffect.getActiveBoostEffect();
	}

	/// <summary>
	/// Looks the flag up in the shared type table for this object's globalType.
	/// </summary>
	public bool checkFlag(Gval.GLOBALTYPE_FLAG flag){
		return ResLoad.instance.globalTypeInfoAsset.checkFlag(globalType,flag) ;
	}

    public float getRagdollExtraForce(){
        if(myCharacterInfo != null){
            return myCharacterInfo.RagdollExtraForce ;
        }
        return 0f ;
    }
    public bool isKillable(){
        if(ikillable == null){
            return false ;
        }
        return true ;
    }
	/// <summary>
	/// Clears the reference after destroying it, so repeated calls do nothing.
	/// </summary>
	public void destroyGoalIndicator(){
		if(goalIndicatorInstance == null){
			return;
		}
		Destroy(goalIndicatorInstance.gameObject);
		goalIndicatorInstance = null ;
	}
}
