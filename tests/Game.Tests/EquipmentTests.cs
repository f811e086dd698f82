using UnityEngine;
using Xunit;

public class EquipmentTests
{
    static InvBaseItem Item(int id, string name, GameObject prefab)
    {
        return new InvBaseItem { id16 = id, name = name, slot = InvBaseItem.Slot.Weapon, minItemLevel = 2, maxItemLevel = 4, attachment = prefab };
    }

    [Fact]
    public void ItemsAreEquippedOnStartAndARandomOneOnClick()
    {
        Host.Reset();
        GameObject axeModel = new GameObject("AxeModel");
        axeModel.SetActive(false);
        InvDatabase randomPool = new GameObject("RandomPool").AddComponent<InvDatabase>();
        randomPool.items.Add(Item(1, "Axe", axeModel));
        InvDatabase armory = new GameObject("Armory").AddComponent<InvDatabase>();
        armory.items.Add(Item(7, "Sword", new GameObject("SwordModel")));

        GameObject hero = new GameObject("Hero");
        GameObject hand = new GameObject("Hand");
        hand.transform.parent = hero.transform;
        hand.AddComponent<InvAttachmentPoint>().slot = InvBaseItem.Slot.Weapon;
        hero.AddComponent<EquipItems>().itemIDs = new[] { 7 };

        UIEquipmentSlot slot = new GameObject("WeaponSlot").AddComponent<UIEquipmentSlot>();
        slot.slot = InvBaseItem.Slot.Weapon;
        slot.label = slot.gameObject.AddComponent<UILabel>();

        Host.Step(0.1f);
        InvEquipment equipment = hero.GetComponent<InvEquipment>();
        slot.equipment = equipment;
        Host.Step(0.1f);

        Assert.Null(hero.GetComponent<EquipItems>());
        InvGameItem sword = equipment.GetItem(InvBaseItem.Slot.Weapon);
        Assert.Equal("Sword", sword.baseItem.name);
        Assert.InRange(sword.itemLevel, 2, 4);
        Assert.EndsWith("Sword", slot.label.text);
        Assert.Equal("SwordModel(Clone)", hand.transform.GetChild(0).name);

        GameObject button = new GameObject("RandomButton");
        button.AddComponent<BoxCollider>();
        button.AddComponent<EquipRandomItem>().equipment = equipment;
        Assert.True(UICamera.Click(button));
        Host.Step(0.1f);

        Assert.EndsWith("Axe", slot.label.text);
        Assert.Equal("AxeModel(Clone)", hand.transform.GetChild(0).name);
        Assert.Equal(1, hand.transform.childCount);
        Assert.Empty(Host.Errors);
    }
}
