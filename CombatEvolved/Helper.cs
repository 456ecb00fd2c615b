/*
 * Holds the projectile-damage marker and flag shared by the patches, plus field-by-field equality
 * checks for damage and hit data.
 */
using System;
using UnityEngine;

namespace CombatEvolved
{
    public static class Helper
    {
        /// <summary>
        /// ProjectilePatches appends this to a projectile hit's status effect name, and
        /// RPC_DamagePrefix detects and removes it. A real status effect name ending with it would
        /// be misread as a projectile hit.
        /// </summary>
        public const String ProjectileHitCode = "{CEP}";

        /// <summary>
        /// Static state that is true only while RPC_DamagePrefix is handling a marked projectile
        /// hit.
        /// </summary>
        public static Boolean NextDamageProjectile;

        public static Boolean AreDamagesEqual(HitData.DamageTypes a, HitData.DamageTypes b)
        {
            return (a.m_blunt == b.m_blunt &&
                    a.m_chop == b.m_chop &&
                    a.m_damage == b.m_damage &&
                    a.m_fire == b.m_fire &&
                    a.m_frost == b.m_frost &&
                    a.m_lightning == b.m_lightning &&
                    a.m_pickaxe == b.m_pickaxe &&
                    a.m_pierce == b.m_pierce &&
                    a.m_poison == b.m_poison &&
                    a.m_slash == b.m_slash &&
                    a.m_spirit == b.m_spirit);
        }

        /// <summary>
        /// Returns true at once when both are the same object. Otherwise it compares the attacker
        /// id and the listed fields only, and any field not listed is ignored.
        /// </summary>
        public static Boolean AreHitDatasEqual(HitData a, HitData b)
        {
            return (a == b || (a.m_attacker.id == b.m_attacker.id &&
                               a.m_backstabBonus == b.m_backstabBonus &&
                               a.m_blockable == b.m_blockable &&
                               Helper.AreDamagesEqual(a.m_damage, b.m_damage) &&
                               a.m_dir == b.m_dir &&
                               a.m_dodgeable == b.m_dodgeable &&
                               a.m_hitCollider == b.m_hitCollider &&
                               a.m_point == b.m_point &&
                               a.m_pushForce == b.m_pushForce &&
                               a.m_skill == b.m_skill &&
                               a.m_staggerMultiplier == b.m_staggerMultiplier &&
                               a.m_statusEffect == b.m_statusEffect &&
                               a.m_toolTier == b.m_toolTier));
        }
    }
}
