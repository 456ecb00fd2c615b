/*
 * Checks blocking through Damage on characters built by Blocker with a shield or a weapon: a parry
 * with a running block timer, the blockable angle for each shield size, and partial blocks that
 * stagger. Health, stamina, durability, the Blocking level and stagger state are compared against
 * expected tuples.
 */
using UnityEngine;

public class BlockingTests : CombatEvolvedTest
{
    [Fact]
    public void SmallShieldParryCostsShareOfStaminaAndRepelsTheAttacker()
    {
        // A block timer of 0.1 makes this a parry. Expected: no health lost, 5 stamina and 1
        // durability spent, the monster staggered and pushed 32.5 along +z, and the hit's push
        // force cut from 10 to 1.875.
        Player player = Blocker<Player>(Shield(), blockTimer: 0.1f);
        Humanoid monster = Monster();
        HitData hit = Hit(monster, 20f, Front);
        hit.m_pushForce = 10f;

        player.Damage(hit);

        Assert.Equal((100f, 95f, 99f), (player.m_health, player.m_stamina, player.m_leftItem.m_durability));
        Assert.Equal(2f, Level(player, Skills.SkillType.Blocking));
        Assert.False(player.IsStaggering());
        Assert.True(monster.IsStaggering());
        Assert.Equal(new Vector3(0f, 0f, 32.5f), monster.m_pushback);
        Assert.Equal(1.875f, hit.m_pushForce);
    }

    [Fact]
    public void BlockAngleDependsOnShieldSize()
    {
        // (0.8, 0, -0.6) is a unit vector off to the side. At this angle the default shield lets
        // all 10 damage through, Shield(-0.1f) blocks it for 6.25 stamina, and the sword does not
        // block it.
        Vector3 side = new Vector3(0.8f, 0f, -0.6f);
        Player small = Blocker<Player>(Shield()), medium = Blocker<Player>(Shield(-0.1f)), weapon = Blocker<Player>(Weapon("$item_sword_iron"));

        foreach (Player player in new[] { small, medium, weapon })
            player.Damage(Hit(Monster(), 10f, side));

        Assert.Equal((90f, 100f), (small.m_health, small.m_stamina));
        Assert.Equal((100f, 93.75f), (medium.m_health, medium.m_stamina));
        Assert.Equal(90f, weapon.m_health);
    }

    [Fact]
    public void PartialBlockOrEmptiedStaminaStaggersAndLargeShieldsCostMore()
    {
        // Shield(-0.2f) takes 30 damage with 10 health and 15 stamina lost. The tired blocker has
        // 5 stamina, drops to 0, and takes 15 of the 15. Both are expected to stagger.
        Player large = Blocker<Player>(Shield(-0.2f)), tired = Blocker<Player>(Shield());
        tired.m_stamina = 5f;

        large.Damage(Hit(Monster(), 30f, Front));
        tired.Damage(Hit(Monster(), 15f, Front));

        Assert.Equal((90f, 85f), (large.m_health, large.m_stamina));
        Assert.Equal((85f, 0f), (tired.m_health, tired.m_stamina));
        Assert.True(large.IsStaggering() && tired.IsStaggering());
    }
}
