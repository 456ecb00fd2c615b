// Stand-in for the game's items and storage: item drops with their data, inventories, chests and the
// item database, with the fields the plugins read and plain bodies.
using System.Collections.Generic;
using UnityEngine;

public struct Vector2i
{
    public int x, y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public enum ItemType
        {
            None,
            Bow,
            Shield
        }

        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType;
            public Skills.SkillType m_skillType;
            public float m_backstabBonus = 1f;
            public float m_movementModifier;
            public float m_holdDurationMin;
            public float m_blockPower;
            public float m_timedBlockBonus = 1f;
            public float m_deflectionForce;
            public float m_deflectionForcePerLevel;
            public bool m_useDurability;
            public float m_useDurabilityDrain = 1f;
            public EffectList m_blockEffect = new EffectList();
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
        }

        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public float m_durability = 100f;
        public Vector2i m_gridPos;
        public float m_lastAttackTime;

        /// <summary>
        /// The skill factor is ignored here. In the game, block power grows with it and with the
        /// item's quality.
        /// </summary>
        public float GetBlockPower(float skillFactor) => m_shared.m_blockPower;

        public float GetDeflectionForce() => m_shared.m_deflectionForce;

        /// <summary>The item's name and, where it has a backstab bonus, that bonus.</summary>
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting)
        {
            // Only the name and the backstab bonus are shown here. The game's tooltip lists many
            // more of the item's stats.
            string tooltip = item.m_shared.m_name;
            if (item.m_shared.m_backstabBonus > 1f)
                tooltip += $"\n$item_backstab: <color=orange>{item.m_shared.m_backstabBonus}x</color>";
            return tooltip;
        }
    }
}

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public int m_width = 4;
    public int m_height = 4;

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public int GetWidth() => m_width;
    public int GetHeight() => m_height;
}

public class Container : MonoBehaviour
{
    public Inventory m_inventory;

    public Inventory GetInventory() => m_inventory;

    /// <summary>Opens the chest for the character.</summary>
    public bool Interact(Humanoid character, bool hold, bool alt) => true;
}

public class ObjectDB : MonoBehaviour
{
    public List<GameObject> m_items = new List<GameObject>();

    public void UpdateItemHashes()
    {
    }
}
