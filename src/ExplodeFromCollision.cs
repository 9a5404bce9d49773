/*
 * Runs a single explosion in one of two modes. An exploding barrel blows up when a collider on the
 * Projectile layer enters its trigger. Otherwise the object is destroyed after 6 s, or explodes
 * first if it drops below a height of 0.25. explodeObject plays the effect, sound and camera
 * shake, damages the player by distance and kills enemies within 22 units through callbackKill. It
 * then detaches its flame particles and destroys itself.
 */
using UnityEngine;

public class ExplodeFromCollision : MonoBehaviour {
	public bool explodingBarrel = true;
	public int explosionEffectLevel = 1;
	
	Transform myTransform;
	[System.NonSerialized]
	ObjectGlobalInfo objGloInf; 
	/// <summary>
	/// Guards explodeObject so a second trigger or low frame does nothing.
	/// </summary>
	bool hasExploded = false;

    void Start ()
    {
		objGloInf = GetComponent<ObjectGlobalInfo>();
        myTransform = transform;
		if(!explodingBarrel)
        {
			Destroy(gameObject, 6);
		}
    }
	
	void Update ()
    {
		if(!explodingBarrel)
        {
			if(myTransform.position.y < 0.25f)
            {
				explodeObject();
			}
		}
	}
	
	/// <summary>
	/// Scores each enemy caught in the blast, then knocks it away from the barrel with force from 0
	/// up to a cap of 10 at 5 units.
	/// </summary>
	void callbackKill(ObjectGlobalInfo ogi)
    {
		Gval.GLOBALTYPE myTeamTotemType = Gval.GLOBALTYPE.None;
		if(objGloInf != null) 
        {
			myTeamTotemType = objGloInf.globalType;
		}
		
		ScoreCounter.instance.updateChallengeScoresCheckNoCamping(Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, ogi.globalType, myTeamTotemType);
		float dist = Vector3.Distance(ogi.myTransform.position, myTransform.position);
		Vector3 forceDir = (ogi.myTransform.position - myTransform.position).normalized; //need to set force, this limit it with extra effects
        float forcePlayerEffect = Mathf.Clamp((dist / 5.0f)*10.0f, 0.0f, 10.0f);
        ogi.knockout(true, ogi.getRagdollExtraForce(), forceDir, forcePlayerEffect, Gval.DEATHEFFECTTYPE.NONE);
		
	}
	
	void explodeObject ()
    {
		if(hasExploded)
        {
			return;
		}
		hasExploded = true;
		// Only levels 1 and 2 show a visual effect. Any other value still gives sound, shake and
		// damage.
		if(explosionEffectLevel == 1)
        {
			GloFu.PlayEffectAsset(myTransform.position, ResLoad.instance.effAssets.boomEffect);
		}
		else if(explosionEffectLevel == 2)
        {
			GloFu.PlayEffectAsset(myTransform.position, ResLoad.instance.effAssets.BigboomEffect);
		}
		GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_explosion), 1.0f);
		if(GlobalController.activeCameraShaker != null)
        {
			GlobalController.activeCameraShaker.shakeCamera(0.3f, 1.5f, 4, 4, true, myTransform);
		}

        if (Gval.player != null)
        {
            float dist = Vector3.Distance(Gval.player.position, myTransform.position);
            // Within 5 units the player loses 20 health, within 10 units 10 health. The push
            // scales with distance, so 4 units gives a force of 1200.
            if (dist < 5.0f)
            {
                Gval.playerController.UpdateHealth(-20f, Gval.KILLTYPE.NONE);
                Gval.playerController.trySendFlying((Gval.player.position - myTransform.position).normalized, dist * 300, 1.0f);
            }else if (dist < 10.0f)
            {
                Gval.playerController.UpdateHealth(-10f, Gval.KILLTYPE.NONE);
                Gval.playerController.trySendFlying((Gval.player.position - myTransform.position).normalized, dist * 300, 1.0f);
            }
        }

        GloFu.killEnemiesWithBoost_circle(myTransform.position, 22.0f ,false , Gval.GLOBALTYPE.None, callbackKill);
		// Expects the flame particle system as child 0. It is unparented so it can keep playing
		// for 3 s after the barrel is destroyed.
		ParticleSystem particleOfFlame = myTransform.GetChild(0).GetComponent<ParticleSystem>();
		particleOfFlame.Play();
		particleOfFlame.transform.SetParent(null);
		Destroy(particleOfFlame.gameObject, 3);
		Destroy(gameObject);
	}
	
	void OnTriggerEnter (Collider other)
    {
		if(explodingBarrel && other.gameObject.layer == LayerMask.NameToLayer("Projectile"))
        {
			explodeObject();
		}
	}

}
