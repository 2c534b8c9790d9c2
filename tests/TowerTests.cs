// The tower jobs (shared/jobs.md §5, §6 and §13 "Section info") through the scene and the server
// stand-in. A second player of the same tower is a raw client of the server stand-in (RawPlayer):
// two scenes cannot run in one process, as the engine's statics (GameManager.instance and the like)
// are shared, so it joins the tower on the socket and posts gameStart/battleEnd/playerDie as the
// game does.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class TowerTests
{
    /// <summary>Logs in a user that has played before (no tutorial); setup changes the account first.</summary>
    internal static void LogIn(Driver d, string id, Action<GameServer.Account> setup = null)
    {
        lock (d.server.State.Sync)
        {
            GameServer.Account account = d.server.State.CreateAccount(id, "pw");
            account.isNew = false;
            if (setup != null) setup(account);
        }
        d.Run("type inputID " + id);
        d.Run("type inputPass pw");
        d.Run("click loginButton");
        Assert.True(d.Until(() => d.gm.mainMenu.activeSelf && !d.gm.loadingPanel.activeSelf), "no main menu");
    }

    /// <summary>Opens the tower list (select or change) and clicks tile i; waits for the tower.</summary>
    internal static void PickTower(Driver d, string button, int tile, int floors)
    {
        d.Run("click " + button);
        Assert.True(d.Until(() => d.gm.selectMap.map[0].gameObject.activeSelf && !d.gm.loadingPanel.activeSelf), "no tower list");
        d.Run("click map" + tile);
        Assert.True(d.Until(() => Tower.floor.Count == floors && !d.gm.loadingPanel.activeSelf), "no tower");
    }

    /// <summary>The figure of a player on the live map, or null.</summary>
    internal static GameObject Figure(Driver d, string userId)
    {
        GameObject figure;
        return d.scene.ui.characterManager.TryGetValue(userId, out figure) ? figure : null;
    }

    static Transform Section(int floor, int section)
    {
        return Tower.floor[floor - 1].sections[section - 1].transform;
    }

    /// <summary>The clip the section's battle Animator is in (the stand-in keeps it private).</summary>
    static string BattleShown(int floor, int section)
    {
        return (string)typeof(Animator).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tower.floor[floor - 1].sections[section - 1].battle);
    }

    [Fact]
    public void SelectATowerFromTheServersListAndConfirmIt()
    {
        using (Driver d = new Driver())
        {
            lock (d.server.State.Sync)
            {
                d.server.State.Towers[2].Map.clear = true;
                d.server.State.Towers[2].Map.clearId = "bob";
            }
            d.Start();
            LogIn(d, "alice");
            d.Run("click selectMapButton");
            Assert.True(d.Until(() => d.gm.selectMap.map[0].gameObject.activeSelf && !d.gm.loadingPanel.activeSelf));
            // The tutorial's tower (id 0) is left out.
            Assert.Equal(new[] { "Slime Tower", "Tower of Trials" }, d.gm.selectMap.map.Where(m => m.gameObject.activeSelf).Select(m => m.data.towerName));
            d.Run("click closeSelectMap");
            Assert.False(d.gm.selectMap.gameObject.activeSelf);
            Assert.Null(GameManager.selectedMap);

            PickTower(d, "selectMapButton", 0, 2);
            Assert.Equal(new[] { "1-1", "1-2", "1-3", "1-4", "2-1", "2-2", "2-3", "2-4" },
                Tower.floor.SelectMany(f => f.sections).Select(s => s.data.floor + "-" + s.data.section));
            Assert.Same(d.gm.map.transform, Tower.towerObject.transform.parent);
            string screen = d.Show();
            Assert.Contains("text: Slime Tower 보상금 : 500 보상아이템 : 붉은 오브", screen);
            Assert.Contains("[challengeButton]", screen);

            // A cleared tower shows its owner and cannot be challenged.
            d.Run("click map1");
            Assert.True(d.Until(() => Tower.floor.Count == 5 && !d.gm.loadingPanel.activeSelf));
            screen = d.Show();
            Assert.Contains("text: Tower of Trials 주인 : bob", screen);
            Assert.Contains("[challengeButton -]", screen);
            Assert.Contains("clearId: bob", screen);

            d.Run("click map0");
            Assert.True(d.Until(() => Tower.floor.Count == 2 && !d.gm.loadingPanel.activeSelf));
            Assert.False(d.gm.mapClear.activeSelf);
            d.Run("click challengeButton");
            screen = d.Show();
            Assert.Contains("[startButton]", screen);
            Assert.Contains("[changeMapButton]", screen);
            Assert.DoesNotContain("[selectMapButton]", screen);
            Assert.DoesNotContain("challengeButton", screen);
            Assert.Contains("locationText: Slime Tower , 0 - 0", screen);

            // Change: the list again; closing it keeps the tower.
            d.Run("click changeMapButton");
            Assert.True(d.Until(() => d.gm.selectMap.map[0].gameObject.activeSelf && !d.gm.loadingPanel.activeSelf));
            d.Run("click closeSelectMap");
            Assert.Equal(1, GameManager.selectedMap.towerId);
            Assert.Equal(2, Tower.floor.Count);

            // Deselect (the tutorial's end): no tower, the select button is back.
            d.gm.MapDeselect();
            d.Frame();
            screen = d.Show();
            Assert.Contains("[selectMapButton]", screen);
            Assert.DoesNotContain("[startButton]", screen);
            Assert.Contains("locationText: 선택한 타워가 없습니다 , 0 - 0", screen);
            Assert.Empty(Tower.floor);
        }
    }

    [Fact]
    public void ClosingTheListAfterLookingAtATowerGoesBackToTheChosenOneOrToNone()
    {
        using (Driver d = new Driver())
        {
            d.Start();
            LogIn(d, "alice");
            // None chosen: the tower looked at is taken down.
            PickTower(d, "selectMapButton", 0, 2);
            d.Run("click closeSelectMap");
            Assert.Empty(Tower.floor);
            Assert.Contains("locationText: 선택한 타워가 없습니다 , 0 - 0", d.Show());

            // Tower of Trials chosen, Slime Tower looked at: Tower of Trials is built and joined again.
            PickTower(d, "selectMapButton", 1, 5);
            d.Run("click challengeButton");
            PickTower(d, "changeMapButton", 0, 2);
            d.Run("click closeSelectMap");
            Assert.True(d.Until(() => Tower.floor.Count == 5 && !d.gm.loadingPanel.activeSelf), "the chosen tower was not rebuilt");
            Assert.Contains("locationText: Tower of Trials , 0 - 0", d.Show());
            Assert.True(d.Until(() => d.server.Relay.UsersOf(2).Contains("alice")), "not joined to the chosen tower");
        }
    }

    [Fact]
    public void TheLiveMapShowsThePlayersOfTheTowerAndFollowsThem()
    {
        using (Driver d = new Driver())
        using (RawPlayer carol = new RawPlayer("carol", 1))
        using (RawPlayer bob = new RawPlayer("bob", 1))
        {
            d.Start();
            LogIn(d, "alice");
            // carol is in the tower already, at 1-2: initPlayer places her.
            carol.Post("gameStart", "maxFloor", "2", "character", "5");
            carol.Post("battleEnd", "maxFloor", "2", "curFloor", "1", "curSection", "1");
            PickTower(d, "selectMapButton", 0, 2);
            Assert.True(d.Until(() => Figure(d, "carol") != null));
            Assert.Same(Section(1, 2), Figure(d, "carol").transform.parent);
            Assert.Equal("carol", Figure(d, "carol").GetComponentsInChildren<Text>().Single(t => t.name == "UserID").text);
            Assert.Equal(Section(1, 2).position, Figure(d, "carol").transform.position);

            // Her battle there starts (after alice came) and ends: she moves on, and 1-2's is over.
            carol.Send("eventStart", "{\"towerId\":1,\"floor\":1,\"section\":2,\"state\":\"BATTLE\",\"send\":2,\"userId\":\"carol\"}");
            Assert.True(d.Until(() => BattleShown(1, 2) == "BattleStart"));
            carol.Send("battleEnd", carol.Post("battleEnd", "maxFloor", "2", "curFloor", "1", "curSection", "2"));
            Assert.True(d.Until(() => Figure(d, "carol").transform.parent == Section(1, 3), 200), "carol did not move");
            Assert.Equal("BattleEnd", BattleShown(1, 2));

            // bob starts a run: his figure walks in at 1-1.
            bob.Send("startGame", bob.Post("gameStart", "maxFloor", "2", "character", "6"));
            Assert.True(d.Until(() => Figure(d, "bob") != null));
            Assert.Same(Section(1, 1), Figure(d, "bob").transform.parent);
            Assert.NotEqual(Section(1, 1).position, Figure(d, "bob").transform.position);
            Assert.True(d.Until(() => (Figure(d, "bob").transform.position - Section(1, 1).position).magnitude < 0.01f, 200), "bob did not walk in");
            Assert.Equal(1, Figure(d, "bob").GetComponentInChildren<Stats>().curFloor);

            // His battle ends: he moves on to 1-2.
            bob.Send("battleEnd", bob.Post("battleEnd", "maxFloor", "2", "curFloor", "1", "curSection", "1"));
            Assert.True(d.Until(() => Figure(d, "bob").transform.parent == Section(1, 2), 200), "bob did not move");
            Assert.Equal(2, Figure(d, "bob").GetComponentInChildren<Stats>().curSection);

            // He dies: his figure is thrown off the map and removed.
            GameObject body = Figure(d, "bob");
            bob.Post("playerDie", "type", "0", "gold", "0");
            Assert.True(d.Until(() => Figure(d, "bob") == null));
            Assert.Same(d.gm.map.transform, body.transform.parent);
            Assert.True(d.Until(() => body == null, 200), "the body stayed");
            Assert.NotNull(Figure(d, "carol"));
            Assert.True(d.Until(() => bob.Received().Contains("\"style\":\"playerDie\""), 50), "bob was not told");
        }
    }

    [Fact]
    public void ClickingASectionListsTheFiguresInIt()
    {
        using (Driver d = new Driver())
        using (RawPlayer bob = new RawPlayer("bob", 1))
        using (RawPlayer carol = new RawPlayer("carol", 1))
        {
            d.Start();
            LogIn(d, "alice");
            bob.Post("gameStart", "maxFloor", "2", "character", "5");
            carol.Post("gameStart", "maxFloor", "2", "character", "6");
            PickTower(d, "selectMapButton", 0, 2);
            d.Run("click challengeButton");
            Assert.True(d.Until(() => Figure(d, "bob") != null && Figure(d, "carol") != null));
            d.Run("click section1");
            Assert.True(d.gm.sectionInfoPanel.gameObject.activeSelf);
            Assert.Equal(new[] { "bob", "carol" }, d.gm.sectionInfoPanel.infoDictionary.Keys.OrderBy(k => k));
            Assert.Contains("userId: carol", d.Show());
            Assert.Same(Figure(d, "bob").GetComponentInChildren<Stats>(), d.gm.sectionInfoPanel.infoDictionary["bob"].player);
            d.Run("click section2");
            Assert.Empty(d.gm.sectionInfoPanel.infoDictionary);
            d.Run("click sectionInfoPanel");
            Assert.False(d.gm.sectionInfoPanel.gameObject.activeSelf);
        }
    }
}

/// <summary>Another player of a tower, as a raw client of the server stand-in: its socket joins the
/// tower (loginComplete) and keeps what the relay sends; Post calls an endpoint as that user.</summary>
public sealed class RawPlayer : IDisposable
{
    readonly TcpClient tcp = new TcpClient();
    readonly StringBuilder received = new StringBuilder();
    public readonly string userId;
    public readonly int towerId;

    public RawPlayer(string userId, int towerId)
    {
        this.userId = userId;
        this.towerId = towerId;
        tcp.Connect("127.0.0.1", 9000);
        new Thread(() =>
        {
            byte[] buffer = new byte[2048];
            try
            {
                int n;
                while ((n = tcp.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                    lock (received) received.Append(Encoding.UTF8.GetString(buffer, 0, n));
            }
            catch { }
        }) { IsBackground = true }.Start();
        Send("loginComplete", "{\"userId\":\"" + userId + "\",\"towerId\":" + towerId + "}");
    }

    /// <summary>Sends a GameData row (JSON) with the given style, as GameManager.SetSocket does.</summary>
    public void Send(string style, string row)
    {
        GameData data = JsonUtility.FromJson<GameData>(row);
        data.style = style;
        byte[] bytes = Encoding.UTF8.GetBytes(JsonHelper.ToJson(new[] { data }));
        tcp.GetStream().Write(bytes, 0, bytes.Length);
        Thread.Sleep(50);
    }

    /// <summary>Posts to an endpoint with userId and towerId and the given field/value pairs.</summary>
    public string Post(string endpoint, params string[] fields)
    {
        NameValueCollection form = new NameValueCollection { { "userId", userId }, { "towerId", towerId.ToString() } };
        for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        using (WebClient web = new WebClient())
            return Encoding.UTF8.GetString(web.UploadValues("http://127.0.0.1:8012/_Dungeon/" + endpoint + ".php", form));
    }

    /// <summary>What the relay has sent so far (after a short wait for what is on its way).</summary>
    public string Received()
    {
        Thread.Sleep(100);
        lock (received) return received.ToString();
    }

    public void Dispose()
    {
        tcp.Close();
    }
}
