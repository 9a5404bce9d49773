/*
 * Off-screen pointer to the boss (LevelController.extraTransforms[2] in boss levels) or to another
 * target such as a defence totem (myTarget). While the target is out of view the arrow child is
 * placed near the player and turned toward the target; it hides when the target is visible
 * (Visibility reports the boss renderer through bossVisible, other targets are checked against
 * the game camera). The finger child is the hint shown during the boss intro, toggled by
 * changeFingerIndicationState when the fight starts.
 */
using UnityEngine;

public class bossIndicator : MonoBehaviour
{
    public Transform myTarget;
    public bool bossVisible;
    public Transform arrow;
    public Transform finger;
    public float distanceFromPlayer = 3f;

    void LateUpdate()
    {
        Transform target = myTarget;
        if (target == null && Gval.levelController != null)
        {
            target = Gval.levelController.theBoss;
        }
        bool show = target != null && Gval.player != null && !targetVisible(target);
        if (arrow != null && arrow.gameObject.activeSelf != show)
        {
            arrow.gameObject.SetActive(show);
        }
        if (!show)
        {
            return;
        }
        Vector3 dir = target.position - Gval.player.position;
        dir.y = 0f;
        if (dir.sqrMagnitude < 0.01f)
        {
            return;
        }
        dir.Normalize();
        transform.position = Gval.player.position + dir * distanceFromPlayer;
        transform.rotation = Quaternion.LookRotation(dir);
    }

    bool targetVisible(Transform target)
    {
        if (myTarget == null)
        {
            return bossVisible;
        }
        if (Gval.mainCamScript == null || Gval.mainCamScript.myCamera == null)
        {
            return false;
        }
        Vector3 vp = Gval.mainCamScript.myCamera.WorldToViewportPoint(target.position);
        return vp.z > 0f && vp.x > 0f && vp.x < 1f && vp.y > 0f && vp.y < 1f;
    }

    public void changeFingerIndicationState()
    {
        if (finger != null)
        {
            finger.gameObject.SetActive(!finger.gameObject.activeSelf);
        }
    }
}
