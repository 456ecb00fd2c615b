using UnityEngine;
using CombatOverhaul.Utility;

namespace CombatOverhaul.Classes
{
    internal class COSneak
    {
        public static float co_backstabBonus = 3f;
        public static float GetBackstabBonus(float m_backstabBonus, float skillFactor, bool isRanged = false)
        {
            float co_backstabBonus = m_backstabBonus;

            if (ConfigSettings.EnableSneakAttackScaling.Value)
            {
                // With a bonus of 3, this gives 1.5 at skill factor 0 and 3 at factor 1.
                co_backstabBonus = (m_backstabBonus + m_backstabBonus * skillFactor) / 2f;
            }

            co_backstabBonus = isRanged ?
                co_backstabBonus * ConfigSettings.RangedSneakAttackMultiplier.Value :
                    co_backstabBonus * ConfigSettings.MeleeSneakAttackMultiplier.Value;

            // The floor keeps a zero multiplier from taking the result below 1.
            return Mathf.Max(co_backstabBonus, 1);
        }
    }
}
