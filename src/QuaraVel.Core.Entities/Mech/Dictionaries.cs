/*
 * Maps climate modes to short label strings and crossed-object types to localized names read from
 * the resource strings.
 */
using QuaraVel.Resources;
using System;
using System.Collections.Generic;

namespace QuaraVel.Core.Entities.Mech
{
    public static class Dictionaries
    {
        public static Dictionary<ClimateConditionsPue, String> StateNames { get; } = new Dictionary<ClimateConditionsPue, String>
        {
            { ClimateConditionsPue.WindIce, "ВГ" },
            { ClimateConditionsPue.Wind, "В" },
            { ClimateConditionsPue.Ice, "Г" },
            { ClimateConditionsPue.Tmin, "tmin" },
            { ClimateConditionsPue.Ta, "tсг" },
            { ClimateConditionsPue.Tmax, "tmax" },
            { ClimateConditionsPue.T15, "t+15" }
        };

        /// <summary>
        /// Only the first six types have entries, so looking up Road or a WireJoint value with the
        /// indexer throws KeyNotFoundException. The aliases PlaneGround and Conductor equal Ground
        /// and Wire, so they find those entries. The names are read once, when the static
        /// initializer runs.
        /// </summary>
        public static Dictionary<CrossedObjectType, String> CrossedObjectTypes { get; } = new Dictionary<CrossedObjectType, String>
        {
            { CrossedObjectType.Ground, Res_Strings.mech_CrossedObjectType_Ground },
            { CrossedObjectType.Wire, Res_Strings.mech_CrossedObjectType_Wire },
            { CrossedObjectType.NavigableRiver_WaterLevel, Res_Strings.mech_CrossedObjectType_NavigableRiver_WaterLevel },
            { CrossedObjectType.NavigableRiver_IceLevel, Res_Strings.mech_CrossedObjectType_NavigableRiver_IceLevel },
            { CrossedObjectType.NotNavigableRiver_WaterLevel, Res_Strings.mech_CrossedObjectType_NotNavigableRiver_WaterLevel },
            { CrossedObjectType.NotNavigableRiver_IceLevel, Res_Strings.mech_CrossedObjectType_NotNavigableRiver_IceLevel }
        };
    }
}
