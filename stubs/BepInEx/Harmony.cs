// Stand-in for the two calls of BepInEx's own Harmony build that Lib.Harmony lacks; both hand on
// to Lib.Harmony.
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        extension(Harmony)
        {
            /// <summary>Patches every Harmony class in the assembly under an id of its name.</summary>
            public static Harmony CreateAndPatchAll(Assembly assembly)
            {
                Harmony harmony = new Harmony(assembly.GetName().Name);
                harmony.PatchAll(assembly);
                return harmony;
            }
        }

        extension(Harmony harmony)
        {
            /// <summary>Removes this instance's patches only.</summary>
            public void UnpatchSelf() => harmony.UnpatchAll(harmony.Id);
        }
    }
}
