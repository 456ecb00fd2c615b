// Stand-in for the game's hit: its damage by kind and the fields the plugins read, with plain
// arithmetic (modifiers and blocks scale every kind alike; armor blocks up to its value).
using UnityEngine;

public struct ZDOID
{
    public long id;
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_damage, m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;
    }

    public struct DamageModifiers
    {
    }

    public enum DamageModifier
    {
        Normal
    }

    public DamageTypes m_damage;
    public bool m_dodgeable;
    public bool m_blockable;
    public float m_pushForce;
    public float m_backstabBonus = 1f;
    public float m_staggerMultiplier = 1f;
    public Vector3 m_point;
    public Vector3 m_dir;
    public string m_statusEffect = "";
    public ZDOID m_attacker;
    public Skills.SkillType m_skill;
    public short m_toolTier;
    public Collider m_hitCollider;

    public void SetAttacker(Character attacker) =>
        m_attacker = attacker ? attacker.m_nview.GetZDO().m_uid : default;

    public bool HaveAttacker() => m_attacker.id != 0;

    public Character GetAttacker() =>
        HaveAttacker() ? Character.s_characters.Find(character => character.m_nview.GetZDO().m_uid.id == m_attacker.id) : null;

    public float GetTotalBlockableDamage() =>
        m_damage.m_damage + m_damage.m_blunt + m_damage.m_slash + m_damage.m_pierce + m_damage.m_chop + m_damage.m_pickaxe +
        m_damage.m_fire + m_damage.m_frost + m_damage.m_lightning + m_damage.m_poison + m_damage.m_spirit;

    public void ApplyModifier(float multiplier)
    {
        m_damage.m_damage *= multiplier;
        m_damage.m_blunt *= multiplier;
        m_damage.m_slash *= multiplier;
        m_damage.m_pierce *= multiplier;
        m_damage.m_chop *= multiplier;
        m_damage.m_pickaxe *= multiplier;
        m_damage.m_fire *= multiplier;
        m_damage.m_frost *= multiplier;
        m_damage.m_lightning *= multiplier;
        m_damage.m_poison *= multiplier;
        m_damage.m_spirit *= multiplier;
    }

    /// <summary>Takes the blocked amount off the total, every kind in proportion.</summary>
    public void BlockDamage(float damage)
    {
        float total = GetTotalBlockableDamage();
        if (total > 0f)
            ApplyModifier(Mathf.Max(0f, total - damage) / total);
    }

    /// <summary>
    /// Here armor is one flat subtraction from the total. The game reduces each damage kind by its
    /// own nonlinear armor formula.
    /// </summary>
    public void ApplyArmor(float ac) => BlockDamage(ac);

    /// <summary>
    /// This leaves the damage unchanged here. The game scales each kind by the target's modifiers.
    /// </summary>
    public void ApplyResistance(DamageModifiers modifiers, out DamageModifier significantModifier) =>
        significantModifier = DamageModifier.Normal;
}
