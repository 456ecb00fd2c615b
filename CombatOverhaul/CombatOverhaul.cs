/*
 * Plugin entry point that, on Awake, binds the settings to the BepInEx config file and then
 * applies all Harmony patches in this assembly.
 */
using CombatOverhaul.Utility;
using HarmonyLib;
using BepInEx;
using BepInEx.Configuration;

namespace CombatOverhaul
{
    [BepInPlugin("brivirel.CombatOverhaul", "Valheim Combat Overhaul", "1.3.2")]
    [BepInProcess("valheim.exe")]
    public class CombatOverhaul : BaseUnityPlugin
    {
        private readonly Harmony _harmony = new Harmony("brivirel.CombatOverhaul");

        private void Awake()
        {
            // Settings are bound first so that they exist before any patched method can read them.
            ConfigSettings.Bind(Config);
            _harmony.PatchAll();
        }
    }
}
