// Tower events on sections (shared/jobs.md §13) through the scene and the server stand-in: cards
// dropped on sections in a real battle (AfterBattleTests.EnterBattle), what the server stores, what
// every client shows. The other player of the tower is a raw client of the server stand-in
// (RawPlayer): the game's statics (GameManager.instance, Tower.floor, UIControl.gameBuffer, the
// socket) allow one game client a process. It sends events as the game does: eventStart_new.php,
// then the reply's row on the socket as eventStart.
// Monsters' special moves set off DARKNESS and EXPLOSION (issue 22) in a battle of BattleTests.Enter.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[Collection("game")]
public class EventTests
{
    static void SendEvent(RawPlayer from, string section, string state, int isNeedDB, GameManager.EventSend send, string target = "", int value = 0)
    {
        string rows = from.Post("eventStart_new", "floorInfo", section, "event", state, "isNeedDB", isNeedDB.ToString(),
            "send", ((int)send).ToString(), "targetID", target, "value", value.ToString());
        from.Send("eventStart", rows.Substring(1, rows.Length - 2));
    }

    static string Stored(Driver d, int floor, int section)
    {
        lock (d.server.State.Sync) return d.server.State.Towers[1].Section(floor, section).state;
    }

    static Section At(int floor, int section)
    {
        return Tower.floor[floor - 1].sections[section - 1];
    }

    static bool Shows(Section section, GameManager.eventType type)
    {
        return section.particleDic[type].activeSelf;
    }

    /// <summary>Gives the hero a card of the type and drags it onto the target.</summary>
    static void Play(Driver d, Card.CardType type, GameObject target)
    {
        d.scene.bm.GetCard(type, d.scene.bm.playerST);
        PointerInput.Drag(d.scene.bm.cardDeck.Deck.Last().gameObject, target);
    }

    /// <summary>Enters a battle against one monster of the kind (BattleTests.Enter) and queues its
    /// special move, as a bet that draws it does.</summary>
    static Stats Special(Driver d, string kind)
    {
        BattleTests.Enter(d, kind);
        Assert.True(d.Until(() => !BattleManager.isBattleEnd, 100), "no battle");
        Stats monster = d.scene.bm.monsterObjects.Single();
        monster.skillQue.Enqueue(monster.mySkill.Single(s => s.skillOrNormal == Skill.SkillOrNormal.SKILL));
        return monster;
    }

    [Fact]
    public void TheWolfsBiteDarkensItsSectionForEveryClientAndTheHerosSide()
    {
        using (Driver d = new Driver())
        using (RawPlayer bob = new RawPlayer("bob", 1))
        {
            Stats wolf = Special(d, "11");
            Stats hero = d.scene.bm.playerST;
            Assert.True(d.Until(() => Shows(At(1, 1), GameManager.eventType.DARKNESS) && hero.myBuff.ContainsKey(Buff.BuffType.DARK), 200), "no darkness");
            Assert.False(wolf.myBuff.ContainsKey(Buff.BuffType.DARK));
            Assert.Equal("DARKNESS", Stored(d, 1, 1));
            Assert.Contains("\"state\":\"DARKNESS\",\"isNeedDB\":1,\"send\":2", bob.Received());
        }
    }

    [Fact]
    public void TheFireMansFireballBlowsUpItsSectionForEveryClientHurtingAndBurningAllInIt()
    {
        using (Driver d = new Driver())
        using (RawPlayer bob = new RawPlayer("bob", 1))
        {
            Stats fireMan = Special(d, "2");
            Stats hero = d.scene.bm.playerST;
            // A sturdier fire man, who lives through his own blast (his 80 HP would not).
            fireMan.data.currentHP = 500;
            float hp = hero.data.currentHP;
            // Only the blast hurts the fire man (the hero does not act); it hurts and burns the hero too.
            Assert.True(d.Until(() => fireMan.data.currentHP < 500, 200), "no explosion");
            Assert.True(At(1, 1).explosion.GetComponent<ParticleSystem>().IsAlive(false));
            Assert.True(fireMan.myBuff.ContainsKey(Buff.BuffType.FIRE) && hero.myBuff.ContainsKey(Buff.BuffType.FIRE));
            Assert.True(hp - hero.data.currentHP >= 80 - hero.GetDefenceValue());
            // The blast passes: the section stays as stored, every client was told.
            Assert.Equal("NORMAL", Stored(d, 1, 1));
            Assert.Equal("NORMAL", At(1, 1).data.state);
            Assert.Contains("\"state\":\"EXPLOSION\",\"isNeedDB\":0,\"send\":2", bob.Received());
        }
    }

    [Fact]
    public void AFireCardSetsTheSectionOnFireForEveryClientAndTheServerKeepsIt()
    {
        using (Driver d = new Driver())
        using (RawPlayer bob = new RawPlayer("bob", 1))
        {
            AfterBattleTests.EnterBattle(d);
            // The slimes stand still: their glue wets the hero, and wet fighters do not catch fire.
            foreach (Stats monster in d.scene.bm.monsterObjects) monster.GetBuff(Buff.BuffType.STUN, "test", 100);
            // The fire card burns the player's own section (a drop on the battle's background).
            Play(d, Card.CardType.FIRECARD, d.scene.bm.backGround);
            Assert.True(d.Until(() => d.gm.map.GetComponentsInChildren<MapEffect>().Length > 0), "no flight to the section");
            Assert.True(d.Until(() => Shows(At(1, 1), GameManager.eventType.FIRE)), "the section does not burn");
            Assert.Equal("FIRE", At(1, 1).data.state);
            Assert.Equal("FIRE", Stored(d, 1, 1));
            Assert.True(d.Until(() => bob.Received().Contains("\"state\":\"FIRE\",\"isNeedDB\":1,\"send\":2")), "bob was not told");
            // In the battle the burning room sets every fighter on fire.
            Assert.True(d.Until(() => d.scene.bm.roomParticle[GameManager.eventType.FIRE].activeSelf
                && d.scene.bm.FindAllCharacter().All(f => f.myBuff.ContainsKey(Buff.BuffType.FIRE)), 100), "no fire in the room");

            // A client that builds the tower later shows the stored fire (Section.InitState).
            d.Start();
            TowerTests.LogIn(d, "carol");
            TowerTests.PickTower(d, "selectMapButton", 0, 2);
            Assert.True(d.Until(() => Shows(At(1, 1), GameManager.eventType.FIRE)), "the later client does not show the fire");
            Assert.False(Shows(At(1, 2), GameManager.eventType.FIRE));
        }
    }

    [Fact]
    public void FrostOnABurningSectionPutsTheFireOutInWhatIsStoredAndShown()
    {
        using (Driver d = new Driver())
        {
            lock (d.server.State.Sync) d.server.State.Towers[1].Section(1, 2).state = "FIRE,DARKNESS";
            AfterBattleTests.EnterBattle(d);
            Section burning = At(1, 2);
            Assert.True(Shows(burning, GameManager.eventType.FIRE) && Shows(burning, GameManager.eventType.DARKNESS));

            // The frost card is dropped on a section of the player's floor (its aim over section 2).
            Play(d, Card.CardType.FROZENCARD, burning.gameObject);
            Assert.True(d.Until(() => !Shows(burning, GameManager.eventType.FIRE)), "the fire is still shown");
            Assert.Equal("DARKNESS", burning.data.state);
            Assert.Equal("DARKNESS", Stored(d, 1, 2));
            Assert.True(Shows(burning, GameManager.eventType.DARKNESS));
            Assert.False(Shows(burning, GameManager.eventType.FROZEN));
            Assert.Contains(burning.GetComponentsInChildren<Transform>(), t => t.name == "smoke(Clone)");

            // Fire thaws frost: frost on the now plain section 3, then fire on it leaves it plain.
            Play(d, Card.CardType.FROZENCARD, At(1, 3).gameObject);
            Assert.True(d.Until(() => Stored(d, 1, 3) == "FROZEN" && Shows(At(1, 3), GameManager.eventType.FROZEN)), "no frost");
            d.gm.TowerEventStart(GameManager.eventType.FIRE, GameManager.EventDistrict.TARGETSECTION, GameManager.DB.NOTNEED, GameManager.EventSend.SendAttack, At(1, 3));
            Assert.True(d.Until(() => Stored(d, 1, 3) == "NORMAL" && !Shows(At(1, 3), GameManager.eventType.FROZEN)), "the frost stayed");
            Assert.Equal("NORMAL", At(1, 3).data.state);
        }
    }

    [Fact]
    public void AnotherPlayersDarknessExplosionAndStealReachMyFightersAndTheStealHealsHimBack()
    {
        using (Driver d = new Driver())
        using (RawPlayer bob = new RawPlayer("bob", 1))
        {
            AfterBattleTests.EnterBattle(d);
            // The slimes stand still: their glue wets the hero, and wet fighters do not catch fire.
            foreach (Stats monster in d.scene.bm.monsterObjects) monster.GetBuff(Buff.BuffType.STUN, "test", 100);
            // Every client of the tower sees my battle on my section.
            Assert.True(d.Until(() => bob.Received().Contains("\"state\":\"BATTLE\"")), "bob was not told");
            bob.Send("startGame", bob.Post("gameStart", "maxFloor", "2", "character", "6"));
            Assert.True(d.Until(() => TowerTests.Figure(d, "bob") != null), "no figure of bob");
            Stats hero = d.scene.bm.playerST;

            // Darkness on my section: shown, stored, and the room darkens my side.
            SendEvent(bob, "1-1", "DARKNESS", 1, GameManager.EventSend.Immediately);
            Assert.True(d.Until(() => Shows(At(1, 1), GameManager.eventType.DARKNESS) && hero.myBuff.ContainsKey(Buff.BuffType.DARK)), "no darkness");
            Assert.Equal("DARKNESS", Stored(d, 1, 1));

            // Bob steals 15 from me: it flies to my section, I lose it and heal him back.
            float hp = hero.data.currentHP;
            SendEvent(bob, "1-1", "STEAL", 0, GameManager.EventSend.SendAttack, "alice", 15);
            Assert.True(d.Until(() => d.gm.map.GetComponentsInChildren<MapEffect>().Length > 0), "no flight");
            Assert.True(d.Until(() => hero.myBuff.ContainsKey(Buff.BuffType.STEAL)), "nothing was stolen");
            Assert.True(hero.data.currentHP <= hp - 15);
            Assert.True(d.Until(() => bob.Received().Contains("\"state\":\"HEAL\",\"isNeedDB\":0,\"send\":1,\"userId\":\"alice\"")), "no heal for bob");
            Assert.Contains("\"targetId\":\"bob\",\"value\":15", bob.Received());

            // An explosion on my section: 80 damage and a burn to each of my fighters.
            hp = hero.data.currentHP;
            SendEvent(bob, "1-1", "EXPLOSION", 1, GameManager.EventSend.Immediately);
            Assert.True(d.Until(() => hero.myBuff.ContainsKey(Buff.BuffType.FIRE)), "no explosion");
            Assert.True(hero.data.currentHP < hp);
            Assert.True(At(1, 1).explosion.GetComponent<ParticleSystem>().IsAlive(false));
        }
    }
}
