// Stand-in for the game's weapon attacks and projectiles: the fields the plugins read and the call
// flows they hook into (an attack spends durability; a projectile damages what it hits).
using UnityEngine;

public class Attack
{
    public enum AttackType
    {
        None,
        Horizontal,
        Projectile
    }

    public static int m_attackMask;
    public static int m_attackMaskTerrain;

    public Humanoid m_character;
    public BaseAI m_baseAI;
    public Rigidbody m_body;
    public ZSyncAnimation m_zanim;
    public CharacterAnimEvent m_animEvent;
    public VisEquipment m_visEquipment;
    public ItemDrop.ItemData m_weapon;
    public AttackType m_attackType;
    public string m_attackAnimation = "";
    public int m_attackRandomAnimations;
    public int m_attackChainLevels;
    public int m_currentAttackCainLevel;
    public int m_nextAttackChainLevel;
    public float m_attackStamina;
    public float m_attackDrawPercentage;
    public float m_damageMultiplier = 1f;
    public float m_speedFactor = 0.2f;
    public float m_speedFactorRotation = 0.2f;
    public float m_projectileAccuracyMin;

    /// <summary>
    /// This is always true here. The game looks in the character's inventory for the ammo the
    /// weapon needs.
    /// </summary>
    public static bool HaveAmmo(Humanoid character, ItemDrop.ItemData weapon) => true;

    public static void EquipAmmoItem(Humanoid character, ItemDrop.ItemData weapon)
    {
    }

    public float GetStaminaUsage() => m_attackStamina;

    /// <summary>
    /// Here Start only records the character, animator and weapon, sets the animation trigger and
    /// always returns true. The game's Start also refuses an attack that lacks ammo or enough
    /// stamina.
    /// </summary>
    public bool Start(Humanoid character, Rigidbody body, ZSyncAnimation zanim, CharacterAnimEvent animEvent, VisEquipment visEquipment,
        ItemDrop.ItemData weapon, Attack previousAttack, float timeSinceLastAttack, float attackDrawPercentage)
    {
        m_character = character;
        m_zanim = zanim;
        m_weapon = weapon;
        zanim.SetTrigger(m_attackAnimation);
        return true;
    }

    public void Update(float dt)
    {
    }

    /// <summary>
    /// This only drains durability here. The game's melee attack also finds targets in front of the
    /// attacker and damages them.
    /// </summary>
    public void DoMeleeAttack() => m_weapon.m_durability -= m_weapon.m_shared.m_useDurabilityDrain;

    public void DoAreaAttack() => m_weapon.m_durability -= m_weapon.m_shared.m_useDurabilityDrain;

    public void FireProjectileBurst()
    {
    }
}

public class Projectile : MonoBehaviour
{
    public ZNetView m_nview = new ZNetView();
    public Character m_owner;
    public HitData.DamageTypes m_damage;
    public Skills.SkillType m_skill;
    public string m_statusEffect = "";
    public float m_aoe;
    public float m_attackForce;
    public float m_backstabBonus = 1f;
    public bool m_dodgeable;
    public bool m_blockable;
    public float m_hitNoise;
    public bool m_stayAfterHitStatic;
    public float m_ttl = 4f;
    public bool m_didHit;
    public GameObject m_spawnOnHit;
    public ItemDrop.ItemData m_spawnItem;
    public EffectList m_hitEffects = new EffectList();
    public EffectList m_hitWaterEffects = new EffectList();

    public static GameObject FindHitObject(Collider collider) => collider.gameObject;

    public bool IsValidTarget(IDestructible destructible, ref bool validTarget)
    {
        validTarget = true;
        return true;
    }

    public void DoAOE(Vector3 hitPoint, ref bool hitCharacter, ref bool didDamage)
    {
    }

    public void SpawnOnHit(GameObject go, Collider collider)
    {
    }

    public void OnHit(Collider collider, Vector3 hitPoint, bool water)
    {
        GameObject hitObject = collider ? FindHitObject(collider) : null;
        IDestructible destructible = hitObject ? hitObject.GetComponent<IDestructible>() : null;
        if (destructible == null) return;
        HitData hit = new HitData
        {
            m_hitCollider = collider,
            m_damage = m_damage,
            m_pushForce = m_attackForce,
            m_backstabBonus = m_backstabBonus,
            m_point = hitPoint,
            m_dir = transform.forward,
            m_statusEffect = m_statusEffect,
            m_blockable = m_blockable,
            m_skill = m_skill
        };
        hit.SetAttacker(m_owner);
        destructible.Damage(hit);
        m_didHit = true;
    }
}
