/*
 * Turns a clicked world-map object into one of three actions chosen by myType: throwing out koins
 * and ragdolling the object, spawning a timed effect prefab at targetPos, or sending a fox guide
 * event with locId. clickMe gates every click by the cooldown. With a cooldown of positive
 * infinity it runs the action once and then destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static DatabaseEscape;
using UnityEngine.UI;


public class LevelSelectClickable : MonoBehaviour
{
    public ClickableType myType = ClickableType.Koin;
    public Loc.ID locId;
    public Transform prefab;

    [Header("gameobject for visual placement where some effects start from. Think smoke from cabin.")]
    public Transform targetPos;
    /// <summary>
    /// Holds only the most recent effect spawned by behaviour_genericEffect; each click overwrites
    /// it.
    /// </summary>
    Transform instance; // reuse instances


    [Header("general count, number of koins for koin, etc..")]
    public float value = 1;
    [Header("general duration, how long some effects last, zero or negative to last forever")]
    public float duration = 5;
    [Header("script will destroy itself on click if PositiveInfinity")]
    public float cooldown = float.PositiveInfinity;
    /// <summary>
    /// -100 is the never-clicked marker that clickMe compares against.
    /// </summary>
    float timeLastClick = -100;

    // Use this for initialization
    void Start()
    {

    }
    public enum ClickableType
    {
        Koin = 0,
        GenericEffect = 1,
        FoxGuideEvent = 2
    }
    public void clickMe()
    {
        // Example with a cooldown of 5: a click at 10 s followed by one at 12 s gives 2 < 5 and is
        // ignored, while one at 15 s or later goes through. With an infinite cooldown every gap is
        // below it, so only the first click, made while the time is still -100, passes.
        float timeSinceLastClick = Time.time - timeLastClick;
        if (timeSinceLastClick < cooldown) // cooldown fourthcoming, ignore click
        {
            // do not simply dissappear, if cooldown is infinity, but no click occured ever
            if ((!float.IsPositiveInfinity(cooldown)) || timeLastClick != -100) return;
        }
        // The click time is stored before the action runs, so the cooldown counts from this click.
        timeLastClick = Time.time;

        switch (myType)
        {
            case ClickableType.Koin:
                behaviour_koin();
                break;
            case ClickableType.GenericEffect:
                behaviour_genericEffect();
                break;
            case ClickableType.FoxGuideEvent:
                foxGuide.instance.foxGuideEventReceivedTarget(locId, string.Empty, this.transform);
                break;
        }
        // by definition, nothing occurs on cooldown infinity anymore,
        // so why not destroy self
        if (float.IsPositiveInfinity(cooldown)) Destroy(gameObject);
    }
    /// <summary>
    /// The koin count equals the incremented combo, so successive clicks within a combo throw 1, 2,
    /// 3 … koins.
    /// </summary>
    private void behaviour_koin()
    {
        ScoreCounter.instance.currentCombo++;

        int creationCount = ScoreCounter.instance.currentCombo;

        List<Transform> createdKoins = new List<Transform>(creationCount);
        ScoreCounter.instance.timeLastKO = Time.time;

        GloFu.throwOutItems(creationCount, this.transform.position, ResLoad.instance.PrefabKoin,
                            createdKoins
            );
        // Reads back the list's actual count, so the loop matches what throwOutItems placed into
        // createdKoins.
        creationCount = createdKoins.Count;
        // some koin properties specific for this scene
        for (int index = 0; index < creationCount; index++)
        {
            Koin createdKoinScript = createdKoins[index].GetComponent<Koin>();
            createdKoinScript.koinUsed = Koin.Used.UseImmediate;
            ObjectGlobalInfo globalInfo = createdKoinScript.GetComponent<ObjectGlobalInfo>();
            if (globalInfo != null)
            {
                globalInfo.highlightChallengeType = Gval.CHALLENGETYPE.NONE; // no highlighting for high scores.
            }
        }

        // reuse prefabs that were used - remove them from spawn system
        WorldMapRouteController[] controllers = ProgressPanelsV2.instance.tableMap.themeRouteControllers;
        if (controllers != null)
        {
            int controllersCnt = controllers.Length;
            for (int index = 0; index < controllersCnt; index++)
            {
                // Stops at the first route controller that reports removing this object.
                if (controllers[index].removeSpawned(this.transform)) break;
            }
        }

        // ragdoll this walking spot
        const float ragdollForce = 40.0f;
        ObjectGlobalInfo sink = GetComponent<ObjectGlobalInfo>();
        // Requires an ObjectGlobalInfo with character info on this object. The random factor lies
        // between 20 and 40; for example, extra force 0.5 and a roll of 30 give 1 + 15 = 16.
        float force = 1.0f + (sink.myCharacterInfo.RagdollExtraForce * UnityEngine.Random.Range(ragdollForce - ragdollForce / 2.0f, ragdollForce));
        // Launches mostly upward, plus a random sideways part at half strength.
        Vector3 dir = Vector3.up * force + GloFu.returnRandomDir() * force / 2.0f;
        Transform ragdolledModel = ObjectToRagdoll.TurnObjectToRagdollNoDisable(this.transform, string.Empty, dir, true);
        if (ragdolledModel != null)
        {
            // swap prefab with its ragdolled version
            ragdolledModel.GetChild(0).GetComponent<SkinnedMeshRenderer>().enabled = true;
        }
        // add a koins and update vars
        ScoreCounter.instance.playerCoins++;
        // The coin total is saved as a string on every koin pickup, before the menu display
        // refreshes.
        Settings.setSettingUser(KeyValueUser.koins, DataUtils.intToString((int)ScoreCounter.instance.playerCoins));
        // not very effective update action, but we have a dedicated reference to that code
        ProgressPanelsV2.instance.updateCoinValue();
        GloFu.playAudioInSpot(this.transform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_effect_koinget), 1f);

    }
    private void behaviour_genericEffect()
    {
        instance = Instantiate(prefab, targetPos.position, targetPos.rotation);
        // A duration of zero or below leaves the effect in the scene.
        if (duration > 0)
        {
            Destroy(instance.gameObject, duration);
        }
    }

    public void fireWeapon()
    {
    }
}
