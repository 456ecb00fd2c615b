using System.Collections.Generic;
using UnityEngine;

/// <summary>The plugin loaded with its default settings, and the game's things a test builds.</summary>
public abstract class CombatOverhaulTest : PluginTest<CombatOverhaul.CombatOverhaul>
{
    protected CombatOverhaulTest() => Load();

    protected static ItemDrop.ItemData Weapon(string name, float backstabBonus = 3f, Skills.SkillType skill = Skills.SkillType.None) =>
        new ItemDrop.ItemData { m_shared = { m_name = name, m_backstabBonus = backstabBonus, m_skillType = skill } };

    /// <summary>A light shield unless the movement modifier is below -0.05.</summary>
    protected static ItemDrop.ItemData Shield(float movementModifier = 0f) => new ItemDrop.ItemData
    {
        m_shared =
        {
            m_itemType = ItemDrop.ItemData.ItemType.Shield, m_movementModifier = movementModifier, m_blockPower = 20f,
            m_timedBlockBonus = 2f, m_deflectionForce = 40f, m_useDurability = true, m_useDurabilityDrain = 2f
        }
    };

    /// <summary>Blocking, facing +z; a block timer under ParryTimeWindow makes a parry.</summary>
    protected static T Blocker<T>(ItemDrop.ItemData shield, float blockTimer = 1f) where T : Humanoid, new()
    {
        T blocker = Spawn<T>();
        blocker.m_blocking = true;
        blocker.m_leftItem = shield;
        blocker.m_blockTimer = blockTimer;
        return blocker;
    }

    protected static Humanoid Monster(bool alerted = true)
    {
        Humanoid monster = Spawn<Humanoid>();
        monster.m_baseAI = monster.gameObject.AddComponent<BaseAI>();
        monster.m_baseAI.m_alerted = alerted;
        monster.m_staggerWhenBlocked = true;
        monster.transform.position = new Vector3(0f, 0f, 2f);
        return monster;
    }

    protected static HitData Hit(Character attacker, float slash, Vector3 dir)
    {
        HitData hit = new HitData { m_blockable = true, m_dir = dir, m_damage = { m_slash = slash } };
        hit.SetAttacker(attacker);
        return hit;
    }

    protected static float Level(Character character, Skills.SkillType skill) => character.m_skills.m_levels.GetValueOrDefault(skill);
}
