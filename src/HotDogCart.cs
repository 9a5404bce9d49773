/*
 * Spawns one model, chosen at random from models, at the cart's position and parents it to the
 * cart.
 */
using UnityEngine;

public class HotDogCart : MonoBehaviour {

	public Transform[] models;

	private void Awake () {
		Transform model = Instantiate(models[Random.Range(0, models.Length)], transform.position, Quaternion.identity);
		if (model != null) {
			model.SetParent(transform);
		}
	}

}
