/*
 * Holds one static flag, false at start, shared across the whole program.
 */
namespace CombatOverhaul.Utility
{
    public static class COUtils
    {
        public static bool co_isProjectile = false;
    }
}
