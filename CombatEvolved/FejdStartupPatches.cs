/*
 * Just before the main scene loads, gives ProjectilePatches a fresh empty hit history, which
 * OnHitPrefix needs to be non-null.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CombatEvolved
{
    [HarmonyPatch(typeof(FejdStartup))]
    public static class FejdStartupPatches
    {
        [HarmonyPrefix]
        [HarmonyPatch("TransitionToMainScene")]
        public static void TransitionToMainScenePrefix()
        {
            ProjectilePatches.ProjectileHitHistory = new Dictionary<Projectile, List<Collider>>();
        }
    }
}
