/*
 * Checks bow draw time, the projectile hit history and piercing arrows with default settings,
 * then, in VanillaBowTests, with vanilla bow mechanics turned on in the config. Arrow enters the
 * main scene before building its target, which gives ProjectilePatches.ProjectileHitHistory a new
 * empty dictionary for each arrow. OnHit is then called on the arrow directly with the target's
 * collider.
 */
using CombatEvolved;
using UnityEngine;

public class BowTests : CombatEvolvedTest
{
    [Fact]
    public void DrawTimeShrinksWithTheSquareOfSkill()
    {
        // Arguments are hold duration 2, Bows 50 and draw time 0.25, and the draw is expected to
        // be half done. The vanilla test expects 0.125 for the same values.
        Assert.Equal(0.5f, Drawing(2f, 50f, 0.25f).GetAttackDrawPercentage());
    }

    [Fact]
    public void FullSkillDrawsAtOnceAndNotDrawingIsNone()
    {
        // At Bows 100, even 0.01 seconds of drawing counts as full. A draw time of 0 gives no draw
        // at all.
        Assert.Equal(1f, Drawing(2f, 100f, 0.01f).GetAttackDrawPercentage());
        Assert.Equal(0f, Drawing(2f, 50f, 0f).GetAttackDrawPercentage());
    }

    [Fact]
    public void EnteringTheWorldStartsAnEmptyHitHistory()
    {
        Spawn<FejdStartup>().TransitionToMainScene();
        var before = ProjectilePatches.ProjectileHitHistory;
        // An entry added to the old history shows that entering again swaps in a new dictionary
        // rather than clearing the old one.
        before[Spawn<Projectile>()] = new();

        Spawn<FejdStartup>().TransitionToMainScene();

        Assert.NotSame(before, ProjectilePatches.ProjectileHitHistory);
        Assert.Empty(ProjectilePatches.ProjectileHitHistory);
    }

    [Fact]
    public void PiercingArrowDamagesFliesOnWeakerAndNeverHitsTheSameTargetTwice()
    {
        Player archer = Spawn<Player>();
        Projectile arrow = Arrow(archer, out Collider target);
        Character monster = target.GetComponent<Character>();

        // The same target is hit twice, and only one hit is expected to land: health falls from
        // 1000 to 900.
        arrow.OnHit(target, default, false);
        arrow.OnHit(target, default, false);

        Assert.Equal(900f, monster.m_health);
        Assert.Same(archer, monster.m_seman.GetStatusEffect("Poisoned").m_attacker);
        Assert.Equal(1f, Level(archer, Skills.SkillType.Bows));
        // Passing through cuts the arrow's pierce from 100 to 75. The arrow stays alive with
        // m_didHit false, so it flies on.
        Assert.Equal(75f, arrow.m_damage.m_pierce);
        Assert.True(arrow && !arrow.m_didHit);
    }

    [Fact]
    public void ArrowThatDoesNotPierceStopsAndIsDestroyedUnlessItStays()
    {
        Projectile arrow = Arrow(Spawn<Player>(), out Collider target), staying = Arrow(Spawn<Player>(), out Collider other);
        // Zero pierce means the arrow does not pierce. Only the arrow without m_stayAfterHitStatic
        // is expected to be destroyed.
        arrow.m_damage.m_pierce = staying.m_damage.m_pierce = 0f;
        staying.m_stayAfterHitStatic = true;

        arrow.OnHit(target, default, false);
        staying.OnHit(other, default, false);

        Assert.True(arrow.m_didHit && staying.m_didHit);
        Assert.False(arrow);
        Assert.True(staying);
        // Hits that do not pierce add nothing to the history.
        Assert.Empty(ProjectilePatches.ProjectileHitHistory);
    }
}

public class VanillaBowTests : CombatEvolvedTest
{
    /// <summary>
    /// The config text turns on the Bows section's vanilla switch before the plugin loads.
    /// </summary>
    public VanillaBowTests() : base("[Bows]\nUse Vanilla Bow Mechanics = true\n")
    {
    }

    [Fact]
    public void VanillaBowMechanicsLeaveSpreadDrawAndHitsToTheGame()
    {
        Attack attack = Burst(Skilled<Player>(Skills.SkillType.Bows, 50f), ItemDrop.ItemData.ItemType.Bow);
        Projectile arrow = Arrow(Spawn<Player>(), out Collider target);

        attack.FireProjectileBurst();
        arrow.OnHit(target, default, false);

        // With vanilla mechanics the spread keeps Burst's 5, the draw is slower, and the arrow
        // keeps its full 100 pierce and is marked as having hit.
        Assert.Equal(5f, attack.m_projectileAccuracyMin);
        Assert.Equal(0.125f, Drawing(2f, 50f, 0.25f).GetAttackDrawPercentage());
        Assert.Equal(100f, arrow.m_damage.m_pierce);
        Assert.True(arrow && arrow.m_didHit);
    }
}
