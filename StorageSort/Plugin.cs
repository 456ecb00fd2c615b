/*
 * A BepInEx plugin that applies its assembly's Harmony patches on load, and one of those patches
 * runs before each Container.Interact call. On a tap rather than a hold, it sorts the container's
 * items, lays them out row by row and writes the sorted list back into the inventory before the
 * normal interaction continues.
 */
using BepInEx;
using HarmonyLib;
using System.Reflection;
using UnityEngine;
using System.Text;
using System.Linq;

namespace StorageSort
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class ExamplePlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "me.example_author.valheim.mod.StorageSort";
        public const string PluginName = "StorageSort";
        public const string PluginVersion = "1.0.0";

        void Awake()
        {
            Debug.Log(PluginName + " : " + PluginVersion);

            // Without this call the prefix below is never installed.
            Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly());
        }
    }

    [HarmonyPatch(typeof(Container), nameof(Container.Interact))]
    public static class ModifyContainerInteract
    {
        private static bool Prefix(Container __instance, ref Humanoid character, ref bool hold)
        {
            bool DebugMode = false;

            if (hold == false)
            {
                var inventory = __instance.GetInventory();
                if (inventory != null)
                {
                    var items = inventory.GetAllItems();
                    var sb = new StringBuilder("\n");
                    if (DebugMode)
                    {
                        foreach (var item in items)
                        {
                            var GridPos = item.m_gridPos;
                            sb.Append($"{item.m_shared.m_name}({item.m_stack}) = ({GridPos.x}, {GridPos.y})\n");
                        }

                        Debug.Log(Localization.instance.Localize(sb.ToString()));
                    }

                    // Items are sorted by name, then larger stacks first; for example, $a(5),
                    // $b(3) and $a(9) become $a(9), $a(5), $b(3).
                    var SortedItems = items.OrderBy(item => item.m_shared.m_name).ThenByDescending(item => item.m_stack).ToList();

                    var Width = inventory.GetWidth();
                    var Height = inventory.GetHeight();
                    var x = 0;
                    var y = 0;
                    foreach (var item in SortedItems)
                    {
                        // Positions fill left to right and wrap at Width, so with Width 5 the
                        // sixth item goes to (0,1).
                        item.m_gridPos = new Vector2i(x++, y);
                        if (x == Width)
                        {
                            x = 0;
                            y++;
                        }
                    }

                    // Replaces the inventory's private item list with the sorted list, reaching
                    // first the container's private inventory field and then that inventory's
                    // list.
                    Traverse.Create(Traverse.Create(__instance).Field("m_inventory").GetValue()).Field("m_inventory").SetValue(SortedItems);
                }
            }
            // Returning true lets the original Interact run as usual.
            return true;
        }
    }
}
