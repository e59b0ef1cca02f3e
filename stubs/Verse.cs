/*
 * Stand-in for the host game (namespace Verse): only the members that the mod calls and those the
 * host uses to drive them. Settings are small XML files in a config folder; the console stands in
 * for the screen; maps, zones and things are plain objects that the host sets up and ticks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public class ModContentPack
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartupAttribute : Attribute
    {
    }

    public abstract class Mod
    {
        // Where settings files are kept; a test may point it elsewhere.
        public static string ConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ColonyHost", "Config");

        private ModSettings modSettings;

        public Mod(ModContentPack content)
        {
        }

        // Creates the settings and, when an earlier run saved them, loads them through ExposeData.
        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                modSettings = new T();
                string path = SettingsPath(typeof(T));
                if (File.Exists(path))
                {
                    Scribe.mode = LoadSaveMode.LoadingVars;
                    Scribe.node = XElement.Load(path);
                    modSettings.ExposeData();
                    Scribe.mode = LoadSaveMode.Inactive;
                }
            }
            return (T)modSettings;
        }

        // The host calls this when the options window closes.
        public void WriteSettings()
        {
            if (modSettings == null)
            {
                return;
            }
            Scribe.mode = LoadSaveMode.Saving;
            Scribe.node = new XElement("SettingsBlock");
            modSettings.ExposeData();
            Scribe.mode = LoadSaveMode.Inactive;
            Directory.CreateDirectory(ConfigFolder);
            Scribe.node.Save(SettingsPath(modSettings.GetType()));
        }

        public virtual void DoSettingsWindowContents(Rect inRect)
        {
        }

        public virtual string SettingsCategory()
        {
            return "";
        }

        private static string SettingsPath(Type settingsType)
        {
            return Path.Combine(ConfigFolder, settingsType.FullName + ".xml");
        }
    }

    public abstract class ModSettings
    {
        public virtual void ExposeData()
        {
        }
    }

    public enum LoadSaveMode
    {
        Inactive,
        Saving,
        LoadingVars
    }

    public static class Scribe
    {
        public static LoadSaveMode mode;
        public static XElement node;
    }

    public static class Scribe_Values
    {
        public static void Look(ref float value, string label, float defaultValue)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                Scribe.node.Add(new XElement(label, value.ToString("R", CultureInfo.InvariantCulture)));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement element = Scribe.node.Element(label);
                value = element == null ? defaultValue : float.Parse(element.Value, CultureInfo.InvariantCulture);
            }
        }
    }

    public static class Log
    {
        public static void Message(string text)
        {
            Console.WriteLine(text);
        }

        public static void Warning(string text)
        {
            Console.WriteLine(text);
        }
    }

    public class Listing_Standard
    {
        // The player's next slider drag, set by the host; NaN when nothing is dragged.
        public static float NextDrag = float.NaN;

        public void Begin(Rect rect)
        {
        }

        public void Label(string label)
        {
            Console.WriteLine(label);
        }

        public float Slider(float value, float min, float max)
        {
            float drag = NextDrag;
            NextDrag = float.NaN;
            return float.IsNaN(drag) ? value : Mathf.Clamp(drag, min, max);
        }

        public void End()
        {
        }
    }

    public struct IntVec3
    {
        public int x;
        public int y;
        public int z;

        public IntVec3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class ThingDef
    {
        public string defName;
    }

    public class Thing
    {
        public ThingDef def;
        public Map Map;
        public IntVec3 Position;
        public bool Spawned;
        public bool Destroyed;
    }

    public static class GenSpawn
    {
        public static Thing Spawn(Thing thing, IntVec3 cell, Map map)
        {
            thing.Map = map;
            thing.Position = cell;
            thing.Spawned = true;
            return thing;
        }
    }

    public class Zone
    {
    }

    public class ZoneManager
    {
        private readonly Dictionary<IntVec3, Zone> zoneGrid = new Dictionary<IntVec3, Zone>();

        // Lays the zone over one cell, as the player does when drawing a zone.
        public void SetZoneAt(IntVec3 cell, Zone zone)
        {
            zoneGrid[cell] = zone;
        }

        public Zone ZoneAt(IntVec3 cell)
        {
            Zone zone;
            zoneGrid.TryGetValue(cell, out zone);
            return zone;
        }
    }

    public class MapComponent
    {
        public Map map;

        public MapComponent(Map map)
        {
            this.map = map;
        }

        public virtual void MapComponentTick()
        {
        }
    }

    public class Map
    {
        public List<MapComponent> components = new List<MapComponent>();
        public ZoneManager zoneManager = new ZoneManager();

        // As the host does, gives the map one of every MapComponent subclass that the loaded mods hold.
        public Map()
        {
            string hostName = typeof(Map).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.GetReferencedAssemblies().Any(name => name.Name == hostName))
                {
                    continue;
                }
                foreach (Type type in assembly.GetTypes())
                {
                    if (typeof(MapComponent).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(new Type[] { typeof(Map) }) != null)
                    {
                        components.Add((MapComponent)Activator.CreateInstance(type, this));
                    }
                }
            }
        }
    }

    public class TickManager
    {
        // The host advances it once a tick.
        public int TicksGame;
    }

    public static class Find
    {
        public static readonly TickManager TickManager = new TickManager();
    }
}
