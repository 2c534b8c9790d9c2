// After a battle (shared/jobs.md §11, §12): rewards, going on, going home at section 4, clearing the
// tower, the result panel; through the scene and the server stand-in. The runs are real: hire, enter,
// check start, battleStart_New, the fighters. A fight's outcome is random (the hire, the rolls), so
// a test wins it by killing the monsters through the game's own Stats.Damaged; the battle loop then
// closes it (BattleManager.BattleClose(MONSTERDIE)) with the monsters' own drops.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Shares the static game state with the other "game" tests, so they run one at a time.
/// </summary>
[Collection("game")]
public class AfterBattleTests
{
    /// <summary>Logs in (a played account: gold, battle bag and equipment as given), hires on
    /// Slime Tower (2 floors), goes in and starts the battle at 1-1.</summary>
    internal static void EnterBattle(Driver d, string id = "alice", int[] battleBag = null, int character1 = 0, int orb = 0)
    {
        // The callback edits the server account before the login: extra battle-bag items are
        // appended, and the character1 and orb equipment slots are set.
        BattleTests.Enter(d, null, id, account =>
        {
            account.BattleBag.AddRange(battleBag ?? new int[0]);
            account.Equip.character1 = character1;
            account.Equip.orb = orb;
        });
        // The battle has begun only when it is not marked ended and its monsters have been
        // spawned.
        Assert.True(d.Until(() => !BattleManager.isBattleEnd && d.scene.bm.monsterObjects.Count > 0), "no battle");
    }

    /// <summary>Kills the monsters; the battle closes by itself. A drop, if any, is taken.</summary>
    internal static void Win(Driver d)
    {
        // A copy of the list is iterated, because killing a monster removes it from
        // monsterObjects.
        foreach (Stats monster in d.scene.bm.monsterObjects.ToArray()) monster.Damaged(1e6f, (Stats)null, true);
        // A won battle ends in one of three ways: a reward box, the check button when nothing
        // dropped, or the clear panel after the tower's last section.
        Assert.True(d.Until(() => BoxShown(d) || d.scene.inv.checkButton.gameObject.activeInHierarchy || d.gm.battleClear.activeSelf), "the battle did not end");
        if (BoxShown(d)) TakeReward(d);
    }

    static bool BoxShown(Driver d)
    {
        // The panel alone may be active before the box is placed; a box counts as shown only once
        // it is a child of rewardLocation.
        return d.scene.bm.rewardPanel.gameObject.activeSelf && d.scene.bm.rewardPanel.rewardLocation.childCount > 0;
    }

    /// <summary>Taps the box, waits for the item and taps it away; returns the item.</summary>
    internal static Item TakeReward(Driver d)
    {
        Assert.True(d.Until(() => BoxShown(d)), "no reward box");
        d.Run("click rewardBox(Clone)");
        // Opening the box takes some frames, so the wait is given a limit of 100.
        Assert.True(d.Until(() => d.scene.bm.rewardPanel.itemPanel.gameObject.activeSelf, 100), "the box did not open");
        Item item = d.scene.bm.rewardPanel.item;
        d.Run("click itemPanel");
        Assert.True(d.Until(() => !d.scene.bm.rewardPanel.gameObject.activeSelf), "the reward panel stayed");
        return item;
    }

    /// <summary>Wins, checks the local bag and waits for the battle of the next section.</summary>
    static void GoOn(Driver d, int floor, int section)
    {
        Win(d);
        // Checking the bag after a win is what moves the figure on and starts the next section's
        // battle.
        d.Run("click checkButton");
        Assert.True(d.Until(() => d.gm.playerStats.curFloor == floor && d.gm.playerStats.curSection == section
            && !BattleManager.isBattleEnd && d.scene.bm.monsterObjects.Count > 0), "no battle at " + floor + "-" + section);
    }

    static int ServerGold(Driver d)
    {
        // Reads alice's gold from the server under its Sync lock, as the server thread may be
        // changing it.
        lock (d.server.State.Sync) return d.server.State.Users["alice"].gold;
    }

    [Fact]
    public void AWonBattlesDropIsTakenFromTheBoxIntoTheLocalBag()
    {
        using (Driver d = new Driver())
        {
            EnterBattle(d);
            // Adding an item to the battle's drop list makes this win leave a box; opening the box
            // takes the item off the list.
            d.scene.bm.items.Add(Item.ItemType.DRUG);
            foreach (Stats monster in d.scene.bm.monsterObjects.ToArray()) monster.Damaged(1e6f, (Stats)null, true);
            Assert.True(d.Until(() => BoxShown(d)), "no reward box");
            Assert.Empty(d.scene.bm.monsterObjects);
            Assert.Contains("[rewardBox(Clone)]", d.Show());
            Assert.False(d.scene.bm.rewardPanel.itemPanel.gameObject.activeSelf);

            d.Run("click rewardBox(Clone)");
            Assert.True(d.Until(() => d.scene.bm.rewardPanel.itemPanel.gameObject.activeSelf, 100), "the box did not open");
            Item item = d.scene.bm.rewardPanel.item;
            Assert.Contains("itemName: " + item.data.itemName, d.Show());
            Assert.Contains("descreption: " + item.data.description, d.Show());
            Assert.Empty(d.scene.bm.items);
            // The taken item goes straight into the run's local bag, in its first slot.
            Assert.Equal(new[] { item.data.item }, d.scene.inv.localInventory.Select(i => i.item).ToArray());
            Assert.Equal(item.data.item, d.scene.inv.localInventorySpace[0].obj.GetComponent<Item>().data.item);

            d.Run("click itemPanel");
            // Tapping the item away closes the reward panel and leaves the local bag open with its
            // check button.
            Assert.True(d.Until(() => d.scene.inv.checkButton.gameObject.activeInHierarchy), "no check button");
            Assert.False(d.scene.bm.rewardPanel.gameObject.activeSelf);
            Assert.True(d.gm.localInventory.activeSelf);
            Assert.Contains("[checkButton]", d.Show());
        }
    }

    [Fact]
    public void CheckingTheBagMovesTheFigureOnAndStartsTheNextBattle()
    {
        using (Driver d = new Driver())
        {
            EnterBattle(d);
            Win(d);
            // The log is attached only now, so it holds just the requests that follow the check.
            StringWriter requests = new StringWriter();
            d.server.Log = requests;
            d.Run("click checkButton");
            Assert.True(d.Until(() => TowerTests.Figure(d, "alice").transform.parent == Tower.floor[0].sections[1].transform), "the figure did not move");
            // SqlManager.BattleEnd posts the figure's position (Stats.curFloor/curSection).
            lock (requests) Assert.Contains("battleEnd.php userId=alice towerId=1 maxFloor=2 curFloor=1 curSection=1", requests.ToString());
            lock (d.server.State.Sync) Assert.Equal(2, d.server.State.Positions["alice"].section);
            Assert.True(d.Until(() => !BattleManager.isBattleEnd && d.scene.bm.monsterObjects.Count > 0), "no next battle");
            Assert.Equal(2, d.gm.playerStats.curSection);
            Assert.Equal("1 - 2", d.gm.stageAlarm.textPanel.text);
            // The local bag is closed again once the next battle has begun.
            Assert.False(d.gm.localInventory.activeSelf);
            lock (requests) Assert.Contains("battleStart_New.php userId=alice curFloor=1 curSection=2", requests.ToString());
        }
    }

    [Fact]
    public void AtSection4GoingHomeEndsTheRunEmptiesTheEquipmentAndPaysTheGoldOnce()
    {
        using (Driver d = new Driver())
        {
            // Wooden armour is put in the character1 slot, so there is equipment for the end of
            // the run to clear and keep.
            EnterBattle(d, character1: (int)Item.ItemType.WOODARMOR);
            // Sections 2 to 4 of floor 1 are each reached by winning the one before; the win at
            // 1-4 then offers the choice.
            for (int section = 2; section <= 4; section++) GoOn(d, 1, section);
            Win(d);
            d.Run("click checkButton");
            Assert.True(d.Until(() => d.gm.selectionPanel.gameObject.activeSelf), "no selection");
            string screen = d.Show();
            Assert.Contains("selectionText0: 윗층으로 가기.", screen);
            Assert.Contains("selectionText1: 집으로 돌아가기.", screen);
            // The account's gold on the server and the gold earned in this run; going home must
            // add the run's gold exactly once.
            int gold = ServerGold(d), runGold = d.gm.playerStats.data.gold;
            Assert.True(runGold > 0);
            StringWriter requests = new StringWriter();
            d.server.Log = requests;

            // The server's playerDie echo comes after the touch's frame (the lock holds the server)
            // and before the next one: the hero is gone by then, so it is no death in battle.
            lock (d.server.State.Sync) d.Run("click selectionText1");
            // Waits up to 2 s, after the lock is released, for the server's playerDie message to
            // arrive in UIControl.gameBuffer.
            SpinWait.SpinUntil(() => UIControl.gameBuffer.ToArray().Any(m => m.Contains("playerDie")), 2000);
            Assert.False(d.gm.selectionPanel.gameObject.activeSelf);
            Assert.True(d.gm.battleResultPanel.activeSelf);
            screen = d.Show();
            // The result panel names the last place reached, 1-4, and going home as the reason.
            Assert.Contains("lastFloor: 1 층 4 구간", screen);
            Assert.Contains("deadReason: 집으로 돌아감", screen);
            // playerStats becomes null when the run has ended; by then the menu shows the old gold
            // plus the run's gold.
            Assert.True(d.Until(() => d.gm.playerStats == null && d.Show().Contains("goldText: x " + (gold + runGold))), "the run did not end");
            GameServer.Account alice = d.server.State.Users["alice"];
            // All six equipment slots on the server are emptied, and the figure's position is
            // removed.
            Assert.True(d.Until(() => { lock (d.server.State.Sync) return Enumerable.Range(0, 6).All(n => alice.Equip.GetSlot(n) == 0); }), "the equipment stayed");
            lock (d.server.State.Sync) Assert.False(d.server.State.Positions.ContainsKey("alice"));
            Assert.Equal(gold + runGold, ServerGold(d));
            // One playerDie.php request in the log, so the run's gold was paid once only.
            lock (requests) Assert.Single(requests.ToString().Split('\n').Where(l => l.Contains("playerDie.php")));
            // The kept armour is in the result bag.
            Assert.Contains(Item.ItemType.WOODARMOR, d.scene.inv.resultInventory.Select(i => i.item));
            // A death's stamp and ad offer would come 2 s after the panel.
            for (int i = 0; i < 60; i++) d.Frame();
            // Going home shows no death stamp and no ad offer, even after the frames in which a
            // death would show them.
            Assert.False(d.gm.battleResult.deadStamp.gameObject.activeSelf);
            Assert.DoesNotContain("[adButton]", d.Show());
        }
    }

    [Fact]
    public void ClearingTheLastFloorMakesThePlayerTheOwnerAndShowsItOnTheMap()
    {
        // A second player connected to tower 1, to see whether the tower's clearing is announced
        // to others.
        using (Driver d = new Driver())
        using (RawPlayer bob = new RawPlayer("bob", 1))
        {
            EnterBattle(d);
            for (int section = 2; section <= 4; section++) GoOn(d, 1, section);
            Win(d);
            d.Run("click checkButton");
            Assert.True(d.Until(() => d.gm.selectionPanel.gameObject.activeSelf), "no selection");
            // The first choice goes up a floor, so the run continues at 2-1.
            d.Run("click selectionText0");
            Assert.True(d.Until(() => d.gm.playerStats.curFloor == 2 && !BattleManager.isBattleEnd && d.scene.bm.monsterObjects.Count > 0), "no battle at 2-1");
            for (int section = 2; section <= 4; section++) GoOn(d, 2, section);
            int gold = ServerGold(d);
            Win(d);

            // Winning 2-4 finishes Slime Tower's two floors: the clear panel shows, and the box
            // holds the red orb.
            Assert.True(d.gm.battleClear.activeSelf);
            Item reward = TakeReward(d);
            Assert.Equal(Item.ItemType.REDORB, reward.data.item);
            lock (d.server.State.Sync)
            {
                // The server records the tower as cleared, with alice as the one who cleared it.
                Assert.True(d.server.State.Towers[1].Map.clear);
                Assert.Equal("alice", d.server.State.Towers[1].Map.clearId);
            }
            Assert.True(d.Until(() => d.gm.mapClear.activeSelf && d.gm.battleResultPanel.activeSelf));
            string screen = d.Show();
            Assert.Contains("clearId: alice", screen);
            Assert.Contains("deadReason: 탑 클리어", screen);
            Assert.Contains("lastFloor: 2 층 4 구간", screen);
            Assert.True(d.gm.fireWork.activeSelf);
            Assert.False(d.gm.battleClear.activeSelf);
            // The clear panel and the clear flag are reset once the result panel and the fireworks
            // are up.
            Assert.False(d.gm.clear);
            // Clearing pays more than 500 gold on top of what the account held before the last
            // battle.
            Assert.True(d.Until(() => ServerGold(d) > gold + 500), "no reward gold");
            // The other player gets a "gameClear" message that names alice as its target.
            Assert.True(d.Until(() => bob.Received().Contains("\"style\":\"gameClear\"")), "bob was not told");
            Assert.Contains("\"targetId\":\"alice\"", bob.Received());

            // The map goes back to the menu: no tower chosen, the list shows the owner.
            Assert.True(d.Until(() => d.gm.selectMapButton.activeSelf && !d.gm.startButton.activeSelf), "no menu");
            TowerTests.PickTower(d, "selectMapButton", 0, 2);
            Assert.Contains("text: Slime Tower 주인 : alice", d.Show());
        }
    }

    [Fact]
    public void TheResultPanelAfterADeathLosesTheEquipmentKeepsHalfByTheAdAndSendsTheBagBack()
    {
        using (Driver d = new Driver())
        {
            // Three battle-bag items and two equipped ones; each number is an ItemType value.
            EnterBattle(d, battleBag: new[] { 1, 2, 2 }, character1: 9, orb: 6);
            foreach (Item.ItemType found in new[] { Item.ItemType.HPPORTION, Item.ItemType.DRUG, Item.ItemType.DRUG })
                d.gm.GetItem(ItemManager.itemList[found].GetComponent<Item>()); // as reward boxes hand them over
            string hero = d.scene.bm.playerST.data.characterName;
            d.Run("click suicideButton");
            // Giving up in battle ends the run as a death, with "자살" as the reason.
            d.Run("click suicideYesButton");
            Assert.True(d.Until(() => d.gm.battleResultPanel.activeSelf), "no result panel");
            string screen = d.Show();
            Assert.Contains("characterName: " + hero, screen);
            Assert.Contains("towerName: Slime Tower", screen);
            Assert.Contains("lastFloor: 1 층 1 구간", screen);
            Assert.Contains("lastLevel: 1", screen);
            Assert.Contains("deadReason: 자살", screen);
            // The result bag shows all eight items: the three bag items, the two equipped ones and
            // the three found.
            Assert.Equal(new[] { 1, 1, 2, 2, 6, 8, 8, 9 }, d.scene.inv.resultInventorySpace.Where(s => s.obj != null).Select(s => (int)s.obj.GetComponent<Item>().data.item).OrderBy(i => i).ToArray());
            // The run's local bag is emptied; what is kept is decided on the result panel.
            Assert.Empty(d.scene.inv.localInventory);
            Assert.True(d.Until(() => { lock (d.server.State.Sync) return !d.server.State.Positions.ContainsKey("alice"); }), "the run did not end");
            GameServer.Account alice = d.server.State.Users["alice"];
            lock (d.server.State.Sync) Assert.True(Enumerable.Range(0, 6).All(n => alice.Equip.GetSlot(n) == 0), "the equipment stayed");

            // After a death, the stamp and the ad offer appear a moment after the panel.
            Assert.True(d.Until(() => d.gm.battleResult.adButton.gameObject.activeSelf && d.gm.battleResult.deadStamp.gameObject.activeSelf), "no ad offer");
            // The ad keeps half of the eight items in the local bag; the other four get a cover.
            d.Run("click adButton");
            Assert.False(d.gm.battleResult.adButton.gameObject.activeSelf);
            int[] kept = d.scene.inv.localInventory.Select(i => (int)i.item).OrderBy(i => i).ToArray();
            Assert.Equal(4, kept.Length);
            Assert.Equal(4, d.scene.inv.closePrefabList.Count);
            // Each lost item's cover darkens its slot (the icon on it is its child).
            Assert.True(d.Until(() => d.scene.inv.closePrefabList.All(c => c.GetComponent<UnityEngine.UI.Image>().color.ToString() == "RGBA(0.000, 0.000, 0.000, 0.800)"), 40), "a cover did not darken");

            // Closing the result panel opens the bag editor and sends the kept items back as the
            // server's battle bag.
            d.Run("click closeResultButton");
            Assert.True(d.Until(() => !d.gm.battleResultPanel.activeSelf && d.gm.battleInventory.activeSelf), "no bag editor");
            Assert.True(d.Until(() => { lock (d.server.State.Sync) return alice.BattleBag.OrderBy(i => i).SequenceEqual(kept); }), "the bag was not sent back");
            Assert.True(d.Until(() => d.scene.inv.battleInventory.Count == 4));
            Assert.Equal(kept, d.scene.inv.battleInventory.Select(i => (int)i.item).OrderBy(i => i).ToArray());
            // With the bag sent back, the start button can be pressed again.
            Assert.True(d.gm.startButton.GetComponent<UnityEngine.UI.Button>().interactable);
        }
    }
}
