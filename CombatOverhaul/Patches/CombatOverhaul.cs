using System;
using CombatOverhaul.Classes;
using CombatOverhaul.System;
using CombatOverhaul.Utility;
using HarmonyLib;
using UnityEngine;

namespace CombatOverhaul.Patches;

public class CombatOverhaul
{
    /// <summary>
    /// The attack related patches.
    /// </summary>
    [HarmonyPatch(typeof(Attack))]
    private static class AttackPatch
    {
        /// <summary>
        /// By default, attacks speeds up the character's rotation. This prefix sets it to 0 so there's no rotation speed-up when attacking.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Attack.DoMeleeAttack))]
        public static void DoMeleeAttackRotationPrefix(Attack __instance)
        {
            __instance.m_speedFactor = 0f;
            __instance.m_speedFactorRotation = 0f;
        }

        /// <summary>
        /// This handles the scaled sneak attack damage increase.
        /// This is done in a prefix to change only the backstabBonus field.
        /// If changing m_backstabBonus directly, SetLevel in ItemData would override the change.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Attack.DoMeleeAttack))]
        public static void DoMeleeAttackSneakPrefix(Attack __instance, ref ItemDrop.ItemData __state)
        {
            // Keep the original item so the postfix can hand durability back to it; the attack
            // runs on a copy from here on.
            __state = __instance.m_weapon;
            // Record the unscaled bonus before it is replaced. The sneak XP postfix on
            // Humanoid.OnDamaged reads this value.
            COSneak.co_backstabBonus = __instance.m_weapon.m_shared.m_backstabBonus;
            // The copy lets the scaled backstab bonus live only for this attack. Writing it into
            // the original item's shared data would be undone when SetLevel in ItemData rewrites
            // it.
            __instance.m_weapon = __instance.m_weapon.Copy();
            // The bonus is scaled by the attacker's Sneak skill factor. The last argument is false
            // because this is the melee path.
            __instance.m_weapon.m_shared.m_backstabBonus = COSneak.GetBackstabBonus(__instance.m_weapon.m_shared.m_backstabBonus, __instance.m_character.GetSkillFactor(Skills.SkillType.Sneak), false);
        }

        /// <summary>
        /// Durability spent during the attack was taken from the copy, so it is written back to the
        /// original item. Without this, melee attacks would never wear the weapon down.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(Attack.DoMeleeAttack))]
        public static void DoMeleeAttackSneakPostfix(Attack __instance, ItemDrop.ItemData __state)
        {
            // Only durability is carried back. Every other change made to the copy is thrown away
            // with it.
            __state.m_durability = __instance.m_weapon.m_durability;
        }

        /// <summary>
        /// Area attacks use the same copy-and-restore scheme as DoMeleeAttack, so both stay in
        /// step.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Attack.DoAreaAttack))]
        public static void DoAreaAttackSneakPrefix(Attack __instance, ref ItemDrop.ItemData __state)
        {
            __state = __instance.m_weapon;
            COSneak.co_backstabBonus = __instance.m_weapon.m_shared.m_backstabBonus;
            __instance.m_weapon = __instance.m_weapon.Copy();
            __instance.m_weapon.m_shared.m_backstabBonus = COSneak.GetBackstabBonus(__instance.m_weapon.m_shared.m_backstabBonus, __instance.m_character.GetSkillFactor(Skills.SkillType.Sneak), false);
        }

        /// <summary>
        /// Writes area-attack durability wear back to the original item, as the melee postfix does.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(Attack.DoAreaAttack))]
        public static void DoAreaAttackSneakPostfix(Attack __instance, ItemDrop.ItemData __state)
        {
            __state.m_durability = __instance.m_weapon.m_durability;
        }

        /// <summary>
        /// Handles attack chaining with battleaxes.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(Attack.Update))]
        public static void UpdatePostfix(Attack __instance)
        {
            // With chaining disabled, the game's own chain handling stays unchanged.
            if(!ConfigSettings.EnableBattleaxesAttackChaining.Value)
            {
                return;
            }
            // When the current chain level reaches the last level, the next level is set to 1.
            // This lets battleaxe combos loop from the second swing instead of stopping. The name
            // test is case-sensitive here, unlike the ObjectDB patches.
            if(__instance.m_weapon.m_shared.m_name.StartsWith("$item_battleaxe") && __instance.m_currentAttackCainLevel + 1 >= __instance.m_attackChainLevels)
            {
                __instance.m_nextAttackChainLevel = 1;
            }
        }
    }

    /// <summary>
    /// The ItemData (item tooltips are defined here) related patches.
    /// </summary>
    [HarmonyPatch(typeof(ItemDrop.ItemData))]
    private static class ItemDataPatch
    {
        /// <summary>
        /// This handles the calculations for the new sneak attack damage shown in the tooltip.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(ItemDrop.ItemData.GetTooltip), new[] { typeof(ItemDrop.ItemData), typeof(int), typeof(bool) })]
        public static void GetTooltipPostfix(ref string __result, ItemDrop.ItemData item, int qualityLevel, bool crafting)
        {
            // The tooltip is left alone only when scaling is off and both multipliers are neutral.
            // Any one of these settings changing the result needs the extra text.
            if (!ConfigSettings.EnableSneakAttackScaling.Value && 
                ConfigSettings.MeleeSneakAttackMultiplier.Value == 1f &&
                ConfigSettings.RangedSneakAttackMultiplier.Value == 1f)
            {
                return;
            }

            // Find the string that looks like this: $item_backstab: <color=orange>3x</color>
            var backstabStr = string.Format("$item_backstab: <color=orange>{0}x</color>", item.m_shared.m_backstabBonus);
            // The search string must match the game's tooltip text exactly, including the default
            // formatting of the float bonus. If it does not match, the tooltip is returned
            // unchanged.
            var backstabStrIndex = __result.IndexOf(backstabStr);
            if (backstabStrIndex < 0) return;

            // The skill factor comes from the local player, whatever item is being inspected.
            var player = Player.m_localPlayer;
            var isBow = item.m_shared.m_skillType == Skills.SkillType.Bows;
            var bonusTotal = COSneak.GetBackstabBonus(item.m_shared.m_backstabBonus, player.GetSkillFactor(Skills.SkillType.Sneak), isBow);

            // The scaled value is appended right after the original, so both are shown, e.g. "3x
            // (4.5x)". The "#.##" format keeps at most two decimals.
            __result = __result.Insert(backstabStrIndex + backstabStr.Length, string.Format(" <color=yellow>({0:#.##}x)</color>", bonusTotal));
        }
    }

    /// <summary>
    /// The ObjectDB related patches.
    /// </summary>
    [HarmonyPatch(typeof(ObjectDB))]
    private static class ObjectDbPatch
    {
        /// <summary>
        /// This is an action that will run when making changes to weapon stats (e.g. attack rotation speed)
        /// </summary>
        private static Action<ItemDrop> ApplyWeaponStatChanges { get; set; }

        /// <summary>
        /// This changes weapons' stats from their custom config values when the game loads up.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(ObjectDB.UpdateItemHashes))]
        public static void UpdateItemHashesPostfix(ObjectDB __instance)
        {
            // Handlers are chosen from the config when this postfix runs. They are then applied to
            // every item prefab that has an ItemDrop component.
            GetWeaponStatChanges();
            foreach (var obj in __instance.m_items)
            {
                var itemDrop = obj.GetComponent<ItemDrop>();
                // Unity's implicit bool check skips objects without an ItemDrop, including
                // destroyed ones.
                if (itemDrop)
                    ApplyWeaponStatChanges?.Invoke(itemDrop);
            }
        }

        /// <summary>
        /// This handles applying stat changes for swords.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the sword.</param>
        private static void ApplySwordsStatChanges(ItemDrop itemDrop)
        {
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_sword", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.SwordsAttackRotationModifier.Value;
                itemDrop.m_itemData.m_shared.m_secondaryAttack.m_speedFactorRotation = ConfigSettings.SwordsSpecialAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// This handles applying stat changes for knives.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the knife.</param>
        private static void ApplyKnivesStatChanges(ItemDrop itemDrop)
        {
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_knife", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.KnivesAttackRotationModifier.Value;
                itemDrop.m_itemData.m_shared.m_secondaryAttack.m_speedFactorRotation = ConfigSettings.KnivesSpecialAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// This handles applying stat changes for clubs and maces.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the club.</param>
        private static void ApplyClubsStatChanges(ItemDrop itemDrop)
        {
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_club", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.ClubsAttackRotationModifier.Value;
            }
            // Maces share the club rotation settings. Unlike clubs, they also get the
            // special-attack rotation modifier.
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_mace", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.ClubsAttackRotationModifier.Value;
                itemDrop.m_itemData.m_shared.m_secondaryAttack.m_speedFactorRotation = ConfigSettings.ClubsSpecialAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// This handles applying stat changes for sledgehammers.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the sledgehammer.</param>
        private static void ApplySledgehammersStatChanges(ItemDrop itemDrop)
        {
            // Stagbreaker is matched by its exact name because it does not use the "$item_sledge"
            // prefix.
            if (itemDrop.m_itemData.m_shared.m_name.Equals("$item_stagbreaker", StringComparison.OrdinalIgnoreCase) ||
                itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_sledge", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.SledgehammersAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// This handles applying stat changes for polearms.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the polearm.</param>
        private static void ApplyPolearmsStatChanges(ItemDrop itemDrop)
        {
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_atgeir", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.PolearmsAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// This handles applying stat changes for spears.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the spear.</param>
        private static void ApplySpearsStatChanges(ItemDrop itemDrop)
        {
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_spear", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.SpearsAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// This handles applying stat changes for axes.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the axe.</param>
        private static void ApplyAxesStatChanges(ItemDrop itemDrop)
        {
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_axe", StringComparison.OrdinalIgnoreCase))
            {
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.AxesAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// This handles applying stat changes for battleaxes.
        /// Config settings must be enabled.
        /// </summary>
        /// <param name="itemDrop">The item drop component of the battleaxe.</param>
        private static void ApplyBattleaxesStatChanges(ItemDrop itemDrop)
        {
            if (itemDrop.m_itemData.m_shared.m_name.StartsWith("$item_battleaxe", StringComparison.OrdinalIgnoreCase))
            {
                // Battleaxes are the only group whose movement modifier is also changed, besides
                // its rotation.
                itemDrop.m_itemData.m_shared.m_movementModifier = ConfigSettings.BattleaxesMovementSpeedModifier.Value;
                itemDrop.m_itemData.m_shared.m_attack.m_speedFactorRotation = ConfigSettings.BattleaxesAttackRotationModifier.Value;
                itemDrop.m_itemData.m_shared.m_secondaryAttack.m_speedFactorRotation = ConfigSettings.BattleaxesSpecialAttackRotationModifier.Value;
            }
        }

        /// <summary>
        /// Adds the enabled weapon stat changes to the action.
        /// </summary>
        private static void GetWeaponStatChanges()
        {
            // Each enabled weapon group adds its own handler. Groups that are disabled keep the
            // game's values.
            ApplyWeaponStatChanges = null;
            if (ConfigSettings.EnableSwordsStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplySwordsStatChanges;
            }
            if (ConfigSettings.EnableKnivesStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplyKnivesStatChanges;
            }
            if (ConfigSettings.EnableClubsStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplyClubsStatChanges;
            }
            if (ConfigSettings.EnableSledgehammersStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplySledgehammersStatChanges;
            }
            if (ConfigSettings.EnablePolearmsStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplyPolearmsStatChanges;
            }
            if (ConfigSettings.EnableSpearsStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplySpearsStatChanges;
            }
            if (ConfigSettings.EnableAxesStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplyAxesStatChanges;
            }
            if (ConfigSettings.EnableBattleaxesStatChanges.Value)
            {
                ApplyWeaponStatChanges += ApplyBattleaxesStatChanges;
            }
        }
    }

    /// <summary>
    /// The projectile related patches.
    /// </summary>
    [HarmonyPatch(typeof(Projectile))]
    private static class ProjectilePatch
    {
        /// <summary>
        /// This indicates that the attack is a projectile attack.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Projectile.OnHit))]
        public static void OnHitPrefix(Projectile __instance, Collider collider, Vector3 hitPoint, bool water)
        {
            // The flag is set before OnHit, so blocking and damage code reached during the hit can
            // tell it apart from melee. The postfix clears it again.
            COUtils.co_isProjectile = true;
        }

        /// <summary>
        /// This handles the scaled sneak attack damage increase.
        /// This is done in a prefix to change only the backstabBonus field.
        /// If changing m_backstabBonus directly, SetLevel in ItemData would override the change.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Projectile.OnHit))]
        public static void OnHitSneakPrefix(Projectile __instance, Collider collider, Vector3 hitPoint, bool water)
        {
            // This overwrites the value the XP postfix reads, so projectile sneak XP uses this
            // fixed base and not the weapon's own bonus.
            COSneak.co_backstabBonus = 3f;
            // The projectile's own bonus field is scaled in place by the owner's Sneak skill
            // factor. The last argument is true because this is the ranged path.
            __instance.m_backstabBonus = COSneak.GetBackstabBonus(__instance.m_backstabBonus,
                                                                  __instance.m_owner.GetSkillFactor(Skills.SkillType.Sneak),
                                                                  true);
        }

        /// <summary>
        /// This indicates that the attack is no longer a projectile attack.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(nameof(Projectile.OnHit))]
        public static void OnHitPostfix(Projectile __instance, Collider collider, Vector3 hitPoint, bool water)
        {
            // Resetting the flag keeps later melee hits from being treated as projectile hits.
            COUtils.co_isProjectile = false;
        }
    }

    /// <summary>
    /// The humanoid related patches.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid))]
    private static class HumanoidPatch
    {
        /// <summary>
        /// This handles changes to blocking mechanics, including protection arcs and damage reduction.
        /// Additionally, blocking with a heavy tower shield blocks all of the damage.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Humanoid.BlockAttack))]
        public static bool BlockAttackPrefix(Humanoid __instance, HitData hit, Character attacker, ref bool __result)
        {
            // This prefix replaces the game's BlockAttack entirely; every path returns false.
            var itemData = __instance.GetCurrentBlocker();
            if (itemData == null)
            {
                __result = false;
                return false;
            }
            // This default is only a fallback. Both branches below replace it with a configured
            // arc.
            var forward = 0.707f; // Normal protection arc of blocking with a non-tower shield.

            var isTowerShield = itemData.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield;
            var isBlockingWithTowerShield = false;
            // A tower shield with a movement modifier of -0.05 or higher counts as light and uses
            // the normal shield arc. Only heavier tower shields get the tower arc and the
            // tower-shield rules below.
            if (!isTowerShield || itemData.m_shared.m_movementModifier >= -0.05f) // Not a tower shield or a light tower shield (that has less movement penalty).
            {
                forward = ConfigSettings.ShieldProtectionArc.Value;
            }
            else if (isTowerShield) // Is heavy tower shield (bigger movement penalty).
            {
                forward = ConfigSettings.TowerShieldProtectionArc.Value;
                isBlockingWithTowerShield = true;
            }
            // Dot compares the hit direction with the facing direction. For example, with an arc
            // value of 0.707, any hit whose dot product is greater than -0.707 comes from outside
            // the arc and leaves the method here unblocked, and none of the blocking steps below run.
            if (Vector3.Dot(hit.m_dir, __instance.transform.forward) > -forward)
            {
                __result = false;
                return false;
            }

            // A parry needs three things: a timed-block bonus above 1, an active block timer (-1
            // means not blocking), and a timer still inside the configured parry window.
            var isParryAction = itemData.m_shared.m_timedBlockBonus > 1f &&
                                __instance.m_blockTimer != -1f && 
                                __instance.m_blockTimer < ConfigSettings.ParryTimeWindow.Value;

            var skillFactor = __instance.GetSkillFactor(Skills.SkillType.Blocking);
            var normalBlockPower = itemData.GetBlockPower(skillFactor);
            var blockPower = normalBlockPower;

            if (isParryAction) // Increase the block power during the parry action.
            {
                blockPower *= itemData.m_shared.m_timedBlockBonus;
            }

            var damage = hit.GetTotalBlockableDamage();
            // Damage to block is capped at block power. For example, 40 damage against 30 power
            // blocks 30, so the percentage is 1. With 15 damage, 15 is blocked and the percentage
            // is 0.5.
            var damageToBlock = Mathf.Min(damage, blockPower);
            // Clamp01 keeps the ratio in 0..1, so stamina and durability costs never go above
            // their full amounts.
            var blockPowerPercentage = Mathf.Clamp01(damageToBlock / blockPower);
            var staminaUsed = __instance.m_blockStaminaDrain * blockPowerPercentage;

            if (isBlockingWithTowerShield)
            {
                // Heavy tower shields pay 60% of the normal stamina cost.
                staminaUsed *= 0.6f; // 40% less stamina is used if the damage is blocked with a heavy tower shield.
            }

            // Stamina is spent before HaveStamina is checked, so a block that drains the last
            // stamina counts as having none.
            __instance.UseStamina(staminaUsed);

            var haveStamina = __instance.HaveStamina();
            // Full blocking needs stamina left and enough block power. This value drives the
            // perfect-block effect, attacker stagger and push-force reduction.
            var blockedFullAmount = haveStamina && blockPower >= damage;
            var damageNotFullyBlockedWithTowerShield = isBlockingWithTowerShield && blockPower < damage;

            if (haveStamina) // Damage received is not affected by blocking if the player does not have stamina.
            {
                // Status effects are cleared only when the block succeeded with stamina.
                hit.m_statusEffect = ""; // Reset the status effects.
                if (!isBlockingWithTowerShield)
                {
                    hit.BlockDamage(damageToBlock);
                    DamageText.instance.ShowText(DamageText.TextType.Blocked, hit.m_point + Vector3.up * 0.5f, damageToBlock);
                }
                else if (isBlockingWithTowerShield) // Blocking with a heavy tower shield blocks all of the damage.
                {
                    // Heavy tower shields block the whole hit, even beyond block power. The
                    // shortfall is charged as extra stamina below.
                    hit.BlockDamage(damage);
                    DamageText.instance.ShowText(DamageText.TextType.Blocked, hit.m_point + Vector3.up * 0.5f, damage);
                }
            }

            if (damageNotFullyBlockedWithTowerShield) // When blocking with a tower shield, if the damage was not fully blocked, use extra stamina.
            {
                // The extra cost equals the damage above block power. For example, 50 damage
                // against 35 power costs 15 more stamina.
                staminaUsed = damage - blockPower;
                __instance.UseStamina(staminaUsed);
                haveStamina = __instance.HaveStamina();
            }

            // Running out of stamina always causes a stagger. A partial block causes one only when
            // not using a heavy tower shield.
            if (!haveStamina || (!blockedFullAmount && !isBlockingWithTowerShield)) // Don't do stagger from blocking when blocking with a heavy tower shield.
            {
                __instance.Stagger(hit.m_dir);
            }

            // Weapon durability is reduced based on the amount of damage blocked.
            if (itemData.m_shared.m_useDurability)
            {
                // Durability drain scales with the share of block power used. For example, a drain
                // of 1 with half the power used costs 0.5.
                var drain = itemData.m_shared.m_useDurabilityDrain *
                            blockPowerPercentage;
                itemData.m_durability -= drain;
            }

            // Parries give twice the Blocking skill gain of a normal block.
            __instance.RaiseSkill(Skills.SkillType.Blocking, isParryAction ? 2f : 1f);
            itemData.m_shared.m_blockEffect.Create(hit.m_point, Quaternion.identity, null, 1f);

            // Parry effects need an attacker, a parry, and a hit that was fully blocked.
            if (attacker && isParryAction && blockedFullAmount)
            {
                __instance.m_perfectBlockEffect.Create(hit.m_point, Quaternion.identity, null, 1f);

                // Stagger attacker
                if (attacker.m_staggerWhenBlocked && (!COUtils.co_isProjectile || ConfigSettings.EnableRemoteParry.Value))
                {
                    attacker.Stagger(-hit.m_dir);
                }
            }

            // The push force is reduced if damage is blocked fully.
            // For towers shields, damage blocking was added (see if(haveStamina) above).
            // With parrying, the attacker gets pushed back as well.
            if (blockedFullAmount)
            {
                // The percentage is at most 1, so the push force is cut to at most half, and a
                // quarter with a heavy tower shield.
                var blockedPushForceModifier = Mathf.Clamp01(blockPowerPercentage * 0.5f);
                if (isBlockingWithTowerShield)
                {
                    blockedPushForceModifier *= 0.5f; // The push force is halved again when blocking with a heavy tower shield.
                }
                hit.m_pushForce *= blockedPushForceModifier;

                if (attacker && isParryAction)
                {
                    var isProjectile = COUtils.co_isProjectile;

                    var hitDataToEnemy = new HitData();
                    // The recoil force grows as the defender's push modifier shrinks. Projectile
                    // parries send zero push force.
                    hitDataToEnemy.m_pushForce = itemData.GetDeflectionForce() * (1f - blockedPushForceModifier) * (isProjectile ? 0f : 1f);
                    
                    // Recoil direction
                    hitDataToEnemy.m_dir = attacker.transform.position - __instance.transform.position;
                    // Flattening the direction keeps the recoil horizontal, and normalising it
                    // makes the distance between the two characters irrelevant.
                    hitDataToEnemy.m_dir.y = 0;
                    hitDataToEnemy.m_dir.Normalize();
                    attacker.Damage(hitDataToEnemy);
                }
            }

            __result = true;
            return false;
        }

        /// <summary>
        /// This handles the draw percentage of bows.
        /// This also allows the modding of draw speeds.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Humanoid.GetAttackDrawPercentage))]
        public static bool GetAttackDrawPercentagePrefix(Humanoid __instance, ref float __result)
        {
            var weapon = __instance.GetCurrentWeapon();
            // Weapons without a minimum hold time, and characters not drawing, report 0 draw.
            if (weapon != null && weapon.m_shared.m_holdDurationMin > 0f && __instance.m_attackDrawTime > 0f)
            {
                var skillFactor = __instance.GetSkillFactor(weapon.m_shared.m_skillType);
                var holdDurationMin = weapon.m_shared.m_holdDurationMin;
                // Only apply for bows.
                if (weapon.m_shared.m_skillType == Skills.SkillType.Bows)
                {
                    // The configured base draw speed shortens the hold time only for bows.
                    holdDurationMin -= ConfigSettings.BaseDrawSpeed.Value;
                }
                // Example: hold 2.5, base 0.5, skill factor 0.5, multiplier 1 gives 2 / 1.5 ≈ 1.33
                // s. After 1 s of drawing that is 0.75 drawn.
                var drawDuration = holdDurationMin / (1f + skillFactor * ConfigSettings.DrawSpeedSkillFactorMultiplier.Value);

                // Written as !(num > 0) so that zero, negative and NaN hold times all count as
                // fully drawn.
                if (!(drawDuration > 0)) // If there is no hold duration after decreasing it with skill factor/multiplier, bow is drawn fully.
                {
                    __result = 1;
                    return false;
                }
                __result = Mathf.Clamp01(__instance.m_attackDrawTime / drawDuration);
                return false;
            }

            __result = 0;
            return false;
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(Humanoid.OnDamaged))]
        public static void OnDamagedSneakPostfix(Humanoid __instance, HitData hit)
        {
            // XP is given only when the multiplier is positive, the attacker is a player, and the
            // target has an AI that is not alerted (players have none).
            if (ConfigSettings.SneakAttackXPMultiplier.Value > 0f &&
                hit.HaveAttacker() && hit.GetAttacker().IsPlayer() && __instance.m_baseAI != null && !__instance.m_baseAI.IsAlerted())
            {
                // The base is the bonus last stored by the attack or projectile prefix, so it
                // reflects whichever of them ran most recently.
                var xpMultiplier = COSneak.co_backstabBonus * ConfigSettings.SneakAttackXPMultiplier.Value;
                
                // Non-projectile xp multiplier is hard-coded to be 3x.
                if (!COUtils.co_isProjectile)
                {
                    xpMultiplier *= 3;
                }
                hit.GetAttacker().RaiseSkill(Skills.SkillType.Sneak, xpMultiplier);
            }
        }
    }

    /// <summary>
    /// The player related patches.
    /// </summary>
    [HarmonyPatch(typeof(Player))]
    private static class PlayerPatch
    {
        /// <summary>
        /// This handles changes to negative stamina.
        /// This allows characters to have negative stamina (i.e. for exhaustion).
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Player.RPC_UseStamina))]
        public static bool RPC_UseStaminaPrefix(Player __instance, long sender, float v)
        {
            // With negative stamina disabled, the game's own RPC runs unchanged.
            if (!ConfigSettings.EnableNegativeStamina.Value)
            {
                return true;
            }
            var staminaRegenDelay = 0f;
            if (v != 0f)
            {
                __instance.m_stamina -= v;
                if (__instance.m_stamina < 0f)
                {
                    // Stamina below zero becomes extra regen delay equal to the time it would take
                    // to regenerate the deficit. For example, -20 stamina at 10 regen gives 2 s,
                    // capped at 50 / 10 = 5 s. Stamina itself is then reset to 0.
                    staminaRegenDelay = __instance.m_stamina / __instance.m_staminaRegen * -1;
                    var delayCap = 50f / __instance.m_staminaRegen;
                    staminaRegenDelay = staminaRegenDelay > delayCap ? delayCap : staminaRegenDelay;
                    __instance.m_stamina = 0f;
                }
            }
            // The timer is set even when v is 0, so any stamina use restarts the regen delay.
            __instance.m_staminaRegenTimer = __instance.m_staminaRegenDelay + staminaRegenDelay;
            return false;
        }

        /// <summary>
        /// This handles changes to negative stamina.
        /// This allows characters to have negative stamina (i.e. for exhaustion).
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Player.HaveStamina))]
        public static bool HaveStaminaPrefix(Player __instance, ref bool __result, float amount = 0f)
        {
            if (!ConfigSettings.EnableNegativeStamina.Value)
            {
                return true;
            }
            float stamina;
            // For characters this client does not own, stamina is read from the synced ZDO,
            // defaulting to max stamina. This is the same "stamina" key UpdateStatsPrefix writes.
            if (__instance.m_nview.IsValid() && !__instance.m_nview.IsOwner())
            {
                stamina = __instance.m_nview.GetZDO().GetFloat("stamina", __instance.m_maxStamina);
            }
            else
            {
                stamina = __instance.m_stamina;
            }
            // The requested amount is ignored. Any stamina above zero counts as enough.
            __result = stamina > 0;
            return false;
        }

        [HarmonyPrefix]
        [HarmonyPatch(nameof(Player.GetJogSpeedFactor))]
        public static bool GetJogSpeedFactorPrefix(Player __instance, ref float __result)
        {
            // This replaces the game's jog speed. While a bow is being drawn, the configured
            // multiplier applies on top of the equipment modifier.
            __result = (1f + __instance.m_equipmentMovementModifier) * 
                       (__instance.m_attackDrawTime > 0 //The movement speed is changed when the character is drawing a bow.
                       ? ConfigSettings.MovementSpeedMultiplier.Value
                       : 1f);
            return false;
        }

        /// <summary>
        /// This handles changes to negative stamina.
        /// Weight is now supported.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Player.UpdateStats))]
        public static bool UpdateStatsPrefix(Player __instance, float dt)
        {
            // This prefix replaces Player.UpdateStats. Nothing is updated during the intro or
            // while teleporting.
            if (__instance.InIntro() || __instance.IsTeleporting())
                return false;

            __instance.m_timeSinceDeath += dt;
            __instance.UpdateMovementModifier();
            __instance.UpdateFood(dt);

            var isEncumbered = __instance.IsEncumbered();

            var maxStamina = __instance.GetMaxStamina();
            var staminaRegenMultiplier = 1f;

            if (__instance.IsBlocking())
            {
                staminaRegenMultiplier *= ConfigSettings.BlockingStaminaRegenMultiplier.Value;
            }

            // Regen stops while swimming off the ground, attacking, dodging, wall running or
            // encumbered. This overrides the blocking multiplier above.
            if ((!((!__instance.IsSwiming() || __instance.IsOnGround()) &&
                (!__instance.InAttack() && !__instance.InDodge())) || __instance.m_wallRunning) || isEncumbered
            )
            {
                staminaRegenMultiplier = 0f;
            }

            // Regen rises as stamina falls. For example, at half stamina with a time multiplier of
            // 1, the rate is 1.5 times the base regen.
            var staminaRegen = (__instance.m_staminaRegen +
                                (1f - __instance.m_stamina / maxStamina) * __instance.m_staminaRegen *
                                __instance.m_staminaRegenTimeMultiplier) * staminaRegenMultiplier;

            var modifier = 1f;
            // Status effects may scale the regen rate after the blocking and state multipliers.
            __instance.m_seman.ModifyStaminaRegen(ref modifier);
            staminaRegen *= modifier;

            __instance.m_staminaRegenTimer -= dt;
            // Regen waits until the delay timer, including any extra delay from negative stamina,
            // has run out.
            if (__instance.m_stamina < maxStamina && __instance.m_staminaRegenTimer <= 0f)
            {
                __instance.m_stamina = Mathf.Min(maxStamina, __instance.m_stamina + staminaRegen * dt);
            }

            // Stamina is published every update so other clients can read it in HaveStaminaPrefix.
            __instance.m_nview.GetZDO().Set("stamina", __instance.m_stamina);

            if (isEncumbered)
            {
                // Encumbrance drains stamina only while the player is actually moving.
                if (__instance.m_moveDir.magnitude > 0.1f)
                {
                    __instance.UseStamina(__instance.m_encumberedStaminaDrain * dt);
                }
                __instance.m_seman.AddStatusEffect("Encumbered");
                __instance.ShowTutorial("encumbered");
            }
            else
            {
                __instance.m_seman.RemoveStatusEffect("Encumbered");
            }

            if (!__instance.HardDeath())
            {
                __instance.m_seman.AddStatusEffect("SoftDeath");
            }
            else
            {
                __instance.m_seman.RemoveStatusEffect("SoftDeath");
            }
            __instance.UpdateEnvStatusEffects(dt);

            return false;
        }

        /// <summary>
        /// This makes the character rotate with the camera when holding a weapon while not running or emoting.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(Player.AlwaysRotateCamera))]
        public static bool AlwaysRotateCameraPrefix(Player __instance, ref bool __result)
        {
            // When rotation is disabled, or no real weapon is held, the game's own rule decides.
            if (ConfigSettings.EnableCameraCharacterRotation.Value)
            {
                // Unarmed, running or emoting characters keep the game's default rotation
                // behaviour.
                if (__instance.GetCurrentWeapon() != null &&
                    __instance.GetCurrentWeapon() != __instance.m_unarmedWeapon.m_itemData && !__instance.IsRunning() &&
                    !__instance.InEmote())
                {
                    __result = true;
                    return false;
                }
            }
            return true;
        }
    }
}
