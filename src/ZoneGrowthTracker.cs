/*
 * Per-map registry that groups spawned plants by their def and the growing zone under them. Plants
 * join only through RegisterPlant. Lookups recompute the plant's current zone to find its group,
 * and a periodic sweep drops plants that died, despawned or now stand elsewhere, then deletes
 * empty groups.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace CropSync
{
    // 记录每个种植区中同种作物的地图组件
    public class ZoneGrowthTracker : MapComponent
    {
        private const int CleanupIntervalTicks = 600;

        /// <summary>
        /// Lists are handed out by reference from GetZonePlants, so callers see later additions and
        /// sweep removals.
        /// </summary>
        private readonly Dictionary<ZonePlantKey, List<Plant>> zonePlantMap = new Dictionary<ZonePlantKey, List<Plant>>();

        private int lastCleanupTick = 0;

        public ZoneGrowthTracker(Map map) : base(map)
        {
        }

        public void RegisterPlant(Plant plant)
        {
            // Unspawned plants and plants outside a growing zone are never registered.
            if (plant == null || !plant.Spawned)
            {
                return;
            }
            Zone_Growing zone = GetZoneForPlant(plant);
            if (zone == null)
            {
                return;
            }
            ZonePlantKey key = new ZonePlantKey(zone, plant.def);
            List<Plant> plants;
            if (!zonePlantMap.TryGetValue(key, out plants))
            {
                plants = new List<Plant>();
                zonePlantMap[key] = plants;
            }
            // Contains keeps a plant that registers on every update from appearing twice; it is a
            // linear scan of the group.
            if (!plants.Contains(plant))
            {
                plants.Add(plant);
            }
        }

        /// <summary>
        /// Returns null when the plant is outside a growing zone or its group was never created.
        /// </summary>
        public List<Plant> GetZonePlants(Plant plant)
        {
            Zone_Growing zone = GetZoneForPlant(plant);
            if (zone == null)
            {
                return null;
            }
            ZonePlantKey key = new ZonePlantKey(zone, plant.def);
            List<Plant> plants;
            zonePlantMap.TryGetValue(key, out plants);
            return plants;
        }

        public float GetAverageGrowthInZone(Plant plant)
        {
            List<Plant> plants = GetZonePlants(plant);
            // A group of zero or one plant gives the plant's own growth; otherwise only spawned,
            // undestroyed plants count, e.g. 0.2, 0.4 and 0.9 average 0.5.
            if (plants == null || plants.Count <= 1)
            {
                return plant.Growth;
            }
            float total = 0f;
            int count = 0;
            foreach (Plant other in plants)
            {
                if (other != null && other.Spawned && !other.Destroyed)
                {
                    total += other.Growth;
                    count++;
                }
            }
            return count > 0 ? total / count : plant.Growth;
        }

        public float GetMaxGrowthInZone(Plant plant)
        {
            List<Plant> plants = GetZonePlants(plant);
            if (plants == null || plants.Count <= 1)
            {
                return plant.Growth;
            }
            // Starting at 0 means live plants all at zero growth fall back to the plant's own
            // growth; 0.3 and 0.7 give 0.7.
            float max = 0f;
            foreach (Plant other in plants)
            {
                if (other != null && other.Spawned && !other.Destroyed && other.Growth > max)
                {
                    max = other.Growth;
                }
            }
            return max > 0f ? max : plant.Growth;
        }

        private Zone_Growing GetZoneForPlant(Plant plant)
        {
            if (plant == null || plant.Map == null || !plant.Spawned)
            {
                return null;
            }
            Zone zone = plant.Map.zoneManager.ZoneAt(plant.Position);
            return zone as Zone_Growing;
        }

        public override void MapComponentTick()
        {
            // Runs the sweep at most once per 600 game ticks.
            if (Find.TickManager.TicksGame - lastCleanupTick >= CleanupIntervalTicks)
            {
                lastCleanupTick = Find.TickManager.TicksGame;
                CleanupDeadPlants();
            }
        }

        // 移除已销毁、未生成或已离开原种植区的作物，并清理空列表
        private void CleanupDeadPlants()
        {
            // Empty keys are collected first because removing entries while enumerating the
            // dictionary would throw.
            List<ZonePlantKey> emptyKeys = new List<ZonePlantKey>();
            foreach (KeyValuePair<ZonePlantKey, List<Plant>> kvp in zonePlantMap)
            {
                List<Plant> plants = kvp.Value;
                Zone_Growing keyZone = kvp.Key.zone;
                // GetZoneForPlant returns null for unspawned plants; a plant now in another zone
                // fails the zone test and leaves its old group.
                plants.RemoveAll(p => p == null || p.Destroyed || !p.Spawned || GetZoneForPlant(p) != keyZone);
                if (plants.Count == 0)
                {
                    emptyKeys.Add(kvp.Key);
                }
            }
            foreach (ZonePlantKey key in emptyKeys)
            {
                zonePlantMap.Remove(key);
            }
        }
    }
}
