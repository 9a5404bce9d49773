/*
 * Shows a countdown on the wall's first child text mesh. Each object tagged ThrowRock that hits
 * the wall is destroyed, lowers the count by one and reports a DestroyLogWall step to the score
 * counter. At start, the count is reset from the level's active DestroyLogWall goal as that goal's
 * maximum minus its current score.
 */
using UnityEngine;

public class BreakableLevelObject : MonoBehaviour {

    TextMesh textMeshComp;
    public float objectIntegrity = 30;
    private void Awake() {
        textMeshComp = transform.GetChild(0).GetComponent<TextMesh>();
    }
    // Use this for initialization
    void Start() {

        ThemeInfo.Challenge[] allChallenges = ResLoad.instance.levelAchievements.achievements;
        System.Collections.Generic.List<int> levelGoalInidexes = ScoreCounter.instance.levelGoalIndexes;

        for (int i = 0, ic = levelGoalInidexes.Count; i < ic; i++) {
            int levelGoalIndex = levelGoalInidexes[i];
            if (allChallenges[levelGoalIndex].challengeType == Gval.CHALLENGETYPE.DestroyLogWall) {
                // For example, completionMax 30 and score 12 leave 18 hits. If several active
                // goals match, the last one in the list sets the count.
                objectIntegrity = allChallenges[levelGoalIndex].completionMax - allChallenges[levelGoalIndex].score;
            }
        }

        textMeshComp.text = objectIntegrity.ToString();
    }

    // Update is called once per frame
    void Update() {

    }

    void OnCollisionEnter(Collision collision) {
        if (collision.transform.CompareTag("ThrowRock")) {
            Destroy(collision.gameObject);
            objectIntegrity--;
            textMeshComp.text = objectIntegrity.ToString();
            ScoreCounter.instance.updateChallenge(Gval.CHALLENGETYPE.DestroyLogWall, Gval.GLOBALTYPE.None, 1, false);


        }
    }


}
