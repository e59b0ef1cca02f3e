/*
 * Tests of the mod through the stand-in host: the mod is constructed once over a settings file
 * saved beforehand, and plants are ticked through the patched Plant.TickLong. They share static
 * state, so they run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CropSync.Tests
{
    public class CropSyncTests
    {
        /// <summary>
        /// Captured in the static constructor, because later tests drag the slider and overwrite
        /// the static rate.
        /// </summary>
        private static readonly CropSyncMod LoadedMod;
        private static readonly float LoadedRate;
        private static readonly float LoadedSettingsRate;

        static CropSyncTests()
        {
            // A fresh temporary folder keeps these tests away from the real settings location and
            // from files left by earlier runs.
            Mod.ConfigFolder = Path.Combine(Path.GetTempPath(), "CropSyncTests-" + Guid.NewGuid());
            FreshLoad saved = new FreshLoad();
            // The value 0.2 is saved before CropSyncMod is constructed, so its load has a file to
            // read.
            saved.GetSettings<CropSyncSettings>().ConvergenceRate = 0.2f;
            saved.WriteSettings();
            LoadedMod = new CropSyncMod(new ModContentPack());
            LoadedRate = CropSyncMod.ConvergenceRate;
            LoadedSettingsRate = CropSyncMod.Settings.ConvergenceRate;
        }

        // Another mod instance, so that settings load again from the files.
        private class FreshLoad : Mod
        {
            public FreshLoad() : base(new ModContentPack())
            {
            }
        }

        /// <summary>
        /// With a null zone the cell stays unzoned, and ZoneManager.ZoneAt returns null for it.
        /// </summary>
        private static Plant Spawn(Map map, ThingDef def, Zone zone, int x, float growth)
        {
            IntVec3 cell = new IntVec3(x, 0, 0);
            if (zone != null)
            {
                map.zoneManager.SetZoneAt(cell, zone);
            }
            Plant plant = new Plant();
            plant.def = def;
            plant.Growth = growth;
            GenSpawn.Spawn(plant, cell, map);
            return plant;
        }

        private static ZoneGrowthTracker Tracker(Map map)
        {
            // Single throws unless the map holds exactly one ZoneGrowthTracker.
            return map.components.OfType<ZoneGrowthTracker>().Single();
        }

        [Fact]
        public void LoadGivesTheSavedRate()
        {
            Assert.Equal(0.2f, LoadedRate);
            Assert.Equal(0.2f, LoadedSettingsRate);
        }

        [Fact]
        public void MissingSettingsFileGivesDefaultRate()
        {
            string folder = Mod.ConfigFolder;
            // The "empty" subfolder is never created, so File.Exists is false and the default of
            // 0.05 is expected.
            Mod.ConfigFolder = Path.Combine(folder, "empty");
            try
            {
                Assert.Equal(0.05f, new FreshLoad().GetSettings<CropSyncSettings>().ConvergenceRate);
            }
            finally
            {
                // Mod.ConfigFolder is static, so it is restored even when the assertion fails.
                Mod.ConfigFolder = folder;
            }
        }

        [Fact]
        public void SliderDragSetsSettingsAndRateInForce()
        {
            Listing_Standard.NextDrag = 0.12f;
            LoadedMod.DoSettingsWindowContents(new Rect(0f, 0f, 600f, 400f));
            Assert.Equal(0.12f, CropSyncMod.Settings.ConvergenceRate);
            Assert.Equal(0.12f, CropSyncMod.ConvergenceRate);
        }

        [Fact]
        public void SliderDragOutsideRangeEndsAtBound()
        {
            // 0.5 lies above the slider's range and 0.001 below it; the test expects the clamped
            // bounds 0.3 and 0.01.
            Listing_Standard.NextDrag = 0.5f;
            LoadedMod.DoSettingsWindowContents(new Rect(0f, 0f, 600f, 400f));
            Assert.Equal(0.3f, CropSyncMod.ConvergenceRate);
            Listing_Standard.NextDrag = 0.001f;
            LoadedMod.DoSettingsWindowContents(new Rect(0f, 0f, 600f, 400f));
            Assert.Equal(0.01f, CropSyncMod.ConvergenceRate);
        }

        [Fact]
        public void WrittenRateComesBackInFreshLoad()
        {
            // Plain field assignment; only WriteSettings puts it on disk.
            CropSyncMod.Settings.ConvergenceRate = 0.17f;
            LoadedMod.WriteSettings();
            // Saving and loading both use one file named after CropSyncSettings, so the folder
            // holds a single file, and the "R" format writes 0.17f as 0.17.
            Assert.Contains("<ConvergenceRate>0.17</ConvergenceRate>", File.ReadAllText(Directory.GetFiles(Mod.ConfigFolder).Single()));
            Assert.Equal(0.17f, new FreshLoad().GetSettings<CropSyncSettings>().ConvergenceRate);
        }

        [Fact]
        public void TickLongMovesLowerPlantTowardMaxOfItsGroup()
        {
            // Set here because other tests leave the shared static rate elsewhere.
            CropSyncMod.ConvergenceRate = 0.05f;
            Map map = new Map();
            Zone_Growing zone = new Zone_Growing();
            ThingDef def = new ThingDef();
            Plant high = Spawn(map, def, zone, 0, 0.8f);
            Plant low = Spawn(map, def, zone, 1, 0.4f);
            high.TickLong();
            low.TickLong();
            // The expected 0.42 is 0.4 moved by 0.05 of the 0.4 gap to the group's maximum of 0.8;
            // the high plant is already at the maximum and is expected to stay put.
            Assert.Equal(0.42f, low.Growth, 5);
            Assert.Equal(0.8f, high.Growth);
        }

        [Fact]
        public void PlantsOfOtherDefZoneOrNoZoneAreLeftAlone()
        {
            CropSyncMod.ConvergenceRate = 0.3f;
            Map map = new Map();
            Zone_Growing zone = new Zone_Growing();
            ThingDef def = new ThingDef();
            Plant high = Spawn(map, def, zone, 0, 0.9f);
            // Each plant differs from the high one in exactly one way: another def, another zone,
            // or no zone at all.
            Plant[] others = new Plant[]
            {
                Spawn(map, new ThingDef(), zone, 1, 0.1f),
                Spawn(map, def, new Zone_Growing(), 2, 0.1f),
                Spawn(map, def, null, 3, 0.1f)
            };
            high.TickLong();
            foreach (Plant plant in others)
            {
                plant.TickLong();
            }
            // A rate of 0.3 is large, so any pull toward 0.9 would show at once.
            Assert.All(others, plant => Assert.Equal(0.1f, plant.Growth));
        }

        [Fact]
        public void TrackerGivesAverageAndMaxOfLivePlantsInGroup()
        {
            Map map = new Map();
            Zone_Growing zone = new Zone_Growing();
            ThingDef def = new ThingDef();
            Plant first = Spawn(map, def, zone, 0, 0.2f);
            Plant destroyed = Spawn(map, def, zone, 1, 1f);
            Plant despawned = Spawn(map, def, zone, 2, 0.95f);
            foreach (Plant plant in new Plant[] { first, destroyed, despawned, Spawn(map, def, zone, 3, 0.4f), Spawn(map, def, zone, 4, 0.9f) })
            {
                // These plants are registered by hand with no ticking, so only the tracker's own
                // queries are tested.
                Tracker(map).RegisterPlant(plant);
            }
            destroyed.Destroyed = true;
            despawned.Spawned = false;
            // Only the live plants 0.2, 0.4 and 0.9 count: their average is 0.5 and their maximum
            // is 0.9, while the destroyed 1.0 and the despawned 0.95 are left out.
            Assert.Equal(0.5f, Tracker(map).GetAverageGrowthInZone(first), 5);
            Assert.Equal(0.9f, Tracker(map).GetMaxGrowthInZone(first));
        }

        [Fact]
        public void SweepAfter600TicksDropsPlantsThatLeftAndEmptyGroups()
        {
            // The tick counter is shared static state that other code advances, so it is reset
            // here and set exactly on each step below.
            Find.TickManager.TicksGame = 0;
            Map map = new Map();
            Zone_Growing zone = new Zone_Growing();
            Zone_Growing otherZone = new Zone_Growing();
            ThingDef def = new ThingDef();
            Plant stays = Spawn(map, def, zone, 0, 0.5f);
            Plant destroyed = Spawn(map, def, zone, 1, 0.5f);
            Plant despawned = Spawn(map, def, zone, 2, 0.5f);
            Plant moved = Spawn(map, def, zone, 3, 0.5f);
            Plant alone = Spawn(map, new ThingDef(), otherZone, 4, 0.5f);
            foreach (Plant plant in new Plant[] { stays, destroyed, despawned, moved, alone })
            {
                Tracker(map).RegisterPlant(plant);
            }
            destroyed.Destroyed = true;
            despawned.Spawned = false;
            // Cell (4, 0, 0) belongs to otherZone, so the moved plant has left its group's zone.
            moved.Position = new IntVec3(4, 0, 0);
            alone.Destroyed = true;
            for (int tick = 1; tick <= 600; tick++)
            {
                Find.TickManager.TicksGame = tick;
                foreach (MapComponent component in map.components)
                {
                    component.MapComponentTick();
                }
                if (tick == 599)
                {
                    // One tick before the sweep, the group still holds stays, destroyed, despawned
                    // and moved; alone has another def and its own group.
                    Assert.Equal(4, Tracker(map).GetZonePlants(stays).Count);
                }
            }
            Assert.Equal(new Plant[] { stays }, Tracker(map).GetZonePlants(stays));
            // The alone plant's group is emptied by the sweep and then dropped, so the lookup
            // returns null rather than an empty list.
            Assert.Null(Tracker(map).GetZonePlants(alone));
        }
    }
}
