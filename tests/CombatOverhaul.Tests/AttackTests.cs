/*
 * Checks CombatOverhaul's changes to melee and area attacks, battleaxe chains, weapon tooltips,
 * item stats set by UpdateItemHashes, projectile parries and Sneak experience. Melee and area
 * attacks are expected to run on a copy of the weapon whose backstab bonus is scaled by the
 * attacker's Sneak level, while wear lands on the original item. COSneak.co_backstabBonus and
 * COUtils.co_isProjectile are static fields the tests read after a call. ConfigSettings values are
 * written directly in the test body, and each change applies to the calls that follow it within
 * the test.
 */
using System.Linq;
using CombatOverhaul.Classes;
using CombatOverhaul.Utility;
using UnityEngine;

public class AttackTests : CombatOverhaulTest
{
    /// <summary>
    /// Builds a fresh player with the given Sneak level, holding a copper knife with a backstab
    /// bonus of 3.
    /// </summary>
    private static Attack Swing(float sneakLevel = 0f)
    {
        Player player = Spawn<Player>();
        player.m_skills.m_levels[Skills.SkillType.Sneak] = sneakLevel;
        return new Attack { m_character = player, m_weapon = Weapon("$item_knife_copper") };
    }

    [Fact]
    public void MeleeAttackRunsOnAScaledCopyAndWearsTheItem()
    {
        Attack attack = Swing();
        ItemDrop.ItemData knife = attack.m_weapon;

        attack.DoMeleeAttack();

        // Both speed factors are expected to be 0 after the attack.
        Assert.Equal((0f, 0f), (attack.m_speedFactor, attack.m_speedFactorRotation));
        // At Sneak 0 the copy's bonus is 1.5, half the knife's 3. The original keeps 3 and loses 1
        // durability, and co_backstabBonus holds the unscaled 3.
        Assert.NotSame(knife.m_shared, attack.m_weapon.m_shared);
        Assert.Equal(1.5f, attack.m_weapon.m_shared.m_backstabBonus);
        Assert.Equal(3f, knife.m_shared.m_backstabBonus);
        Assert.Equal(99f, knife.m_durability);
        Assert.Equal(3f, COSneak.co_backstabBonus);
    }

    [Fact]
    public void AreaAttackRunsOnAScaledCopyAndWearsTheItem()
    {
        Attack attack = Swing(sneakLevel: 100f);
        ItemDrop.ItemData knife = attack.m_weapon;
        // At Sneak 100 the copy is expected to keep the full bonus of 4.
        knife.m_shared.m_backstabBonus = 4f;

        attack.DoAreaAttack();

        Assert.Equal(4f, attack.m_weapon.m_shared.m_backstabBonus);
        Assert.Equal(4f, COSneak.co_backstabBonus);
        // Changing the original afterwards leaves the copy at 4, which shows the copy has its own
        // shared data.
        knife.m_shared.m_backstabBonus = 3f;
        Assert.Equal(4f, attack.m_weapon.m_shared.m_backstabBonus);
        Assert.Equal(99f, knife.m_durability);
    }

    [Fact]
    public void BackstabBonusFollowsTheMeleeMultiplierButNeverFallsBelowOne()
    {
        // A multiplier of 0 would scale the bonus to nothing. The result is expected to be floored
        // at 1.
        ConfigSettings.MeleeSneakAttackMultiplier.Value = 0f;
        Attack floored = Swing();
        floored.DoMeleeAttack();
        // With scaling off, the bonus is expected to be the knife's 3 times the multiplier 2,
        // which is 6.
        ConfigSettings.EnableSneakAttackScaling.Value = false;
        ConfigSettings.MeleeSneakAttackMultiplier.Value = 2f;
        Attack unscaled = Swing();
        unscaled.DoMeleeAttack();

        Assert.Equal(1f, floored.m_weapon.m_shared.m_backstabBonus);
        Assert.Equal(6f, unscaled.m_weapon.m_shared.m_backstabBonus);
    }

    /// <summary>
    /// Sets three levels at the given current level. The next level starts at -1, so a test can see
    /// whether Update chose one.
    /// </summary>
    private static Attack Chain(string weapon, int level) =>
        new Attack { m_weapon = Weapon(weapon), m_attackChainLevels = 3, m_currentAttackCainLevel = level, m_nextAttackChainLevel = -1 };

    [Fact]
    public void BattleaxeAtItsLastChainLevelLoopsToTheSecondSwing()
    {
        // Level 2 is the last of three. Update is expected to set the battleaxe's next level to 1,
        // the second swing.
        Attack attack = Chain("$item_battleaxe_blackmetal", 2);

        attack.Update(0.1f);

        Assert.Equal(1, attack.m_nextAttackChainLevel);
    }

    [Fact]
    public void ChainIsLeftAloneForOtherWeaponsEarlierLevelsOrWithChainingOff()
    {
        // A sword at the last level and a battleaxe at level 1 both keep -1. The battleaxe with
        // chaining turned off keeps -1 as well.
        Attack sword = Chain("$item_sword_iron", 2), early = Chain("$item_battleaxe", 1);
        sword.Update(0.1f);
        early.Update(0.1f);
        ConfigSettings.EnableBattleaxesAttackChaining.Value = false;
        Attack off = Chain("$item_battleaxe", 2);
        off.Update(0.1f);

        Assert.All(new[] { sword, early, off }, attack => Assert.Equal(-1, attack.m_nextAttackChainLevel));
    }

    [Fact]
    public void TooltipShowsTheBonusScaledByTheLocalPlayersSneak()
    {
        // The tooltip reads the local player's Sneak, which is 0 here.
        Player.m_localPlayer = Spawn<Player>();
        ConfigSettings.RangedSneakAttackMultiplier.Value = 2f;

        // The knife shows its full 3x, then 1.5x in yellow. With the ranged multiplier at 2, the
        // bow shows 3x in both places.
        Assert.EndsWith("<color=orange>3x</color> <color=yellow>(1.5x)</color>", ItemDrop.ItemData.GetTooltip(Weapon("$item_knife"), 1, false));
        Assert.EndsWith("<color=orange>3x</color> <color=yellow>(3x)</color>", ItemDrop.ItemData.GetTooltip(Weapon("$item_bow", skill: Skills.SkillType.Bows), 1, false));
    }

    [Fact]
    public void TooltipIsUnchangedWithoutABackstabLineOrWithScalingOff()
    {
        Player.m_localPlayer = Spawn<Player>();
        // The club's tooltip has no backstab line and comes back as its name alone.
        string club = ItemDrop.ItemData.GetTooltip(Weapon("$item_club", 1f), 1, false);
        ConfigSettings.EnableSneakAttackScaling.Value = false;

        Assert.Equal("$item_club", club);
        // With scaling off, the yellow scaled value is left out and only the orange bonus remains.
        Assert.Equal("$item_knife\n$item_backstab: <color=orange>3x</color>", ItemDrop.ItemData.GetTooltip(Weapon("$item_knife"), 1, false));
    }

    /// <summary>
    /// Each name gets its own ItemDrop. A bare GameObject with no ItemDrop is added last, and Stats
    /// filters it out.
    /// </summary>
    private static ObjectDB Items(params string[] names)
    {
        ObjectDB db = Spawn<ObjectDB>();
        foreach (string name in names)
        {
            ItemDrop drop = Spawn<ItemDrop>();
            drop.m_itemData.m_shared.m_name = name;
            db.m_items.Add(drop.gameObject);
        }
        db.m_items.Add(new GameObject());
        return db;
    }

    /// <summary>
    /// Each line gives the name, the primary and secondary rotation speed factors, and the movement
    /// modifier.
    /// </summary>
    private static string[] Stats(ObjectDB db) => db.m_items.Select(item => item.GetComponent<ItemDrop>()?.m_itemData.m_shared)
        .Where(shared => shared != null)
        .Select(shared => $"{shared.m_name} {shared.m_attack.m_speedFactorRotation} {shared.m_secondaryAttack.m_speedFactorRotation} {shared.m_movementModifier}")
        .ToArray();

    [Fact]
    public void ItemHashesGiveEachWeaponGroupItsRotationSettings()
    {
        ObjectDB db = Items("$item_sword_iron", "$item_knife_flint", "$item_club", "$item_mace_iron", "$item_sledge_iron", "$item_stagbreaker",
            "$item_atgeir_bronze", "$item_spear_flint", "$item_axe_stone", "$item_battleaxe", "$item_bow");

        db.UpdateItemHashes();

        // Each weapon group gets its own pair of rotation factors. Only the battleaxe's movement
        // modifier changes, to -0.1.
        Assert.Equal(new[]
        {
            "$item_sword_iron 0.4 0.3 0", "$item_knife_flint 1 0.3 0", "$item_club 0.4 0.2 0", "$item_mace_iron 0.4 0.3 0",
            "$item_sledge_iron 0.3 0.2 0", "$item_stagbreaker 0.3 0.2 0", "$item_atgeir_bronze 0.5 0.2 0", "$item_spear_flint 0.3 0.2 0",
            "$item_axe_stone 0.4 0.2 0", "$item_battleaxe 0.7 1 -0.1", "$item_bow 0.2 0.2 0"
        }, Stats(db));
    }

    [Fact]
    public void DisabledGroupKeepsItsValuesOnALaterUpdate()
    {
        ObjectDB db = Items("$item_sword_iron");
        db.UpdateItemHashes();
        // The primary factor, written by hand after the first update, survives a second update
        // once swords are turned off. The secondary keeps the 0.3 from the first update.
        db.m_items[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_attack.m_speedFactorRotation = 0.2f;
        ConfigSettings.EnableSwordsStatChanges.Value = false;

        db.UpdateItemHashes();

        Assert.Equal(new[] { "$item_sword_iron 0.2 0.3 0" }, Stats(db));
    }

    [Fact]
    public void ProjectileParryStaggersTheShooterOnlyWithRemoteParryAndPushesNothing()
    {
        // Each pass builds fresh characters and a fresh arrow and sets the statics again, so the
        // first pass carries nothing into the second.
        foreach (bool remoteParry in new[] { false, true })
        {
            ConfigSettings.EnableRemoteParry.Value = remoteParry;
            ConfigSettings.RangedSneakAttackMultiplier.Value = 2f;
            // co_backstabBonus starts at 7, so the check below shows it was replaced by the
            // arrow's 3.
            COSneak.co_backstabBonus = 7f;
            Humanoid archer = Monster();
            // A block timer of 0 with a shield is expected to parry and raise Blocking to 2.
            Humanoid target = Blocker<Humanoid>(Shield(), blockTimer: 0f);
            target.m_baseAI = target.gameObject.AddComponent<BaseAI>();
            Collider collider = target.gameObject.AddComponent<Collider>();
            Projectile arrow = Spawn<Projectile>();
            arrow.m_owner = archer;
            arrow.m_backstabBonus = 3f;
            arrow.m_blockable = true;
            arrow.m_damage.m_pierce = 10f;
            arrow.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -1f));

            arrow.OnHit(collider, default, false);

            Assert.Equal(2f, Level(target, Skills.SkillType.Blocking));
            // The shooter staggers only when remote parry is on, and it is never pushed. The
            // arrow's bonus is unchanged, and co_isProjectile is cleared afterwards.
            Assert.Equal(remoteParry, archer.IsStaggering());
            Assert.Equal(default, archer.m_pushback);
            Assert.Equal(3f, arrow.m_backstabBonus);
            Assert.Equal(3f, COSneak.co_backstabBonus);
            Assert.False(COUtils.co_isProjectile);
        }
    }

    [Fact]
    public void PlayersHitOnAnUnalertedTargetRaisesSneak()
    {
        Attack attack = Swing();
        // The melee attack runs first. The hit on an unalerted monster is then expected to raise
        // Sneak from 0 to 9.
        attack.DoMeleeAttack();

        Monster(alerted: false).Damage(Hit(attack.m_character, 10f, default));

        Assert.Equal(9f, Level(attack.m_character, Skills.SkillType.Sneak));
    }

    [Fact]
    public void NoSneakXpOnAlertedOrPlayerTargetsFromMonstersOrWithTheMultiplierAtZero()
    {
        Player player = Spawn<Player>();
        Humanoid monster = Monster();
        // Each hit here is one that should give no Sneak experience: an alerted target, a player
        // target, a monster attacker, and a multiplier of 0.
        Monster(alerted: true).Damage(Hit(player, 10f, default));
        Spawn<Player>().Damage(Hit(player, 10f, default));
        Monster(alerted: false).Damage(Hit(monster, 10f, default));
        ConfigSettings.SneakAttackXPMultiplier.Value = 0f;
        Monster(alerted: false).Damage(Hit(player, 10f, default));

        Assert.Equal(0f, Level(player, Skills.SkillType.Sneak));
        Assert.Equal(0f, Level(monster, Skills.SkillType.Sneak));
    }
}
