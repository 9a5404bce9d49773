/*
 * Drives a collectable that pulses in brightness and size while idle, then, once its rigidbody
 * slows below 2 units per second or 4 seconds pass, ignores chosen colliders and spins in place.
 * Touching a Player-tagged object on layer 12 reports one unit of the matching collection
 * challenge and destroys it. startFlyingTo instead moves it to a HUD target at the same on-screen
 * size, and Update eases it there before it bumps the target and destroys itself. The material
 * instance made in Awake is released in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelProgressCollectable : MonoBehaviour
{
	private const float intensityMax = 1.0f;
	private const float intensityMin = 0.2f;
	private Transform myTransform;
	private Rigidbody myRigidbody;
	
	private Transform model;
	[System.NonSerialized]
	public Collider[] ignoreCollisionObjects;
	private bool ignoreCollisionsSset;

	private Gval.GLOBALTYPE myType;

	public bool objectSpins = true;
	private Material myMaterial;

	private Transform target;
	private Vector3 targetScale;
	private Vector3 targetLocalPos;
	private Vector3 localPos;
	private bool collected;

	float disableDefinedCollisionTime = 4;

	//lightpulsating
	float currentVertexLitIntensity = 0.5f;
	float intensityDir = 1;

	void Awake()
	{
		myTransform = transform;
		myRigidbody = GetComponent<Rigidbody>();
		if (myTransform.childCount > 0)
		{
			// Animation targets the first child when present, otherwise the object itself.
			model = myTransform.GetChild(0);
		}
		else
		{
			model = myTransform;
		}
		collected = false;
		ObjectGlobalInfo obj = GetComponent<ObjectGlobalInfo>();
		if (obj != null)
		{
			myType = obj.globalType;
		}
		else
		{

		}

		// Renderer.material returns a per-object copy, which is why OnDestroy destroys it.
		myMaterial = model.GetComponent<Renderer>().material;
	}
	void Start()
	{

	}

	void OnDestroy()
	{
		if (myMaterial != null)
		{
			Destroy(myMaterial);
		}
	}

	void Update()
	{
		if (collected)
		{
			localPos = Vector3.Lerp(localPos, targetLocalPos, Time.deltaTime * 6);
			myTransform.localPosition = localPos;

			myTransform.localScale = Vector3.Lerp(myTransform.localScale, targetScale, Time.deltaTime * 6);

			// Lerping by 6 * deltaTime never lands exactly, so arrival is accepted within 0.01
			// units.
			if (Vector3.Distance(localPos, targetLocalPos) < 0.01f)
			{
				GloFu.scaleHeartBump(target);
				Destroy(gameObject);
			}
		}
		else if (objectSpins)
		{
			animateIntensity(); //flicky animation
			myTransform.localScale = Vector3.Lerp(myTransform.localScale, Vector3.one, Time.deltaTime * 10);

			if (ignoreCollisionsSset)
			{
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.identity, Time.deltaTime * 30);
				model.localRotation *= Quaternion.Euler(0, Time.deltaTime * 50, 0);
			}
			else
			{
				disableDefinedCollisionTime -= Time.deltaTime;
				if (myRigidbody != null)
				{
					// Settling happens after 4 seconds or once speed drops below 2, whichever
					// comes first; without a rigidbody it never settles.
					if (disableDefinedCollisionTime < 0 || myRigidbody.velocity.magnitude < 2)
					{
						SetIgnoreCollisionObjects();
						ignoreCollisionsSset = true;
					}
				}
			}
		}
	}
	private void SetIgnoreCollisionObjects()
	{
		if (ignoreCollisionObjects == null)
		{
			return;
		}
		if (ignoreCollisionObjects.Length == 0)
		{
			return;
		}


		for (int i = ignoreCollisionObjects.Length, j = 0; j < i; j++)
		{
			Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), ignoreCollisionObjects[j]);
		}
		// Cleared so the ignore pairs are set only once.
		ignoreCollisionObjects = null;
	}

	void OnCollisionEnter(Collision col)
	{
		// Only layer 12 objects are considered; of those, only ones tagged Player collect the
		// item.
		if (col.gameObject.layer != 12)
		{
			return;

		}



		//collect-sphere Global Item 
		if (col.gameObject.CompareTag("Player"))
		{
			Collider coll = GetComponent<Collider>();
			if (coll != null)
			{
				// Disabling the collider first keeps further contacts from counting again before
				// Destroy takes effect.
				coll.enabled = false;
			}

			Gval.CHALLENGETYPE challengeType = Gval.CHALLENGETYPE.NONE;
			if (myType == Gval.GLOBALTYPE.Hamburger)
			{
				challengeType = Gval.CHALLENGETYPE.CollectHamburgers;
			}
			else if (myType == Gval.GLOBALTYPE.OgreValuable)
			{
				challengeType = Gval.CHALLENGETYPE.CollectOgreValuables;
			}
			else if (myType == Gval.GLOBALTYPE.GoldTooth)
			{
				challengeType = Gval.CHALLENGETYPE.CollectGoldTooths;
			}
			else if (myType == Gval.GLOBALTYPE.SnowmanBall)
			{
				challengeType = Gval.CHALLENGETYPE.CollectSnowmanBalls;
			}
			// Types outside the four mapped ones report CHALLENGETYPE.NONE.
			ScoreCounter.instance.updateChallenge(challengeType, Gval.playerController.myGlobInfo.globalType, 1, false, myType, Gval.GLOBALTYPE.None);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Moves the item under the HUD target's parent at the same screen point, one unit deeper than
	/// the target, and rescales it so its apparent size does not jump.
	/// </summary>
	public void startFlyingTo(Transform target)
	{
		collected = true;
		this.target = target;
		myTransform.SetParent(target.parent);

		Camera cam = Gval.mainCamScript.myCamera;
		Vector3 collectionViewportPos = cam.WorldToViewportPoint(myTransform.position);
		Vector3 hudViewportPos = cam.WorldToViewportPoint(target.position);
		Vector3 hudFloatingPos = new Vector3(collectionViewportPos.x, collectionViewportPos.y, hudViewportPos.z + 1);

		myTransform.position = cam.ViewportToWorldPoint(hudFloatingPos);

		Vector2 collectionViewportSize = GloFu.cameraViewportSize(cam.fieldOfView, cam.aspect, collectionViewportPos.z);
		Vector2 hudViewportSize = GloFu.cameraViewportSize(cam.fieldOfView, cam.aspect, hudFloatingPos.z);
		// Ratio of view heights at the two depths; a height of 20 at the pickup and 4 near the HUD
		// gives 0.2, shrinking scale 1 to 0.2.
		float ratio = hudViewportSize.y / collectionViewportSize.y;


		targetScale = myTransform.localScale * ratio;
		myTransform.localScale = myTransform.localScale * ratio;

		targetLocalPos = target.localPosition;
		localPos = myTransform.localPosition;
	}

	void animateIntensity()
	{

		// Triangle wave at 0.4 per second between 0.2 and 1.0, so each rise or fall of 0.8 takes 2
		// seconds.
		currentVertexLitIntensity += Time.deltaTime * intensityDir * 0.4f;

		if (currentVertexLitIntensity >= intensityMax)
		{
			currentVertexLitIntensity = intensityMax;
			intensityDir = -1;

		}
		else if (currentVertexLitIntensity <= intensityMin)
		{
			currentVertexLitIntensity = intensityMin;
			intensityDir = 1;
		}

		myMaterial.SetFloat("_VertexLitIntensity", currentVertexLitIntensity); //material pulsating

		// Model scale follows intensity, from 1.0 at the minimum to 1.8 at the maximum.
		Vector3 modelScale = Vector3.one * (1 + currentVertexLitIntensity - intensityMin); //material pulsating 

		model.localScale = modelScale; // capsule-body scales together with its light intensity
	}
}
