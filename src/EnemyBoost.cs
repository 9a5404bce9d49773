/*
 * Makes an enemy lunge forward for a short time. enableBoost starts a coroutine that turns off the
 * Enemy script and its mover and holds still for a 0.8 s wind-up. It then sets activeBoost, and
 * FixedUpdate reads that to push the rigidbody forward at twice the mover speed. The boost ends
 * through reset after about 2 s, when the target comes within 4 units, or on any collision. reset
 * hands control back to the Enemy and mover and stops every coroutine.
 */
using UnityEngine;
using System.Collections;

public class EnemyBoost : MonoBehaviour {
	public DmgObj dmbobj;
	Enemy enemyScript;
	public Transform blastEffect;
	/// <summary>
	/// Which boost is pushing the enemy right now. It stays UNDEFINED while idle and during the
	/// wind-up, so FixedUpdate applies no force until the coroutine sets it.
	/// </summary>
	public Gval.ATTACKTYPE activeBoost;
	public float boostEndTime = 2;
	
	RigidbodyConstraints constraintsOld;
	
	/// <summary>
	/// Cooldown in seconds for the shoot trigger. It counts down every physics step whether or not
	/// a boost is active, and it starts at 1, so no shot can fire in the first second.
	/// </summary>
	float hittingPlayerTime = 1;
	
	
	
    void Start ()
    {
		enemyScript = GetComponent<Enemy>();
    }
	
	void FixedUpdate ()
    {
		hittingPlayerTime -= Time.deltaTime;
		if(activeBoost == Gval.ATTACKTYPE.BERSERK)
        {
			float speedCheck = enemyScript.myRigidbody.velocity.magnitude;
			
			enemyScript.anim.SetFloat("walkspeed", speedCheck);
			enemyScript.myRigidbody.AddRelativeForce(Vector3.forward *enemyScript.aiMover.getMoveSpeed()*2, ForceMode.Force);
		}
		else if(activeBoost == Gval.ATTACKTYPE.CHARGE)
        {
			float speedCheck = enemyScript.myRigidbody.velocity.magnitude;
			
			enemyScript.anim.SetFloat("walkspeed", speedCheck);
			enemyScript.myRigidbody.AddRelativeForce(Vector3.forward *  enemyScript.aiMover.getMoveSpeed()*2, ForceMode.Force);
		}
		
		// Ends the boost early once the enemy is within 4 units of its target: it clears the
		// charge pose, fires the attack animation and returns control through reset.
		if(activeBoost != Gval.ATTACKTYPE.UNDEFINED && enemyScript.targetDistance < 4.0f && hittingPlayerTime < 0)
		{
			if(enemyScript.anim.GetBool("charge"))
            {
				enemyScript.anim.SetBool("charge", false);
			}
			enemyScript.anim.SetTrigger("shoot");
			hittingPlayerTime = 1;
			
			reset();
		}
	}
	
	
	
	/// <summary>
	/// Only BERSERK and CHARGE start anything. A request for the boost that is already active does
	/// nothing.
	/// </summary>
	public void enableBoost(Gval.ATTACKTYPE activeBoost)
    {
		switch(activeBoost)
        {
			case Gval.ATTACKTYPE.BERSERK:
				if(this.activeBoost != Gval.ATTACKTYPE.BERSERK)
					StartCoroutine("doBerserkBoost");
				break;
			case Gval.ATTACKTYPE.CHARGE:
				if(this.activeBoost != Gval.ATTACKTYPE.CHARGE)
                {
					StartCoroutine("doChargeBoost");
				}
				break;
		}
	}
	
	IEnumerator doChargeBoost ()
    {
		enemyScript.enabled = false;
		enemyScript.aiMover.reset(true,Gval.MOVEMENTRESPONSE.NONE);
		enemyScript.aiMover.enabled = false;
		enemyScript.anim.SetFloat("walkspeed", 0);
		enemyScript.anim.SetBool("charge",true);
		
		yield return new WaitForSeconds(0.8f);//stop and prepare
		
		activeBoost = Gval.ATTACKTYPE.CHARGE;
		float boostMaxDuration = 2;
		
		// Counts down about 2 s of frames, yielding once per frame, and then ends the boost
		// itself.
		while(true)
        {
			boostMaxDuration -= Time.deltaTime;
			if(boostMaxDuration < 0)
            {
				reset();
				break;
			}
			yield return null;
		}
		enemyScript.anim.SetBool("charge",false);//clean post boost tracks
	}
	
	
	IEnumerator doBerserkBoost ()
    {
		enemyScript.enabled = false;
		enemyScript.aiMover.reset(true,Gval.MOVEMENTRESPONSE.NONE);
		enemyScript.aiMover.enabled = false;
		enemyScript.anim.SetFloat("walkspeed", 0);
		enemyScript.objGloInf.extraTransforms[0].GetComponent<ParticleSystem>().Play();
		yield return new WaitForSeconds(0.8f);//stop and prepare
		activeBoost = Gval.ATTACKTYPE.BERSERK;
		float boostMaxDuration = 2;
		while(true)
        {
			boostMaxDuration -=  Time.deltaTime;
			if(boostMaxDuration < 0)
            {
				reset();
				break;
			}
			yield return null;
		}
	}
	
	
	
	void reset ()
    {
		enemyScript.enabled = true;
		enemyScript.aiMover.enabled = true;
		// Stops the particle effect that doBerserkBoost starts. This runs after both kinds of
		// boost.
		enemyScript.objGloInf.extraTransforms[0].GetComponent<ParticleSystem>().Stop();
		activeBoost = Gval.ATTACKTYPE.UNDEFINED;
		// Stops whichever boost coroutine is running, so a boost ended early by distance or
		// collision does not call reset a second time.
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Any contact ends the boost, even during the wind-up, so the Enemy and mover get control back
	/// before any force is applied.
	/// </summary>
	void OnCollisionEnter (Collision collision)
    {
		reset();
	}
}
