// Stand-in for the ModConfigEnforcer plugin's config API: a registered mod's variables are bound in
// that mod's BepInEx config file. The plugin's server sync is not rebuilt.
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ModConfigEnforcer
{
    public static class ConfigManager
    {
        private static readonly Dictionary<string, ConfigFile> s_mods = new Dictionary<string, ConfigFile>();

        public static void RegisterMod(string modName, ConfigFile configFile) => s_mods[modName] = configFile;

        public static ConfigVariable<T> RegisterModConfigVariable<T>(string modName, string variableName, T defaultValue, string configSection, string description) =>
            new ConfigVariable<T>(s_mods[modName].Bind(configSection, variableName, defaultValue, description));
    }

    public class ConfigVariable<T>
    {
        private readonly ConfigEntry<T> m_entry;

        public ConfigVariable(ConfigEntry<T> entry) => m_entry = entry;

        /// <summary>What the mod's config file says.</summary>
        public T Value => m_entry.Value;
    }
}
