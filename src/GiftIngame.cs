/*
 * A gift pickup that falls under physics until it touches a Terrain-layer trigger. It then freezes
 * and pulses its first child's scale. When the player touches it, a gift whose type carries the
 * GeneralBoost flag grants and immediately triggers the matching boost. The gift is destroyed on
 * any player touch. myGiftType is not set here, so it must be assigned elsewhere before pickup.
 */
using UnityEngine;

public class GiftIngame : MonoBehaviour {
		
	[System.NonSerialized]
	public Transform myTransform;

	[System.NonSerialized]
	public Rigidbody myRigidbody;

	[System.NonSerialized]
	public Transform myModel;

	[System.NonSerialized]
	public Gval.GLOBALTYPE myGiftType;
	
	bool bumpScale;
	
	// --------------------------------------------------------
	void Start()
	{
		myTransform = transform;
		myRigidbody = GetComponent<Rigidbody>();
		// Requires at least one child transform; GetChild(0) throws otherwise.
		myModel = myTransform.GetChild(0);
	}
	
	// --------------------------------------------------------
	void Update()
	{
		if( bumpScale )
		{
			// PingPong moves 0→50→0 over two seconds, so after dividing by 100 the scale swings
			// between 1 and 1.5.
			float bump = 1f + Mathf.PingPong(Time.time*50, 50)/100;
			Vector3 newChildScale = new Vector3( bump, bump, bump );
			myModel.localScale = newChildScale;
		}
	}


	// --------------------------------------------------------
	void OnTriggerEnter( Collider col )
	{
		if( col.gameObject.layer == LayerMask.NameToLayer("Terrain") )
		{
			// Making the body kinematic stops gravity and collisions from moving the gift further.
			myRigidbody.isKinematic = true;
			bumpScale = true;
		}
		else if( col.gameObject.layer == 12 &&  col.gameObject.CompareTag( "Player" ) )
		{
			if( ResLoad.instance.globalTypeInfoAsset.checkFlag(myGiftType, Gval.GLOBALTYPE_FLAG.GeneralBoost) )
				givePlayerFreeBoost( true );

			// Runs on every player touch, whether or not a boost was granted.
			Destroy( gameObject );
		}
	}


	// --------------------------------------------------------
	void givePlayerFreeBoost( bool triggerImmediatedly )
	{
		BoostInfoAsset.Boost[] boosts = ResLoad.instance.generalBoostInfo.boosts;
		
		// Applies only the first boost whose global type matches the gift. If none matches,
		// nothing is granted.
		for( int i = 0, len = boosts.Length; i < len; i++ )
		{
			if( boosts[i].myGlobalType != myGiftType )
				continue;
			
			// Marks this as a single free boost drop, makes it the active general boost and resets
			// its startup values before setting it to READY.
			Gval.mainContScript.currentGeneralBoostFreebie = 1;
			Gval.mainContScript.receivedFreeBoostDrop = true;
			Gval.mainContScript.gamePlayGeneralBoostCount = 1;
			GlobalController.currentGeneralBoost = boosts[i];
			GlobalController.instance.SetBoostStartUpValues( Gval.BOOSTTYPE.GENERALBOOST, true );
			GlobalController.currentGeneralBoost.timedBoostState = BoostInfoAsset.TIMED_BOOST_STATE.READY;

			// With true, the boost activates at once; with false, only the power-up indicators are
			// updated.
			if( triggerImmediatedly )
				Gval.mainContScript.activatePowerUp( Gval.BOOSTTYPE.GENERALBOOST );
			else Gval.mainCamScript.setPowerUpIndicators( ref GlobalController.currentGeneralBoost );
			
			Transform fSpriteEffectPrefab = ResLoad.instance.effAssets.gameFloatingSprite;
			if( fSpriteEffectPrefab != null )
			{
				// Spawns the floating sprite at the player's x and z, 1 unit up, showing this
				// boost's icon.
				Transform go = Instantiate( fSpriteEffectPrefab, new Vector3( Gval.player.position.x, 1f, Gval.player.position.z ), Quaternion.identity );
				go.GetComponent <SpriteRenderer>().sprite = boosts[i].getBoostIcon();
			}
			
			break;
		}
	}

}
