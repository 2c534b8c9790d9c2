// Inventory and equipment (shared/jobs.md §10) through the scene and the server stand-in. A new
// account's storage bag holds two HP potions (1), a blue orb (6) and a wooden armour (9).
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class InventoryTests
{
    /// <summary>The item types shown in the slots, 0 for an empty slot.</summary>
    static int[] Shown(InventoryBag[] slots)
    {
        // Slot order is kept, so positions matter: slots holding a potion, nothing and an armour
        // give {1, 0, 9}.
        return slots.Select(s => s.obj == null ? 0 : (int)s.obj.GetComponent<Item>().data.item).ToArray();
    }

    static int[] Filled(InventoryBag[] slots)
    {
        // Empty slots are dropped and the rest sorted, so only the set of items is compared: {9,
        // 0, 1, 1} gives {1, 1, 9}.
        return Shown(slots).Where(i => i != 0).OrderBy(i => i).ToArray();
    }

    static string Server(Driver d)
    {
        lock (d.server.State.Sync)
        {
            GameServer.Account a = d.server.State.Users["dave"];
            // Format: storage bag | battle bag | orb:slot1,…,slot5, with each bag sorted
            // ascending. An empty bag leaves its field blank, which is why the expected strings
            // below hold two spaces between bars.
            return string.Join(",", a.ServerBag.OrderBy(i => i)) + " | " + string.Join(",", a.BattleBag.OrderBy(i => i))
                + " | " + a.Equip.orb + ":" + string.Join(",", Enumerable.Range(1, 5).Select(a.Equip.GetSlot));
        }
    }

    /// <summary>Logged in as dave (no tutorial), the storage bag open.</summary>
    static Driver OpenInventory()
    {
        // The driver is made outside the try so that any failed step disposes it before
        // rethrowing; on success the caller owns it and disposes it through using.
        Driver d = new Driver();
        try
        {
            d.Start();
            TowerTests.LogIn(d, "dave");
            // Waits for the session to load: both lists hold five entries and gm.loading has
            // cleared.
            Assert.True(d.Until(() => d.scene.inv.inventory.Count == 5 && d.scene.eq.characterList.Count == 5 && !d.gm.loading), "no session");
            d.Run("click inventoryButton");
            Assert.True(d.Until(() => d.gm.inventory.activeSelf && !d.gm.loadingPanel.activeSelf), "no inventory");
            return d;
        }
        catch
        {
            d.Dispose();
            throw;
        }
    }

    [Fact]
    public void OpenInventoryShowsTheServerBagInItsSlots()
    {
        using (Driver d = OpenInventory())
        {
            // Shown keeps slot order, so this checks the first five slots in order. Slot 1 holds a
            // potion, slot 3 the orb and slot 4 the armour, which the clicks in the later tests
            // rely on.
            Assert.Equal(new[] { 5, 1, 1, 6, 9 }, Shown(d.scene.inv.inventorySpace).Take(5));
            Assert.True(d.gm.equipment.activeSelf);
            // The orb and character slots are checked together as one six-entry array, all empty
            // for this account.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, Shown(d.scene.eq.orbBag.Concat(d.scene.eq.characterBag).ToArray()));
            d.Run("click inventoryCloseButton");
            Assert.False(d.gm.inventory.activeSelf || d.gm.equipment.activeSelf);
            d.Run("click equipmentButton");
            Assert.True(d.Until(() => d.gm.equipment.activeSelf && !d.gm.loadingPanel.activeSelf), "no equipment");
            // Opening through the equipment button fills the bag too; Filled ignores the order, so
            // only the same five items are checked.
            Assert.Equal(new[] { 1, 1, 5, 6, 9 }, Filled(d.scene.inv.inventorySpace));
            d.Run("click equipmentCloseButton");
            Assert.False(d.gm.inventory.activeSelf || d.gm.equipment.activeSelf);
        }
    }

    [Fact]
    public void ASlotShowsTheItemsInformationAndTheButtonsOfItsType()
    {
        using (Driver d = OpenInventory())
        {
            // inventorySpace1 is the second slot, a potion, so the panel offers use and drop but
            // not equip.
            d.Run("click inventorySpace1");
            string screen = d.Show();
            Assert.Contains("itemName: 체력 물약", screen);
            Assert.Contains("description: 체력을 30 회복합니다.", screen);
            Assert.Contains("[useButton]", screen);
            Assert.Contains("[dropButton]", screen);
            Assert.DoesNotContain("[equipButton]", screen);
            d.Run("click closeButton");
            Assert.False(d.scene.inv.information.informationPanel.activeSelf);

            // inventorySpace3 holds the orb: equip and drop are offered, and its name is drawn in
            // pure blue.
            d.Run("click inventorySpace3");
            screen = d.Show();
            Assert.Contains("itemName: 푸른 오브", screen);
            Assert.Contains("description: 5초마다 주인에게 보호막을 씌웁니다.", screen);
            Assert.Equal(new Color(0, 0, 1), d.scene.inv.information.itemName.color);
            Assert.Contains("[equipButton]", screen);
            Assert.Contains("[dropButton]", screen);
            Assert.DoesNotContain("[useButton]", screen);
            Assert.DoesNotContain("[unEquipButton]", screen);
        }
    }

    [Fact]
    public void DropRemovesTheItemOnTheServer()
    {
        using (Driver d = OpenInventory())
        {
            // inventorySpace4 holds the armour (9), so after the drop the server's storage bag is
            // 1,1,5,6.
            d.Run("click inventorySpace4");
            d.Run("click dropButton");
            Assert.True(d.Until(() => Server(d) == "1,1,5,6 |  | 0:0,0,0,0,0"), Server(d));
            Assert.Equal(new[] { 1, 1, 5, 6 }, Filled(d.scene.inv.inventorySpace));
            // A drop also closes the information panel.
            Assert.False(d.scene.inv.information.informationPanel.activeSelf);
        }
    }

    [Fact]
    public void TheBattleBagEditorMovesSelectedItemsUpAndDownWhenTheyFit()
    {
        using (Driver d = OpenInventory())
        {
            // Four items are put straight into the server's battle bag, under its lock, before the
            // editor loads it.
            lock (d.server.State.Sync) d.server.State.Users["dave"].BattleBag.AddRange(new[] { 2, 2, 2, 2 });
            d.Run("click inventoryCloseButton");
            d.Run("click editButton");
            Assert.True(d.Until(() => d.gm.battleInventory.activeSelf && Filled(d.scene.inv.battleInventorySpace).Length == 4), "no editor");
            d.Frame();
            // Three items for two free slots: nothing moves.
            foreach (string slot in new[] { "inventorySpace1", "inventorySpace3", "inventorySpace4" }) d.Run("click " + slot);
            d.Run("click upButton");
            // The condition is always false, so this only spends its bound of 20, giving any
            // server reply time to arrive.
            d.Until(() => false, 20);
            // Worked count: four items fill the battle bag and six fit after the move below, so
            // two slots are free. Three selected items do not fit, so both bags stay as they were,
            // the selection is cleared and loading has ended.
            Assert.Equal("1,1,5,6,9 | 2,2,2,2 | 0:0,0,0,0,0", Server(d));
            Assert.Empty(d.scene.inv.clickedItem);
            Assert.False(d.gm.loading);
            // Two fit.
            d.Run("click inventorySpace3");
            // Slots 3 and 4 hold the orb (6) and the armour (9); moving both fills the battle bag
            // to six.
            d.Run("click inventorySpace4");
            d.Run("click upButton");
            Assert.True(d.Until(() => Filled(d.scene.inv.battleInventorySpace).Length == 6 && Filled(d.scene.inv.inventorySpace).Length == 3), Server(d));
            Assert.Equal("1,1,5 | 2,2,2,2,6,9 | 0:0,0,0,0,0", Server(d));
            Assert.Equal(new[] { 2, 2, 2, 2, 6, 9 }, Filled(d.scene.inv.battleInventorySpace));
            // And one comes down again.
            d.Run("click battleInventorySpace0");
            d.Run("click downButton");
            Assert.True(d.Until(() => Filled(d.scene.inv.inventorySpace).Length == 4 && Filled(d.scene.inv.battleInventorySpace).Length == 5), Server(d));
            Assert.Equal("1,1,2,5 | 2,2,2,6,9 | 0:0,0,0,0,0", Server(d));
        }
    }

    [Fact]
    public void EquipAnOrbAndACharacterItemFromTheBagAndTakeThemOff()
    {
        using (Driver d = OpenInventory())
        {
            EquipmentManager eq = d.scene.eq;
            // A stored potion has no use outside a run, and blocks nothing.
            d.Run("click inventorySpace1");
            // Pressing use on a stored potion changes nothing: the server state checked below
            // still holds both potions.
            d.Run("click useButton");
            d.Run("click inventorySpace3");
            d.Run("click equipButton");
            Assert.True(d.Until(() => Shown(eq.orbBag)[0] == 6 && !d.gm.loading), Server(d));
            // Equipping takes the orb out of the server's storage bag and writes 6 into the orb
            // field.
            Assert.Equal("1,1,5,9 |  | 6:0,0,0,0,0", Server(d));
            // inventorySpace4 still holds the armour after the orb left slot 3.
            d.Run("click inventorySpace4");
            d.Run("click equipButton");
            // The armour goes to the first character slot, which becomes 9 on the server.
            Assert.True(d.Until(() => Shown(eq.characterBag)[0] == 9 && !d.gm.loading), Server(d));
            Assert.Equal("1,1,5 |  | 6:9,0,0,0,0", Server(d));
            Assert.Equal(new[] { 1, 1, 5 }, Filled(d.scene.inv.inventorySpace));

            d.Run("click orbBag0");
            Assert.Contains("[unEquipButton]", d.Show());
            // An equipped slot offers unequip instead of drop.
            Assert.DoesNotContain("[dropButton]", d.Show());
            d.Run("click unEquipButton");
            // Taking the orb off is done once the orb slot is empty and the bag holds four items
            // again.
            Assert.True(d.Until(() => Shown(eq.orbBag)[0] == 0 && Filled(d.scene.inv.inventorySpace).Length == 4 && !d.gm.loading), Server(d));
            Assert.Equal("1,1,5,6 |  | 0:9,0,0,0,0", Server(d));
            d.Run("click characterBag0");
            d.Run("click unEquipButton");
            Assert.True(d.Until(() => Shown(eq.characterBag)[0] == 0 && Filled(d.scene.inv.inventorySpace).Length == 5), Server(d));
            Assert.Equal("1,1,5,6,9 |  | 0:0,0,0,0,0", Server(d));
            Assert.Equal(new[] { 1, 1, 5, 6, 9 }, Filled(d.scene.inv.inventorySpace));
        }
    }

    [Fact]
    public void InARunTheLocalBagEquipsAndTakesOffLocally()
    {
        using (Driver d = OpenInventory())
        {
            // Gives the battle bag an orb and an armour on the server before the editor loads it.
            lock (d.server.State.Sync) d.server.State.Users["dave"].BattleBag.AddRange(new[] { 6, 9 });
            d.Run("click inventoryCloseButton");
            d.Run("click editButton");
            Assert.True(d.Until(() => d.scene.inv.localInventory.Count == 2 && !d.gm.loadingPanel.activeSelf), "no battle bag");
            d.Frame();
            d.Run("click inventoryCloseButton");
            // Opens the local bag directly, as the run's button would.
            d.gm.OpenLocalInventory(); // what the battle interface's localInventoryButton does in a run
            Assert.Equal(new[] { 6, 9, 0 }, Shown(d.scene.inv.localInventorySpace).Take(3));
            d.Run("click localInventorySpace0");
            d.Run("click equipButton");
            // Equipping empties slot 0 and the armour moves into it, so the same slot is clicked
            // again.
            d.Run("click localInventorySpace0");
            d.Run("click equipButton");
            d.Frame();
            Assert.Equal(new[] { 6 }, Shown(d.scene.eq.localOrbBag));
            Assert.Equal(new[] { 9, 0, 0, 0, 0 }, Shown(d.scene.eq.localCharacterBag));
            Assert.Equal(new int[0], Filled(d.scene.inv.localInventorySpace));
            d.Run("click localOrbBag0");
            d.Run("click unEquipButton");
            d.Frame();
            Assert.Equal(new[] { 0 }, Shown(d.scene.eq.localOrbBag));
            Assert.Equal(new[] { 6 }, Filled(d.scene.inv.localInventorySpace));
            // Local equipping and taking off leave the server untouched: both bags and the
            // equipment are as they were.
            Assert.Equal("1,1,5,6,9 | 6,9 | 0:0,0,0,0,0", Server(d));
        }
    }

    [Fact]
    public void InABattleADroppedPotionStaysOutOfTheLocalBag()
    {
        using (Driver d = new Driver())
        {
            // The setup adds a potion (1) and a 2 to the battle bag before entering.
            BattleTests.Enter(d, setup: a => a.BattleBag.AddRange(new[] { 1, 2 }));
            // Enter taps goButton as soon as it shows, before the battle-bag editor's reply: close it.
            if (d.scene.inv.editInventory) d.Run("click inventoryCloseButton");
            d.Run("click localInventoryButton");
            Assert.Equal(new[] { 1, 2, 0 }, Shown(d.scene.inv.localInventorySpace).Take(3));
            d.Run("click localInventorySpace0");
            d.Run("click dropButton");
            d.Run("click closeLocal");
            d.Frame();
            d.Run("click localInventoryButton");
            // After the drop the potion is gone and the 2 moves up into slot 0.
            Assert.Equal(new[] { 2, 0, 0 }, Shown(d.scene.inv.localInventorySpace).Take(3));
        }
    }

    [Fact]
    public void InABattleAPotionHealsTheHeroAndEquippedItemsJoinHim()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = BattleTests.Enter(d);
            foreach (Item.ItemType type in new[] { Item.ItemType.HPPORTION, Item.ItemType.BLUEORB, Item.ItemType.WOODARMOR })
                d.gm.GetItem(ItemManager.itemList[type].GetComponent<Item>()); // as a reward box hands them over
            Stats hero = bm.playerST;
            // Waiting until at least 30 HP are missing leaves room under GetHP() for the full heal
            // of 30 checked below.
            Assert.True(d.Until(() => hero.data.currentHP <= hero.GetHP() - 30, 2000), "the hero was never hit");
            // Enter taps goButton as soon as it shows, before the battle-bag editor's reply: close it.
            if (d.scene.inv.editInventory) d.Run("click inventoryCloseButton");
            d.gm.OpenLocalInventory(); // the battle interface's localInventoryButton
            Assert.Equal(new[] { 1, 6, 9 }, Shown(d.scene.inv.localInventorySpace).Take(3));
            float hp = hero.data.currentHP;
            d.Run("click localInventorySpace0");
            // The heal is applied immediately on use, with no frame in between.
            d.Run("click useButton");
            Assert.Equal(hp + 30, hero.data.currentHP);
            d.Run("click localInventorySpace0");
            d.Run("click equipButton");
            // Each equip empties slot 0 and the next item moves into it, so slot 0 is clicked each
            // time.
            d.Run("click localInventorySpace0");
            d.Run("click equipButton");
            Assert.Equal(new[] { 0, 0, 0 }, Shown(d.scene.inv.localInventorySpace).Take(3));
            // The armour shows on the hero as an _ARMOR buff.
            Assert.True(hero.myBuff.ContainsKey(Buff.BuffType._ARMOR));
            Orb orb = hero.playerOrb.GetComponentInChildren<Orb>();
            Assert.Same(hero, orb.parent);
            // The orb's guard arrives on a timer, so the test polls until a GUARD buff cast by the
            // orb's named caster appears.
            Assert.True(d.Until(() => hero.myBuff.ContainsKey(Buff.BuffType.GUARD) && hero.myBuff[Buff.BuffType.GUARD].caster == "푸른 오브", 400), "the orb never guarded");
        }
    }
}
