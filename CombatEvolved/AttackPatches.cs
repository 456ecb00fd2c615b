using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CombatEvolved
{
    [HarmonyPatch(typeof(Attack))]
    public static class AttackPatches
    {
        public class PlayerAttackInfo
        {
            public Attack LastAttack;
            public Single LastAttackTime;
            public Boolean LastAttackHit;
            public Int32 ConsecutiveHits;

            public void SetAttack(Attack newAttack)
            {
                LastAttack = newAttack;
                LastAttackTime = Time.time;
                LastAttackHit = false;
            }

            public void Reset(Attack newAttack)
            {
                LastAttack = newAttack;
                LastAttackTime = 0f;
                LastAttackHit = false;
                ConsecutiveHits = 0;
            }
        }

        /// <summary>
        /// Keyed by player ID and never pruned; an entry is created on a player's first attack in
        /// StartPrefix.
        /// </summary>
        private static Dictionary<Int64, PlayerAttackInfo> PlayerAttackInfos = new Dictionary<Int64, PlayerAttackInfo>();

        public static PlayerAttackInfo GetPlayerAttackInfo(Player player)
        {
            PlayerAttackInfos.TryGetValue(player.GetPlayerID(), out PlayerAttackInfo playerAttackInfo);
            return playerAttackInfo;
        }

        [HarmonyPrefix]   // method is called at the very beginning of the Attack.FireProjectileBurst method
        [HarmonyPatch("FireProjectileBurst")]
        public static void FireProjectileBurstPrefix(Attack __instance)
        {
            if (!__instance.m_character.IsPlayer())
                return;

            if (__instance.m_weapon.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Bow)   // do custom bow mechanics only
                return;

            if (Plugin.UseVanillaBowMechanics.Value) return;

            // Spread falls from 20 at skill 0 to 0 at full bow skill.
            __instance.m_projectileAccuracyMin = 20f * (1f - __instance.m_character.GetSkillFactor(Skills.SkillType.Bows));    // lower bow base accuracy
        }

        /// <summary>
        /// Returning false skips the game's own Attack.Start for players; other characters keep the
        /// normal code path.
        /// </summary>
        [HarmonyPrefix]   // method replaces the vanilla behaviour
        [HarmonyPatch("Start")]
        public static Boolean StartPrefix(Attack __instance, Humanoid character, Rigidbody body, ZSyncAnimation zanim,
            CharacterAnimEvent animEvent, VisEquipment visEquipment, ItemDrop.ItemData weapon, Attack previousAttack,
            Single timeSinceLastAttack, Single attackDrawPercentage, ref Boolean __result)
        {
            // code below is the modified version of Attack.Start
            
            // skip modding if attacker is not a player
            if (!character.IsPlayer())
                return true;

            if (__instance.m_attackAnimation == "")     // if there is no attack animation, stop the attack sequence
            {
                __result = false;      // attack sequence was unsuccessful
                return false;
            }

            Player player = character as Player;
            PlayerAttackInfo playerAttackInfo = GetPlayerAttackInfo(player);   // get player's latest attack info
            if (playerAttackInfo == null)
            {
                playerAttackInfo = new PlayerAttackInfo();
                PlayerAttackInfos[player.GetPlayerID()] = playerAttackInfo;
            }

            __instance.m_character = character;
            __instance.m_baseAI = __instance.m_character.GetComponent<BaseAI>();
            __instance.m_body = body;
            __instance.m_zanim = zanim;
            __instance.m_animEvent = animEvent;
            __instance.m_visEquipment = visEquipment;
            __instance.m_weapon = weapon;
            __instance.m_attackDrawPercentage = attackDrawPercentage;
            // A zero mask means the layer masks have not been built yet, so they are built once
            // and shared by all attacks.
            if (Attack.m_attackMask == 0)
            {
                Attack.m_attackMask = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "piece_nonsolid",
                    "character", "character_net", "character_ghost", "hitbox", "character_noenv", "vehicle");
                Attack.m_attackMaskTerrain = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece",
                    "piece_nonsolid", "terrain", "character", "character_net", "character_ghost", "hitbox", "character_noenv", "vehicle");
            }
            Single staminaUsage = __instance.GetStaminaUsage();
            // The extra 0.1 stamina keeps an attack from starting that would leave the player at
            // exactly zero.
            if (staminaUsage > 0f && !character.HaveStamina(staminaUsage + 0.1f))       // if player does not have enough stamina, stop the attack sequence
            {
                if (character.IsPlayer())
                    Hud.instance.StaminaBarNoStaminaFlash();
                __instance.m_currentAttackCainLevel = 0;     // reset attack chain level
                // A failed attack also breaks the combo, so consecutive hits start again from
                // zero.
                playerAttackInfo.Reset(null);      // reset attack info
                __result = false;      // attack sequence was unsuccessful
                return false;
            }
            if (!Attack.HaveAmmo(character, __instance.m_weapon))     // if the character does not have ammo, stop the attack sequence
            {
                __result = false;      // attack sequence was unsuccessful
                return false;
            }

            Attack.EquipAmmoItem(character, __instance.m_weapon);

            /* code below controls attack chaining - which attack is next in the attack chain, and so on */

            // determine the next attack in the chain
            if (__instance.m_attackChainLevels > 1)     // below code becomes relevant if the weapon has more than 1 attack in its chain
            {
                // Weapon skill types not listed below keep the 0.2s timeout and get no consecutive
                // hit bonus.
                float chainAttackTimeout = 0.2f;      // set default chain attack timeout (0.2s)
                Single consecutiveHitMultiplier = 0f;     // consecutive attack multiplier value, cumulative
                switch (weapon.m_shared.m_skillType)
                {
                    case Skills.SkillType.Axes:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutAxes.Value;      // set chain attack timeout for axes
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierAxes.Value;    // consecutive attack multiplier for axes
                        break;
                    case Skills.SkillType.Clubs:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutClubs.Value;     // clubs
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierClubs.Value;
                        break;
                    case Skills.SkillType.Knives:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutKnives.Value;    // knives
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierKnives.Value;
                        break;
                    case Skills.SkillType.Pickaxes:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutPickaxes.Value;    // pickaxes
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierPickaxes.Value;
                        break;
                    case Skills.SkillType.Polearms:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutPolearms.Value;    // polearms
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierPolearms.Value;
                        break;
                    case Skills.SkillType.Spears:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutSpears.Value;    // spears
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierSpears.Value;
                        break;
                    case Skills.SkillType.Swords:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutSwords.Value;    // swords
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierSwords.Value;
                        break;
                    case Skills.SkillType.Unarmed:
                        chainAttackTimeout = Plugin.ChainAttackTimeoutUnarmed.Value;    // unarmed
                        consecutiveHitMultiplier = Plugin.ConsecutiveHitMultiplierUnarmed.Value;
                        break;
                }
                if (previousAttack != null && previousAttack.m_attackAnimation == __instance.m_attackAnimation)     // if the weapon has multiple attacks, set proper attack chain level index. Example: fists weapon has 2 attack chain levels, each attack uses different animation (left hook and right hook animations)
                    __instance.m_currentAttackCainLevel = previousAttack.m_nextAttackChainLevel;

                // Going past the timeout restarts the chain and clears the consecutive hit count.
                if (timeSinceLastAttack > chainAttackTimeout)     // if too much time passed since last attack, the attack chain will be reset to 0 (first attack in the chain)
                {
                    __instance.m_currentAttackCainLevel = 0;
                    playerAttackInfo.Reset(__instance);
                }
                else if (Plugin.ContinuousChainedAttacks.Value && __instance.m_attackChainLevels > 2)     // continuous attack chain mode with consecutive hit bonus/penalty
                {
                    // The bonus uses the count before this attack is added: with 3 hits in a row
                    // and a multiplier of 0.1, the damage multiplier rises by 0.3.
                    __instance.m_damageMultiplier += playerAttackInfo.ConsecutiveHits * consecutiveHitMultiplier;
                    if (playerAttackInfo.LastAttackHit)     // increase the amount of consecutive hits if the previous attack was a successful hit
                    {
                        playerAttackInfo.ConsecutiveHits++;
                    }
                    playerAttackInfo.SetAttack(__instance);
                    // The chain wraps back to the first attack instead of stopping at the last, so
                    // a combo can carry on indefinitely.
                    if (__instance.m_currentAttackCainLevel >= __instance.m_attackChainLevels - 1)     // cycle the chained attacks in the animation
                    {
                        __instance.m_currentAttackCainLevel = 0;
                    }
                }
                
                __instance.m_zanim.SetTrigger(__instance.m_attackAnimation + __instance.m_currentAttackCainLevel);     // apply attack animation sequence
            }
            else if (__instance.m_attackRandomAnimations >= 2)     // execute a random attack animation if there are multiple animations for it
            {
                __instance.m_zanim.SetTrigger(__instance.m_attackAnimation + UnityEngine.Random.Range(0, __instance.m_attackRandomAnimations));
            }
            else
                __instance.m_zanim.SetTrigger(__instance.m_attackAnimation);      // normal (non-chained) attack

            // The player turns to face the aim direction only on the first attack of a chain, so
            // follow-up attacks keep their heading.
            if (character.IsPlayer() && __instance.m_attackType != Attack.AttackType.None &&
                __instance.m_currentAttackCainLevel == 0)
            {
                if (ZInput.IsMouseActive() || __instance.m_attackType == Attack.AttackType.Projectile)
                {
                    character.transform.rotation = character.GetLookYaw();
                    __instance.m_body.rotation = character.transform.rotation;
                }
                else if (ZInput.IsGamepadActive() && !character.IsBlocking())
                {
                    if (character.GetMoveDir().magnitude > 0.3f)
                    {
                        character.transform.rotation = Quaternion.LookRotation(character.GetMoveDir());
                        __instance.m_body.rotation = character.transform.rotation;
                    }
                }
            }

            weapon.m_lastAttackTime = Time.time;
            __instance.m_animEvent.ResetChain();
            // Cleared here so only a hit from this attack, flagged in Character.Damage, can mark
            // it as successful.
            playerAttackInfo.LastAttackHit = false;

            __result = true;     // attack sequence was successful
            return false;
        }

        [HarmonyPrefix]   // method is called at the very beginning of the Attack.DoMeleeAttack method
        [HarmonyPatch("DoMeleeAttack")]
        public static void DoMeleeAttackPrefix(Attack __instance)
        {
            if (!__instance.m_character.IsPlayer())
                return;

            Player player = __instance.m_character as Player;
            // Indexed directly, so StartPrefix must already have made this player's entry.
            PlayerAttackInfo playerAttackInfo = PlayerAttackInfos[player.GetPlayerID()];
            // A melee swing from an attack other than the one tracked breaks the combo.
            if (playerAttackInfo.LastAttack != __instance)     // check if this attack is the latest attack in the attack chain
            {
                playerAttackInfo.Reset(null);
                return;
            }

            // Refreshed here so the 0.1s window in Character.Damage is measured from the moment of
            // the swing, not the start of the animation.
            playerAttackInfo.LastAttackTime = Time.time;
        }
    }
}
