/*
 * Checks the plugin's load and unload through Load: the config file is written with the four
 * sections and their defaults, a value written in the file reaches both the bound variable and the
 * damage result, and destroying the plugin's game object removes every Harmony patch it owns.
 */
using System.IO;
using System.Linq;
using CombatEvolved;
using HarmonyLib;
using UnityEngine;

public class SettingsTests : PluginTest<Plugin>
{
    [Fact]
    public void AwakeBindsEveryVariableWithItsDefaultThenPatches()
    {
        Load();

        string file = File.ReadAllText(ConfigPath);
        foreach (string section in new[] { "General", "Bows", "Shields", "Melee" })
            Assert.Contains($"[{section}]", file);
        Assert.Contains("Player Backstab Protection = 0.5", file);
        Assert.Contains("Chain Attack Timeout Unarmed = 0.2", file);
        // Eleven methods are expected to be patched after loading. Adding or removing a patch
        // changes this count.
        Assert.Equal(11, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void ValueWrittenInTheFileIsTheOneRead()
    {
        // With protection 0.25, a backstab of 10 with bonus 3 takes 10 × 3 × 0.25 = 7.5, leaving
        // 92.5.
        Load("[General]\nPlayer Backstab Protection = 0.25\n");
        Player player = Spawn<Player>();

        HitData fromBehind = Hit(Monster(), 10f, new Vector3(0f, 0f, 1f));
        fromBehind.m_backstabBonus = 3f;

        player.Damage(fromBehind);

        Assert.Equal(0.25f, Plugin.PlayerBackstabProtection.Value);
        Assert.Equal(92.5f, player.m_health);
    }

    [Fact]
    public void DestroyingThePluginTakesItsPatchesOff()
    {
        Plugin plugin = Load();
        ObjectDB db = Spawn<ObjectDB>();
        ItemDrop shield = Spawn<ItemDrop>();
        shield.m_itemData = Shield();
        shield.m_itemData.m_shared.m_timedBlockBonus = 1f;
        db.m_items.Add(shield.gameObject);

        // UpdateItemHashes runs after the patches come off, so the timed block bonus of 1 stays 1
        // instead of being raised to 1.25.
        Object.Destroy(plugin.gameObject);
        db.UpdateItemHashes();

        Assert.All(Harmony.GetAllPatchedMethods(), method => Assert.Empty(Harmony.GetPatchInfo(method).Owners));
        Assert.Equal(1f, shield.m_itemData.m_shared.m_timedBlockBonus);
    }
}
