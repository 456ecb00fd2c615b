// The short host: does BepInEx's part for one plugin (a new GameObject, AddComponent of the plugin
// class, so its Awake runs), then shows what the plugin did.
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

string[] names = { "StorageSort", "CombatOverhaul", "CombatEvolved" };
BaseUnityPlugin plugin = args.Length == 0 ? null : args[0] switch
{
    "StorageSort" => new GameObject().AddComponent<StorageSort.ExamplePlugin>(),
    "CombatOverhaul" => new GameObject().AddComponent<CombatOverhaul.CombatOverhaul>(),
    "CombatEvolved" => new GameObject().AddComponent<CombatEvolved.Plugin>(),
    _ => null
};
if (plugin == null)
{
    Console.WriteLine(string.Join(Environment.NewLine, names));
    return 1;
}

BepInPlugin info = plugin.GetType().GetCustomAttribute<BepInPlugin>();
Console.WriteLine($"{info.Name} {info.Version}");
Console.WriteLine("Patched:");
foreach (MethodBase method in Harmony.GetAllPatchedMethods())
    Console.WriteLine($"  {method.DeclaringType}.{method.Name}");
if (File.Exists(plugin.Config.ConfigFilePath))
{
    Console.WriteLine($"Config {plugin.Config.ConfigFilePath}:");
    Console.WriteLine(File.ReadAllText(plugin.Config.ConfigFilePath));
}
return 0;
