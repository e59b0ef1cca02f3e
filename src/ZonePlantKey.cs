/*
 * Dictionary key pairing a growing zone with a plant def, so each crop type in each zone gets its
 * own group; equality needs both fields to match.
 */
using RimWorld;
using Verse;

namespace CropSync
{
    // 种植区 + 作物种类 组合键
    public struct ZonePlantKey
    {
        public Zone_Growing zone;
        public ThingDef plantDef;

        public ZonePlantKey(Zone_Growing zone, ThingDef plantDef)
        {
            this.zone = zone;
            this.plantDef = plantDef;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ZonePlantKey))
            {
                return false;
            }
            ZonePlantKey other = (ZonePlantKey)obj;
            return zone == other.zone && plantDef == other.plantDef;
        }

        public override int GetHashCode()
        {
            // Combines with 17 and 31; a null field is skipped, so a key with both fields null
            // hashes to 17.
            int hash = 17;
            if (zone != null)
            {
                hash = hash * 31 + zone.GetHashCode();
            }
            if (plantDef != null)
            {
                hash = hash * 31 + plantDef.GetHashCode();
            }
            return hash;
        }
    }
}
