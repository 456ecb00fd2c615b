/*
 * Checks what UpdateItemHashes sets on blocking items' parry stats, and that
 * Skills.GetRandomSkillFactor gives varied rolls within a range set by the skill level.
 */
using System.Linq;
using UnityEngine;

public class ItemAndSkillTests : CombatEvolvedTest
{
    [Fact]
    public void BlockersWithoutATimedBonusGetParryStats()
    {
        ObjectDB db = Spawn<ObjectDB>();
        ItemDrop.ItemData[] items = { Shield(), Shield(), Weapon("$item_sword_iron", skill: Skills.SkillType.Swords) };
        // A timed block bonus of 1 is expected to be raised to 1.25, with deflection 50 and 5 per
        // level. A bonus of 1.5 keeps its value and gets deflection 40 with 0 per level. The sword
        // keeps 1, 0 and 0.
        items[0].m_shared.m_timedBlockBonus = 1f;
        items[1].m_shared.m_timedBlockBonus = 1.5f;
        foreach (ItemDrop.ItemData item in items)
        {
            ItemDrop drop = Spawn<ItemDrop>();
            drop.m_itemData = item;
            db.m_items.Add(drop.gameObject);
        }

        db.UpdateItemHashes();

        Assert.Equal(new[] { (1.25f, 50f, 5f), (1.5f, 40f, 0f), (1f, 0f, 0f) },
            items.Select(item => (item.m_shared.m_timedBlockBonus, item.m_shared.m_deflectionForce, item.m_shared.m_deflectionForcePerLevel)));
    }

    [Fact]
    public void SkillRollsFallAroundTheSkillFactor()
    {
        Skills skills = new Skills { m_levels = { [Skills.SkillType.Swords] = 50f } };

        // At Swords 50, all 200 rolls must fall between 0.625 and 0.85 and spread more than 0.1
        // apart, so a constant factor would fail.
        float[] rolls = Enumerable.Range(0, 200).Select(_ => skills.GetRandomSkillFactor(Skills.SkillType.Swords)).ToArray();

        Assert.All(rolls, roll => Assert.InRange(roll, 0.625f, 0.85f));
        Assert.True(rolls.Max() - rolls.Min() > 0.1f);
    }
}
