/*
 * Stand-in for the host game's plant and growing zone. The stand-in does not grow plants: the host
 * sets Growth, and TickLong is only the hook that the mod patches.
 */
using System.Runtime.CompilerServices;
using Verse;

namespace RimWorld
{
    public class Plant : Thing
    {
        protected float growthInt;

        public float Growth
        {
            get { return growthInt; }
            set { growthInt = value; }
        }

        // Kept out of line so that a Harmony patch on it is seen by every caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TickLong()
        {
        }
    }

    public class Zone_Growing : Zone
    {
    }
}
