/*
 * Per Gval.GLOBALTYPE metadata asset of ResLoad: the type's flags (player, enemy, vehicle, boost...)
 * and the text id of its name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GlobalTypeInfoAsset : ScriptableObject
{
    [Serializable]
    public struct TypeInfo
    {
        public Gval.GLOBALTYPE type;
        public Gval.GLOBALTYPE_FLAG flags;
        public Loc.ID nameId;
    }

    public TypeInfo[] types;

    /// <summary>
    /// Built from types on the first lookup and not serialized, so it starts empty after each load;
    /// changes to types after that first lookup are not picked up.
    /// </summary>
    [NonSerialized]
    private Dictionary<Gval.GLOBALTYPE, TypeInfo> lookup;

    public bool checkFlag(Gval.GLOBALTYPE type, Gval.GLOBALTYPE_FLAG flag)
    {
        TypeInfo info;
        // A type with no entry in types reports every flag as unset.
        return find(type, out info) && Gval.globalFlagCheck(info.flags, flag);
    }

    public Loc.ID getLocalizationID(Gval.GLOBALTYPE type)
    {
        TypeInfo info;
        // A type with no entry gets Loc.ID.loc_none.
        return find(type, out info) ? info.nameId : Loc.ID.loc_none;
    }

    bool find(Gval.GLOBALTYPE type, out TypeInfo info)
    {
        if (lookup == null)
        {
            lookup = new Dictionary<Gval.GLOBALTYPE, TypeInfo>();
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                    lookup[types[i].type] = types[i];
            }
        }
        return lookup.TryGetValue(type, out info);
    }
}
