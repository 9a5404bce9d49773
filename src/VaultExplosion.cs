/*
 * Plays a vault explosion at the hunters base and pays a koin and diamond reward in portions as
 * follow-up bursts spawn. Start reads the reward caps, has the table map pan to the vault and
 * starts the coroutine. The coroutine waits while the active camera is still moving, then runs the
 * effects and destroys the object. OnDestroy pays out whatever reward is left, so the whole reward
 * is paid even if the sequence is cut short.
 */
using UnityEngine;
using System.Collections;

public class VaultExplosion : MonoBehaviour {
	float effectTime;
	Vector3 prevCameraPos;

	public Transform explosionEffect;
	public Transform koinEffect;
	public Transform diamondEffect;
	public int effectCount;

	[Header("Divides effectDuration with this")]
	public float effectSpawnRate;
	int rewardKoinsCount;
	int rewardDiamondsCount;

	int maxKReward;
	int maxDReward;

	void Start () {
		maxKReward = ResLoad.instance.generalConfigsAsset.vaultDestroyKoinReward;
		maxDReward = ResLoad.instance.generalConfigsAsset.vaultDestroyDiamondReward;
		rewardKoinsCount = maxKReward;
		rewardDiamondsCount = maxDReward;

		effectTime = explosionEffect.GetComponent<ParticleSystem>().duration;
		prevCameraPos = GlobalController.activeCamera.transform.position;

		ProgressPanelsV2.instance.tableMap.lookAtMap(ProgressPanelsV2.instance.tableMap.huntersVaultPosition.position + new Vector3(0, 0, 5));

		StartCoroutine(explosion(0));
	}

	/// <summary>
	/// Disabling ends the sequence as well, and the destroy that follows runs OnDestroy's payout.
	/// </summary>
	void OnDisable()
	{
		endVaultExplosion(string.Empty);
	}

	void OnDestroy()
	{
		//Pay not destroyReward so that kicking yourself awards the player for bad behaviour
		if(rewardKoinsCount > 0)
		{
			ScoreCounter.instance.payWithKoins(-rewardKoinsCount);
		}
		if(rewardDiamondsCount > 0)
		{
			ScoreCounter.instance.payWithDiamonds(-rewardDiamondsCount);
		}
        //Save data
        Settings.saveSettingsUserAsync();
	}

	IEnumerator explosion(float time)
	{
		bool exploded = false;
		yield return new WaitForSeconds(0.2f);
		while (effectTime > 0)
		{
			// Frames where the camera moved only record its new position, so nothing happens until
			// the pan started by lookAtMap comes to rest.
			if(prevCameraPos == GlobalController.activeCamera.transform.position)
			{
				if(!exploded)
				{
					Transform effect = Instantiate (explosionEffect, ProgressPanelsV2.instance.tableMap.huntersBase.position, Quaternion.Euler(new Vector3 (-90f, 0f, 0f)));
					Destroy (effect.gameObject, explosionEffect.GetComponent<ParticleSystem>().duration);
					exploded = true;

					GloFu.playAudioInSpot(ProgressPanelsV2.instance.tableMap.huntersBase.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.comic_vault_explosion),1.0f);
				}
				effectTime -= Time.deltaTime;
				// When the timer reaches zero, one burst is spawned and effectTime is reset to its
				// duration divided by effectSpawnRate. If the chosen kind has nothing left (a 1
				// roll with no diamonds), effectTime stays at or below zero and the loop ends.
				if(effectTime<=0)
				{
					int rand = UnityEngine.Random.Range(0, 2);
					if(rand == 0 && rewardKoinsCount > 0) //Koins
					{
						Transform effect = Instantiate (koinEffect, ProgressPanelsV2.instance.tableMap.huntersBase.position, Quaternion.Euler(new Vector3 (-90f, 0f, 0f)));
						effectTime = koinEffect.GetComponent<ParticleSystem>().duration;
						Destroy (effect.gameObject, effectTime);
						effectTime = effectTime / effectSpawnRate;

						//Calculate and substract the awarded amounts
						if(rewardKoinsCount > maxKReward/effectCount)
						{
							int koinsGiven = Mathf.Max(1, maxKReward/effectCount);
							//Just give some coins away
							ScoreCounter.instance.payWithKoins(-koinsGiven);
							rewardKoinsCount-=koinsGiven;
						}
						else
						{
							ScoreCounter.instance.payWithKoins(-rewardKoinsCount);
							rewardKoinsCount = 0;
						}
						yield return null;
						
					}
					else if(rewardDiamondsCount > 0)//Dimonds
					{
						Transform effect = Instantiate (diamondEffect, ProgressPanelsV2.instance.tableMap.huntersBase.position, Quaternion.Euler(new Vector3 (-90f, 0f, 0f)));
						effectTime = diamondEffect.GetComponent<ParticleSystem>().duration;
						Destroy (effect.gameObject, effectTime);
						effectTime = effectTime / effectSpawnRate;

						// Diamonds are paid one frame after their effect spawns, while koins are
						// paid before the yield.
						yield return null;

						//Calculate and substract the awarded amounts
						if(rewardDiamondsCount > maxDReward/effectCount)
						{
							int diamondsGiven = Mathf.Max(1, maxDReward/effectCount);
							//Just give some diamonds away
							ScoreCounter.instance.payWithDiamonds(-diamondsGiven);
							rewardDiamondsCount -= diamondsGiven;
						}
						else
						{
							ScoreCounter.instance.payWithDiamonds(-rewardDiamondsCount);
							rewardDiamondsCount = 0;
						}
					}
				}
			}
			else
			{
				prevCameraPos = GlobalController.activeCamera.transform.position;
			}
			yield return null;
		}

		endVaultExplosion(string.Empty);
		yield return null;
	}

	public void endVaultExplosion(string arg)
	{
		Destroy(this.gameObject);
	}
}
