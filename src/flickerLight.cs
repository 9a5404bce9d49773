/*
 * Makes a light drift between five preset intensities near its starting value. Sometimes it breaks
 * into a burst of fast up-and-down flickers before moving on.
 */
using UnityEngine;

public class flickerLight : MonoBehaviour
{
	public float[] randomValues = new float[5];
	public int index;
	private Light myLight;
	private int flickerCount = 1;
	private bool flickerUp;
	private float speed = 0.15f;
	private float targetIntensity = 1.5f;

	void Start()
	{
		myLight = GetComponent<Light>();
		for (int i = randomValues.Length, scanAn = 0; scanAn < i; scanAn++) {
			// Random.Range with ints returns -15 to 14, so each preset lies between 0.14 below and
			// 0.15 above the start intensity.
			randomValues[scanAn] = myLight.intensity - (Random.Range(-15, 15)/100f);
		}
		targetIntensity = randomValues[ index ];
	}

	void Update()
	{
		myLight.intensity = Mathf.MoveTowards( myLight.intensity, targetIntensity, Time.deltaTime * speed );
		// Exact equality holds because MoveTowards lands exactly on the target once it is within
		// one step.
		if( myLight.intensity == targetIntensity ) {
			flickerCount--;
			if( flickerCount < 1 ) {
				index++;
				if( index > randomValues.Length - 1 ) {
					index = 0;
				}
				speed = .15f;
				targetIntensity = randomValues[index];

				if( Random.Range(0,2) == 1 ) {
					flickerCount = Random.Range( 6, 10 );
				} else {
					flickerCount = 0;
				}
			} else {
				flickerLightUpOrDown(); 
			}
		}
	}

	private void flickerLightUpOrDown() {
		if( flickerUp ) {
			speed = 1.2f;
			targetIntensity = myLight.intensity - (Random.Range(15, 25)/100f);
		} else {
			speed = 1.2f;
			targetIntensity = myLight.intensity + (Random.Range(15, 25)/100f);
		}
		flickerUp = !flickerUp;
	}
}
