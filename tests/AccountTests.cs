// The account jobs (shared/jobs.md 1-4) through the scene and the server stand-in.
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The "game" collection keeps these tests from running in parallel with others in it, since the
/// scene, the managers and Application are static and shared.
/// </summary>
[Collection("game")]
public class AccountTests
{
    /// <summary>
    /// Fills the two login fields by their object names and presses the button, as a player would;
    /// it does not wait for the server's answer.
    /// </summary>
    static void LogIn(Driver d, string id, string password)
    {
        d.Run("type inputID " + id);
        d.Run("type inputPass " + password);
        d.Run("click loginButton");
    }

    /// <summary>
    /// True once the alert panel shows exactly this text, within Driver.Until's default limit.
    /// </summary>
    static bool Alerted(Driver d, string text)
    {
        return d.Until(() => d.gm.alertPanel.activeSelf && d.gm.alertText.text == text);
    }

    [Fact]
    public void LoginRejectsAnIdWithOtherCharactersAndIgnoresAnEmptyOne()
    {
        using (Driver d = new Driver())
        {
            d.Start();
            StringWriter requests = new StringWriter();
            d.server.Log = requests;
            LogIn(d, "", "pw");
            // A condition that never holds makes Until use up its whole limit of 20, giving a
            // login time to reach the server if it were going to.
            d.Until(() => false, 20);
            // An empty ID gets no alert at all, while an ID with "_" gets the bad-character alert;
            // both stay on the login screen.
            Assert.DoesNotContain("alertText", d.Show());
            LogIn(d, "bob_1", "pw");
            d.Until(() => false, 20);
            Assert.Contains("alertText: 잘못된 문자가 있습니다.", d.Show());
            Assert.Contains("[loginButton]", d.Show());
            // The server log is still empty after both attempts: neither ID was ever sent, so the
            // check happens in the client.
            lock (requests) Assert.Equal("", requests.ToString());
        }
    }

    [Fact]
    public void BootChecksTheVersionAndSendsAnOldAppToTheStore()
    {
        using (Driver d = new Driver())
        {
            d.Start();
            Assert.False(d.gm.updatePanel.activeSelf);
            Assert.Contains("[loginButton]", d.Show());
            // The second boot sends an app version that differs from the server's, so it shows the
            // update alert instead of the login.
            Application.version = "0.9";
            d.Start();
            string screen = d.Show();
            Assert.Contains("alertText: 앱 버전이 다릅니다. 업데이트를 받아주세요.", screen);
            Assert.Contains("[updateButton]", screen);
            d.Run("click updateButton");
            // The update button opens the store page for the game's package through
            // Application.OpenURL, which the stub records.
            Assert.Equal("market://details?id=com.example.dungeon", Application.lastOpenedURL);
        }
    }

    [Fact]
    public void CreateAccountThenTheSameIdIsTaken()
    {
        using (Driver d = new Driver())
        {
            d.Start();
            d.Run("click createButton");
            Assert.DoesNotContain("[loginButton]", d.Show());
            d.Run("type inputCreateID 앨리스");
            d.Run("type inputCreatePass pw");
            d.Run("click createConfirmButton");
            // An ID in Hangul is refused before any account is made.
            Assert.True(Alerted(d, "잘못된 문자가 있습니다."));
            d.Run("click closeAlertButton");
            d.Run("type inputCreateID alice");
            d.Run("click createConfirmButton");
            Assert.True(Alerted(d, "아이디가 생성되었습니다."));
            Assert.Contains("[loginButton]", d.Show());
            lock (d.server.State.Sync) Assert.Equal(new[] { "alice" }, d.server.State.Users.Keys.ToArray());
            Assert.Equal("pw", d.server.State.Users["alice"].password);
            d.Run("click closeAlertButton");
            d.Run("click createButton");
            d.Run("type inputCreateID alice");
            d.Run("type inputCreatePass other");
            d.Run("click createConfirmButton");
            Assert.True(Alerted(d, "아이디가 존재합니다."));
            // Asking again for the taken ID keeps the first password; the second request creates
            // nothing.
            Assert.Equal("pw", d.server.State.Users["alice"].password);
            d.Run("click cancelCreateButton");
            Assert.Contains("[loginButton]", d.Show());
        }
    }

    [Fact]
    public void LogInLoadsTheSessionAndRemembersTheId()
    {
        using (Driver d = new Driver())
        {
            // The account is made directly on the server before the boot, so the login goes
            // straight to the session.
            d.server.State.CreateAccount("bob", "pw");
            d.Start();
            LogIn(d, "nobody", "pw");
            Assert.True(Alerted(d, "아이디가 없습니다."));
            LogIn(d, "bob", "wrong");
            Assert.True(Alerted(d, "잘못된 비밀번호입니다."));
            d.Run("click closeAlertButton");
            d.Run("click rememberID");
            LogIn(d, "bob", "pw");
            // The main menu alone is not enough: the wait also needs the five items of the
            // starting inventory to have arrived.
            Assert.True(d.Until(() => d.gm.mainMenu.activeSelf && d.scene.inv.inventory.Count == 5));
            string screen = d.Show();
            Assert.Contains("userIdText: bob", screen);
            Assert.Contains("goldText: x 1000", screen);
            Assert.Contains("locationText: 선택한 타워가 없습니다 , 0 - 0", screen);
            Assert.DoesNotContain("[loginButton]", screen);
            // The starting items are compared by their ItemType numbers, in the order the
            // inventory holds them.
            Assert.Equal(new[] { 5, 1, 1, 6, 9 }, d.scene.inv.inventory.Select(i => (int)i.item));
            GameObject[] fighters = MonsterManager.monsterList.Values.Concat(CharacterManager.characterList.Values.Select(c => c.playerPrefab)).ToArray();
            Assert.NotEmpty(fighters);
            // The description in every monster and hero prefab's stats must match its row in the
            // characters table.
            foreach (StatData data in fighters.Select(f => f.GetComponentInChildren<Stats>().data))
                Assert.Equal(Tables.Characters().Single(r => r.character == (int)data.character).description, data.description);
            d.scene.tips.TipStart();
            Assert.True(d.Until(() => d.Show().Contains("title: Tip#")));
            // With "remember ID" ticked, the ID is written as the whole content of loginData.dat
            // in the data folder.
            Assert.Equal("bob", File.ReadAllText(Path.Combine(d.dataPath, "loginData.dat")));

            d.Start();
            Assert.Contains("inputID: bob", d.Show());
            // The remembered ID is already in the field; clicking the box again unticks it, so
            // this login deletes the file.
            d.Run("click rememberID");
            LogIn(d, "bob", "pw");
            Assert.True(d.Until(() => d.gm.mainMenu.activeSelf));
            Assert.False(File.Exists(Path.Combine(d.dataPath, "loginData.dat")));
        }
    }

    [Fact]
    public void GoldRefillsOfflineMinutesUpTo500()
    {
        using (Driver d = new Driver())
        {
            Account carol = d.server.State.CreateAccount("carol", "pw");
            // A played account: its gold and last time are the ones set here, not those of a new
            // account.
            carol.isNew = false;
            carol.gold = 100;
            // The last time is stored in the server's text format in local time; 190 s before now
            // is three whole minutes.
            carol.time = DateTime.Now.AddSeconds(-190).ToString("yyyy-MM-dd HH:mm:ss");
            d.Start();
            LogIn(d, "carol", "pw");
            // From 100 gold, three offline minutes bring the screen to 400, and the server's
            // record to 400 too.
            Assert.True(d.Until(() => d.Show().Contains("goldText: x 400")));
            Assert.True(d.Until(() => { lock (d.server.State.Sync) return carol.gold == 400; }));
            Assert.InRange(d.gm.goldImage.fillAmount, 0.1f, 0.5f);

            // The same 190 s from 400 would go past 500, so the gold stops at 500.
            carol.time = DateTime.Now.AddSeconds(-190).ToString("yyyy-MM-dd HH:mm:ss");
            d.Start();
            LogIn(d, "carol", "pw");
            Assert.True(d.Until(() => d.Show().Contains("goldText: x 500")));
            Assert.True(d.Until(() => { lock (d.server.State.Sync) return carol.gold == 500; }));
        }
    }
}
