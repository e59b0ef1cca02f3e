/*
 * Does the host game's part with the stand-in in stubs/: loads the mod, opens its options window
 * once with RATE as the slider drag, then ticks one growing zone with a plant per GROWTH and prints
 * each plant's growth after every long tick. Usage: dotnet run --project example -- RATE GROWTH...
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RimWorld;
using UnityEngine;
using Verse;

namespace CropSync.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Both a rate and at least one growth are needed; with fewer arguments nothing is
            // loaded, written or ticked, and the exit code is 1.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: dotnet run --project example -- RATE GROWTH...");
                return 1;
            }
            CropSyncMod mod = new CropSyncMod(new ModContentPack());
            // The rate printed here is whatever construction loaded, so a rate saved by an earlier
            // run shows up before any drag.
            Console.WriteLine("Loaded rate: " + CropSyncMod.ConvergenceRate.ToString("F2", CultureInfo.InvariantCulture));

            Console.WriteLine("Options window: " + mod.SettingsCategory());
            // Listing_Standard.Slider consumes this value once and clamps it to its range, so
            // exactly one drag reaches the window drawn next; a malformed RATE makes float.Parse
            // throw before anything is saved.
            Listing_Standard.NextDrag = float.Parse(args[0], CultureInfo.InvariantCulture);
            mod.DoSettingsWindowContents(new Rect(0f, 0f, 600f, 400f));
            // Saves into Mod.ConfigFolder, so the next run starts with this rate.
            mod.WriteSettings();
            Console.WriteLine("Rate in force: " + CropSyncMod.ConvergenceRate.ToString("F2", CultureInfo.InvariantCulture));

            // The Map constructor adds one of each MapComponent subclass found in assemblies that
            // reference the host, so the mod's components exist from here on.
            Map map = new Map();
            Zone_Growing zone = new Zone_Growing();
            ThingDef def = new ThingDef();
            List<Plant> plants = new List<Plant>();
            // Argument i becomes a plant at cell (i, 0, 0); all of them share one zone and one
            // def, so they form a single group.
            for (int i = 1; i < args.Length; i++)
            {
                IntVec3 cell = new IntVec3(i, 0, 0);
                map.zoneManager.SetZoneAt(cell, zone);
                Plant plant = new Plant();
                plant.def = def;
                plant.Growth = float.Parse(args[i], CultureInfo.InvariantCulture);
                GenSpawn.Spawn(plant, cell, map);
                plants.Add(plant);
            }
            // Five long ticks of 2000 ticks each; every tick advances TicksGame before any
            // component ticks, so the components see the new count.
            for (int longTick = 1; longTick <= 5; longTick++)
            {
                for (int tick = 0; tick < 2000; tick++)
                {
                    Find.TickManager.TicksGame++;
                    foreach (MapComponent component in map.components)
                    {
                        component.MapComponentTick();
                    }
                }
                foreach (Plant plant in plants)
                {
                    plant.TickLong();
                }
                List<string> growths = new List<string>();
                foreach (Plant plant in plants)
                {
                    growths.Add(plant.Growth.ToString("F2", CultureInfo.InvariantCulture));
                }
                Console.WriteLine("Long tick " + longTick + ": " + string.Join(" ", growths));
            }
            return 0;
        }
    }
}
