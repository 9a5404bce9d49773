/*
 * Holds a helper character's skill records and reacts to helper events. Start reads only the first
 * entry of riderSkills, and for the projectile-bouncing skill it sets the player's general boost
 * and keeps that record as the active skill. Each projectile hit then raises the saved count and
 * updates the boost display, and the helper is destroyed once the boost's effect allowance is used
 * up.
 */
using UnityEngine;

public class HelperCharacter : MonoBehaviour {

	public enum HELPERSKILL {NONE, BOUNCEPROJECTILESBACK, SHOOTPROJECTILES, FARTFANFARE};
	public enum HELPCHAREVENT {NONE, PROJECTILEHIT};

	/// <summary>
	/// Serializable, so the entries of riderSkills can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class HelperCharStats {
		public HELPERSKILL skill;
		public int saveCount;
		public float helperEndTime;
		public Transform weapon;
		public HelperCharStats(HELPERSKILL skill, int saveCount, float helperEndTime, Transform weapon) {
			this.skill = skill;
			this.saveCount = saveCount;
			this.helperEndTime = helperEndTime;
			this.weapon = weapon;
		}
	}

	public HELPERSKILL mySkill;
	public HelperCharStats[] riderSkills;
	private Animator anim;
	/// <summary>
	/// Set only in Start, and only for BOUNCEPROJECTILESBACK, so receiveHelperEvent relies on that
	/// case having run first.
	/// </summary>
	private HelperCharStats currentActiveSkill;

	// Use this for initialization
	private void Start () {
		anim = GetComponent<Animator>();
		HELPERSKILL skill = riderSkills[0].skill;
		switch (skill) {
			case HELPERSKILL.BOUNCEPROJECTILESBACK:
			{
				Gval.playerController.activeGeneralBoost = Gval.GLOBALTYPE.Boost_general_squirrelBat;
				currentActiveSkill = riderSkills[0];
				break;
			}
		}
	}

	public void receiveHelperEvent(HELPCHAREVENT hEvent, Transform obj) {
		switch (hEvent) {
			case HELPCHAREVENT.PROJECTILEHIT:
			{
				currentActiveSkill.saveCount++;
				// Shows the saved count against the boost's effect allowance as one minus their
				// ratio.
				GlobalController.currentGeneralBoost.cameraValueInc = 1f - (currentActiveSkill.saveCount / GlobalController.currentGeneralBoost.curr.effect);
				anim.SetTrigger("attack");
				// The allowance is truncated to an int, so an effect of 4.0 destroys the helper on
				// its fourth hit.
				if (currentActiveSkill.saveCount >= (int)GlobalController.currentGeneralBoost.curr.effect)
					Destroy(this.gameObject);
				break;
			}
		}
	}
}
