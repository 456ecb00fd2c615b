/*
 * Loads the plugin into a fresh folder and checks the config file it writes, and how user values
 * from a pre-written file reach the patches.
 */
using System.IO;
using CombatOverhaul.Utility;
using HarmonyLib;

public class SettingsTests : PluginTest<CombatOverhaul.CombatOverhaul>
{
    [Fact]
    public void AwakeWritesEverySectionWithItsDefaultsAndPatches()
    {
        Load();

        string file = File.ReadAllText(ConfigPath);
        foreach (string section in new[] { "General", "Bows", "Swords", "Knives", "Clubs", "Sledgehammers", "Polearms", "Spears", "Shields", "Axes", "Battleaxes", "Sneak" })
            Assert.Contains($"[{section}]", file);
        Assert.Contains("MovementSpeedMultiplier = 0.5", file);
        Assert.Contains("ParryTimeWindow = 0.13", file);
        // Harmony's process-wide list of patched methods must include UpdateStats.
        Assert.Contains(typeof(Player).GetMethod(nameof(Player.UpdateStats)), Harmony.GetAllPatchedMethods());
    }

    [Fact]
    public void UserValuesAreWhatThePatchesReadKeptInRange()
    {
        // A multiplier of 3 is held at 1, so drawing no longer slows the jog, and the camera rule
        // is switched off.
        Load("[General]\nEnableCameraCharacterRotation = false\n[Bows]\nMovementSpeedMultiplier = 3\n");
        Player player = Spawn<Player>();
        player.m_rightItem = new ItemDrop.ItemData { m_shared = { m_name = "$item_sword_iron" } };
        player.m_attackDrawTime = 1f;

        Assert.Equal(1f, ConfigSettings.MovementSpeedMultiplier.Value);
        Assert.Equal(1f, player.GetJogSpeedFactor());
        Assert.False(player.AlwaysRotateCamera());
    }
}
