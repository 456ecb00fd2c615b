/*
 * Sets up the Combat Evolved plugin when BepInEx loads it and takes it down when it is destroyed.
 * Awake creates a shared log source, registers the mod with ModConfigEnforcer, and registers each
 * tunable setting into a public static field. It then applies every Harmony patch in this
 * assembly. Because the settings are registered first, the static fields are already assigned by
 * the time any patched method runs. OnDestroy removes the patches through the stored Harmony
 * instance.
 */
using System.Reflection;
using ModConfigEnforcer;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;


namespace CombatEvolved
{
    /// <summary>
    /// BepInPlugin gives BepInEx the GUID, name and version that identify this plugin.
    /// BepInDependency makes BepInEx load the config-enforcer plugin first and skip this one if
    /// that plugin is missing.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, Version)]
    [BepInDependency("prinotix.modconfigenforcer")]
    public class Plugin : BaseUnityPlugin
    {
        private const string PluginGUID = "prinotix.combatevolved";
        private const string PluginName = "Combat Evolved";

        /// <summary>
        /// Version is public and also feeds the BepInPlugin attribute, so it is the version BepInEx
        /// reports.
        /// </summary>
        public const string Version = "0.4.7";
        /// <summary>
        /// ModName holds the same text as PluginName. It is the key passed to every ConfigManager
        /// call below, so it must stay identical across those calls.
        /// </summary>
        public const string ModName = "Combat Evolved";

        /// <summary>
        /// Kept so OnDestroy can undo exactly the patches this plugin applied.
        /// </summary>
        private Harmony _Harmony;

        /// <summary>
        /// Static, so it can be reached without a Plugin instance. It stays null until Awake runs.
        /// </summary>
        public static new ManualLogSource Log;

        /// <summary>
        /// Each setting field stays null until Awake assigns it. Reading one earlier would throw.
        /// </summary>
        public static ConfigVariable<float> PlayerBackstabProtection;
        public static ConfigVariable<float> ArrowPierceModifier;

        public static ConfigVariable<bool> ContinuousChainedAttacks;
        
        /// <summary>
        /// One block angle per shield size, plus one for having no shield. Each shield size also
        /// has a parry knockback modifier, which is a scale from 0 to 1.
        /// </summary>
        public static ConfigVariable<float> NoShieldBlockAngle;
        public static ConfigVariable<float> ShieldBlockAngleSmall;
        public static ConfigVariable<float> ShieldParryKnockbackSmall;
        public static ConfigVariable<float> ShieldBlockAngleMedium;
        public static ConfigVariable<float> ShieldParryKnockbackMedium;
        public static ConfigVariable<float> ShieldBlockAngleLarge;
        public static ConfigVariable<float> ShieldParryKnockbackLarge;
        
        public static ConfigVariable<bool> UseVanillaBowMechanics;
        public static ConfigVariable<float> MobBackstabProtection;
        /// <summary>
        /// Chained melee attacks are tuned per weapon type with two matching values. One is a
        /// damage multiplier gained per consecutive chained hit. The other is the longest gap
        /// allowed between attacks before the chain breaks.
        /// </summary>
        public static ConfigVariable<float> ConsecutiveHitMultiplierAxes;
        public static ConfigVariable<float> ConsecutiveHitMultiplierClubs;
        public static ConfigVariable<float> ConsecutiveHitMultiplierKnives;
        public static ConfigVariable<float> ConsecutiveHitMultiplierPickaxes;
        public static ConfigVariable<float> ConsecutiveHitMultiplierPolearms;
        public static ConfigVariable<float> ConsecutiveHitMultiplierSpears;
        public static ConfigVariable<float> ConsecutiveHitMultiplierSwords;
        public static ConfigVariable<float> ConsecutiveHitMultiplierUnarmed;
        public static ConfigVariable<float> ChainAttackTimeoutAxes;
        public static ConfigVariable<float> ChainAttackTimeoutClubs;
        public static ConfigVariable<float> ChainAttackTimeoutKnives;
        public static ConfigVariable<float> ChainAttackTimeoutPickaxes;
        public static ConfigVariable<float> ChainAttackTimeoutPolearms;
        public static ConfigVariable<float> ChainAttackTimeoutSpears;
        public static ConfigVariable<float> ChainAttackTimeoutSwords;
        public static ConfigVariable<float> ChainAttackTimeoutUnarmed;

        /// <summary>
        /// Runs once when Unity wakes the plugin component. All registration happens here, before
        /// the patches are applied.
        /// </summary>
        void Awake()
        {
            // The log source is created with a null name, so entries written through it carry no
            // source label. It is added to the logger's sources so that its entries are heard.
            Log = new ManualLogSource(null);
            BepInEx.Logging.Logger.Sources.Add(Log);
    
            // The mod is registered together with this plugin's BepInEx config file before any of
            // its variables. Each variable below is registered under the same ModName.
            ConfigManager.RegisterMod(ModName, Config);

            // Each call passes the mod name, the setting key, the default value, the section and
            // the description. For example, with the default of 0.5, a player takes half the
            // backstab damage they otherwise would.
            PlayerBackstabProtection = ConfigManager.RegisterModConfigVariable<float>(ModName, "Player Backstab Protection", 0.5f, "General", "Scales damage players take from backstabbing (0 is no damage, 1.0 is full damage).");
            MobBackstabProtection = ConfigManager.RegisterModConfigVariable<float>(ModName, "Mob Backstab Protection", 1f, "General", "Scales damage mobs take from backstabbing (0 is no damage, 1.0 is full damage).");
            // This is a switch that the bow-related patches can check before applying their
            // changes.
            UseVanillaBowMechanics = ConfigManager.RegisterModConfigVariable<bool>(ModName, "Use Vanilla Bow Mechanics", false, "Bows", "Disables all the bow-related changes in Combat Evolved.");
            ArrowPierceModifier = ConfigManager.RegisterModConfigVariable<float>(ModName, "Arrow Pierce Modifier", 0.75f, "Bows", "Scales the chance of arrows piercing enemies based on their pierce damage (0 is no chance, 1.0 is full chance).");
            ContinuousChainedAttacks = ConfigManager.RegisterModConfigVariable<bool>(ModName, "Continuous Chained Attacks", true, "General", "Allows melee weapons with chained attacks to continue chaining all but their last (slower) attack.");
            // The default block angles go down as shields get larger: 0.866 with no shield, 0.7071
            // for small, 0.5 for medium and 0 for large.
            NoShieldBlockAngle = ConfigManager.RegisterModConfigVariable<float>(ModName, "Block Angle for No Shield", 0.866f, "Shields", "The angle for having no shield to block attacks from the player's front.");
            ShieldBlockAngleSmall = ConfigManager.RegisterModConfigVariable<float>(ModName, "Block Angle for Small Shields", 0.7071f, "Shields", "The angle for small shields to block attacks from the player's front.");
            // Parry knockback defaults go up with shield size: 0.25 for small, 0.5 for medium and
            // 1 for large.
            ShieldParryKnockbackSmall = ConfigManager.RegisterModConfigVariable<float>(ModName, "Parry Knockback Modifier for Small Shields", 0.25f, "Shields", "Modifier to the knockback strength when parrying attacks using small shields (0 is no knockback, 1.0 is full knockback).");
            ShieldBlockAngleMedium = ConfigManager.RegisterModConfigVariable<float>(ModName, "Block Angle for Medium Shields", 0.5f, "Shields", "The angle for medium shields to block attacks from the player's front.");
            ShieldParryKnockbackMedium = ConfigManager.RegisterModConfigVariable<float>(ModName, "Parry Knockback Modifier for Medium Shields", 0.5f, "Shields", "Modifier to the knockback strength when parrying attacks using medium shields (0 is no knockback, 1.0 is full knockback).");
            ShieldBlockAngleLarge = ConfigManager.RegisterModConfigVariable<float>(ModName, "Block Angle for Large Shields", 0f, "Shields", "The angle for large shields to block attacks from the player's front.");
            ShieldParryKnockbackLarge = ConfigManager.RegisterModConfigVariable<float>(ModName, "Parry Knockback Modifier for Large Shields", 1f, "Shields", "Modifier to the knockback strength when parrying attacks using large shields (0 is no knockback, 1.0 is full knockback).");
            
            // Most weapon types default to a 1.2 multiplier per chained hit.
            ConsecutiveHitMultiplierAxes = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Axes", 1.2f, "Melee", "Damage multiplier gained per consecutive chained axe attack");
            ConsecutiveHitMultiplierClubs = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Clubs", 1.2f, "Melee", "Damage multiplier gained per consecutive chained club attack");
            // Knives are the exception, with a default multiplier of 0.5.
            ConsecutiveHitMultiplierKnives = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Knives", 0.5f, "Melee", "Damage multiplier gained per consecutive chained knife attack");
            ConsecutiveHitMultiplierPickaxes = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Pickaxes", 1.2f, "Melee", "Damage multiplier gained per consecutive chained pickaxe attack");
            ConsecutiveHitMultiplierPolearms = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Polearms", 1.2f, "Melee", "Damage multiplier gained per consecutive chained polearm attack");
            ConsecutiveHitMultiplierSpears = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Spears", 1.2f, "Melee", "Damage multiplier gained per consecutive chained spear attack");
            ConsecutiveHitMultiplierSwords = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Swords", 1.2f, "Melee", "Damage multiplier gained per consecutive chained sword attack");
            ConsecutiveHitMultiplierUnarmed = ConfigManager.RegisterModConfigVariable<float>(ModName, "Consecutive Hit Multiplier Unarmed", 1.2f, "Melee", "Damage multiplier gained per consecutive chained unarmed attack");
            // Most chain timeouts default to 0.2.
            ChainAttackTimeoutAxes = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Axes", 0.2f, "Melee", "Maximum time between axe attacks to continue a chain");
            ChainAttackTimeoutClubs = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Clubs", 0.2f, "Melee", "Maximum time between club attacks to continue a chain");
            ChainAttackTimeoutKnives = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Knives", 0.2f, "Melee", "Maximum time between knife attacks to continue a chain");
            ChainAttackTimeoutPickaxes = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Pickaxes", 0.2f, "Melee", "Maximum time between pickaxe attacks to continue a chain");
            // Polearms are the exception, allowing a longer 0.5 gap before the chain breaks.
            ChainAttackTimeoutPolearms = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Polearms", 0.5f, "Melee", "Maximum time between polearm attacks to continue a chain");
            ChainAttackTimeoutSpears = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Spears", 0.2f, "Melee", "Maximum time between spear attacks to continue a chain");
            ChainAttackTimeoutSwords = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Swords", 0.2f, "Melee", "Maximum time between sword attacks to continue a chain");
            ChainAttackTimeoutUnarmed = ConfigManager.RegisterModConfigVariable<float>(ModName, "Chain Attack Timeout Unarmed", 0.2f, "Melee", "Maximum time between unarmed attacks to continue a chain");

            // This scans the executing assembly for Harmony patch classes and applies all of them
            // under a new Harmony instance. It runs last so that the config fields and Log are set
            // before any patched code reads them.
            _Harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Unity calls this when the plugin's component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            // _Harmony is still null if Awake stopped before the patch step, so unpatching is
            // skipped in that case.
            if (_Harmony != null)
            {
                // This removes only the patches made by this Harmony instance's id. Patches from
                // other plugins are left in place.
                _Harmony.UnpatchSelf();
            }
        }
    }
}
