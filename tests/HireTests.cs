// Hiring a character and entering the tower (shared/jobs.md §7, §8) through the scene and the
// server stand-in.
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The xunit collection name "game" is shared with the other test classes, so none of them run in
/// parallel with these. That matters because the tests read and write statics such as
/// SelectCharacterGotcha.selectCharacter and Tower.floor.
/// </summary>
[Collection("game")]
public class HireTests
{
    static int ServerGold(Driver d, string id)
    {
        // Reads the account straight from the server's state, holding the same Sync lock the
        // server's state is guarded by, so the read cannot overlap an update. An unknown id makes
        // the dictionary lookup throw.
        lock (d.server.State.Sync) return d.server.State.Users[id].gold;
    }

    /// <summary>Logged in with Slime Tower chosen; the gacha panel open.</summary>
    static SelectCharacterGotcha OpenHire(Driver d, int gold)
    {
        d.Start();
        // The callback sets the account's gold before the login, so the hire tests choose how rich
        // alice is.
        TowerTests.LogIn(d, "alice", a => a.gold = gold);
        // The step that opens the tower; the two numbers are only passed through to
        // TowerTests.PickTower.
        TowerTests.PickTower(d, "selectMapButton", 0, 2);
        d.Run("click challengeButton");
        d.Run("click startButton");
        // One more frame after the clicks lets the panel finish opening before the caller inspects
        // selectCharacterGotcha.
        d.Frame();
        return d.gm.selectCharacterGotcha;
    }

    /// <summary>Hires with the shown tier and waits for the envelope to open.</summary>
    static void Hire(Driver d, SelectCharacterGotcha scg)
    {
        d.Run("click hireButton");
        // Hiring waits on the server, so the test polls the static envelopeOpen flag and fails
        // with the message if it is not set within the bound of 400.
        Assert.True(d.Until(() => SelectCharacterGotcha.envelopeOpen, 400), "the envelope did not open");
    }

    [Fact]
    public void HirePaysTheTierAndThePickedPaperBecomesTheCharacter()
    {
        using (Driver d = new Driver())
        {
            SelectCharacterGotcha scg = OpenHire(d, 300);
            Assert.Contains("payName: 100 G", d.Show());
            d.Run("click payRight");
            d.Run("click payRight");
            Assert.Contains("payName: 500 G", d.Show());
            d.Run("click payRight");
            // Worked tier steps: from 100 G two right clicks reach 500 G, and a third leaves
            // amount at 500, so 500 is the last tier.
            Assert.Equal(500, scg.amount);

            // Too poor: nothing is drawn and the buttons come back.
            d.Run("click hireButton");
            // The alert alone is not enough; the loading panel must also be gone, so the server's
            // reply has been handled.
            Assert.True(d.Until(() => d.gm.alertPanel.activeSelf && !d.gm.loadingPanel.activeSelf));
            Assert.Contains("alertText: 돈이 부족합니다.", d.Show());
            // Gold still 300 on the server proves the failed 500 G hire charged nothing.
            Assert.Equal(300, ServerGold(d, "alice"));
            Assert.Empty(scg.paperList);
            Assert.True(scg.hireButton.GetComponent<UnityEngine.UI.Button>().interactable);
            d.Run("click closeAlertButton");
            // The close button clears the panel; it opens again on the same tier.
            d.Run("click closeButton");
            Assert.False(d.gm.selectCharacterGotchaPanel.activeSelf);
            d.Run("click startButton");
            // Reopening with startButton shows the tier left from before, 500 G, rather than the
            // first one.
            Assert.Contains("payName: 500 G", d.Show());

            d.Run("click payLeft");
            // One step left from 500 gives 250, so the tiers run 100, 250, 500.
            Assert.Contains("payName: 250 G", d.Show());
            Hire(d, scg);
            // Worked charge: 300 − 250 leaves 50, both in the server's account and in gm.gold.
            Assert.Equal(50, ServerGold(d, "alice"));
            Assert.Equal(50, d.gm.gold);
            Assert.InRange(scg.paperList.Count, 1, 3);
            foreach (SelectCharacter paper in scg.paperList)
            {
                Assert.Same(scg.paperPool, paper.transform.parent);
                Assert.Equal(paper.thisStatus.playerPrefab.GetComponentInChildren<Stats>().data.characterName, paper.characterName.text);
                Assert.All(paper.statusText, row => Assert.NotEqual("", row.txt.text));
            }
            // The right arrow is enabled only when there is a second paper; the left one starts
            // disabled at index 0.
            Assert.Equal(scg.paperList.Count > 1, scg.paperRight.interactable);
            Assert.False(scg.paperLeft.interactable);
            int pick = scg.paperList.Count - 1;
            // Stepping right Count − 1 times lands on the last paper, e.g. three papers need two
            // clicks to reach index 2.
            for (int i = 0; i < pick; i++) d.Run("click paperRight");
            Assert.Equal(pick, scg.selectCharacterIndex);

            SelectCharacter picked = scg.paperList[pick];
            // Select buttons are numbered from 1, hence pick + 1 for the zero-based index.
            d.Run("click selectButton#" + (pick + 1));
            Assert.True(d.Until(() => d.gm.goButton.gameObject.activeInHierarchy, 100), "no go button");
            Assert.Equal(picked.thisStatus.character, SelectCharacterGotcha.selectCharacter);
            Assert.Same(picked.thisStatus.playerPrefab, SelectCharacterGotcha.characterPrefab);
            Assert.True(picked.stamp.gameObject.activeSelf);
            Assert.True(d.Until(() => d.gm.battleInventory.activeSelf), "no bag editor");
        }
    }

    [Fact]
    public void GoStartsTheRunTheFigureWalksInAndTheStampAsksForTheBattle()
    {
        using (Driver d = new Driver())
        using (RawPlayer bob = new RawPlayer("bob", 1))
        {
            SelectCharacterGotcha scg = OpenHire(d, 1000);
            Hire(d, scg);
            PointerInput.Click(scg.paperList[0].selectButton.gameObject);
            Assert.True(d.Until(() => d.gm.goButton.gameObject.activeInHierarchy, 100));
            StatData.Character hired = SelectCharacterGotcha.selectCharacter;
            StringWriter requests = new StringWriter();
            // From here on, the server writes its request log into this writer; the check below
            // reads it under a lock on the same object.
            d.server.Log = requests;

            d.Run("click goButton");
            Assert.False(d.gm.selectCharacterGotchaPanel.activeSelf);
            Assert.True(d.Until(() => TowerTests.Figure(d, "alice") != null), "no figure");
            GameObject figure = TowerTests.Figure(d, "alice");
            // A new figure is parented to the first section of floor 0, and its Stats become
            // gm.playerStats.
            Assert.Same(Tower.floor[0].sections[0].transform, figure.transform.parent);
            Assert.Same(figure.GetComponentInChildren<Stats>(), d.gm.playerStats);
            // The server stores the hired character as its integer value in the player's position
            // record.
            lock (d.server.State.Sync) Assert.Equal((int)hired, d.server.State.Positions["alice"].characterStyle);
            Assert.NotNull(figure.GetComponent<AudioListener>());
            // The AudioListener moves from the map to the figure.
            Assert.Null(d.gm.map.GetComponent<AudioListener>());
            Assert.True(d.gm.loadingBar.gameObject.activeSelf);
            Assert.StartsWith("진입중", d.gm.loadingBar.txt.text);
            // bob, in the same tower, is told about alice.
            Assert.True(d.Until(() => bob.Received().Contains("\"userId\":\"alice\""), 50), "bob was not told");

            Assert.True(d.Until(() => d.gm.loadingBar.txt.text.StartsWith("전투 준비중"), 200), "no walk-in");
            // Once the loading text changes, the walk-in has finished, with the figure exactly on
            // the section's position.
            Assert.Equal(Tower.floor[0].sections[0].transform.position, figure.transform.position);
            Assert.True(d.Until(() => d.gm.localInventory.activeSelf && d.gm.localEquipment.activeSelf, 100), "no local bag");
            Assert.Contains("[checkStartButton]", d.Show());

            d.Run("click checkStartButton");
            Assert.Contains("[checkStartButton -]", d.Show());
            Assert.True(d.Until(() => { lock (requests) return requests.ToString().Contains("battleStart_New.php userId=alice"); }, 100), "no battle request");
            Assert.False(d.gm.localInventory.activeSelf);
        }
    }
}
