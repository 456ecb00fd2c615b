/*
 * Checks the plugin's patched stamina, movement and camera rules on spawned Player objects, using
 * the default settings that the base class loads. The stamina tests call UseStamina, HaveStamina
 * and UpdateStats, then read m_stamina, m_staminaRegenTimer, status effects and the ZDO's
 * "stamina" float. The other tests read GetJogSpeedFactor and AlwaysRotateCamera.
 */
using CombatOverhaul.Utility;
using UnityEngine;

public class PlayerTests : CombatOverhaulTest
{
    [Fact]
    public void StaminaUsedPastZeroBecomesRegenDelay()
    {
        Player player = Spawn<Player>();
        player.m_stamina = 10f;

        // Spending 30 of 10 stops stamina at 0 and sets a 5 second regen delay, and a further 400
        // raises the timer to 11.
        player.UseStamina(30f);
        bool haveAtZero = player.HaveStamina();
        float delay = player.m_staminaRegenTimer;
        player.UseStamina(400f);

        Assert.Equal((0f, 5f), (player.m_stamina, delay));
        Assert.Equal(11f, player.m_staminaRegenTimer);
        Assert.False(haveAtZero);
        // A cost of 20 still passes with only 1 stamina left.
        player.m_stamina = 1f;
        Assert.True(player.HaveStamina(20f));
    }

    [Fact]
    public void StaminaOfAPlayerOwnedElsewhereIsReadFromItsZdo()
    {
        Player player = Spawn<Player>();
        // Without ownership, HaveStamina reads the ZDO's value, so the local 0 and 50 are ignored.
        player.m_nview.m_isOwner = false;
        player.m_stamina = 0f;
        bool unsynced = player.HaveStamina();

        player.m_nview.GetZDO().Set("stamina", 0f);
        player.m_stamina = 50f;

        Assert.True(unsynced);
        Assert.False(player.HaveStamina());
    }

    [Fact]
    public void WithNegativeStaminaOffTheGamesOwnMethodsRun()
    {
        // With this setting off, a 30 cost on 10 stamina gives 0 stamina and a regen timer of 1,
        // with no extra delay.
        ConfigSettings.EnableNegativeStamina.Value = false;
        Player player = Spawn<Player>();
        player.m_stamina = 10f;

        Assert.False(player.HaveStamina(20f));
        player.UseStamina(30f);
        Assert.Equal((0f, 1f), (player.m_stamina, player.m_staminaRegenTimer));
    }

    [Fact]
    public void JogSpeedIsSlowedOnlyWhileDrawing()
    {
        Player player = Spawn<Player>();
        player.m_equipmentMovementModifier = -0.1f;
        float walking = player.GetJogSpeedFactor();
        // A draw time above zero halves the 0.9 walking factor to 0.45 under the default
        // MovementSpeedMultiplier of 0.5.
        player.m_attackDrawTime = 1f;

        Assert.Equal(0.9f, walking);
        Assert.Equal(0.45f, player.GetJogSpeedFactor());
    }

    [Fact]
    public void StaminaRegenRisesAsStaminaFallsIsCutWhileBlockingAndIsPublished()
    {
        Player player = Spawn<Player>();
        player.m_stamina = 50f;
        player.UpdateStats(1f);
        float free = player.m_stamina;

        player.m_stamina = 50f;
        // At half stamina, one second regenerates 7.5 when free but only 1.5 while blocking, and
        // the result is also written to the ZDO.
        player.m_blocking = true;
        player.UpdateStats(1f);

        Assert.Equal(57.5f, free);
        Assert.Equal(51.5f, player.m_stamina, 5);
        Assert.Equal(player.m_stamina, player.m_nview.GetZDO().GetFloat("stamina"));
    }

    [Fact]
    public void NoRegenWhileAttackingOrSwimmingOffGroundOrBeforeTheTimerRunsOutAndNothingInTheIntro()
    {
        Player attacking = Spawn<Player>(), swimming = Spawn<Player>(), waiting = Spawn<Player>(), intro = Spawn<Player>();
        attacking.m_inAttack = swimming.m_swimming = intro.m_intro = true;
        // The waiting player's timer only counts down from 2 to 1, while the intro player's timer
        // is set to 0.
        waiting.m_staminaRegenTimer = 2f;
        foreach (Player player in new[] { attacking, swimming, waiting, intro })
        {
            player.m_stamina = 50f;
            player.UpdateStats(1f);
            Assert.Equal(50f, player.m_stamina);
        }

        Assert.Equal(1f, waiting.m_staminaRegenTimer);
        Assert.Equal(0f, intro.m_staminaRegenTimer);
    }

    [Fact]
    public void EncumberedMovingDrainsStaminaUntilNoLongerEncumbered()
    {
        Player player = Spawn<Player>();
        player.m_encumbered = true;
        player.m_moveDir = new Vector3(1f, 0f, 0f);
        // One second of encumbered movement costs 10 stamina and adds the Encumbered effect, which
        // the next update removes.
        player.UpdateStats(1f);
        bool added = player.m_seman.GetStatusEffect("Encumbered") != null;
        float stamina = player.m_stamina;

        player.m_encumbered = false;
        player.UpdateStats(1f);

        Assert.True(added);
        Assert.Equal(90f, stamina);
        Assert.Null(player.m_seman.GetStatusEffect("Encumbered"));
    }

    [Fact]
    public void CharacterTurnsWithTheCameraWhileHoldingARealWeapon()
    {
        Player player = Spawn<Player>();
        player.m_rightItem = Weapon("$item_sword_iron");

        Assert.True(player.AlwaysRotateCamera());
    }

    [Fact]
    public void UnarmedRunningOrEmotingLeaveTheCameraToTheGame()
    {
        // Running or emoting with a sword, or holding nothing at all, leaves AlwaysRotateCamera
        // false.
        Player unarmed = Spawn<Player>(), running = Spawn<Player>(), emoting = Spawn<Player>();
        running.m_rightItem = emoting.m_rightItem = Weapon("$item_sword_iron");
        running.m_running = emoting.m_inEmote = true;

        Assert.All(new[] { unarmed, running, emoting }, player => Assert.False(player.AlwaysRotateCamera()));
    }
}
