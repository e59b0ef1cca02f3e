/*
 * After each long tick of a plant, registers it with its map's tracker and moves its growth part
 * of the way toward the highest growth in its zone group. Growth is written by reflection to a
 * private field looked up once in the static constructor; if neither name exists, the nudge is
 * skipped.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace CropSync
{
    [HarmonyPatch]
    public static class HarmonyPatches
    {
        private static FieldInfo growthIntField;

        static HarmonyPatches()
        {
            // Tries growthInt, then growth; a warning is logged only if both fail.
            growthIntField = AccessTools.Field(typeof(Plant), "growthInt");
            if (growthIntField == null)
            {
                growthIntField = AccessTools.Field(typeof(Plant), "growth");
                if (growthIntField == null)
                {
                    Log.Warning("[CropSync] 无法找到 Plant.growthInt 字段！作物同步功能将无法生效，但不会导致崩溃。");
                }
                else
                {
                    Log.Message("[CropSync] 使用备选字段名 'growth' (RimWorld 1.6+)");
                }
            }
        }

        private static ZoneGrowthTracker GetTracker(Map map)
        {
            if (map == null || map.components == null)
            {
                return null;
            }
            // Returns the first ZoneGrowthTracker among the map's components, or null if none is
            // present.
            foreach (MapComponent component in map.components)
            {
                ZoneGrowthTracker tracker = component as ZoneGrowthTracker;
                if (tracker != null)
                {
                    return tracker;
                }
            }
            return null;
        }

        // 作物长周期更新后，将生长度向同区同种作物的最大生长度靠拢
        [HarmonyPatch(typeof(Plant), "TickLong")]
        [HarmonyPostfix]
        public static void TickLong_Postfix(Plant __instance)
        {
            if (__instance == null || __instance.Map == null || !__instance.Spawned)
            {
                return;
            }
            ZoneGrowthTracker tracker = GetTracker(__instance.Map);
            if (tracker == null)
            {
                return;
            }
            // Registering first puts this plant into its group before the group is read.
            tracker.RegisterPlant(__instance);
            List<Plant> plants = tracker.GetZonePlants(__instance);
            if (plants == null || plants.Count <= 1)
            {
                return;
            }
            float maxGrowth = tracker.GetMaxGrowthInZone(__instance);
            if (__instance.Growth < maxGrowth)
            {
                float gap = maxGrowth - __instance.Growth;
                float rate = CropSyncMod.ConvergenceRate;
                // Closes the rate's share of the gap: growth 0.40, max 0.80, rate 0.05 gives 0.40
                // + 0.40 × 0.05 = 0.42; the clamp keeps it between current growth and 1.
                float newGrowth = __instance.Growth + gap * rate;
                newGrowth = Mathf.Clamp(newGrowth, __instance.Growth, 1f);
                if (growthIntField != null)
                {
                    growthIntField.SetValue(__instance, newGrowth);
                }
            }
        }
    }
}
