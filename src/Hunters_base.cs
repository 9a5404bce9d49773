/*
 * Shows and removes the parts of a base according to the score of the DestroyHunterBase challenge,
 * which counts the parts already hit. hitBase raises that score, blows up the next target in array
 * order and then refreshes which targets are visible. getNextTargetPosition picks its target by
 * the same rule. baseIsJustDestroyed, read on the component held by the table map, carries
 * completion from hitBase to checkIfBaseIsDestroyed.
 */
using UnityEngine;

public class Hunters_base : MonoBehaviour {
	[Tooltip("Top one gets taken out first")]
	public Transform[] targets;
	public GameObject groundQuad;
	[System.NonSerialized]
	public bool statusUpdated = false;
	[System.NonSerialized]
	public bool baseIsJustDestroyed = false;

	void Start () {
		baseCurrentModelState ();
	}

	void OnDisable() {
		// Clearing the flag lets the next enable rebuild the visible targets.
		statusUpdated = false;
	}

	void OnEnable() {
		if (GloFu.inMenu == true && ScoreCounter.instance) {
			baseCurrentModelState ();
			if (groundQuad != null) {
				Destroy (groundQuad);
			}
			checkIfBaseIsDestroyed ();
		}
	}


	public void checkIfBaseIsDestroyed(){
		// The flag is cleared here so the guide event fires once, and then this component disables
		// itself.
		if (ScoreCounter.instance.getAchievement (Gval.CHALLENGETYPE.DestroyHunterBase).completed && ProgressPanelsV2.instance.tableMap.huntersBase.GetComponent<Hunters_base> ().baseIsJustDestroyed==true) {
			ProgressPanelsV2.instance.tableMap.huntersBase.GetComponent<Hunters_base> ().baseIsJustDestroyed = false;
			foxGuide.instance.foxGuideEventReceivedTarget (Loc.ID.event_vault_explosion, string.Empty, null);
			this.enabled = false;
		}
	}

	public void baseCurrentModelState(){
		// The refresh runs once until OnDisable clears statusUpdated.
		if (statusUpdated == true) {
			return;
		}

		ThemeInfo.Challenge tChallenge = ScoreCounter.instance.getAchievement (Gval.CHALLENGETYPE.DestroyHunterBase);
		// With a score of 2 and four targets, targets 0 and 1 are hidden and targets 2 and 3 are
		// shown.
		int tCurrent = (int)tChallenge.score - 1;

		if (tChallenge.challengeType == Gval.CHALLENGETYPE.DestroyHunterBase) {
			int tCount = targets.Length;
			for (int test = 0; test < tCount; test++) {
				if (targets [test] == null) {
					continue;
				}
				if (test > tCurrent) {
					targets [test].gameObject.SetActive (true);
				} else {
					targets [test].gameObject.SetActive (false);
				}
			}
		}
		statusUpdated = true;
	}

	public void hitBase(){
		ThemeInfo.Challenge tChallenge = ScoreCounter.instance.getAchievement (Gval.CHALLENGETYPE.DestroyHunterBase);
		// The score is the index of the next target, clamped into the array, so with three targets
		// a score of 5 picks index 2.
		int tNextBase = (int)tChallenge.score;
		if (tNextBase < 0) {
			tNextBase = 0;
		}
		if (tNextBase > targets.Length - 1) {
			tNextBase = targets.Length - 1;
		}
		ScoreCounter.instance.updateAchievement (Gval.CHALLENGETYPE.DestroyHunterBase, 1f, false);
		// The challenge is read again so completed reflects the score after this hit.
		tChallenge = ScoreCounter.instance.getAchievement (Gval.CHALLENGETYPE.DestroyHunterBase);

		Vector3 tPos = targets [tNextBase].position;
		Transform tBigBoom = Instantiate (ResLoad.instance.effAssets.BigboomEffect, targets [tNextBase].position, Quaternion.Euler (-90, 0, 0));
		GloFu.playAudioInSpot(targets [tNextBase].position, ResLoad.instance.returnAudioFile (ResLoad.SOUNDEFFCLIPS.game_effect_exprockhit), 1f);
		Destroy (targets [tNextBase].gameObject);
		NotificationEventDispatcher.instance.AddEventToNotificationEventList (Loc.ID.event_clientside, transform, 6.ToString (), "-555");

		if (tChallenge.completed) {
			ProgressPanelsV2.instance.tableMap.huntersBase.GetComponent<Hunters_base> ().baseIsJustDestroyed = true;
		}
		baseCurrentModelState ();
	}



	public Vector3 getNextTargetPosition(){
		ThemeInfo.Challenge tChallenge = ScoreCounter.instance.getAchievement (Gval.CHALLENGETYPE.DestroyHunterBase);
		int tNextBase = (int)tChallenge.score;
		if (tNextBase < 0) {
			tNextBase = 0;
		}
		if (tNextBase > targets.Length - 1) {
			tNextBase = targets.Length - 1;
		}
		return targets [tNextBase].position;
	}
}
