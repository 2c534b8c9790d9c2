// The coin-bet machine (issue 3) on a battle entered as the player does (BattleTests.Enter),
// while the stage banner is up and no turn loop uses the queues.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class GotchaTests
{
    [Fact]
    public void APullSpendsTheBetAndQueuesASkillByItsColour()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = BattleTests.Enter(d);
            Stats hero = bm.playerST;
            Transform balls = d.scene.gotcha.ballParent;

            // Too few coins: nothing. A bet of 2 from the machine's buttons: 2 coins, a blue ball.
            hero.coin = 1;
            d.scene.gotcha.StartGotcha(hero, 2);
            Assert.Equal(1, hero.coin);
            Assert.Empty(hero.skillQue);
            hero.coin = 2;
            d.Run("click gotchaRight");
            Assert.Contains("coinText: 2", d.Show());
            d.Run("click gotchaClick");
            Assert.Equal(0, hero.coin);
            Skill pulled = hero.skillQue.Single();
            Assert.Contains(pulled, hero.mySkill);
            GotchaBall ball = balls.GetChild(0).GetComponent<GotchaBall>();
            Assert.Equal(GotchaBall.BallColor.Blue, ball.ballColor);
            Assert.Same(pulled, ball.skill);

            // CrazyMan has NORMALs, a SKILL and an AFTERSKILL: the higher bet draws the SKILL more
            // often, the AFTERSKILL never; without his SKILL he draws NORMALs only.
            bm.MakeMonster(StatData.Character.CrazyMan, 1, 1, 1);
            Stats crazy = bm.monsterObjects.Last();
            Random.InitState(3);
            System.Func<int, int> skills = bet => Enumerable.Range(0, 200).Count(i =>
            {
                crazy.coin = bet;
                d.scene.gotcha.StartGotcha(crazy, bet);
                Skill s = crazy.skillQue.Dequeue();
                Assert.NotEqual(Skill.SkillOrNormal.AFTERSKILL, s.skillOrNormal);
                return s.skillOrNormal == Skill.SkillOrNormal.SKILL;
            });
            Assert.InRange(skills(1), 20, 60);
            Assert.InRange(skills(4), 140, 180);
            crazy.mySkill = crazy.mySkill.Where(s => s.skillOrNormal != Skill.SkillOrNormal.SKILL).ToArray();
            Assert.Equal(0, skills(4));
            Assert.Equal(1, balls.childCount);
        }
    }

    [Fact]
    public void AFightersPullMovesItsLivingUnitsToo()
    {
        using (Driver d = new Driver())
        {
            BattleManager bm = BattleTests.Enter(d, "13");
            Stats slime = bm.monsterObjects.Single(m => m.parent == null), lump = slime.units[0], dead = slime.units[1];
            dead.Damaged(1000, bm.playerST);
            // The lump keeps its strikes only (no guard), and always hits.
            lump.mySkill = lump.mySkill.Where(s => s.target == Skill.SkillTarget.Enemy).ToArray();
            lump.data.accuracy = 1;
            d.scene.gotcha.StartGotcha(slime, 1);
            Assert.Contains(lump.skillQue.Single(), lump.mySkill);
            Assert.Empty(dead.skillQue);

            // The slime stands still; its pull moves the lump, which strikes the hero's side.
            slime.GetBuff(Buff.BuffType.STUN, "test", 100);
            Assert.True(d.Until(() => bm.playerObjects.Any(p => p.data.currentHP < p.GetHP()), 400), "the lump never struck");
        }
    }
}
