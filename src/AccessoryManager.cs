/*
 * Accessory (hat) asset of ResLoad: the designer list of accessories and the running totals of the
 * active accessory effects, one per Gval.ACCESSORYEFFECTTYPE.
 */
using UnityEngine;
using System;

public class AccessoryManager : ScriptableObject
{
    // attachment point: the character prefabs carry a child tagged "Accessory_" + slot
    public enum AccessorySlot
    {
        NONE = 0,
        HEAD,
    }

    [Serializable]
    public struct AccessoryInfo
    {
        public AccessorySlot slot;
        public GeneralConfigsAsset.ShopItemValues shopItems;
        public GeneralConfigsAsset.RestrictionValues restrictionValues;
        public Transform model;
        public bool passive;                            // applies whenever unlocked, not only while worn
        public Gval.ACCESSORYEFFECTTYPE accessoryEffectType;
        public float value;
        public string valueMarking;                     // "%": value is a percentage, otherwise a flat amount

        public bool isPercentage { get { return valueMarking == "%"; } }

        public float getFlatValue()
        {
            return isPercentage ? 0f : value;
        }

        // signed fraction added to the multiplier, e.g. -10 % gives -0.1
        public float getPercentageValue()
        {
            return isPercentage ? value / 100f : 0f;
        }
    }

    [Serializable]
    public struct AccessoryValueInfo
    {
        public Loc.ID descriptionId;                    // loc_none: not shown
        [NonSerialized] public float flatValue;
        [NonSerialized] public float percentageValue;

        public void modifyValue(ref float value)
        {
            value = value * percentageValue + flatValue;
        }
    }

    public AccessoryInfo[] listAccessorys;
    public AccessoryValueInfo[] infos = new AccessoryValueInfo[(int)Gval.ACCESSORYEFFECTTYPE.COUNT];

    public void resetAccessoryEffectValues()
    {
        for (int i = 0; i < infos.Length; i++)
        {
            infos[i].flatValue = 0f;
            infos[i].percentageValue = 1f;
        }
    }
}
