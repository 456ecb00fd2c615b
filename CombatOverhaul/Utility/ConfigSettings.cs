/*
 * Holds the mod's settings as static BepInEx config entries, grouped by section, and creates all
 * of them in Bind. Each entry has a section, key, default and description, and every float entry
 * also gets an acceptable range. Every property stays null until Bind has run, and callers such as
 * COSneak read settings through .Value, so a read before Bind throws a NullReferenceException. An
 * entry is identified by its section and key together, which lets several weapon sections reuse
 * the same key names.
 */
using BepInEx.Configuration;

namespace CombatOverhaul.Utility
{
    /// <summary>
    /// All members are static with private setters, so only Bind can assign them, and the whole
    /// program shares one set of entries.
    /// </summary>
    public static class ConfigSettings
    {
        // general
        public static ConfigEntry<bool> EnableNegativeStamina { get; private set; }
        /// <summary>
        /// Bool entries carry no acceptable-value range, while each float entry gets one through a
        /// ConfigDescription.
        /// </summary>
        public static ConfigEntry<bool> EnableCameraCharacterRotation { get; private set; }

        // bows
        public static ConfigEntry<float> MovementSpeedMultiplier { get; private set; }
        /// <summary>
        /// Bound under the file key DrawSpeedSkillFactorMutliplier, which differs from this
        /// property name; saved values are matched by the key, not by the property.
        /// </summary>
        public static ConfigEntry<float> DrawSpeedSkillFactorMultiplier { get; private set; }
        public static ConfigEntry<float> BaseDrawSpeed { get; private set; }

        // weapons
        public static ConfigEntry<bool> EnableSwordsStatChanges { get; private set; }
        /// <summary>
        /// The rotation modifiers of every weapon section share the key AttackRotationModifier or
        /// SpecialAttackRotationModifier, and they stay separate entries only because their
        /// sections differ.
        /// </summary>
        public static ConfigEntry<float> SwordsAttackRotationModifier { get; private set; }
        public static ConfigEntry<float> SwordsSpecialAttackRotationModifier { get; private set; }

        public static ConfigEntry<bool> EnableKnivesStatChanges { get; private set; }
        public static ConfigEntry<float> KnivesAttackRotationModifier { get; private set; }
        public static ConfigEntry<float> KnivesSpecialAttackRotationModifier { get; private set; }

        public static ConfigEntry<bool> EnableClubsStatChanges { get; private set; }
        public static ConfigEntry<float> ClubsAttackRotationModifier { get; private set; }
        public static ConfigEntry<float> ClubsSpecialAttackRotationModifier { get; private set; }

        public static ConfigEntry<bool> EnableSledgehammersStatChanges { get; private set; }
        public static ConfigEntry<float> SledgehammersAttackRotationModifier { get; private set; }

        public static ConfigEntry<bool> EnablePolearmsStatChanges { get; private set; }
        public static ConfigEntry<float> PolearmsAttackRotationModifier { get; private set; }

        public static ConfigEntry<bool> EnableSpearsStatChanges { get; private set; }
        public static ConfigEntry<float> SpearsAttackRotationModifier { get; private set; }

        public static ConfigEntry<float> ParryTimeWindow { get; private set; }
        public static ConfigEntry<float> BlockingStaminaRegenMultiplier { get; private set; }
        public static ConfigEntry<bool> EnableRemoteParry { get; private set; }
        /// <summary>
        /// Stored as the cosine of half the protected arc, not as an angle.
        /// </summary>
        public static ConfigEntry<float> ShieldProtectionArc { get; private set; }
        public static ConfigEntry<float> TowerShieldProtectionArc { get; private set; }

        public static ConfigEntry<bool> EnableAxesStatChanges { get; private set; }
        public static ConfigEntry<float> AxesAttackRotationModifier { get; private set; }

        public static ConfigEntry<bool> EnableBattleaxesStatChanges { get; private set; }
        /// <summary>
        /// Bound under the singular key EnableBattleaxeAttackChaining, so renaming this property
        /// leaves saved settings untouched.
        /// </summary>
        public static ConfigEntry<bool> EnableBattleaxesAttackChaining { get; private set; }
        public static ConfigEntry<float> BattleaxesMovementSpeedModifier { get; private set; }
        public static ConfigEntry<float> BattleaxesAttackRotationModifier { get; private set; }
        public static ConfigEntry<float> BattleaxesSpecialAttackRotationModifier { get; private set; }

        // sneaking
        public static ConfigEntry<bool> EnableSneakAttackScaling { get; private set; }
        /// <summary>
        /// Read by GetBackstabBonus in COSneak, which picks this value or
        /// RangedSneakAttackMultiplier according to its isRanged flag.
        /// </summary>
        public static ConfigEntry<float> MeleeSneakAttackMultiplier { get; private set; }
        public static ConfigEntry<float> RangedSneakAttackMultiplier { get; private set; }
        public static ConfigEntry<float> SneakAttackXPMultiplier { get; private set; }

        /// <summary>
        /// Creates every entry and should run once, before any code reads a setting. Each entry's
        /// Value comes from the config file when its section and key are already saved there,
        /// otherwise from defaultValue, and float values are clamped into their
        /// AcceptableValueRange.
        /// </summary>
        public static void Bind(ConfigFile config)
        {
            // Every default that has a Recommended line is one of its recommended values.
            EnableNegativeStamina = config.Bind(
                section: "General",
                key: "EnableNegativeStamina",
                defaultValue: true,
                description: "Enable negative stamina values - this option is here mostly for compatibillity reasons\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            EnableCameraCharacterRotation = config.Bind(
                section: "General",
                key: "EnableCameraCharacterRotation",
                defaultValue: true,
                description: "Enable the feature allowing for rotating the character with camera while wielding a weapon\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            // The range 0 to 1 means drawing can slow or stop movement but never speed it up; the
            // default 0.5 halves movement speed while drawing.
            MovementSpeedMultiplier = config.Bind(
                section: "Bows",
                key: "MovementSpeedMultiplier",
                defaultValue: 0.5f,
                configDescription: new ConfigDescription(
                description: "Movement speed multiplier applied while drawing the bow\n" +
                "Vanilla: 1\n" +
                "Recommended: 0.75, 0.5, 0.25",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // The lower bound of 1 keeps the draw-speed scaling at least at its unmultiplied
            // strength, and 10 is the most a saved value can raise it to.
            DrawSpeedSkillFactorMultiplier = config.Bind(
                section: "Bows",
                key: "DrawSpeedSkillFactorMutliplier",
                defaultValue: 1f,
                configDescription: new ConfigDescription(
                description: "Multiplier applied to bow's draw speed scaling\n" +
                "Recommended: 1, 1.5, 2.33",
                acceptableValues: new AcceptableValueRange<float>(1, 10)));

            // Given in seconds and limited to 0 to 2; the default 0 leaves the base draw time
            // unchanged, while 0.5 takes half a second off it.
            BaseDrawSpeed = config.Bind(
                section: "Bows",
                key: "BaseDrawSpeed",
                defaultValue: 0f,
                configDescription: new ConfigDescription(
                description: "Subtrahend, in seconds, applied to base draw speed time\n" +
                "Vanilla: 0\n" +
                "Recommended: 0, 0.5, 1",
                acceptableValues: new AcceptableValueRange<float>(0, 2)));

            // Each weapon section opens with a bool toggle followed by its float modifiers; these
            // are independent entries, so turning the toggle off keeps the saved modifier values.
            EnableSwordsStatChanges = config.Bind(
                section: "Swords",
                key: "EnableSwordsStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            // Every rotation modifier is limited to 0 to 1, so it can scale turn speed down but
            // not above full; 0.4 keeps 40 percent of it.
            SwordsAttackRotationModifier = config.Bind(
                section: "Swords",
                key: "AttackRotationModifier",
                defaultValue: 0.4f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during swords' regular attack\n" +
                "Vanilla: 0.3\n" +
                "Recommended: 0.4",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // The vanilla value 0 given for special attacks means no turning at all, while the
            // default 0.3 allows some.
            SwordsSpecialAttackRotationModifier = config.Bind(
                section: "Swords",
                key: "SpecialAttackRotationModifier",
                defaultValue: 0.3f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during swords' special attack\n" +
                "Vanilla: 0\n" +
                "Recommended: 0.3",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            EnableKnivesStatChanges = config.Bind(
                section: "Knives",
                key: "EnableKnivesStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            // The default 1 already sits at the top of the allowed range, so knife regular attacks
            // cannot be given faster turning than this.
            KnivesAttackRotationModifier = config.Bind(
                section: "Knives",
                key: "AttackRotationModifier",
                defaultValue: 1f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during knives' regular attack\n" +
                "Vanilla: 1\n" +
                "Recommended: 1",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            KnivesSpecialAttackRotationModifier = config.Bind(
                section: "Knives",
                key: "SpecialAttackRotationModifier",
                defaultValue: 0.3f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during knives' special attack\n" +
                "Vanilla: 0\n" +
                "Recommended: 0.3",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            EnableClubsStatChanges = config.Bind(
                section: "Clubs",
                key: "EnableClubsStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            ClubsAttackRotationModifier = config.Bind(
                section: "Clubs",
                key: "AttackRotationModifier",
                defaultValue: 0.4f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during clubs' regular attack\n" +
                "Vanilla: 0.3\n" +
                "Recommended: 0.4",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            ClubsSpecialAttackRotationModifier = config.Bind(
                section: "Clubs",
                key: "SpecialAttackRotationModifier",
                defaultValue: 0.3f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during clubs' special attack\n" +
                "Vanilla: 0\n" +
                "Recommended: 0.3",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            EnableSledgehammersStatChanges = config.Bind(
                section: "Sledgehammers",
                key: "EnableSledgehammersStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            // Sledgehammers, polearms, spears and axes get only a regular-attack rotation entry
            // and no special-attack one.
            SledgehammersAttackRotationModifier = config.Bind(
                section: "Sledgehammers",
                key: "AttackRotationModifier",
                defaultValue: 0.3f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during sledgehammers' regular attack\n" +
                "Vanilla: 0\n" +
                "Recommended: 0.3",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            EnablePolearmsStatChanges = config.Bind(
                section: "Polearms",
                key: "EnablePolearmsStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            PolearmsAttackRotationModifier = config.Bind(
                section: "Polearms",
                key: "AttackRotationModifier",
                defaultValue: 0.5f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during polearms' regular attack\n" +
                "Vanilla: 0.5\n" +
                "Recommended: 0.5",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            EnableSpearsStatChanges = config.Bind(
                section: "Spears",
                key: "EnableSpearsStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            SpearsAttackRotationModifier = config.Bind(
                section: "Spears",
                key: "AttackRotationModifier",
                defaultValue: 0.3f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during spears' regular attack\n" +
                "Vanilla: 0.2\n" +
                "Recommended: 0.3",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // Measured in seconds and limited to 0 to 1; the default 0.13 is about half the
            // vanilla 0.25.
            ParryTimeWindow = config.Bind(
                section: "Shields",
                key: "ParryTimeWindow",
                defaultValue: 0.13f,
                configDescription: new ConfigDescription(
                description: "Length of parry time window in seconds\n" +
                "Vanilla: 0.25\n" +
                "Recommended: 0.25, 0.13, 0.1",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // The value is the cosine of half the protected arc: 0.5 is cos 60°, which gives 120°,
            // and 0 is cos 90°, which gives 180°; a higher value narrows the arc.
            ShieldProtectionArc = config.Bind(
                section: "Shields",
                key: "ShieldProtectionArc",
                defaultValue: 0.5f,
                configDescription: new ConfigDescription(
                description: "Shield protection arc\n" +
                "Vanilla: 0\n" +
                "Recommended: 0 = 180°, 0.259 = 150°, 0.5 = 120°, 0.707 = 90°, 0.866 = 60°, 0.966 = 30°, 1 = 0°",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // The default 0.259 is about cos 75°, a 150° arc, wider than the 120° default for
            // other shields.
            TowerShieldProtectionArc = config.Bind(
                section: "Shields",
                key: "TowerShieldProtectionArc",
                defaultValue: 0.259f,
                configDescription: new ConfigDescription(
                description: "Shield protection arc\n" +
                "Vanilla: 0\n" +
                "Recommended: 0 = 180°, 0.259 = 150°, 0.5 = 120°, 0.707 = 90°, 0.866 = 60°, 0.966 = 30°, 1 = 0°",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // Unlike the other multipliers, this range reaches down to -1, so a negative
            // multiplier passes the clamp.
            BlockingStaminaRegenMultiplier = config.Bind(
                section: "Shields",
                key: "BlockingStaminaRegenMultiplier",
                defaultValue: 0.2f,
                configDescription: new ConfigDescription(
                description: "Multiplier to stamina regen while blocking\n" +
                "Vanilla: 0.8\n" +
                "Recommended: 0.2",
                acceptableValues: new AcceptableValueRange<float>(-1, 1)));

            // Defaults to false, the opposite of the vanilla value given in its description.
            EnableRemoteParry = config.Bind(
                section: "Shields",
                key: "EnableRemoteParry",
                defaultValue: false,
                description: "Allow staggering enemies on parrying their projectile attacks\n" +
                "Vanilla: true\n" +
                "Recommended: false");

            EnableAxesStatChanges = config.Bind(
                section: "Axes",
                key: "EnableAxesStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            AxesAttackRotationModifier = config.Bind(
                section: "Axes",
                key: "AttackRotationModifier",
                defaultValue: 0.4f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during axes' regular attack\n" +
                "Vanilla: 0.3\n" +
                "Recommended: 0.4",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            EnableBattleaxesAttackChaining = config.Bind(
                section: "Battleaxes",
                key: "EnableBattleaxeAttackChaining",
                defaultValue: true,
                description: "Enable the ability to chain 2nd and 3rd attack indefinitely\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            // Also uses a singular file key, EnableBattleaxeStatChanges, unlike the plural
            // property name.
            EnableBattleaxesStatChanges = config.Bind(
                section: "Battleaxes",
                key: "EnableBattleaxeStatChanges",
                defaultValue: true,
                description: "Enable changes listed below in this section\n" +
                "Vanilla: false\n" +
                "Recommended: true");

            // An offset rather than a multiplier, limited to -1 to 0 so that it can only lower
            // movement speed; the default -0.1 halves the vanilla penalty of -0.2.
            BattleaxesMovementSpeedModifier = config.Bind(
                section: "Battleaxes",
                key: "BattleaxesMovementSpeedModifier",
                defaultValue: -0.1f,
                configDescription: new ConfigDescription(
                description: "Modifier to player's movement speed applied while wielding a battleaxe\n" +
                "Vanilla: -0.2\n" +
                "Recommended: -0.1",
                acceptableValues: new AcceptableValueRange<float>(-1, 0)));

            // No vanilla or recommended values are listed for this entry; the default 0.7 is the
            // only guidance in the file.
            BattleaxesAttackRotationModifier = config.Bind(
                section: "Battleaxes",
                key: "AttackRotationModifier",
                defaultValue: 0.7f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during battleaxes' regular attacks",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // The default 1 is the top of the range, so special attacks turn at the unreduced
            // rate.
            BattleaxesSpecialAttackRotationModifier = config.Bind(
                section: "Battleaxes",
                key: "SpecialAttackRotationModifier",
                defaultValue: 1f,
                configDescription: new ConfigDescription(
                description: "Multiplier for turn speed during battleaxes' special attack",
                acceptableValues: new AcceptableValueRange<float>(0, 1)));

            // Read by GetBackstabBonus in COSneak. When true, the bonus becomes (b + b ×
            // skillFactor) / 2, so a base of 3 gives 1.5 at skillFactor 0 and 3 at skillFactor 1.
            // When false, the base b passes through unscaled.
            EnableSneakAttackScaling = config.Bind(
                section: "Sneak",
                key: "EnableSneakAttackScaling",
                defaultValue: true,
                description: "Enable or disable new sneak attack bonus damage scaling - by default half vanilla value at sneak 0 and full vanilla value at sneak 100\n" +
                "Vanilla: Disabled\n" +
                "Recommended: Enabled");

            // GetBackstabBonus multiplies the melee bonus by this value and then raises the result
            // to at least 1, so a value of 0 yields a bonus of exactly 1; the default 1 leaves the
            // bonus unchanged.
            MeleeSneakAttackMultiplier = config.Bind(
                section: "Sneak",
                key: "MeleeSneakAttackMultiplier",
                defaultValue: 1f,
                configDescription: new ConfigDescription(
                description: "Multiplier for melee sneak attack damage values - setting this to 0 disables melee sneak attack bonuses altogether\n" +
                "Recommended: 1",
                acceptableValues: new AcceptableValueRange<float>(0, 2)));

            // Applied instead of the melee multiplier when GetBackstabBonus is called with
            // isRanged true, so a ranged bonus of 3 at 0.5 becomes 1.5.
            RangedSneakAttackMultiplier = config.Bind(
                section: "Sneak",
                key: "RangedSneakAttackMultiplier",
                defaultValue: 1f,
                configDescription: new ConfigDescription(
                description: "Multiplier for ranged sneak attack damage values - setting this to 0 disables ranged sneak attack bonuses altogether\n" +
                "Recommended: 1",
                acceptableValues: new AcceptableValueRange<float>(0, 2)));

            // Limited to 0 to 2; the default 1 differs from the vanilla 0 given in its
            // description.
            SneakAttackXPMultiplier = config.Bind(
                section: "Sneak",
                key: "SneakAttackXPMultiplier",
                defaultValue: 1f,
                configDescription: new ConfigDescription(
                description: "Multiplier for XP awarded to the player on a successful sneak attack - 0 disables this option entirely\n" +
                "Vanilla: 0\n" +
                "Recommended: 0, 1",
                acceptableValues: new AcceptableValueRange<float>(0, 2)));
        }
    }
}
