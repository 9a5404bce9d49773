/*
 * Drives a short-lived clone enemy that swells, pulses and then charges. Start removes its ragdoll
 * parts and weapon aimer, shrinks it to 0.8 scale and sets a delay of one tenth of its distance to
 * the player. Update pulses its scale for 1.5 s after that delay, then calls chargePlayer, which
 * hands movement to FixedUpdate. The clone dies when it hits anything other than terrain or
 * another clone, or when it stands still too long. It then hurts a nearby player and kills enemies
 * within 5 units through callbackKill. If thisCloneWillDeform is set, a separate material
 * deformation runs every frame.
 */
using UnityEngine;

public class Enemy_Totem_Clone : MonoBehaviour , ObjectGlobalInfo.IKillableEnemy {
	Rigidbody myRigidbody;
	Transform myTransform;
	AIMover AIMoverScript;
	Enemy enemyScript;
	bool charging;
	[System.NonSerialized]
	public Material myMaterial;
	[System.NonSerialized]
	public float ballDeformSize;
	[System.NonSerialized]
	public Vector3 localCenter;
	[System.NonSerialized]
	public Transform myModel;
	
	
	public bool thisCloneWillDeform = true;
	
	/// <summary>
	/// Seconds until pulsing begins. It keeps the value 5 only when Start finds no player.
	/// </summary>
	float startingToChargeTime = 5;
	float maxScale = 1.15f;
	float incScale = 0.8f;
	
	Vector3 chargingLastPos = Vector3.zero;
	/// <summary>
	/// Total time the charging clone may sit nearly still. It is never refilled, so stalls add up
	/// over the whole charge.
	/// </summary>
	float standingStillTime = 0.5f;
	
	// called when clone kill happens -> don't remove
	Transform ObjectGlobalInfo.IKillableEnemy.knockout(bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, Gval.DEATHEFFECTTYPE dType)
    {
        kill();
        return null;
    }

    Transform ObjectGlobalInfo.IKillableEnemy.killWithBoost(Vector3 worldPosKill, float velocity, bool generalBoost, Gval.DEATHEFFECTTYPE deathEffectTYpe, Gval.GLOBALTYPE globalType)
    {
        // Points from the clone toward the kill position.
        Vector3 forceDir = (worldPosKill - myTransform.position).normalized;
        return GetComponent<ObjectGlobalInfo>().knockout(true, 1.0f, forceDir, velocity, deathEffectTYpe);
    }
	
	
	
	void Start ()
    {
		// Registers this component with ObjectGlobalInfo as its IKillableEnemy.
		GetComponent<ObjectGlobalInfo>().setiKillable(this);
		enemyScript = GetComponent<Enemy>();
        if(enemyScript != null)
        {
            for (int i = 0, leng = enemyScript.ragdollItems.Length; i < leng; i++)
            {
                if (enemyScript.ragdollItems[i] != null)
                {
                    Destroy(enemyScript.ragdollItems[i].gameObject);
                }
            }
        }
		enemyScript.anim.SetLayerWeight(1, 0);
		WeaponAimer weaponAimer = GetComponent<WeaponAimer>();
		if(weaponAimer != null)
        {
			Destroy(weaponAimer);
		}
		
		myRigidbody = GetComponent<Rigidbody>();
		
		myTransform = transform;
		if(Gval.player != null) {
			float dist = Vector3.Distance(myTransform.position, Gval.player.position);
			// For example, a player 30 units away gives 3 s before pulsing, and the charge starts
			// 1.5 s after that.
			startingToChargeTime = dist*0.1f*1.0f;
		}
		myTransform.localScale = new Vector3(incScale, incScale,incScale);
		AIMoverScript = GetComponent<AIMover>();
		AIMoverScript.backUpFeatureEnabled = false;
		
		ballDeformSize = 0.25f;
	}
	
	
	
	
	
	void chargePlayer()
    {
		charging = true;
		enemyScript.enabled = false;
		enemyScript.aiMover.reset(true, Gval.MOVEMENTRESPONSE.NONE); //this must be that rotate doesn't interfere during charge (to .enabled false)
		enemyScript.aiMover.enabled = false;
		// Multiplies the speed by 6.5. chargePlayer runs once, because charging makes later Update
		// calls return early.
		AIMoverScript.speed = AIMoverScript.speed * 6.5f;
	}
	
	
	void Update ()
    {
        if(thisCloneWillDeform)
        {
            if (ballDeformSize < 5)
            {
                // Grows the deform radius by one unit per second until it reaches 5.
                ballDeformSize += Time.deltaTime;
                myMaterial.SetFloat("_MaxDist", ballDeformSize);
            }
            Vector3 localCenterC = myModel.localToWorldMatrix.MultiplyPoint3x4(localCenter); //_center
            myMaterial.SetVector("_Center", (Vector4)localCenterC);
        }
		
		
		if(charging)
        {
			return;
		}
		startingToChargeTime -= Time.deltaTime;
		
		if(startingToChargeTime < 0)
        {
			if(startingToChargeTime < -1.5f) {
                chargePlayer();
            }else
            {
				// Grows the base scale by 0.25% per frame. Its own current value is the lower
				// bound, so it never shrinks, and it goes from 0.8 to the 1.15 cap in about 145
				// frames.
				incScale = Mathf.Clamp(incScale * 1.0025f, incScale, maxScale);
				// Adds a 0 to 0.35 bounce that peaks at Time.time 0.1 and repeats every 0.2 s.
				float currentScale = incScale + Mathf.PingPong(Time.time*350, 35)/100f;
				Vector3 newScale = new Vector3(currentScale, currentScale,currentScale);
				myTransform.localScale = newScale;
			}
		}
	}
	
	void FixedUpdate ()
    {
		if(charging)
        {
			float forwardX = enemyScript.myRigidbody.velocity.magnitude;
			// Animation plays at the speed of the rigidbody divided by 7.5; for example, 15 units
			// per second plays it twice as fast.
			enemyScript.anim.speed = forwardX /  7.5f;
			enemyScript.myRigidbody.AddRelativeForce(Vector3.forward *  enemyScript.aiMover.getMoveSpeed(), ForceMode.Force);
			
			// Moving less than 0.1 units since the last physics step counts as standing still. On
			// the first charging step the comparison is against the world origin.
			if(Vector3.Distance(chargingLastPos, myRigidbody.position) < 0.1f)
            {
				standingStillTime -= Time.deltaTime;
				if(standingStillTime < 0)
                {
					kill();
                    checkSurroundingDamage();
				}
			}
			chargingLastPos = myRigidbody.position;
		}
	}
	
	void OnCollisionEnter (Collision collision)
    {
		if(charging)
        {
            // Terrain contacts are ignored so the clone can keep charging along the ground.
            if(!collision.transform.CompareTag("Terrain"))
            {
                Enemy_Totem_Clone eTC = collision.transform.GetComponent<Enemy_Totem_Clone>();
                if (eTC != null)
                {
                    // Clones pass through a collision with another clone without dying.
                    return;
                }
                
                kill();
                checkSurroundingDamage();
            }
		}
	}

    void checkSurroundingDamage()
    {
        if (Gval.player != null)
        {
            float dist = Vector3.Distance(Gval.player.position, myTransform.position);
            if(dist < 5.0f)
            {
                // A player within 5 units loses 10 health and is pushed away from the clone.
                Gval.playerController.UpdateHealth(-10, Gval.KILLTYPE.NONE);
                Gval.playerController.trySendFlying((Gval.player.position - myTransform.position).normalized, 300, 0.2f);
            }
        }

        GloFu.killEnemiesWithBoost_circle(myTransform.position, 5.0f, false, Gval.GLOBALTYPE.None, callbackKill);
    }
	
	void kill()
    {
        Transform deathCloud = Resources.Load<Transform>("Prefabs/GeneralPrefabs/Effects/CloneDeathEffect");
        Transform instDCEffect = Instantiate(deathCloud, transform.position, Quaternion.Euler(-90, 0, 0));
        Destroy(instDCEffect.gameObject, 3);
        ParticleSystem[] temppart = instDCEffect.GetComponentsInChildren<ParticleSystem>();
        // Tints the death cloud with the material colour of the first child, forcing alpha to 1.
        Color mainColor = transform.GetChild(0).GetComponent<Renderer>().material.GetColor("_Color");
        for (int i = 0, leng = temppart.Length; i < leng; i++)
        {
            temppart[i].startColor = new Color(mainColor.r, mainColor.g, mainColor.b, 1);
        }

        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_squirt), 0.2f);
        GetComponent<ObjectGlobalInfo>().destroyOrReturnToPool();
        
		
		ResLoad.instance.updateActiveEnemiesList(GetComponent<ObjectGlobalInfo>(), false);
	}
	
	/// <summary>
	/// Called for each enemy inside the 5-unit circle. It skips the clone itself, then scores the
	/// hit for the player, the victim's team and the clone's team.
	/// </summary>
	void callbackKill(ObjectGlobalInfo ogi)
    {
		if(ogi.myTransform.GetInstanceID() == myTransform.GetInstanceID())
            return;
		float dist = Vector3.Distance(myTransform.position, ogi.myTransform.position);
		
		Gval.GLOBALTYPE myTeamTotemType = Gval.GLOBALTYPE.None;
		if(enemyScript.objGloInf != null) 
        {
			myTeamTotemType = enemyScript.objGloInf.globalType;
		}
		
		ScoreCounter.instance.updateChallengeScoresCheckNoCamping(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, ogi.globalType, myTeamTotemType);
		Vector3 forceDir = (ogi.myTransform.position - myTransform.position).normalized; //need to set force, this limit it with extra effects
        // Knockback grows with distance: 2.5 units gives 5, and 5 units or more gives the cap of
        // 10.
        float forcePlayerEffect = Mathf.Clamp((dist / 5.0f)*10.0f, 0.0f, 10.0f);
        ogi.knockout(true, ogi.getRagdollExtraForce(), forceDir, forcePlayerEffect, Gval.DEATHEFFECTTYPE.NONE);
		
	}

}
