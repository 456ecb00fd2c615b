/*
 * Drives a blocking character and a bow-drawing archer through the plugin's patched methods and
 * checks exact numbers. Each block test faces a Blocker toward a Monster at (0, 0, 2), calls
 * Damage with a Hit, then reads health, stamina, durability, Blocking level, stagger and pushback.
 * The draw tests set BaseDrawSpeed after the base constructor has loaded the plugin.
 */
using CombatOverhaul.Utility;
using UnityEngine;

public class BlockingTests : CombatOverhaulTest
{
    /// <summary>
    /// Points from the monster back toward a blocker that faces +z, so the hit lands square on the
    /// shield.
    /// </summary>
    private static readonly Vector3 Front = new Vector3(0f, 0f, -1f);

    [Fact]
    public void FullyBlockedParryCostsStaminaAndDurabilityAndRepelsTheAttacker()
    {
        // A block timer of 0.05 counts as a parry, which spends 7.5 stamina and 1.5 durability. It
        // raises Blocking to 2 rather than the 1 of a plain block, and cuts the push force from 10
        // to 3.75.
        Player player = Blocker<Player>(Shield(), blockTimer: 0.05f);
        Humanoid monster = Monster();
        HitData hit = Hit(monster, 30f, Front);
        hit.m_pushForce = 10f;

        player.Damage(hit);

        Assert.Equal(100f, player.m_health);
        Assert.Equal(92.5f, player.m_stamina);
        Assert.Equal(98.5f, player.m_leftItem.m_durability);
        Assert.Equal(2f, Level(player, Skills.SkillType.Blocking));
        Assert.False(player.IsStaggering());
        Assert.True(monster.IsStaggering());
        Assert.Equal(new Vector3(0f, 0f, 25f), monster.m_pushback);
        Assert.Equal(3.75f, hit.m_pushForce);
    }

    [Fact]
    public void HeavyTowerShieldHasTheWiderArcAndBlocksAllChargingTheShortfallAsStamina()
    {
        // This hit comes in at an angle. The -0.05 shield lets all 30 through and BlockAttack
        // returns false, while the -0.2 tower shield loses no health and is charged 16 stamina.
        Vector3 side = new Vector3(0.9f, 0f, -0.4f);
        Player light = Blocker<Player>(Shield(-0.05f));
        Player tower = Blocker<Player>(Shield(-0.2f));

        light.Damage(Hit(Monster(), 30f, side));
        tower.Damage(Hit(Monster(), 30f, side));

        Assert.Equal((70f, 100f), (light.m_health, light.m_stamina));
        Assert.False(light.BlockAttack(Hit(Monster(), 30f, side), null));
        Assert.Equal((100f, 84f), (tower.m_health, tower.m_stamina));
        Assert.False(tower.IsStaggering());
        Assert.Equal(1f, Level(tower, Skills.SkillType.Blocking));
    }

    [Fact]
    public void PartialBlockOrRunningOutOfStaminaStaggers()
    {
        Player partial = Blocker<Player>(Shield());
        Player tired = Blocker<Player>(Shield());
        tired.m_stamina = 5f;

        // A slash of 30 against block power 20 lets 10 through to health. A 10 hit with only 5
        // stamina empties stamina and still costs 10 health, and both blockers stagger.
        partial.Damage(Hit(Monster(), 30f, Front));
        tired.Damage(Hit(Monster(), 10f, Front));

        Assert.Equal((90f, 90f), (partial.m_health, partial.m_stamina));
        Assert.Equal((90f, 0f), (tired.m_health, tired.m_stamina));
        Assert.True(partial.IsStaggering());
        Assert.True(tired.IsStaggering());
    }

    private static Humanoid Drawing(ItemDrop.ItemData weapon, float skillLevel, float drawTime)
    {
        Humanoid archer = Spawn<Humanoid>();
        archer.m_rightItem = weapon;
        archer.m_skills.m_levels[weapon?.m_shared.m_skillType ?? Skills.SkillType.None] = skillLevel;
        archer.m_attackDrawTime = drawTime;
        return archer;
    }

    private static ItemDrop.ItemData Held(Skills.SkillType skill, float holdDuration) =>
        new ItemDrop.ItemData { m_shared = { m_skillType = skill, m_holdDurationMin = holdDuration } };

    [Fact]
    public void BowDrawTimeIsShortenedByBaseDrawSpeedAndSkill()
    {
        ConfigSettings.BaseDrawSpeed.Value = 0.5f;

        Assert.Equal(0.75f, Drawing(Held(Skills.SkillType.Bows, 2.5f), 50f, 1f).GetAttackDrawPercentage(), 5);
    }

    [Fact]
    public void BaseDrawSpeedIsForBowsAndAUsedUpHoldIsFullyDrawn()
    {
        ConfigSettings.BaseDrawSpeed.Value = 0.5f;

        // For spears, BaseDrawSpeed is ignored, so one second of a two-second hold reads 0.5.
        Assert.Equal(0.5f, Drawing(Held(Skills.SkillType.Spears, 2f), 0f, 1f).GetAttackDrawPercentage());
        Assert.Equal(1f, Drawing(Held(Skills.SkillType.Bows, 0.5f), 0f, 0.1f).GetAttackDrawPercentage());
        Assert.Equal(0f, Drawing(Held(Skills.SkillType.Bows, 2f), 0f, 0f).GetAttackDrawPercentage());
        Assert.Equal(0f, Drawing(null, 0f, 1f).GetAttackDrawPercentage());
    }
}
