using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CombatEvolved
{
    [HarmonyPatch(typeof(Projectile))]
    public static class ProjectilePatches
    {
        public static Dictionary<Projectile, List<Collider>> ProjectileHitHistory;

        [HarmonyPrefix]   // method replaces the vanilla behaviour
        [HarmonyPatch("OnHit")]
        public static Boolean OnHitPrefix(Projectile __instance, Collider collider, Vector3 hitPoint, Boolean water)
        {
            // code below is the modified version of Projectile.OnHit
            
            if (Plugin.UseVanillaBowMechanics.Value) return true;

            // Each projectile remembers the colliders it has already passed through.
            if (!ProjectileHitHistory.TryGetValue(__instance, out List<Collider> projectileHitHistory))
            {
                projectileHitHistory = new List<Collider>();
                ProjectileHitHistory[__instance] = projectileHitHistory;
            }

            // Returning false on a repeat collider stops a piercing arrow hitting the same target
            // twice.
            if (projectileHitHistory.Contains(collider))     // check if projectile already hit this target
                return false;

            GameObject hitObject = collider ? Projectile.FindHitObject(collider) : null;
            Boolean hitSuccess = false;     // hit was successful
            Boolean validTarget = false;     // target is hittable (static object, enemy, structure); used to determine whether to increase skill or not
            if (__instance.m_aoe > 0f)
            {
                __instance.DoAOE(hitPoint, ref validTarget, ref hitSuccess);
            }
            else
            {
                IDestructible destructible = hitObject ? hitObject.GetComponent<IDestructible>() : null;
                if (destructible != null)
                {
                    if (!__instance.IsValidTarget(destructible, ref validTarget))
                        return false;

                    HitData hitData = new HitData();
                    hitData.m_hitCollider = collider;
                    hitData.m_damage = __instance.m_damage;
                    hitData.m_pushForce = __instance.m_attackForce;
                    hitData.m_backstabBonus = __instance.m_backstabBonus;
                    hitData.m_point = hitPoint;
                    hitData.m_dir = __instance.transform.forward;
                    // The marker tells RPC_Damage this damage came from a projectile.
                    hitData.m_statusEffect = __instance.m_statusEffect + Helper.ProjectileHitCode;     // append hit code to the hit data; this is later used in patches to mark that the damage was done by a projectile
                    hitData.m_dodgeable = __instance.m_dodgeable;
                    hitData.m_blockable = __instance.m_blockable;
                    hitData.m_skill = __instance.m_skill;
                    hitData.SetAttacker(__instance.m_owner);
                    destructible.Damage(hitData);
                    hitSuccess = true;
                }
            }

            if (water)
                __instance.m_hitWaterEffects.Create(hitPoint, Quaternion.identity);
            else
                __instance.m_hitEffects.Create(hitPoint, Quaternion.identity);
            if (__instance.m_owner != null && hitSuccess && __instance.m_owner.IsPlayer())
            {
                __instance.m_owner.RaiseSkill(__instance.m_skill, validTarget ? 1f : 0.5f);     // increase projectile skill
            }

            if (__instance.m_hitNoise > 0f)
                BaseAI.DoProjectileHitNoise(__instance.transform.position, __instance.m_hitNoise, __instance.m_owner);

            // Pierce damage is used as a percentage chance: 40 pierce gives a 40% chance to pass
            // through, and that chance falls after each pass.
            if (hitSuccess && validTarget && UnityEngine.Random.value * 100f < __instance.m_damage.m_pierce)     // pierce damage gives a chance for the projectile to pass through the target
            {
                // The projectile is kept alive and the collider is recorded so it can travel on to
                // the next target.
                __instance.m_damage.m_pierce *= Plugin.ArrowPierceModifier.Value;      // reduce arrow pierce damage by a % on each passthrough
                projectileHitHistory.Add(collider);
            }
            else
            {
                // The history entry is removed once the projectile finally stops.
                ProjectileHitHistory.Remove(__instance);
                if (__instance.m_spawnOnHit != null || __instance.m_spawnItem != null)
                    __instance.SpawnOnHit(hitObject, collider);

                __instance.m_didHit = true;
                __instance.transform.position = hitPoint;
                __instance.m_nview.InvokeRPC("OnHit");
                if (!__instance.m_stayAfterHitStatic)     // if the projectile should not stay after the hit, simply destroy it
                {
                    ZNetScene.instance.Destroy(__instance.gameObject);
                }
                else if (collider && collider.attachedRigidbody != null)
                {
                    __instance.m_ttl = Mathf.Min(1f, __instance.m_ttl);     // never let arrows to stay longer than 1s after hitting a moving target (example: dodging enemy)
                }
            }

            return false;
        }
    }
}
