// scratch
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

[Collection("game")]
public class AfterBattleTests
{
    readonly ITestOutputHelper output;
    public AfterBattleTests(ITestOutputHelper output) { this.output = output; }

    internal static void EnterBattle(Driver d, string id = "alice")
    {
        d.Start();
        TowerTests.LogIn(d, id);
        TowerTests.PickTower(d, "selectMapButton", 0, 2);
        d.Run("click challengeButton");
        d.Run("click startButton");
        d.Frame();
        d.Run("click hireButton");
        Assert.True(d.Until(() => SelectCharacterGotcha.envelopeOpen, 400), "the envelope did not open");
        PointerInput.Click(d.gm.selectCharacterGotcha.paperList[0].selectButton.gameObject);
        Assert.True(d.Until(() => d.gm.goButton.gameObject.activeInHierarchy, 100), "no go button");
        d.Run("click goButton");
        Assert.True(d.Until(() => d.gm.localInventory.activeSelf && d.scene.inv.checkStartButton.gameObject.activeInHierarchy), "no local bag");
        d.Run("click checkStartButton");
        Assert.True(d.Until(() => !BattleManager.isBattleEnd && d.scene.bm.monsterObjects.Count > 0), "no battle");
    }

    [Fact]
    public void Explore()
    {
        using (Driver d = new Driver())
        {
            EnterBattle(d);
            output.WriteLine("battle started t=" + Time.time + " hero " + d.scene.bm.playerST.data.characterName + " monsters " + d.scene.bm.monsterObjects.Count);
            bool ended = d.Until(() => d.scene.bm.rewardPanel.gameObject.activeSelf || d.gm.localInventory.activeSelf || d.gm.battleResultPanel.activeSelf, 6000);
            output.WriteLine("ended=" + ended + " t=" + Time.time + " items " + string.Join(",", d.scene.bm.items) + " reward " + d.scene.bm.rewardPanel.gameObject.activeSelf + " local " + d.gm.localInventory.activeSelf + " result " + d.gm.battleResultPanel.activeSelf);
            output.WriteLine(d.Show());
        }
    }
}
