/*
 * Loads the StorageSort plugin and checks that opening a Container rearranges its inventory. Chest
 * builds a 3 by 2 inventory around the given items, and Interact is then called directly, with its
 * hold flag deciding whether sorting happens.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using StorageSort;

public class StorageSortTests : PluginTest<ExamplePlugin>
{
    private static ItemDrop.ItemData Item(string name, int stack) =>
        new ItemDrop.ItemData { m_shared = { m_name = name }, m_stack = stack };

    private static Container Chest(params ItemDrop.ItemData[] items)
    {
        Container chest = Spawn<Container>();
        chest.m_inventory = new Inventory { m_width = 3, m_height = 2, m_inventory = items.ToList() };
        return chest;
    }

    [Fact]
    public void AwakeLogsItsVersionAndPatchesInteract()
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        // The finally block restores console output even if Load throws, so later tests keep
        // writing to the real console.
        try { Load(); } finally { Console.SetOut(console); }

        Assert.Equal("StorageSort : 1.0.0", log.ToString().Trim());
        Assert.Equal(new[] { "Container.Interact" }, Harmony.GetAllPatchedMethods().Select(m => $"{m.DeclaringType}.{m.Name}"));
    }

    [Fact]
    public void OpeningSortsByNameThenLargerStackAndLaysItemsOutInRows()
    {
        Load();
        // Sorted by name and then by larger stack first, the five items fill the width-3 grid row
        // by row, with the fifth landing at (1, 1), in a new list.
        Container chest = Chest(Item("wood", 5), Item("stone", 3), Item("wood", 10), Item("amber", 1), Item("stone", 7));
        var before = chest.m_inventory.m_inventory;

        Assert.True(chest.Interact(null, false, false));

        var items = chest.GetInventory().GetAllItems();
        Assert.NotSame(before, items);
        Assert.Equal(new[] { "amber 1", "stone 7", "stone 3", "wood 10", "wood 5" }, items.Select(i => $"{i.m_shared.m_name} {i.m_stack}"));
        Assert.Equal(new[] { (0, 0), (1, 0), (2, 0), (0, 1), (1, 1) }, items.Select(i => (i.m_gridPos.x, i.m_gridPos.y)));
    }

    [Fact]
    public void HeldPressAndChestWithoutInventoryAreLeftAlone()
    {
        Load();
        Container chest = Chest(Item("wood", 5), Item("amber", 1));
        var before = chest.m_inventory.m_inventory.ToList();

        // A held press still returns true but keeps the order and positions unchanged.
        Assert.True(chest.Interact(null, true, false));

        Assert.Equal(before, chest.GetInventory().GetAllItems());
        Assert.All(before, item => Assert.Equal((0, 0), (item.m_gridPos.x, item.m_gridPos.y)));
        // A Container spawned without an inventory also returns true.
        Assert.True(Spawn<Container>().Interact(null, false, false));
    }
}
