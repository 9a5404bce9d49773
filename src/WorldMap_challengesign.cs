/*
 * Manages a world-map challenge sign. UpdateProgress writes "current/max" into the first child's
 * localized text. UpdateGraphics sets the second child's sprite and adds a stripped-down copy of a
 * model above and behind the sign. destroyObject starts an exit animation: the third child, if
 * any, is detached and spun, while the sign spins ever faster until it destroys itself after 1.2
 * seconds.
 */
using UnityEngine;

public class WorldMap_challengesign : MonoBehaviour
{
    Transform myTransform;
    Transform progressIndicationObject;
    Vector3 modelPosition;
    float destroyTime = 1.2f;
    bool destroyObj = false;

    float sendProgressModelFlying = 2f;
    float modelRotation = 250f;
    float signRotation = 5f;


    void Awake()
    {
        myTransform = transform;
        // The model spot is 2.65 units along the sign's up and 2.2 units behind it. It is fixed at
        // Awake, so moving the sign later does not change where new models appear.
        modelPosition = transform.position + transform.up * 2.65f + -transform.forward * 2.2f;
    }
    
    void Start()
    { }

	void Update()
	{
        if (destroyObj)
		{
            if (progressIndicationObject != null)
			{
                // Spin speeds grow by a fixed step each frame rather than over time, so the exit
                // spins faster at higher frame rates.
                modelRotation += 20f;
                progressIndicationObject.rotation *= Quaternion.Euler(Time.deltaTime, Time.deltaTime * modelRotation, 0f);
                sendProgressModelFlying -= Time.deltaTime;
				if(sendProgressModelFlying < 0f)
				{
					sendProgressModelFlying += 120f;
					progressIndicationObject.Translate(Vector3.up * Time.deltaTime * sendProgressModelFlying);
				}
			}
			signRotation += 0.33f;
			myTransform.Rotate(Vector3.up * -signRotation* Time.deltaTime * 100f);
			destroyTime -= Time.deltaTime;
			
			if(destroyTime < 0)
			{
                if (progressIndicationObject != null)
                    Destroy(progressIndicationObject.gameObject);
                    Destroy(gameObject);
			}
		}
	}

    public void UpdateProgress(float currentProgress, float maxProgress)
    {
        transform.GetChild(0).GetComponent<LocalizationUIElement>().text = currentProgress.ToString()+"/"+ maxProgress.ToString();
    }

    public void UpdateGraphics(Sprite sprite, Transform model, float scaleMultilyer)
    {
        if (sprite != null)
            transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = sprite;
        if (model != null)
        {
            // The model is spawned with a yaw of 180 degrees and scaled by scaleMultilyer, then
            // its pitch and roll are cleared so it stands upright.
            Transform instantiatedModel = Instantiate(model, modelPosition, Quaternion.Euler(0, 180f, 0));
            instantiatedModel.localScale = instantiatedModel.localScale * scaleMultilyer;
            instantiatedModel.localEulerAngles = new Vector3(0, instantiatedModel.localEulerAngles.y, 0);
            // Models on layer 11 are lifted an extra half unit.
            if (instantiatedModel.gameObject.layer == 11)
            {
                instantiatedModel.position = instantiatedModel.position + Vector3.up * 0.5f;
            }

            //Simplify model before handing it to you
            GloFu.StripDownPrefab(instantiatedModel);
            instantiatedModel.SetParent(transform);
        }
    }

    public void destroyObject()
    {
        destroyObj = true;
        if (transform.childCount > 2)
        {
            // Only a third child counts as the progress model; detaching it keeps the sign's spin
            // from carrying it along.
            progressIndicationObject = transform.GetChild(2);
            
        }
        if (progressIndicationObject != null)
        {
            progressIndicationObject.SetParent(null);
        }
    }

    void OnDisable()
    {
        // If the sign is disabled during its exit, the sign and the detached model are destroyed
        // at once, since Update would no longer reach the timer.
        if (destroyObj)
        {
            if (progressIndicationObject != null)
                Destroy(progressIndicationObject.gameObject);
            Destroy(gameObject);
        }
    }
}
