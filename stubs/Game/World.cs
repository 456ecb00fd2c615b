// Stand-in for the rest of the game that the plugins touch: network views and their synced data,
// status effects, skills, the scene's singletons and effects with nothing to show.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Named floats synced to other clients; the id is unique in this process.</summary>
public class ZDO
{
    private static long s_nextId;

    public ZDOID m_uid = new ZDOID { id = ++s_nextId };
    private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

    public float GetFloat(string name, float defaultValue = 0f) => m_floats.GetValueOrDefault(name, defaultValue);

    public void Set(string name, float value) => m_floats[name] = value;
}

public class ZNetView
{
    public ZDO m_zdo = new ZDO();
    public bool m_isOwner = true;

    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_isOwner;
    public ZDO GetZDO() => m_zdo;

    /// <summary>
    /// This does nothing here, so no RPC reaches any handler. The game sends the call to the target
    /// peers, where the registered method runs.
    /// </summary>
    public void InvokeRPC(string method, params object[] parameters)
    {
    }
}

public class ZNetScene
{
    public static ZNetScene instance = new ZNetScene();

    public void Destroy(GameObject go) => Object.Destroy(go);
}

public class StatusEffect
{
    public string m_name;
    public Character m_attacker;

    public void SetAttacker(Character attacker) => m_attacker = attacker;
}

/// <summary>A character's status effects, by name.</summary>
public class SEMan
{
    public List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public StatusEffect GetStatusEffect(string name) => m_statusEffects.Find(effect => effect.m_name == name);

    public StatusEffect AddStatusEffect(string name)
    {
        StatusEffect effect = GetStatusEffect(name);
        if (effect == null)
            m_statusEffects.Add(effect = new StatusEffect { m_name = name });
        return effect;
    }

    public void RemoveStatusEffect(string name) => m_statusEffects.RemoveAll(effect => effect.m_name == name);

    public void OnDamaged(HitData hit, Character attacker)
    {
    }

    public void ModifyStaminaRegen(ref float staminaRegen)
    {
    }
}

/// <summary>Skill levels from 0 to 100; a raise adds to the level.</summary>
public class Skills
{
    public enum SkillType
    {
        None,
        Swords,
        Knives,
        Clubs,
        Polearms,
        Spears,
        Blocking,
        Axes,
        Bows,
        Unarmed,
        Pickaxes,
        Sneak
    }

    public Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();

    public float GetSkillFactor(SkillType skillType) => m_levels.GetValueOrDefault(skillType) / 100f;

    /// <summary>
    /// This is not random here. The game returns a random value drawn around the skill factor.
    /// </summary>
    public float GetRandomSkillFactor(SkillType skillType) => GetSkillFactor(skillType);

    /// <summary>
    /// Here the factor is added straight onto the level with no cap. The game gathers experience
    /// and raises the level one step at a time, up to 100.
    /// </summary>
    public void RaiseSkill(SkillType skillType, float factor) => m_levels[skillType] = m_levels.GetValueOrDefault(skillType) + factor;
}

public class BaseAI : MonoBehaviour
{
    public bool m_alerted;

    public bool IsAlerted() => m_alerted;

    public static void DoProjectileHitNoise(Vector3 center, float range, Character attacker)
    {
    }
}

public class Game
{
    public static Game instance = new Game();

    public float m_difficultyDamageScale = 1f;

    public float GetDifficultyDamageScale(Vector3 pos) => m_difficultyDamageScale;
}

public class FejdStartup : MonoBehaviour
{
    public void TransitionToMainScene()
    {
    }
}

public class Localization
{
    public static Localization instance = new Localization();

    public string Localize(string text) => text;
}

public class DamageText
{
    public enum TextType
    {
        Blocked
    }

    public static DamageText instance = new DamageText();

    public void ShowText(TextType type, Vector3 pos, float dmg)
    {
    }
}

public class Hud
{
    public static Hud instance = new Hud();

    public void StaminaBarNoStaminaFlash()
    {
    }
}

public class EffectList
{
    public void Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f)
    {
    }
}

/// <summary>The animator's triggers; the last one set is kept.</summary>
public class ZSyncAnimation
{
    public string m_trigger;

    public void SetTrigger(string name) => m_trigger = name;
}

public class CharacterAnimEvent
{
    public void ResetChain()
    {
    }
}

public class VisEquipment
{
}

/// <summary>The host plays with a mouse, not a gamepad.</summary>
public static class ZInput
{
    public static bool IsMouseActive() => true;
    public static bool IsGamepadActive() => false;
}
