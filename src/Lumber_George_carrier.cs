/*
 * Enemy carrier that adds itself to the active-enemies list and is knocked out into a ragdoll by a
 * thrown rock, by a collider on layer 18, or, when knockOutByPlayer is set, by the player. Awake
 * caches the transform and info, Start may register the enemy, and OnDestroy removes it from the
 * list. knockOutObject caps the impact speed, plays effect and sound, builds the launch force,
 * informs the parent holder and returns the ragdoll's transform.
 */
using UnityEngine;

public class Lumber_George_carrier : MonoBehaviour
{
	public bool knockOutByPlayer;
	[System.NonSerialized]
	public bool startsFromScene;
	[System.NonSerialized]
	public Animator anim;
	[System.NonSerialized]
	public ObjectGlobalInfo objGloInf;
	private Transform myTransform;


	void Awake ()
	{
		myTransform = transform;
		objGloInf = GetComponent<ObjectGlobalInfo> ();
		// An object more than 1 unit from the origin counts as placed in the scene; one at the
		// origin is taken as not yet positioned.
		if (myTransform.position.sqrMagnitude > 1) {
			startsFromScene = true;
		} else {
			startsFromScene = false;
		}
	}
	
	void Start ()
	{
		// Objects not placed in the scene register only when pooled as Enemy.
		if (startsFromScene || objGloInf.myPoolType == Gval.POOLTYPE.Enemy) {
			ObjectStart ();
		}
	}

	void ObjectStart ()
	{
		ResLoad.instance.updateActiveEnemiesList (objGloInf, true);
	}

	void Update ()
	{

	}

	void FixedUpdate ()
	{


	}

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.layer == 18) {	
			// The push direction runs from the other collider towards this object, and the other
			// collider must have a Rigidbody.
			knockOutObject (true, objGloInf.myCharacterInfo.RagdollExtraForce, myTransform.position - other.transform.position, other.transform.GetComponent<Rigidbody> ().velocity.magnitude, Gval.DEATHEFFECTTYPE.THROWROCK);
		}
	}

	void OnCollisionEnter (Collision collision)
	{

		if (collision.transform.CompareTag ("ThrowRock")) {

			ScoreCounter.instance.updateTimePool (ScoreCounter.TimeAddition.KnockoutNoBoost, 0f);
			ObjectGlobalInfo col = collision.gameObject.GetComponent<ObjectGlobalInfo> ();
			Gval.GLOBALTYPE col2 = Gval.GLOBALTYPE.None;
			if (col != null) {
				col2 = col.globalType;
			}
			ScoreCounter.instance.updateChallengeScoresCheckNoCamping (Gval.CHALLENGETYPE.HitEnemies, Gval.playerController.myGlobInfo.globalType, Gval.GLOBALTYPE.Lumber_George, col2);
			ScoreCounter.instance.updateChallenge (Gval.CHALLENGETYPE.KnockOutEnemiesWithItem, Gval.playerController.myGlobInfo.globalType, 1, false, Gval.GLOBALTYPE.Lumber_George, col2);	
		
			ScoreCounter.instance.analytic.num_knockoutRock ++;
			// The direction runs from the rock's position to the first contact point.
			knockOutObject (true, objGloInf.myCharacterInfo.RagdollExtraForce, collision.contacts [0].point - collision.transform.position, collision.transform.GetComponent<Rigidbody> ().velocity.magnitude, Gval.DEATHEFFECTTYPE.THROWROCK);

		} else if (collision.transform.CompareTag ("Player")) {
			if (knockOutByPlayer) {
				knockOutObject (true, objGloInf.myCharacterInfo.RagdollExtraForce, collision.contacts [0].point - collision.transform.position, collision.transform.GetComponent<Rigidbody> ().velocity.magnitude, Gval.DEATHEFFECTTYPE.PLAYERHIT);
			}
		}
	}

	void OnDestroy ()
	{
		ResLoad.instance.updateActiveEnemiesList (objGloInf, false);
	}
	
	public Transform knockOutObject (bool playeffect, float extraRagdollForce, Vector3 forceDirection, float collisionForce, Gval.DEATHEFFECTTYPE dType)
	{
		if (dType == Gval.DEATHEFFECTTYPE.PLAYERHIT) {
			Gval.playerController.UpdateHealth (ScoreCounter.instance.currentCombo, Gval.KILLTYPE.NONE);
		}
			
		forceDirection.Normalize ();

		// Impact speed is capped, so a speed of 25 becomes 18.
		if (collisionForce > 18) {
			collisionForce = 18;
		}
		if (playeffect) {
			GloFu.playOneInstanceEffect (ResLoad.EspecialEffects.ToonBonk01PS, new Vector3 (myTransform.position.x, 1, myTransform.position.z), Vector3.up);
		}

		if (objGloInf.myCharacterInfo.deathClips.Length > 0) {
			GloFu.playAudioInSpot (myTransform.position, objGloInf.myCharacterInfo.deathClips, 1f);
		} else {
			GloFu.playAudioInSpot (myTransform.position, ResLoad.instance.returnAudioFile (ResLoad.SOUNDEFFCLIPS.game_hit_bump01), 1f);
		}
		Vector3 t0 = Vector3.zero;
		// A zero extra force becomes 1 so the force is still built; a negative value leaves t0 at
		// zero.
		if (extraRagdollForce == 0) {
			extraRagdollForce = 1f;
		}
		if (extraRagdollForce > 0) {
			// With speed 10, extra 1, character extra 1 and direction (0,1,0), y = 10·(1+2) = 30;
			// x and z use only 1+extra.
			t0 = collisionForce * new Vector3 (forceDirection.x * (1 + extraRagdollForce), forceDirection.y * (1 + (objGloInf.myCharacterInfo.RagdollExtraForce + extraRagdollForce)), forceDirection.z * (1 + extraRagdollForce));
		}
		// The parent must have a LevelTakeOutOutObject component.
		myTransform.parent.GetComponent<LevelTakeOutOutObject> ().HolderKnockedOut ();
		// A random death cry is picked, so deathCries must not be empty.
		return ObjectToRagdoll.TurnObjectToRagdoll (myTransform, t0, objGloInf.myCharacterInfo.deathCries [Random.Range (0, objGloInf.myCharacterInfo.deathCries.Length)], null);
	}

	public void fireWeapon ()
	{
	}


}
