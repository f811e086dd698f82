/*
 * Builds the equipment scene and checks the hero's starting gear, its slot labels and attachment
 * models. It then clicks RandomItem twice, requiring each click to change the weapon or shield
 * while labels and models keep in step.
 */
using UnityEngine;
using Xunit;

public class EquipmentTests
{
    /// <summary>Each equipment slot shows the item in it, and its attachment point holds that item's model alone.</summary>
    static void ShowsWhatIsEquipped(InvEquipment equipment)
    {
        // Pairs each slot label with the transform the item's model hangs from and with the slot
        // kind to read.
        foreach ((string slot, string point, InvBaseItem.Slot kind) in new[] { ("WeaponSlot", "Hero/Hand", InvBaseItem.Slot.Weapon), ("ShieldSlot", "Hero/Arm", InvBaseItem.Slot.Shield) })
        {
            InvGameItem item = equipment.GetItem(kind);
            Assert.Equal(item.name, GameObject.Find(slot).GetComponent<UILabel>().text);
            Transform held = GameObject.Find(point).transform;
            Assert.Equal(1, held.childCount);
            // Unity names an instantiated prefab with "(Clone)" after the prefab's name, so the
            // model is matched by base item name plus "Model(Clone)".
            Assert.Equal(item.baseItem.name + "Model(Clone)", held.GetChild(0).name);
        }
    }

    [Fact]
    public void TheHeroEquipsItsItemsOnStartAndARandomOneOnEachClick()
    {
        Host.Reset();
        EquipmentScene.Build();
        Host.Step(0.1f);

        GameObject hero = GameObject.Find("Hero");
        InvEquipment equipment = hero.GetComponent<InvEquipment>();
        // EquipItems is no longer on the hero once the first step has run.
        Assert.Null(hero.GetComponent<EquipItems>());
        InvGameItem sword = equipment.GetItem(InvBaseItem.Slot.Weapon);
        Assert.Equal("Sword", sword.baseItem.name);
        Assert.InRange(sword.itemLevel, 2, 4);
        Assert.Equal("Shield", equipment.GetItem(InvBaseItem.Slot.Shield).baseItem.name);
        ShowsWhatIsEquipped(equipment);
        Assert.EndsWith("Axe", GameObject.Find("BackpackSlot").GetComponent<UILabel>().text);

        for (int click = 0; click < 2; click++)
        {
            InvGameItem weapon = equipment.GetItem(InvBaseItem.Slot.Weapon), shield = equipment.GetItem(InvBaseItem.Slot.Shield);
            Assert.True(UICamera.Click(GameObject.Find("RandomItem")));
            Host.Step(0.1f);
            // Passes when at least one of the two slots now holds a different item.
            Assert.True(weapon != equipment.GetItem(InvBaseItem.Slot.Weapon) || shield != equipment.GetItem(InvBaseItem.Slot.Shield));
            ShowsWhatIsEquipped(equipment);
        }
        // After the two clicks, the weapon is expected to be an axe.
        Assert.Equal("Axe", equipment.GetItem(InvBaseItem.Slot.Weapon).baseItem.name);
        Assert.Empty(Host.Errors);
    }
}
