/*
 * After ObjectDB rebuilds its item hashes, gives blocking items that lack a parry bonus a timed
 * block bonus and deflection force, so the parry check in BlockAttackPrefix (bonus above 1) can
 * succeed with them.
 */
using HarmonyLib;
using UnityEngine;

namespace CombatEvolved
{
    [HarmonyPatch(typeof(ObjectDB))]
    public static class ObjectDBPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch("UpdateItemHashes")]
        public static void UpdateItemHashesPostfix(ObjectDB __instance)
        {
            foreach (GameObject gameObject in __instance.m_items)
            {
                ItemDrop itemDrop = gameObject.GetComponent<ItemDrop>();
                // Items whose timed block bonus is already above 1 keep their own values.
                if (itemDrop && itemDrop.m_itemData.m_shared.m_skillType == Skills.SkillType.Blocking &&
                    itemDrop.m_itemData.m_shared.m_timedBlockBonus <= 1f)
                {
                    itemDrop.m_itemData.m_shared.m_timedBlockBonus = 1.25f;     // set timed block bonus to +25% block power
                    itemDrop.m_itemData.m_shared.m_deflectionForce = 50f;       // set shield knockback force to 50 + block skill
                    itemDrop.m_itemData.m_shared.m_deflectionForcePerLevel = 5f;
                }
            }
        }
    }
}
