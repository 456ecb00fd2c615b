/*
 * Checks how incoming hits are changed before health falls: difficulty scale, armor, damage over
 * time and status effects from monsters; backstab bonus with player protection and double damage
 * to staggered monsters; the cases that stop damage entirely; the projectile marker on status
 * effect names; and Helper's equality checks for hits. Every case damages through Damage and then
 * reads health, skill levels or status effects.
 */
using CombatEvolved;
using UnityEngine;

public class DamageTests : CombatEvolvedTest
{
    [Fact]
    public void MonsterHitIsScaledByDifficultyThenArmoredWithItsStatusEffectAndDamageOverTime()
    {
        Player player = Spawn<Player>();
        player.m_bodyArmor = 6f;
        Humanoid monster = Monster();
        HitData hit = Hit(monster, 10f, Front);
        hit.m_damage.m_fire = 4f;
        hit.m_damage.m_frost = 2f;
        hit.m_statusEffect = "Burning";
        // The difficulty scale is a field on the shared Game instance, so it is put back to 1 in
        // finally even if Damage throws.
        Game.instance.m_difficultyDamageScale = 1.5f;
        try { player.Damage(hit); } finally { Game.instance.m_difficultyDamageScale = 1f; }

        // With the scale at 1.5, 6 armor, 10 damage, 4 fire and 2 frost, the test expects 13.5
        // health lost at once and 4.5 fire and 2.25 frost left as damage over time.
        Assert.Equal(86.5f, player.m_health);
        Assert.Equal(4.5f, player.m_damageOverTime["fire"]);
        Assert.Equal(2.25f, player.m_damageOverTime["frost"]);
        Assert.Same(monster, player.m_seman.GetStatusEffect("Burning").m_attacker);
    }

    [Fact]
    public void BackstabsMultiplyByBonusAndProtectionAndStaggeredMonstersTakeDouble()
    {
        Player player = Spawn<Player>();
        Humanoid unalerted = Monster(alerted: false), staggered = Monster();
        // The player is staggered too. The monster's hit from behind still takes 10 × 3 × 0.5 = 15
        // at the default protection of 0.5, so the player's stagger does not double it.
        staggered.m_staggering = player.m_staggering = true;
        HitData sneak = Hit(player, 10f, Front), again = Hit(player, 10f, Front), fromBehind = Hit(Monster(), 10f, new Vector3(0f, 0f, 1f));
        sneak.m_backstabBonus = again.m_backstabBonus = fromBehind.m_backstabBonus = 3f;

        unalerted.Damage(sneak);
        unalerted.Damage(again);
        player.Damage(fromBehind);
        staggered.Damage(Hit(player, 10f, Front));

        // The two sneak hits on the unalerted monster take 40 in all. The staggered monster takes
        // 20 from a plain hit of 10.
        Assert.Equal(60f, unalerted.m_health);
        Assert.Equal(85f, player.m_health);
        Assert.Equal(80f, staggered.m_health);
    }

    [Fact]
    public void NoDamageBetweenPlayersWithoutPvpNorToTheDeadDodgingOrNotOwned()
    {
        Player attacker = Spawn<Player>(), peaceful = Spawn<Player>(), pvp = Spawn<Player>();
        Humanoid dead = Monster(), dodging = Monster(), remote = Monster();
        // Only the target has pvp set. The attacker keeps its default, yet the pvp target is still
        // expected to take 10.
        pvp.m_pvp = dead.m_dead = dodging.m_dodgeInvincible = true;
        // A monster whose network view is not owned here is expected to take no damage.
        remote.m_nview.m_isOwner = false;
        HitData dodgeable = Hit(attacker, 10f, Front);
        dodgeable.m_dodgeable = true;

        foreach (Character target in new Character[] { peaceful, pvp, dead, remote })
            target.Damage(Hit(attacker, 10f, Front));
        dodging.Damage(dodgeable);

        Assert.Equal(90f, pvp.m_health);
        Assert.All(new Character[] { peaceful, dead, dodging, remote }, target => Assert.Equal(100f, target.m_health));
    }

    [Fact]
    public void ProjectileMarkerIsStrippedAndAParriedProjectileDoesNotStaggerTheShooter()
    {
        Player blocker = Blocker<Player>(Shield(), blockTimer: 0.1f), open = Spawn<Player>();
        Humanoid shooter = Monster();
        HitData parried = Hit(shooter, 10f, Front), poisoned = Hit(shooter, 10f, Front);
        // The ProjectileHitCode suffix marks both hits as coming from projectiles. The parry must
        // not stagger the shooter, and the open target still gets the effect under its plain name.
        parried.m_statusEffect = poisoned.m_statusEffect = "Poisoned" + Helper.ProjectileHitCode;

        blocker.Damage(parried);
        open.Damage(poisoned);

        Assert.Equal(2f, Level(blocker, Skills.SkillType.Blocking));
        Assert.False(shooter.IsStaggering());
        // The flag raised by the marker is expected to be cleared once the damage has been
        // handled.
        Assert.False(Helper.NextDamageProjectile);
        Assert.NotNull(open.m_seman.GetStatusEffect("Poisoned"));
    }

    [Fact]
    public void EqualHitsCompareEqualAndOneDifferenceDoesNot()
    {
        Player player = Spawn<Player>();
        // Each variant differs from an otherwise equal hit in one field, fire damage or push
        // force, and either difference breaks equality.
        HitData hit = Hit(player, 10f, Front), same = Hit(player, 10f, Front), hotter = Hit(player, 10f, Front), harder = Hit(player, 10f, Front);
        hotter.m_damage.m_fire = 1f;
        harder.m_pushForce = 1f;

        Assert.True(Helper.AreHitDatasEqual(hit, hit));
        Assert.True(Helper.AreHitDatasEqual(hit, same));
        Assert.False(Helper.AreHitDatasEqual(hit, hotter));
        Assert.False(Helper.AreDamagesEqual(hit.m_damage, hotter.m_damage));
        Assert.False(Helper.AreHitDatasEqual(hit, harder));
    }
}
