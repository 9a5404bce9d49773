/*
 * One effect a totem (EffectCaster) applies to enemies in range, authored in the caster's
 * inspector. EffectHandler keeps runtime copies: the copy constructor takes the authored values
 * and starts timeLeft at duration. value is the multiplier for the *Multiplier types; the spawn
 * types (RandomSpawn, SlimeBarrel) spawn modelPrefabs, also when no target is in range if
 * canActivateWithoutTarget is set.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Effect
{
    public enum EffectType
    {
        None,
        AttackSpeedMultiplier,
        MovementSpeedMultiplier,
        ScaleMultiplier,
        Defence_object,
        RandomSpawn,
        SlimeBarrel
    }

    public EffectType type;
    public float value = 1f;
    public float duration;
    public bool canActivateWithoutTarget;
    public List<Transform> modelPrefabs = new List<Transform>();

    [System.NonSerialized]
    public float timeLeft;
    [System.NonSerialized]
    public EffectCaster source;
    [System.NonSerialized]
    public EffectHandler handler;

    public Effect(Effect original)
    {
        type = original.type;
        value = original.value;
        duration = original.duration;
        canActivateWithoutTarget = original.canActivateWithoutTarget;
        modelPrefabs = original.modelPrefabs;
        timeLeft = duration;
    }
}
