// The objects a scene with NGUI's equipment example scripts would hold. No scene of the game uses
// them, so this one is built for them: an armory of items, a hero with a hand and an arm to hold
// them and the items to equip on start, a slot for each, a backpack with one slot, and a button
// that equips a random item from the armory. The items' models are blank placeholders.
using UnityEngine;

public static class EquipmentScene
{
    static InvBaseItem Item(int id, string name, InvBaseItem.Slot slot)
    {
        GameObject model = new GameObject(name + "Model");
        model.SetActive(false);
        return new InvBaseItem { id16 = id, name = name, slot = slot, minItemLevel = 2, maxItemLevel = 4, attachment = model };
    }

    static void Point(GameObject hero, string name, InvBaseItem.Slot slot)
    {
        GameObject point = new GameObject(name);
        point.transform.parent = hero.transform;
        point.AddComponent<InvAttachmentPoint>().slot = slot;
    }

    static T Slot<T>(string name) where T : UIItemSlot
    {
        T slot = new GameObject(name).AddComponent<T>();
        slot.label = slot.gameObject.AddComponent<UILabel>();
        return slot;
    }

    public static void Build()
    {
        InvDatabase armory = new GameObject("Armory").AddComponent<InvDatabase>();
        armory.items.Add(Item(1, "Sword", InvBaseItem.Slot.Weapon));
        armory.items.Add(Item(2, "Shield", InvBaseItem.Slot.Shield));
        armory.items.Add(Item(3, "Axe", InvBaseItem.Slot.Weapon));

        GameObject hero = new GameObject("Hero");
        Point(hero, "Hand", InvBaseItem.Slot.Weapon);
        Point(hero, "Arm", InvBaseItem.Slot.Shield);
        InvEquipment equipment = hero.AddComponent<InvEquipment>();
        hero.AddComponent<EquipItems>().itemIDs = new[] { 1, 2 };

        foreach (InvBaseItem.Slot kind in new[] { InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield })
        {
            UIEquipmentSlot slot = Slot<UIEquipmentSlot>(kind + "Slot");
            slot.equipment = equipment;
            slot.slot = kind;
        }
        UIItemStorage backpack = new GameObject("Backpack").AddComponent<UIItemStorage>();
        backpack.Replace(0, new InvGameItem(3, armory.items[2]));
        Slot<UIStorageSlot>("BackpackSlot").storage = backpack;

        GameObject button = new GameObject("RandomItem");
        button.AddComponent<BoxCollider>();
        button.AddComponent<EquipRandomItem>().equipment = equipment;
    }
}
