/*
 * Gives the CombatEvolved tests their shared setup: the constructor loads the plugin with optional
 * config text, and static helpers build characters with a set skill level, burst attacks with a
 * chosen item type, drawing archers, and arrows aimed at a fresh monster. Tests then drive the
 * behaviour by calling into these objects and reading their fields.
 */
using UnityEngine;

/// <summary>The plugin loaded with its default settings, or with the given config file.</summary>
public abstract class CombatEvolvedTest : PluginTest<CombatEvolved.Plugin>
{
    /// <summary>
    /// Points along -z. Tests use it both as a hit direction and as the arrow's flight direction.
    /// </summary>
    protected static readonly Vector3 Front = new Vector3(0f, 0f, -1f);

    /// <summary>
    /// A null config loads the defaults. VanillaBowTests passes config text instead.
    /// </summary>
    protected CombatEvolvedTest(string config = null) => Load(config);

    protected static T Skilled<T>(Skills.SkillType skill, float level) where T : Character, new()
    {
        T character = Spawn<T>();
        character.m_skills.m_levels[skill] = level;
        return character;
    }

    /// <summary>
    /// The minimum accuracy starts at 5, so a test can tell whether a burst changed it.
    /// </summary>
    protected static Attack Burst(Humanoid character, ItemDrop.ItemData.ItemType type) =>
        new Attack { m_character = character, m_weapon = new ItemDrop.ItemData { m_shared = { m_itemType = type } }, m_projectileAccuracyMin = 5f };

    protected static Humanoid Drawing(float holdDuration, float skillLevel, float drawTime)
    {
        Humanoid archer = Skilled<Humanoid>(Skills.SkillType.Bows, skillLevel);
        archer.m_rightItem = new ItemDrop.ItemData { m_shared = { m_skillType = Skills.SkillType.Bows, m_holdDurationMin = holdDuration } };
        archer.m_attackDrawTime = drawTime;
        return archer;
    }

    /// <summary>An arrow flying along -z at a target with a collider, after entering the world.</summary>
    protected static Projectile Arrow(Character owner, out Collider target)
    {
        // Entering the main scene first gives a new, empty projectile hit history.
        Spawn<FejdStartup>().TransitionToMainScene();
        Humanoid monster = Monster();
        // With 1000 health the monster survives a pierce hit of 100, so later hits on it can still
        // be measured.
        monster.m_health = 1000f;
        target = monster.gameObject.AddComponent<Collider>();
        Projectile arrow = Spawn<Projectile>();
        arrow.m_owner = owner;
        arrow.m_skill = Skills.SkillType.Bows;
        arrow.m_statusEffect = "Poisoned";
        arrow.m_damage.m_pierce = 100f;
        arrow.transform.rotation = Quaternion.LookRotation(Front);
        return arrow;
    }
}
