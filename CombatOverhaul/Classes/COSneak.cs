/*
 * Scales a sneak-attack damage bonus by skill and by the melee or ranged multiplier from the
 * settings, and never returns less than 1.
 */
using UnityEngine;
using CombatOverhaul.Utility;

namespace CombatOverhaul.Classes
{
    internal class COSneak
    {
        public static float co_backstabBonus = 3f;
        public static float GetBackstabBonus(float backstabBonus, float skillFactor, bool isRanged = false)
        {
            float scaledBonus = backstabBonus;

            if (ConfigSettings.EnableSneakAttackScaling.Value)
            {
                // Averages the base with its skill-scaled value, so base 3 at skillFactor 0.5
                // gives (3 + 1.5) / 2 = 2.25.
                scaledBonus = (backstabBonus + backstabBonus * skillFactor) / 2f;
            }

            scaledBonus = isRanged ?
                scaledBonus * ConfigSettings.RangedSneakAttackMultiplier.Value :
                    scaledBonus * ConfigSettings.MeleeSneakAttackMultiplier.Value;

            return Mathf.Max(scaledBonus, 1);
        }
    }
}
