/*
 * Knocks out objects of one configured type that enter its trigger, optionally with a cooldown
 * between hits. Awake and Update decide readiness, and OnTriggerEnter spends it. Update also
 * flickers the laser beam for 0.2 seconds after a hit on the scientist type.
 */
using UnityEngine;

public class laserDestroyer : MonoBehaviour
{
	public CharacterInfoAsset objectToDestroy;
	public LineRenderer laserBeam;
	public Transform destroyerHitter;
	public float destroyerReadyTime = -1f;

	private ParticleSystem particleSystemComp;
	private bool laserBeamIsEnabled;
	private float laserBeamTime = 0.2f;
	private bool triggerEnemyDestroyer;
	private float timeToTriggerDestroyer = -1f;

	void Awake()
	{
		particleSystemComp = transform.GetChild( 0 ).GetComponent<ParticleSystem>();
		// A negative ready time means no cooldown. Exactly zero leaves the destroyer never ready,
		// since neither this line nor Update sets the flag.
		if( destroyerReadyTime < 0f ) {
			triggerEnemyDestroyer = true;
		}
	}

	void Update()
	{
		if( destroyerReadyTime > 0f ) {
			// The counter starts at -1, so the first hit needs destroyerReadyTime plus one second;
			// with 2, it becomes ready after 3 seconds.
			timeToTriggerDestroyer += Time.deltaTime;
			if( timeToTriggerDestroyer < destroyerReadyTime ) {
				triggerEnemyDestroyer = false;
			} else {
				triggerEnemyDestroyer = true;
			}
		}

		if( laserBeamIsEnabled ) {
			laserBeamTime -= Time.deltaTime;
			// Toggling the beam's active state every frame makes it flash rather than show
			// steadily.
			if( laserBeam.gameObject.activeSelf ) {
				laserBeam.gameObject.SetActive( false );
			}
			else {
				laserBeam.gameObject.SetActive( true );
			}
			if( laserBeamTime < 0 ) {
				laserBeamIsEnabled = false;
				laserBeam.gameObject.SetActive( false );
			}
		}
	}

	void OnTriggerEnter( Collider collider )
	{
		ObjectGlobalInfo myGlobInfo = collider.transform.GetComponent<ObjectGlobalInfo>();
		if( ( myGlobInfo ) && ( triggerEnemyDestroyer ) && ( myGlobInfo.globalType == objectToDestroy.myType ) ) {
			if( myGlobInfo.globalType == Gval.GLOBALTYPE.Mad_Scientist ) {
				particleSystemComp.transform.position = collider.transform.position;
				particleSystemComp.Play();
				laserBeam.gameObject.SetActive( true );
				laserBeam.SetPosition( 0, laserBeam.transform.position );
				laserBeam.SetPosition( 1, collider.transform.position );
				laserBeamTime = 0.2f;
				laserBeamIsEnabled = true;
				ScoreCounter.instance.updateChallenge( Gval.CHALLENGETYPE.KnockOutMadScientist, Gval.GLOBALTYPE.None, 1, false );
			} else if( myGlobInfo.globalType == Gval.GLOBALTYPE.Samurai ) {
				destroyerHitter.GetComponent<TrainingDummy>().RotateAndHit( collider.transform );
			}
			
			myGlobInfo.knockout( false, 0, Vector3.zero, 0, Gval.DEATHEFFECTTYPE.NONE );
			if( destroyerReadyTime > 0 ) {
				timeToTriggerDestroyer = 0;
				triggerEnemyDestroyer = false;
			}
		}
	}
}
