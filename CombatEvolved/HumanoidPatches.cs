using System;
using HarmonyLib;
using UnityEngine;

namespace CombatEvolved
{
    [HarmonyPatch(typeof(Humanoid))]
    public static class HumanoidPatches
    {
        [HarmonyPrefix]   // method replaces the vanilla behaviour
        [HarmonyPatch("GetAttackDrawPercentage")]
        public static Boolean GetAttackDrawPercentagePrefix(Humanoid __instance, ref float __result)
        {
            // Returning true lets the game's own draw calculation run.
            if (Plugin.UseVanillaBowMechanics.Value) return true;

            ItemDrop.ItemData currentWeapon = __instance.GetCurrentWeapon();
            if (currentWeapon != null && currentWeapon.m_shared.m_holdDurationMin > 0f &&
                __instance.m_attackDrawTime > 0f)     // returns the current charge value from 0 to 1 (example: max charge will return 1)
            {
                float skillFactor = Mathf.Clamp01(__instance.GetSkillFactor(currentWeapon.m_shared.m_skillType));    // weapon skill factor
                // Draw time shrinks with the square of skill: a hold time of 2s at skill factor
                // 0.5 gives 2 × 0.5 × 0.5 = 0.5s; at full skill it is 0, which gives an instant
                // full draw.
                float drawDuration = currentWeapon.m_shared.m_holdDurationMin * (1f - skillFactor) * (1f - skillFactor);    // min time to reach max charge depending on weapon skill
                if (drawDuration <= 0f)
                    __result = 1f;      // bow attack draw percentage is the same as the vanilla game
                else
                    __result = Mathf.Clamp01(__instance.m_attackDrawTime / drawDuration);     // calculate how fast the bow charges up
            }
            else
                __result = 0f;

            return false;
        }

        [HarmonyPrefix]   // method replaces the vanilla behaviour
        [HarmonyPatch("BlockAttack")]
        public static Boolean BlockAttackPrefix(Humanoid __instance, HitData hit, Character attacker, ref Boolean __result)
        {
            // following piece of code allows to customise the block angles and parry knockback per shield size

            ItemDrop.ItemData currentBlocker = __instance.GetCurrentBlocker();
            if (currentBlocker == null)
            {
                __result = false;
                return false;
            }

            Single customShieldBlockAngle = 0f;
            Single customShieldKnockbackModifier = 0f;
            Boolean isShield = currentBlocker.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield;
            // Shield size is read from the movement penalty: down to -0.05 is small, down to -0.1
            // medium, anything lower large.
            if (!isShield)     // without shield
            {
                customShieldBlockAngle = Plugin.NoShieldBlockAngle.Value;
            }
            else if (isShield && currentBlocker.m_shared.m_movementModifier >= -0.05f)     // buckler
            {
                customShieldBlockAngle = Plugin.ShieldBlockAngleSmall.Value;
                customShieldKnockbackModifier = Plugin.ShieldParryKnockbackSmall.Value;
            }
            else if (isShield && currentBlocker.m_shared.m_movementModifier >= -0.1f)      // round shield
            {
                customShieldBlockAngle = Plugin.ShieldBlockAngleMedium.Value;
                customShieldKnockbackModifier = Plugin.ShieldParryKnockbackMedium.Value;
            }
            else     // tower shield
            {
                customShieldBlockAngle = Plugin.ShieldBlockAngleLarge.Value;
                customShieldKnockbackModifier = Plugin.ShieldParryKnockbackLarge.Value;
            }

            // The hit must come from within the block angle: a dot product of -1 is straight at
            // the front, so a larger configured value narrows the arc.
            if (!(Vector3.Dot(hit.m_dir, __instance.transform.forward) <= -customShieldBlockAngle))
            {
                __result = false;      // return false if the attack is not coming from the front
                return false;
            }

            // A parry needs a timed block bonus above 1 and a block raised less than 0.25s ago.
            Boolean parry = currentBlocker.m_shared.m_timedBlockBonus > 1f && __instance.m_blockTimer >= 0f &&
                            __instance.m_blockTimer < 0.25f;    // determine whether the block is a timed block (parry), 0.25s is fair
            float skillFactor = __instance.GetSkillFactor(Skills.SkillType.Blocking);     // skill factor is between 0 and 1
            Single blockPower = currentBlocker.GetBlockPower(skillFactor);     // calculate block power based on block skill level
            if (parry)
            {
                blockPower *= currentBlocker.m_shared.m_timedBlockBonus;     // multiply block power by timed block bonus if the block is a parry
            }

            Single totalBlockableDamage = hit.GetTotalBlockableDamage();     // total raw damage done by the hit
            Single blockedDamage = Mathf.Min(totalBlockableDamage, blockPower);       // damage blocked by the hit
            // Fraction of block power used, so a light hit costs less stamina and durability; for
            // example 30 damage against 60 power gives 0.5.
            Single blockPowerPercentage = Mathf.Clamp01(blockedDamage / blockPower);    // percentage of block power used to block the hit
            Single staminaDrain = __instance.m_blockStaminaDrain * blockPowerPercentage;     // base block stamina drain x percentage of block power used
            if (isShield)     // custom behaviour for shields - additional decrease of stamina drain, so heavy shields are more effective in blocking
            {
                // The movement modifier is negative, so heavier shields cost more: -0.1 gives 1 +
                // 0.25 = 1.25 times the drain.
                staminaDrain *= 1f - currentBlocker.m_shared.m_movementModifier / 0.2f / 2f;
            }

            __instance.UseStamina(staminaDrain);     // apply stamina drain
            // Stamina is spent first and checked afterwards, so a block that empties stamina fails
            // and staggers the blocker.
            Boolean blockSuccess = __instance.HaveStamina();      // check if the player has enough stamina to block the hit

            Boolean fullBlock = blockSuccess && blockPower >= totalBlockableDamage;     // check if block power is enough to fully block the hit
            if (blockSuccess)
            {
                hit.m_statusEffect = "";      // reset the hit's status effect
                hit.BlockDamage(blockedDamage);      // apply block damage
                DamageText.instance
                    .ShowText(DamageText.TextType.Blocked, hit.m_point + Vector3.up * 0.5f, blockedDamage);   // show floating damage text for the blocked damage
            }

            if (!blockSuccess || !fullBlock)     // trigger "Block stunned" stagger if the block was not fully successful (full or partial block)
            {
                __instance.Stagger(hit.m_dir);
            }

            if (currentBlocker.m_shared.m_useDurability)
            {
                currentBlocker.m_durability -= currentBlocker.m_shared.m_useDurabilityDrain * blockPowerPercentage;
            }

            __instance.RaiseSkill(Skills.SkillType.Blocking, parry ? 2f : 1f);     // gain 2x block experience when parrying successfully
            currentBlocker.m_shared.m_blockEffect.Create(hit.m_point, Quaternion.identity);

            if (attacker && parry && fullBlock)
            {
                __instance.m_perfectBlockEffect.Create(hit.m_point, Quaternion.identity);
                // Projectile hits do not stagger the shooter on a parry.
                if (attacker.m_staggerWhenBlocked && !Helper.NextDamageProjectile)    // push the attacker in the opposite direction when a timed block is successful
                {
                    attacker.Stagger(-hit.m_dir);
                }
            }

            if (fullBlock)
            {
                // At most half the push force gets through, then large shields reduce it further;
                // a knockback value of 1 or more removes it entirely.
                Single pushForceFactor = Mathf.Clamp01(blockPowerPercentage * 0.5f);     // reduce knockback caused by the hit
                if (isShield)     // custom behaviour for shields (harder for large shields to get staggered)
                {
                    pushForceFactor *= Mathf.Clamp01(1f - customShieldKnockbackModifier);
                }
                hit.m_pushForce *= pushForceFactor;

                if (attacker && parry)     // push back the attacker when the parry is successful
                {
                    HitData deflectedHitData = new HitData();
                    // The attacker is pushed back harder as less of the hit's push gets through to
                    // the blocker.
                    deflectedHitData.m_pushForce = currentBlocker.GetDeflectionForce() * (1f - pushForceFactor);
                    deflectedHitData.m_dir = attacker.transform.position - __instance.transform.position;
                    deflectedHitData.m_dir.y = 0f;
                    deflectedHitData.m_dir.Normalize();
                    attacker.Damage(deflectedHitData);
                }
            }

            __result = true;     // blocked successfully
            return false;
        }
    }
}
