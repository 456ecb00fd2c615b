// Stand-in for the game's characters: Character, Humanoid and Player with the fields, queries and call
// flows that the plugins patch or read. Plain bodies: a query returns the field it reads.
using System.Collections.Generic;
using UnityEngine;

public interface IDestructible
{
    void Damage(HitData hit);
}

public class Character : MonoBehaviour, IDestructible
{
    /// <summary>The live characters, so a hit's attacker id finds its character.</summary>
    public static readonly List<Character> s_characters = new List<Character>();

    public ZNetView m_nview = new ZNetView();
    public SEMan m_seman = new SEMan();
    public Skills m_skills = new Skills();
    public BaseAI m_baseAI;
    public EffectList m_backstabHitEffects = new EffectList();
    public EffectList m_critHitEffects = new EffectList();
    public float m_health = 100f;
    public float m_bodyArmor;
    public float m_backstabTime = -99999f;
    public bool m_staggerWhenBlocked;
    public Vector3 m_moveDir;
    public Vector3 m_pushback;
    public Quaternion m_lookYaw = Quaternion.identity;
    public bool m_blocking, m_staggering, m_dead, m_teleporting, m_debugFlying, m_inCutscene, m_dodgeInvincible, m_pvp;
    public bool m_running, m_inAttack, m_inDodge, m_swimming, m_onGround, m_inEmote;

    /// <summary>Damage over time, by kind: fire, spirit, poison, frost, lightning.</summary>
    public readonly Dictionary<string, float> m_damageOverTime = new Dictionary<string, float>();

    protected virtual void Awake() => s_characters.Add(this);

    protected virtual void OnDestroy() => s_characters.Remove(this);

    public bool IsPlayer() => this is Player;
    public float GetHealth() => m_health;
    public bool IsDead() => m_dead;
    public bool IsTeleporting() => m_teleporting;
    public bool IsDebugFlying() => m_debugFlying;
    public bool InCutscene() => m_inCutscene;
    public bool IsDodgeInvincible() => m_dodgeInvincible;
    public bool IsPVPEnabled() => m_pvp;
    public bool IsBlocking() => m_blocking;
    public bool IsStaggering() => m_staggering;
    public bool IsRunning() => m_running;
    public bool InAttack() => m_inAttack;
    public bool InDodge() => m_inDodge;
    public bool IsSwiming() => m_swimming;
    public bool IsOnGround() => m_onGround;
    public bool InEmote() => m_inEmote;
    public Vector3 GetMoveDir() => m_moveDir;
    public Quaternion GetLookYaw() => m_lookYaw;
    public float GetBodyArmor() => m_bodyArmor;
    public HitData.DamageModifiers GetDamageModifiers() => default;

    public float GetSkillFactor(Skills.SkillType skill) => m_skills.GetSkillFactor(skill);

    public void RaiseSkill(Skills.SkillType skill, float value = 1f) => m_skills.RaiseSkill(skill, value);

    public void Stagger(Vector3 forceDirection) => m_staggering = true;

    public virtual void UseStamina(float stamina)
    {
    }

    public virtual bool HaveStamina(float amount = 0f) => true;

    /// <summary>The game sends the hit to the character's owner; here the owner is this client.</summary>
    public void Damage(HitData hit) => RPC_Damage(0L, hit);

    /// <summary>
    /// Here the hit only goes through block, pushback and damage. The game's RPC_Damage first
    /// returns for a target that is not owned, is dead or teleporting, or is dodge-invincible
    /// against a dodgeable hit. It also applies armor and resistances before the damage.
    /// </summary>
    public void RPC_Damage(long sender, HitData hit)
    {
        Character attacker = hit.GetAttacker();
        if (hit.m_blockable && IsBlocking())
            BlockAttack(hit, attacker);
        ApplyPushback(hit);
        ApplyDamage(hit, true, true, HitData.DamageModifier.Normal);
    }

    public virtual bool BlockAttack(HitData hit, Character attacker) => false;

    public void ApplyPushback(HitData hit) => m_pushback = hit.m_dir * hit.m_pushForce;

    public void DamageArmorDurability(HitData hit)
    {
    }

    public void ApplyDamage(HitData hit, bool showDamageText, bool triggerEffects, HitData.DamageModifier mod)
    {
        m_health -= hit.GetTotalBlockableDamage();
        OnDamaged(hit);
    }

    public virtual void OnDamaged(HitData hit)
    {
    }

    public void AddFireDamage(float damage) => AddDamageOverTime("fire", damage);
    public void AddSpiritDamage(float damage) => AddDamageOverTime("spirit", damage);
    public void AddPoisonDamage(float damage) => AddDamageOverTime("poison", damage);
    public void AddFrostDamage(float damage) => AddDamageOverTime("frost", damage);
    public void AddLightningDamage(float damage) => AddDamageOverTime("lightning", damage);

    private void AddDamageOverTime(string kind, float damage) =>
        m_damageOverTime[kind] = m_damageOverTime.GetValueOrDefault(kind) + damage;
}

public class Humanoid : Character
{
    public ItemDrop m_unarmedWeapon;
    public ItemDrop.ItemData m_rightItem;
    public ItemDrop.ItemData m_leftItem;
    public float m_attackDrawTime;
    public float m_blockTimer = -1f;
    public float m_blockStaminaDrain = 10f;
    public EffectList m_perfectBlockEffect = new EffectList();

    protected override void Awake()
    {
        base.Awake();
        m_unarmedWeapon = new GameObject().AddComponent<ItemDrop>();
    }

    /// <summary>
    /// Here only the right hand or bare hands are used. The game also takes a weapon from the left
    /// hand and passes over held items that are not weapons.
    /// </summary>
    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem ?? m_unarmedWeapon.m_itemData;

    public ItemDrop.ItemData GetCurrentBlocker() => m_leftItem ?? GetCurrentWeapon();

    /// <summary>Draw time over the weapon's hold time, at most 1.</summary>
    public float GetAttackDrawPercentage()
    {
        ItemDrop.ItemData weapon = GetCurrentWeapon();
        return weapon.m_shared.m_holdDurationMin > 0f ? Mathf.Clamp01(m_attackDrawTime / weapon.m_shared.m_holdDurationMin) : 0f;
    }

    /// <summary>
    /// This never blocks here. The game's Humanoid checks the blocker, spends stamina and can stop
    /// the hit.
    /// </summary>
    public override bool BlockAttack(HitData hit, Character attacker) => false;

    public override void OnDamaged(HitData hit)
    {
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    public float m_stamina = 100f;
    public float m_maxStamina = 100f;
    public float m_staminaRegen = 5f;
    public float m_staminaRegenDelay = 1f;
    public float m_staminaRegenTimer;
    public float m_staminaRegenTimeMultiplier = 1f;
    public float m_encumberedStaminaDrain = 10f;
    public float m_equipmentMovementModifier;
    public float m_timeSinceDeath;
    public bool m_wallRunning;
    public bool m_intro, m_encumbered, m_hardDeath = true;

    public long GetPlayerID() => m_nview.GetZDO().m_uid.id;
    public bool InIntro() => m_intro;
    public bool IsEncumbered() => m_encumbered;
    public bool HardDeath() => m_hardDeath;
    public float GetMaxStamina() => m_maxStamina;
    public float GetJogSpeedFactor() => 1f + m_equipmentMovementModifier;
    public bool AlwaysRotateCamera() => false;

    public override void UseStamina(float v) => RPC_UseStamina(0L, v);

    public void RPC_UseStamina(long sender, float v)
    {
        m_stamina = Mathf.Max(0f, m_stamina - v);
        m_staminaRegenTimer = m_staminaRegenDelay;
    }

    public override bool HaveStamina(float amount = 0f) => m_stamina > amount;

    public void UpdateStats(float dt)
    {
    }

    public void UpdateMovementModifier()
    {
    }

    public void UpdateFood(float dt)
    {
    }

    public void UpdateEnvStatusEffects(float dt)
    {
    }

    public void ShowTutorial(string name)
    {
    }
}
