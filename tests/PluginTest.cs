using System;
using System.IO;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

/// <summary>
/// Loads the plugin as BepInEx does, from a fresh working folder, and takes every patch off again
/// after the test, since patches are process-wide.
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

    protected static TComponent Spawn<TComponent>() where TComponent : Component, new() => new GameObject().AddComponent<TComponent>();

    public void Dispose() => new Harmony("tests").UnpatchAll();
}
