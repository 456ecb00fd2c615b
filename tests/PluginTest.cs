using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

/// <summary>
/// Loads the plugin as BepInEx does, from a fresh working folder, and takes every patch off again
/// after the test, since patches are process-wide. Builds the game's things as the scene would.
/// </summary>
public abstract class PluginTest<T> : IDisposable where T : BaseUnityPlugin, new()
{
    protected PluginTest() => Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);

    protected static string ConfigPath => Path.GetFullPath($"BepInEx/config/{typeof(T).GetCustomAttribute<BepInPlugin>().GUID}.cfg");

    /// <summary>Writes the user's config file first, where one is given.</summary>
    protected static T Load(string config = null)
    {
        if (config != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, config);
        }
        return new GameObject().AddComponent<T>();
    }

    public void Dispose() => new Harmony("tests").UnpatchAll();

    protected static TComponent Spawn<TComponent>() where TComponent : Component, new() => new GameObject().AddComponent<TComponent>();

    protected static ItemDrop.ItemData Weapon(string name, float backstabBonus = 3f, Skills.SkillType skill = Skills.SkillType.None) =>
        new ItemDrop.ItemData { m_shared = { m_name = name, m_backstabBonus = backstabBonus, m_skillType = skill } };

    /// <summary>Light or small down to a movement modifier of -0.05.</summary>
    protected static ItemDrop.ItemData Shield(float movementModifier = 0f) => new ItemDrop.ItemData
    {
        m_shared =
        {
            m_itemType = ItemDrop.ItemData.ItemType.Shield, m_skillType = Skills.SkillType.Blocking, m_movementModifier = movementModifier,
            m_blockPower = 20f, m_timedBlockBonus = 2f, m_deflectionForce = 40f, m_useDurability = true, m_useDurabilityDrain = 2f
        }
    };

    /// <summary>Blocking, facing +z; a block timer near 0 makes a parry.</summary>
    protected static TBlocker Blocker<TBlocker>(ItemDrop.ItemData shield, float blockTimer = 1f) where TBlocker : Humanoid, new()
    {
        TBlocker blocker = Spawn<TBlocker>();
        blocker.m_blocking = true;
        blocker.m_leftItem = shield;
        blocker.m_blockTimer = blockTimer;
        return blocker;
    }

    /// <summary>At (0, 0, 2), in front of a character at the origin.</summary>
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
