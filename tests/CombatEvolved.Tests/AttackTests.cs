/*
 * Checks CombatEvolved's attack changes through Attack's public entry points: FireProjectileBurst
 * for bow spread, Start for the attack chain and for failure with reset, and DoMeleeAttack with
 * landed hits for combo damage. Chain tests start one Swing after another. The Start helper passes
 * in the previous attack and sets its next chain level. State carried between attacks therefore
 * sits both on the Attack objects and in the per-player info read with
 * AttackPatches.GetPlayerAttackInfo. Time.time is a static that a test may set, and it keeps that
 * value after the test ends.
 */
using CombatEvolved;
using UnityEngine;

public class AttackTests : CombatEvolvedTest
{
    [Fact]
    public void PlayersBowSpreadShrinksWithBowSkill()
    {
        // Burst sets the minimum accuracy to 5. With Bows at 50 on a Player, the burst is expected
        // to leave it at 10.
        Attack attack = Burst(Skilled<Player>(Skills.SkillType.Bows, 50f), ItemDrop.ItemData.ItemType.Bow);

        attack.FireProjectileBurst();

        Assert.Equal(10f, attack.m_projectileAccuracyMin);
    }

    [Fact]
    public void SpreadIsLeftAloneForOtherCharactersAndWeapons()
    {
        // A monster holding a bow and a player holding a shield-type item are both expected to
        // keep the 5 that Burst set.
        Attack monster = Burst(Monster(), ItemDrop.ItemData.ItemType.Bow);
        Attack shield = Burst(Spawn<Player>(), ItemDrop.ItemData.ItemType.Shield);

        monster.FireProjectileBurst();
        shield.FireProjectileBurst();

        Assert.Equal((5f, 5f), (monster.m_projectileAccuracyMin, shield.m_projectileAccuracyMin));
    }

    /// <summary>
    /// One sword item, with the Swords skill, is shared by every Start call in this class.
    /// </summary>
    private static readonly ItemDrop.ItemData Sword = Weapon("$item_sword_iron", skill: Skills.SkillType.Swords);

    /// <summary>
    /// Three chain levels under the animation name "swing". Players are expected to play
    /// level-suffixed triggers such as swing0 and swing1, and other characters the bare name.
    /// </summary>
    private static Attack Swing() => new Attack { m_attackAnimation = "swing", m_attackChainLevels = 3, m_attackType = Attack.AttackType.Horizontal };

    /// <summary>Starts the attack after the previous one, whose next chain level is given.</summary>
    private static bool Start(Attack attack, Humanoid character, Attack previous = null, int nextLevel = 0, float timeSinceLast = 0.1f)
    {
        // Setting the previous attack's next chain level lets each test choose the level the new
        // attack should continue at. Without a previous attack, nothing is set.
        if (previous != null) previous.m_nextAttackChainLevel = nextLevel;
        // Each call gets a fresh Rigidbody, so a test can read the rotation given to that attack's
        // body through m_body.
        return attack.Start(character, Spawn<Rigidbody>(), new ZSyncAnimation(), new CharacterAnimEvent(), null, Sword, previous, timeSinceLast, 0f);
    }

    [Fact]
    public void ChainContinuesWithinItsTimeoutWrapsBeforeTheLastLevelAndTurnsOnlyOnTheFirst()
    {
        Player player = Spawn<Player>();
        // Facing +x gives a yaw different from identity, so the assertions can tell whether the
        // first swing's body took the look direction.
        Quaternion first = player.m_lookYaw = Quaternion.LookRotation(new Vector3(1f, 0f, 0f));
        Attack one = Swing(), two = Swing(), three = Swing();

        Assert.True(Start(one, player, timeSinceLast: 10f));
        // The player now looks straight ahead. If later swings turned the player,
        // transform.rotation would become identity instead of staying at first.
        player.m_lookYaw = Quaternion.identity;
        // Level 1 is expected to play swing1. Level 2 is the last of three levels, and that chain
        // is expected to wrap back to swing0.
        Assert.True(Start(two, player, one, 1));
        Quaternion turned = player.transform.rotation;
        Assert.True(Start(three, player, two, 2));

        Assert.Equal(("swing0", "swing1", "swing0"), (one.m_zanim.m_trigger, two.m_zanim.m_trigger, three.m_zanim.m_trigger));
        Assert.Equal((first, first), (one.m_body.rotation, turned));
    }

    [Fact]
    public void PastTheTimeoutTheChainRestartsAndOtherCharactersRunTheGamesStart()
    {
        Player player = Spawn<Player>();
        Attack one = Swing(), late = Swing(), monsters = Swing();
        // A gap of 10 seconds before the first swing makes the chain start fresh.
        Start(one, player, timeSinceLast: 10f);

        // A gap of 0.3 seconds is past the chain's timeout here, so the requested level 1 is
        // dropped and level 0 is expected.
        Start(late, player, one, 1, timeSinceLast: 0.3f);
        // A monster starting after the player's late attack is expected to start anyway and play
        // the unsuffixed trigger.
        bool started = Start(monsters, Monster(), late, 1);

        Assert.Equal(0, late.m_currentAttackCainLevel);
        // The late attack still becomes the player's LastAttack, even though its chain restarted.
        Assert.Same(late, AttackPatches.GetPlayerAttackInfo(player).LastAttack);
        Assert.True(started);
        Assert.Equal("swing", monsters.m_zanim.m_trigger);
    }

    [Fact]
    public void StartFailsWithoutAnAnimationOrEnoughStaminaAndTheComboIsReset()
    {
        Player player = Spawn<Player>();
        Attack one = Swing(), tired = Swing();
        Start(one, player, timeSinceLast: 10f);
        // A combo of 3, stamina of 5 against a cost of 5, and a chain level of 2 are set up so the
        // failed start can be seen resetting all of them.
        AttackPatches.GetPlayerAttackInfo(player).ConsecutiveHits = 3;
        player.m_stamina = 5f;
        tired.m_attackStamina = 5f;
        tired.m_currentAttackCainLevel = 2;

        // An Attack with no animation name fails to start.
        Assert.False(Start(new Attack(), player));
        Assert.False(Start(tired, player, one, 1));
        Assert.Equal(0, tired.m_currentAttackCainLevel);
        Assert.Equal(0, AttackPatches.GetPlayerAttackInfo(player).ConsecutiveHits);
        Assert.Null(AttackPatches.GetPlayerAttackInfo(player).LastAttack);
    }

    [Fact]
    public void HitsLandedBySwingsOfTheChainRaiseTheNextAttacksDamage()
    {
        // Game time is fixed at 100 for the hits below. Time.time is static, so the value remains
        // after this test.
        Time.time = 100f;
        Player player = Spawn<Player>();
        Humanoid monster = Monster();
        Attack one = Swing(), two = Swing(), three = Swing();
        Start(one, player, timeSinceLast: 10f);
        one.DoMeleeAttack();
        // A hit from the player on the monster after a swing's DoMeleeAttack counts toward the
        // combo.
        monster.Damage(Hit(player, 1f, Front));
        Start(two, player, one, 1);
        two.DoMeleeAttack();
        monster.Damage(Hit(player, 1f, Front));
        Start(three, player, two, 1);
        // Two hits have landed before the third start, and this value is read before any further
        // swing.
        int combo = AttackPatches.GetPlayerAttackInfo(player).ConsecutiveHits;

        // Running the first attack's melee step again is expected to bring the combo back to 0.
        one.DoMeleeAttack();

        // The second attack, started after one hit, is expected to keep a multiplier of 1. The
        // third, after two hits, is expected to reach 2.2.
        Assert.Equal((1f, 2.2f), (two.m_damageMultiplier, three.m_damageMultiplier));
        Assert.Equal(2, combo);
        Assert.Equal(0, AttackPatches.GetPlayerAttackInfo(player).ConsecutiveHits);
    }
}
