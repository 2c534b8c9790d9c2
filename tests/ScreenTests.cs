// The rest of the screen (shared/jobs.md §15) through the scene and the server stand-in: tips,
// alerts and game texts, the exit panel on the back key, and the reconnect after a dropped socket.
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shares the "game" collection, so these tests run one at a time with the rest and can reset
/// statics such as Application.platform.
/// </summary>
[Collection("game")]
public class ScreenTests
{
    /// <summary>Picks the first tower; after a scene reload Tower.floor still holds the old
    /// floors, so any count will do.</summary>
    static void PickTower(Driver d)
    {
        d.Run("click selectMapButton");
        // The list has appeared once its first entry is active and loading has ended.
        Assert.True(d.Until(() => d.gm.selectMap.map[0].gameObject.activeSelf && !d.gm.loadingPanel.activeSelf), "no tower list");
        d.Run("click map0");
        Assert.True(d.Until(() => Tower.floor.Count > 0 && !d.gm.loadingPanel.activeSelf), "no tower");
    }

    [Fact]
    public void ATipSlidesInForFourSecondsAndTheLocationPanelSlidesAwayAndBack()
    {
        using (Driver d = new Driver())
        {
            d.Start();
            TowerTests.LogIn(d, "alice");
            Tips tips = d.scene.tips;
            // The panel's resting position, taken before TipStart, is where it must return once
            // the tip has gone.
            Vector2 rest = tips.tipPanel.anchoredPosition;
            tips.TipStart();
            d.Frame();
            Assert.Matches("title: Tip#[1-4]", d.Show());
            Assert.Contains(tips.desc.text, Tables.Tips().Select(t => t.desc));
            // Sliding in ends with the panel's y at minus the tip's height.
            Assert.True(d.Until(() => tips.tipPanel.anchoredPosition.y == -tips.tipObject.rect.height, 40), "the tip did not slide in");
            Assert.NotEqual(rest, tips.tipPanel.anchoredPosition);
            // An always-false condition only spends its bound, 70 here; the tip must still be up
            // after that wait and gone within the next 60.
            d.Until(() => false, 70);
            Assert.True(tips.tipObject.gameObject.activeSelf, "the tip left before 4 s");
            Assert.True(d.Until(() => !tips.tipObject.gameObject.activeSelf, 60), "the tip did not leave");
            Assert.Equal(rest, tips.tipPanel.anchoredPosition);
            Assert.DoesNotContain("title: Tip#", d.Show());

            PickTower(d);
            d.Run("click challengeButton");
            Assert.Contains("playerName: alice", d.Show());
            // Before any move the location reads 0 - 0 for floor and section.
            Assert.Contains("location: 0 - 0", d.Show());
            Vector2 open = tips.locationPanel.anchoredPosition;
            d.Run("click locationButton");
            // Closed means the panel is shifted left by its own width; reopening returns it to the
            // saved open position.
            Assert.True(d.Until(() => tips.locationPanel.anchoredPosition.x == -tips.locationPanel.rect.width, 20), "the location panel did not close");
            d.Run("click locationButton");
            Assert.True(d.Until(() => tips.locationPanel.anchoredPosition.Equals(open), 20), "the location panel did not open");
        }
    }

    [Fact]
    public void AlertsCloseAndAFullBagTypesItsTextWhichAClickSkips()
    {
        using (Driver d = new Driver())
        {
            d.Start();
            // The '!' in the id is refused with an alert, so the id check happens before any
            // login.
            d.Run("type inputID bob!");
            d.Run("type inputPass pw");
            d.Run("click loginButton");
            Assert.Contains("alertText: 잘못된 문자가 있습니다.", d.Show());
            d.Run("click closeAlertButton");
            Assert.False(d.gm.alertPanel.activeSelf);

            // A full storage bag: taking off the equipped wooden armour cannot put it anywhere.
            TowerTests.LogIn(d, "bob", a => { a.ServerBag = Enumerable.Repeat(1, 16).ToList(); a.Equip.character1 = (int)Item.ItemType.WOODARMOR; });
            d.Run("click inventoryButton");
            Assert.True(d.Until(() => d.gm.inventory.activeSelf && d.scene.eq.characterBag[0].obj != null && !d.gm.loadingPanel.activeSelf), "no inventory");
            d.Run("click characterBag0");
            d.Run("click unEquipButton");
            const string full = "가방이 가득 찼습니다.";
            Text line = d.scene.textManager.gameText;
            Assert.True(d.Until(() => line.text.Length > 0 && line.text.Length < full.Length, 100), "no typing");
            // Assert.StartsWith takes the prefix first, so this checks that the partly typed line
            // is a prefix of the full text.
            Assert.StartsWith(line.text, full);
            Assert.True(d.Until(() => line.text == full, 40), "the text was not typed out");
            // Another message waits in the static buffer while the first is shown.
            Assert.Equal(1, TextManager.buffer.Count);
            d.Run("click TextManager");
            d.Frame();
            // A click ends the current text and starts typing the queued one, emptying the buffer.
            Assert.True(line.text.Length < full.Length, "a click did not skip to the next text");
            Assert.Equal(0, TextManager.buffer.Count);
            Assert.True(d.Until(() => line.text == full, 40));
            // Long after the last text, the next one starts at once.
            for (int i = 0; i < 120; i++) d.Frame();
            d.Run("click characterBag0");
            d.Run("click unEquipButton");
            Assert.True(d.Until(() => TextManager.buffer.Count > 0 || line.text != full), "no second text");
            d.Frame();
            Assert.True(line.text.Length < full.Length, "the next text waited");
            // The failed unequip left the armour equipped on the server.
            lock (d.server.State.Sync) Assert.Equal((int)Item.ItemType.WOODARMOR, d.server.State.Users["bob"].Equip.character1);
        }
    }

    [Fact]
    public void TheBackKeyOnAndroidOpensTheExitPanelWhichClosesOrQuits()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // Quit requests only set a flag here; the handler is removed in the finally block.
        Application.quitRequested += onQuit;
        try
        {
            using (Driver d = new Driver())
            {
                d.Start();
                d.Run("key Escape");
                d.Frame();
                // Off Android the back key does nothing.
                Assert.False(d.gm.exitPanel.activeSelf, "not on Android");
                Application.platform = RuntimePlatform.Android;
                d.Run("key Escape");
                d.Frame();
                Assert.Contains("[closeExitButton]", d.Show());
                d.Run("click closeExitButton");
                Assert.False(d.gm.exitPanel.activeSelf);
                d.Run("key Escape");
                d.Frame();
                d.Run("click endAppButton");
                Assert.True(quit);
            }
        }
        finally
        {
            // Restores the platform and the handler so later tests in the collection start from
            // LinuxPlayer with no quit hook.
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.quitRequested -= onQuit;
        }
    }

    [Fact]
    public void ADroppedSocketShowsTheWifiPanelUntilTheGameRejoinsAndALongLossReloads()
    {
        string loaded = null;
        // The host's scene loader is saved, then replaced so a reload only records the scene name;
        // the finally block puts it back.
        Action<string> host = SceneManager.loadRequested;
        SceneManager.loadRequested = name => loaded = name;
        try
        {
            using (Driver d = new Driver())
            {
                d.Start();
                TowerTests.LogIn(d, "alice");
                // The relay is away when the tower is picked: the first connection fails, the
                // wifi panel shows, and the game joins once the relay is back.
                d.server.Relay.Stop();
                PickTower(d);
                // The tower id is read now, for checking the relay's user list below.
                int tower = MapLump.tempSelectMap.towerId;
                Assert.True(d.Until(() => d.gm.wifiCheckPanel.activeSelf, 200), "no wifi panel for a first connection that fails");
                d.Until(() => false, 40);
                // The relay comes back on port 9000 after a pause of 40 with it down.
                d.server.Relay.Start(9000);
                Assert.True(d.Until(() => d.server.Relay.UsersOf(tower).Contains("alice"), 600), "not joined");
                // Both reconnects of that loss end (a frame apart) before the next loss.
                Assert.True(d.Until(() => !d.gm.wifiCheckPanel.activeSelf, 400), "the wifi panel stayed after joining");
                // A short gap lets both reconnects end before the next loss starts.
                d.Until(() => false, 20);

                d.server.Stop();
                // Stopping and restarting the whole server is a short loss: the wifi panel comes
                // and goes, alice stays joined and no scene is requested.
                d.server.Start(8012, 9000);
                Assert.True(d.Until(() => d.gm.wifiCheckPanel.activeSelf, 200), "no wifi panel");
                Assert.True(d.Until(() => !d.gm.wifiCheckPanel.activeSelf, 400), "the wifi panel stayed");
                Assert.Contains("alice", d.server.Relay.UsersOf(tower));
                Assert.Null(loaded);

                // The server stays away: after a long loss (20 s, the earlier losses not counted)
                // the game asks for its first scene.
                d.server.Stop();
                Assert.False(d.Until(() => loaded != null, 340), "reloaded before a whole loss");
                // Worked bounds: no reload within 340 after the stop, but one within the next
                // 1200, and it asks for "logo".
                Assert.True(d.Until(() => loaded != null, 1200), "no reload");
                Assert.Equal("logo", loaded);

                // The host loads the game's scene anew (the game's statics stay, as in Unity); the
                // game boots, logs in and hires again.
                PlayerLoop.Clear();
                d.scene = Scene.Build();
                d.server.Start(8012, 9000);
                d.Frame();
                Assert.True(d.Until(() => !d.gm.loadingPanel.activeSelf), "no boot after the reload");
                d.Run("type inputID alice");
                d.Run("type inputPass pw");
                d.Run("click loginButton");
                Assert.True(d.Until(() => d.gm.mainMenu.activeSelf && !d.gm.loadingPanel.activeSelf), "no main menu after the reload");
                PickTower(d);
                d.Run("click challengeButton");
                d.Run("click startButton");
                d.Run("click hireButton");
                Assert.True(d.Until(() => SelectCharacterGotcha.envelopeOpen, 400), "no hire after the reload");
                PointerInput.Click(d.gm.selectCharacterGotcha.paperList[0].selectButton.gameObject);
                Assert.True(d.Until(() => d.gm.goButton.gameObject.activeInHierarchy, 100), "no go button after the reload");
                d.Run("click goButton");
                Assert.True(d.Until(() => d.scene.inv.checkStartButton.gameObject.activeInHierarchy, 400), "no walk-in after the reload");
                d.Run("click checkStartButton");
                // The battle has started once either the first monster or the hero has lost HP.
                Assert.True(d.Until(() => d.scene.bm.monsterObjects.Count > 0 && d.scene.bm.monsterObjects[0].data.currentHP < d.scene.bm.monsterObjects[0].data.maxHP
                    || d.scene.bm.playerST != null && d.scene.bm.playerST.data.currentHP < d.scene.bm.playerST.data.maxHP, 1200), "no battle after the reload");
            }
        }
        finally
        {
            SceneManager.loadRequested = host;
        }
    }
}
