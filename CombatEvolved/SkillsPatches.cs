/*
 * Replaces the random skill-factor roll with a range that rises and narrows as skill grows.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace CombatEvolved
{
    [HarmonyPatch(typeof(Skills))]
    public static class SkillsPatches
    {
        [HarmonyPrefix]   // method replaces the vanilla behaviour
        [HarmonyPatch("GetRandomSkillFactor")]
        public static Boolean GetRandomSkillFactorPrefix(Skills __instance, Skills.SkillType skillType, ref Single __result)
        {
            float skillFactor = __instance.GetSkillFactor(skillType);
            // Skill 0 rolls 0.25 to 0.55. Skill 0.5 rolls 0.625 to 0.85. Skill 1 rolls 1.0 to
            // 1.15, because the lower bound is clamped at 1.
            float rollCenter = 0.4f + 0.6f * skillFactor;
            float rollMin = Mathf.Clamp01(rollCenter - 0.15f * (1f - skillFactor));
            __result = UnityEngine.Random.Range(rollMin, rollCenter + 0.15f);

            return false;
        }
    }
}
