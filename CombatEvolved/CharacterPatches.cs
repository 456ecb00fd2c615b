/*
 * Two Harmony prefixes on Character that connect to the other patches. DamagePrefix marks a
 * player's latest tracked attack as having hit, which StartPrefix in AttackPatches uses to count
 * consecutive hits. RPC_DamagePrefix applies each incoming hit itself. It strips the projectile
 * marker added by ProjectilePatches and raises Helper.NextDamageProjectile from that point until
 * the hit is finished, so HumanoidPatches.BlockAttackPrefix can tell during blocking that the hit
 * came from a projectile.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace CombatEvolved
{
    [HarmonyPatch(typeof(Character))]
    public static class CharacterPatches
    {
        [HarmonyPrefix]   // method is called at the very beginning of the Character.Damage method
        [HarmonyPatch("Damage")]
        public static void DamagePrefix(Character __instance, HitData hit)
        {
            // `as` gives null for non-player attackers, and Unity's bool conversion also treats a
            // destroyed player object as false.
            Player player = hit.GetAttacker() as Player;
            if (player)     // does the hit originate from the player?
            {
                AttackPatches.PlayerAttackInfo playerAttackInfo = AttackPatches.GetPlayerAttackInfo(player);
                // LastAttackTime comes from SetAttack in StartPrefix and is refreshed by
                // DoMeleeAttackPrefix when the swing lands. A hit at 10.05 after an attack time of
                // 10.00 counts, but one at 10.20 does not. Null means the player has never started
                // an attack through StartPrefix.
                if (playerAttackInfo != null && Time.time - playerAttackInfo.LastAttackTime < 0.1f)     // was the hit a result from the last attack?
                {
                    // StartPrefix reads this on the next chained attack to increase
                    // ConsecutiveHits, and sets it back to false after every attack start.
                    playerAttackInfo.LastAttackHit = true;     // mark the latest attack as successful
                }
            }
        }

        /// <summary>
        /// Every path returns false, so the original method never runs, and the early exits below
        /// drop the hit entirely.
        /// </summary>
        [HarmonyPrefix]   // method replaces the vanilla behaviour
        [HarmonyPatch("RPC_Damage")]
        public static Boolean RPC_DamagePrefix(Character __instance, HitData hit)
        {
            // code below is the modified version of Character.RPC_Damage
            if (__instance.IsDebugFlying() || !__instance.m_nview.IsOwner() || __instance.GetHealth() <= 0f ||
                __instance.IsDead() || __instance.IsTeleporting() || __instance.InCutscene())
                return false;

            // Dodge invincibility only protects against hits flagged as dodgeable.
            if (hit.m_dodgeable && __instance.IsDodgeInvincible())
                return false;

            Character attacker = hit.GetAttacker();
            // A hit that names an attacker that can no longer be found is dropped.
            // Player-on-player damage only goes through when the target has PvP enabled.
            if ((hit.HaveAttacker() && attacker == null) ||                                // attack must have an attacker
                (__instance.IsPlayer() && !__instance.IsPVPEnabled() &&                             // in PvP, players can damage players
                 attacker != null && attacker.IsPlayer()))
                return false;

            // Stripping the marker gives later status-effect lookups the real name, so
            // "Burning{CEP}" becomes "Burning". A bare marker becomes empty, and no status effect
            // is added.
            if (hit.m_statusEffect.EndsWith(Helper.ProjectileHitCode))                 // was the damage caused by a projectile?
            {
                hit.m_statusEffect = hit.m_statusEffect.Substring(0,                     // remove the code from the hit's status effect
                    hit.m_statusEffect.Length - Helper.ProjectileHitCode.Length);
                // Raised before BlockAttack runs and cleared once the hit is finished. Every path
                // after this line reaches the reset.
                Helper.NextDamageProjectile = true;   // mark damage as a result of a projectile
            }

            // Only non-player attackers are scaled by difficulty. A hit with no attacker is left
            // unscaled.
            if (attacker != null && !attacker.IsPlayer())    // apply difficulty scale for NPC attacks
            {
                float difficultyDamageScale = Game.instance.GetDifficultyDamageScale(__instance.transform.position);
                hit.ApplyModifier(difficultyDamageScale);
            }

            __instance.m_seman.OnDamaged(hit, attacker);
            // A backstab happens when the hit has a bonus above 1 and either an unalerted AI has
            // not been backstabbed in the last 300 seconds, or the hit direction points along the
            // target's facing (dot product above 0.5).
            if (hit.m_backstabBonus > 1f &&
                ((__instance.m_baseAI != null &&
                  !__instance.m_baseAI.IsAlerted() && Time.time - __instance.m_backstabTime > 300f) ||
                 Vector3.Dot(hit.m_dir, __instance.transform.forward) > 0.5f))
            {
                __instance.m_backstabTime = Time.time;
                hit.ApplyModifier(hit.m_backstabBonus);
                // The configured multiplier is chosen by whether the damaged character is a
                // player. For example, a backstab bonus of 3 with protection 0.5 gives 1.5x in
                // total.
                hit.ApplyModifier(__instance.IsPlayer() ? Plugin.PlayerBackstabProtection.Value : Plugin.MobBackstabProtection.Value);    // apply damage modifier based on attacker type
                __instance.m_backstabHitEffects.Create(hit.m_point, Quaternion.identity, __instance.transform);
            }
            // Non-player characters that are staggering take double damage.
            if (__instance.IsStaggering() && !__instance.IsPlayer())
            {
                hit.ApplyModifier(2f);
                __instance.m_critHitEffects.Create(hit.m_point, Quaternion.identity, __instance.transform);
            }
            // Blocking comes before the status-effect step, because a successful block in
            // BlockAttackPrefix clears the hit's status effect.
            if (hit.m_blockable && __instance.IsBlocking())
                __instance.BlockAttack(hit, attacker);
            __instance.ApplyPushback(hit);
            if (!string.IsNullOrEmpty(hit.m_statusEffect))
            {
                StatusEffect statusEffect = __instance.m_seman.GetStatusEffect(hit.m_statusEffect);
                if (statusEffect == null)
                    statusEffect = __instance.m_seman.AddStatusEffect(hit.m_statusEffect);
                if (statusEffect != null && attacker != null)
                    statusEffect.SetAttacker(attacker);
            }

            HitData.DamageModifiers damageModifiers = __instance.GetDamageModifiers();
            HitData.DamageModifier mostResistantType;
            // Resistances are applied first, and armor is applied afterwards for players only.
            hit.ApplyResistance(damageModifiers, out mostResistantType);
            if (__instance.IsPlayer())
            {
                float bodyArmor = __instance.GetBodyArmor();
                hit.ApplyArmor(bodyArmor);
                __instance.DamageArmorDurability(hit);
            }

            float damagePoison = hit.m_damage.m_poison;
            float damageFire = hit.m_damage.m_fire;
            float damageSpirit = hit.m_damage.m_spirit;
            // Poison, fire and spirit are zeroed so ApplyDamage does not deal them instantly. They
            // are then added through their own Add methods below.
            hit.m_damage.m_poison = 0.0f;
            hit.m_damage.m_fire = 0.0f;
            hit.m_damage.m_spirit = 0.0f;
            __instance.ApplyDamage(hit, true, true, mostResistantType);
            __instance.AddFireDamage(damageFire);
            __instance.AddSpiritDamage(damageSpirit);
            __instance.AddPoisonDamage(damagePoison);
            __instance.AddFrostDamage(hit.m_damage.m_frost);
            __instance.AddLightningDamage(hit.m_damage.m_lightning);

            // Clearing the flag keeps a later melee hit from being treated as a projectile.
            Helper.NextDamageProjectile = false;

            return false;
        }
    }
}
