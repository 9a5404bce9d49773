/*
 * Plays a particle system once, with a bird sound, when a body on a masked layer collides. It also
 * plays the particle when an object of the matching global type enters the trigger while the
 * player is not inside.
 */
using UnityEngine;

public class EffectTrigger : MonoBehaviour {

	public ParticleSystem myParticle;
	public LayerMask effectTriggerMask;
	public Gval.GLOBALTYPE globalType;
    //SET THIS IF YOU WANT PARTICLE TO BE AUTOMATICALLY ROTATED!
	public bool automaticRotate = true;
    public float spriteAngleForward;

	bool playerInArea;
	bool triggered;

	void Awake ()
	{
		if (myParticle != null && automaticRotate)
		{
			Vector3 forward = myParticle.transform.forward;
			// The particle's forward direction as an angle in the XZ plane; the offset from
			// spriteAngleForward becomes the start rotation, converted to radians.
			float degreesForward = Mathf.Atan2(forward.z, forward.x) * Mathf.Rad2Deg;
			
			// the sprite has a rotation ...
			float angleOffset = (spriteAngleForward) - degreesForward;
			
			myParticle.startRotation = angleOffset * Mathf.Deg2Rad;
		}
	}

	void Start () {
		
	}
	
	void OnCollisionEnter (Collision collision)
	{
		// ignores if its not something inside the trigger mask
		int collisionLayerMask = 1 << collision.gameObject.layer;
		if ((effectTriggerMask.value & collisionLayerMask) == 0 || triggered)
		{
			return;
		}

		// Makes the collision path fire only once, though trigger entries can still replay the
		// particle.
		triggered = true;

		if (myParticle != null)
		{
			myParticle.Play();
			// Also add sound effect of birds
			GloFu.playAudioInSpot (transform.position, ResLoad.instance.returnAudioFile (ResLoad.SOUNDEFFCLIPS.game_ambient_birds), 1.0f);
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (col.transform.CompareTag("Player"))
		{
			playerInArea = true;
		} else if (!playerInArea)
		{
			ObjectGlobalInfo ogi = col.transform.GetComponent<ObjectGlobalInfo>();
			if (ogi != null && ogi.globalType == globalType && myParticle != null)
			{
				myParticle.Play();
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.transform.CompareTag("Player"))
		{
			playerInArea = false;
		}
	}
}
