// The battle (shared/jobs.md §9, issue 10) through the scene and the server stand-in: a whole
// battle as the player plays it, then the rules it rests on, each on a battle entered the same way.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[Collection("game")]
public class BattleTests
{
    /// <summary>Logs in, selects Slime Tower, hires, goes in and asks for the battle
    /// (checkStartButton -> BattleRequest); returns while the stage banner is up, the fighters
    /// placed and no turn loop running yet. monsters: the server's kinds for section 1-1, one of them;
    /// setup changes the account first.</summary>
    internal static BattleManager Enter(Driver d, string monsters = null, string id = "alice", System.Action<GameServer.Account> setup = null)
    {
        if (monsters != null)
            lock (d.server.State.Sync)
            {
                GameServer.SectionRow section = d.server.State.Towers[1].Section(1, 1);
                section.monsters = monsters;
                section.minCount = section.maxCount = 1;
            }
        d.Start();
        TowerTests.LogIn(d, id, setup);
        TowerTests.PickTower(d, "selectMapButton", 0, 2);
        d.Run("click challengeButton");
        d.Run("click startButton");
        d.Frame();
        d.Run("click hireButton");
        Assert.True(d.Until(() => SelectCharacterGotcha.envelopeOpen, 400), "no hire");
        PointerInput.Click(d.gm.selectCharacterGotcha.paperList[0].selectButton.gameObject);
        Assert.True(d.Until(() => d.gm.goButton.gameObject.activeInHierarchy, 100), "no go button");
        d.Run("click goButton");
        Assert.True(d.Until(() => d.gm.localInventory.activeSelf, 400), "no local bag");
        d.Run("click checkStartButton");
        Assert.True(d.Until(() => d.scene.bm.monsterObjects.Count > 0, 400), "no battle");
        return d.scene.bm;
    }

    static bool Started(Driver d)
    {
        return d.Until(() => !BattleManager.isBattleEnd, 100);
    }

    [Fact]
    public void ABattleRunsFromTheRequestToTheLastMonstersDeath()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d);
            string screen = d.Show();
            Assert.Contains("textPanel: 1 - 1", screen);
            Assert.Contains("monsterhpText: 50  /  50", screen);
            Assert.Contains("PlayerCoinText: x 3", screen);
            Assert.Same(bm.players, bm.playerST.transform.parent.parent);
            Assert.All(bm.monsterObjects, m => Assert.Same(bm.monsters, m.transform.parent.parent));
            Assert.All(bm.monsterObjects, m => Assert.Equal(StatData.Character.GreenSlime, m.data.character));

            // The banner's clip closes it and starts the battle; the monsters bet and strike, the
            // hero's coins grow while the player does not bet.
            Assert.True(Started(d), "the banner did not start the battle");
            Assert.False(d.gm.stageAlarm.gameObject.activeSelf);
            Assert.True(d.Until(() => d.Show().Contains("PlayerCoinText: x 4"), 100), "no coin");
            Assert.True(d.Until(() => bm.hpImage.fillAmount < 1, 1000), "the hero was never hit");

            // A pull by hand: a coin for a queued skill and its ball, which leaves once used; then auto.
            // Seen in the touch's frame, before the hero's turn can take the skill or a coin come.
            int coins = bm.playerST.coin;
            d.Frame(() =>
            {
                Commands.Run(d.scene, "click gotchaClick");
                Assert.Equal(coins - 1, bm.playerST.coin);
                Assert.Single(bm.playerST.skillQue);
            });
            Assert.Equal(1, d.scene.gotcha.ballParent.childCount);
            Assert.True(d.Until(() => d.scene.gotcha.ballParent.childCount == 0, 100), "the ball stayed");
            d.Run("click gotchaAuto");
            Assert.True(d.Until(() => bm.monsterhpImage.fillAmount < 1, 400), "no monster was hit");
            Stats first = bm.monsterObjects[0];
            Assert.True(d.Until(() => first.isDieAnimationEnd, 2000), "no monster died");
            Assert.Equal(0, first.data.currentHP);

            // All monsters dead: BattleClose(MONSTERDIE): the hero lives on with the gold, the
            // monsters are gone, the rewards (or the bag for the next section) follow.
            Assert.True(d.Until(() => bm.monsterObjects.Count == 0, 2000), "the battle did not end");
            d.Frame();
            Assert.Equal(0, bm.monsters.childCount);
            Assert.Equal(Stats.Condition.Nomal, bm.playerST.condition);
            Assert.InRange(bm.playerST.data.gold, 4, 12);
            Assert.True(bm.rewardPanel.gameObject.activeSelf || d.gm.localInventory.activeSelf);
        }
    }

    [Fact]
    public void DefenceTakesItsShareOfEachHitAndAGuardAbsorbsBeforeHp()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d);
            Stats hero = bm.playerST, slime = bm.monsterObjects[0];
            hero.data.accuracy = 1;
            // Defence 4: a 10 takes 6, a 3 still takes 1.
            slime.data.defValue = 4;
            hero.Deal(slime, 10);
            Assert.Equal(44, slime.data.currentHP);
            hero.Deal(slime, 3);
            Assert.Equal(43, slime.data.currentHP);
            // A guard of 10 takes the 5 left of a 9; then 5 of the 8 left of a 12, and is gone.
            slime.GetBuff(Buff.BuffType.GUARD, "test", 0, 10);
            hero.Deal(slime, 9);
            Assert.Equal(43, slime.data.currentHP);
            Assert.Equal(5, slime.myBuff[Buff.BuffType.GUARD].value);
            hero.Deal(slime, 12);
            Assert.Equal(40, slime.data.currentHP);
            Assert.False(slime.myBuff.ContainsKey(Buff.BuffType.GUARD));
            d.Frame();
            Assert.Contains("monsterhpText: 50  /  40", d.Show());
        }
    }

    [Fact]
    public void AUnitRespawnsButTheHerosDeathLosesTheBattle()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d, "13");
            Assert.True(Started(d));
            Stats slime = bm.monsterObjects.Single(m => m.parent == null), lump = slime.units[0];
            Assert.Equal(3, bm.monsterObjects.Count);

            // A lump killed while its slime lives: the battle goes on and it is back after unitRespawnTime.
            lump.Damaged(1000, bm.playerST);
            Assert.True(d.Until(() => lump.isDieAnimationEnd, 20));
            Assert.False(BattleManager.isBattleEnd);
            Assert.True(d.Until(() => lump.condition == Stats.Condition.Nomal, 100), "the lump did not respawn");
            Assert.Equal(lump.GetHP(), lump.data.currentHP);

            bm.playerST.Damaged(10000, slime);
            Assert.True(d.Until(() => d.gm.battleResultPanel.activeSelf, 40), "no result");
            Assert.True(BattleManager.isBattleEnd);
            Assert.Contains("lastFloor: 1 층 1 구간", d.Show());
            Assert.Contains("deadReason: PurpleSlime", d.Show());
            Assert.False(d.gm.battleCanvas.activeSelf);
            d.Frame();
            Assert.Equal(0, bm.monsters.childCount + bm.players.childCount);
            Assert.True(d.Until(() => { lock (d.server.State.Sync) return !d.server.State.Positions.ContainsKey("alice"); }, 100));
        }
    }

    [Fact]
    public void CoinsComeEveryThreeOverAttackSpeedSecondsUpToMaxCoin()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d);
            Stats hero = bm.playerST;
            hero.data.attSpeed = 1.5f;
            foreach (Stats monster in bm.monsterObjects) monster.GetBuff(Buff.BuffType.STUN, "test", 100);
            Assert.True(Started(d));
            int frames = 0;
            for (; hero.coin == 3 && frames < 100; frames++) d.Frame();
            Assert.InRange(frames, 39, 42);
            Assert.True(d.Until(() => hero.coin == 5, 42));
            d.Until(() => false, 100);
            Assert.Equal(5, hero.coin);
            Assert.Contains("PlayerCoinText: x 5", d.Show());
            // The stunned monsters bet their 3 at once and earn none while their animators stand still.
            Assert.Equal(0, bm.monsterObjects[0].coin);
        }
    }

    [Fact]
    public void AnAttackCardDraggedOntoAMonsterStrikesIt()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d, "0");
            Stats slime = bm.monsterObjects[0];
            bm.playerST.data.accuracy = 1;
            bm.GetCard(Card.CardType.ATTACKCARD, bm.playerST);
            d.Frame();
            Assert.Contains("cardName: 일격", d.Show());
            PointerInput.Drag(bm.cardDeck.Deck.Single().gameObject, slime.gameObject);
            Assert.Empty(bm.cardAim);
            Assert.True(d.Until(() => slime.data.currentHP < 50, 40), "the card did not strike");
            Assert.Equal(50 - bm.playerST.data.attValue, slime.data.currentHP);
            Assert.Empty(bm.cardDeck.Deck);
        }
    }

    [Fact]
    public void AStunHoldsItsFighterForItsTimeThenGoes()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d);
            Stats slime = bm.monsterObjects[0];
            slime.GetBuff(Buff.BuffType.STUN, "test", 2);
            d.Frame();
            Assert.Equal(0, slime.animator.speed);
            Assert.Equal(1, slime.buffUI.transform.childCount);
            d.Until(() => false, 37);
            Assert.True(slime.myBuff.ContainsKey(Buff.BuffType.STUN));
            d.Until(() => false, 3);
            Assert.False(slime.myBuff.ContainsKey(Buff.BuffType.STUN));
            Assert.Equal(0, slime.buffUI.transform.childCount);
            Assert.Equal(slime.GetAttackSpeed(), slime.animator.speed);
        }
    }

    [Fact]
    public void AWonBattleTakesNoForfeit()
    {
        using (Driver d = new Driver())
        {
            AfterBattleTests.EnterBattle(d);
            BattleManager bm = d.scene.bm;
            bm.items.Add(Item.ItemType.DRUG);
            foreach (Stats monster in bm.monsterObjects.ToArray()) monster.Damaged(1e6f, (Stats)null, true);
            Assert.True(d.Until(() => bm.rewardPanel.rewardLocation.childCount > 0), "no reward box");
            d.Run("click suicideButton");
            Assert.False(bm.suicidePanel.activeSelf);
            bm.Suicide();
            Assert.Equal(Stats.Condition.Nomal, bm.playerST.condition);
        }
    }

    [Fact]
    public void TheBattleAfterASummonStartsBothSides()
    {
        using (Driver d = new Driver())
        {
            AfterBattleTests.EnterBattle(d);
            BattleManager bm = d.scene.bm;
            // Two birds called (BIRDHELP's summons); the battle is won, then they die between battles.
            bm.MakePlayerAlly(StatData.Character.RedBird, 1, 2, bm.playerST);
            Stats[] birds = bm.playerObjects.Where(s => s.summoner == bm.playerST).ToArray();
            Assert.Equal(2, birds.Length);
            AfterBattleTests.Win(d);
            foreach (Stats bird in birds) bird.Die(null, "self");
            d.Run("click checkButton");
            Assert.True(d.Until(() => d.gm.playerStats.curSection == 2 && !BattleManager.isBattleEnd && bm.monsterObjects.Count > 0), "no next battle");
            // The monsters' loops started: each bets its coins at once.
            Assert.True(d.Until(() => bm.monsterObjects.All(m => m.coin < 3), 20), "the monsters stood still");
            Assert.Empty(bm.playerObjects.Intersect(birds));
        }
    }

    [Fact]
    public void ABuffThatIsBlockedOrCancelledLeavesNothingBehindAndABrokenShieldMends()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d);
            Stats hero = bm.playerST, slime = bm.monsterObjects[0];
            // Good temperature blocks frost and fire: neither stays.
            slime.GetBuff(Buff.BuffType.GOODTEMP, "test");
            slime.GetBuff(Buff.BuffType.FROZEN, "test");
            slime.GetBuff(Buff.BuffType.FIRE, "test");
            Assert.Equal(new[] { Buff.BuffType.GOODTEMP }, slime.myBuff.Keys.ToArray());
            // Wetness blocks fire; frost on a burning hero: both go, good temperature comes, speed is whole.
            hero.GetBuff(Buff.BuffType.WETNESS, "test");
            hero.GetBuff(Buff.BuffType.FIRE, "test");
            Assert.False(hero.myBuff.ContainsKey(Buff.BuffType.FIRE));
            hero.DropBuff(Buff.BuffType.WETNESS);
            hero.GetBuff(Buff.BuffType.FIRE, "test");
            hero.GetBuff(Buff.BuffType.FROZEN, "test");
            Assert.Equal(new[] { Buff.BuffType.GOODTEMP }, hero.myBuff.Keys.ToArray());
            Assert.Equal(1, hero.frozen);

            // A shield break without a cap, broken to 0 and hit again, gives the defence back whole.
            BuffManager.buffList[Buff.BuffType.SHIELDBREAK].GetComponent<Buff>().maxValue = 0;
            for (int i = 0; i < 2; i++) slime.GetBuff(Buff.BuffType.SHIELDBREAK, "test", 0, 0.4f);
            Assert.Equal(0.2, slime.def, 4);
            for (int i = 0; i < 2; i++) slime.GetBuff(Buff.BuffType.SHIELDBREAK, "test", 0, 0.4f);
            Assert.Equal(0, slime.def);
            slime.DeActiveBuff(Buff.BuffType.SHIELDBREAK);
            Assert.Equal(1, slime.def);
        }
    }

    [Fact]
    public void AMenuMarkedMonstersDeathHealsEveryFighterOfTheOtherSide()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d, "0");
            Stats slime = bm.monsterObjects[0];
            slime.GetBuff(Buff.BuffType.STUN, "test", 100);
            Assert.True(Started(d));
            // The hero's side with two birds called, each 10 short of full; the slime's menu is worth 4.
            bm.MakePlayerAlly(StatData.Character.RedBird, 1, 2, bm.playerST);
            foreach (Stats s in bm.playerObjects) s.data.currentHP = s.GetHP() - 10;
            slime.GetBuff(Buff.BuffType.EATTING, "test");
            slime.myBuff[Buff.BuffType.EATTING].value = 4;
            slime.Damaged(1000, bm.playerST, true);
            Assert.All(bm.playerObjects, s => Assert.Equal(s.GetHP() - 6, s.data.currentHP));
            Assert.False(slime.myBuff.ContainsKey(Buff.BuffType.EATTING));
        }
    }

    [Fact]
    public void AHitDuringAHealsEaseShowsTheHpLeft()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d);
            Stats hero = bm.playerST;
            foreach (Stats monster in bm.monsterObjects) monster.GetBuff(Buff.BuffType.STUN, "test", 100);
            HPBar own = hero.hpBar.GetComponent<HPBar>();
            hero.Damaged(hero.GetHP() / 2, (Stats)null, true);
            d.Until(() => false, 5);
            hero.RecoveryHP(hero.GetHP() * 0.4f);
            d.Until(() => false, 10);
            hero.Damaged(hero.GetHP() * 0.3f, (Stats)null, true);
            d.Until(() => false, 60);
            float ratio = hero.data.currentHP / hero.GetHP();
            Assert.InRange(bm.hpImage.fillAmount, ratio - 0.01f, ratio + 0.01f);
            Assert.InRange(own.hpImage.fillAmount, ratio - 0.01f, ratio + 0.01f);
        }
    }

    [Fact]
    public void AChargerWhoseTargetsDiedWhileItWasStunnedWalksBack()
    {
        using (Driver d = new Driver())
        {
            // A fighter charges at a lump (before the battle starts, so no turn loop moves either);
            // stunned on the way, it sees the lump die.
            BattleManager bm = Enter(d, "13");
            Stats lump = bm.monsterObjects.Single(m => m.parent == null).units[0];
            bm.MakeMonster(StatData.Character.FIGHTER, 1, 1, 1);
            Stats fighter = bm.monsterObjects.Last();
            d.Frame();
            fighter.data.attSpeed = 4;
            fighter.SkiilAnimation(fighter.mySkill.Single(s => s.attType == Skill.AttackType.Charge), new System.Collections.Generic.List<Stats> { lump });
            Assert.True(fighter.isMove);
            fighter.GetBuff(Buff.BuffType.STUN, "test", 0.75f);
            lump.Damaged(1000, bm.playerST);
            Assert.True(d.Until(() => lump.isDieAnimationEnd, 14));
            Assert.True(d.Until(() => fighter.charge == null && !fighter.isMove, 12), "the charger stood still");
            Assert.Equal(fighter.originalPos, fighter.transform.parent.position);
        }
    }

    [Fact]
    public void DexHandAddsOneFixedHitAShotAndAnAllAllySkillHitsEachAlly()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = Enter(d, "1");
            Stats bird = bm.monsterObjects.Single();
            d.Frame();
            Skill storm = bird.mySkill.Single(s => s.skillOrNormal == Skill.SkillOrNormal.SKILL);
            bird.GetBuff(Buff.BuffType._DEXHAND, "test", 0, 4);
            bird.currentSkillTarget = bm.playerObjects;
            bird.SkillCast(storm.animationName);
            RangeAttack[] shots = bm.bulletPool.GetComponentsInChildren<RangeAttack>();
            Assert.Equal(6, shots.Length);
            Assert.Equal(3, shots.Count(s => s.type == RangeAttack.RangeType.SKILL && s.skill.valueType == Skill.SkillValueType.FIX && s.skill.value == 4));
            Assert.Equal(3, shots.Count(s => s.skill.valueType == Skill.SkillValueType.MULTI));

            storm.target = Skill.SkillTarget.AllAlly;
            bm.MakeMonster(StatData.Character.RedBird, 1, 1, 1);
            bird.currentSkillTarget = bm.monsterObjects;
            bird.SkillCast(storm.animationName);
            Assert.Equal(8, bm.bulletPool.GetComponentsInChildren<RangeAttack>().Length);
        }
    }
}
