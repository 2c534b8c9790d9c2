// The tutorial (shared/jobs.md §14) from a new account's first main menu to its end, through the
// scene and the server stand-in: each step's box text, advanced by its button or by what it asks.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class TutorialTests
{
    /// <summary>Waits for the box to show the step whose text starts so.</summary>
    static void Step(Driver d, string text, int frames = 400)
    {
        TutorialBox box = d.scene.tutorial.box;
        Assert.True(d.Until(() => box.gameObject.activeInHierarchy && box.desc.text.StartsWith(text), frames),
            "no step \"" + text + "\"; the box shows \"" + box.desc.text + "\" (" + box.type + ")");
    }

    /// <summary>Presses the box's next button once it can be pressed.</summary>
    static void Next(Driver d, int frames = 400)
    {
        Button next = d.scene.tutorial.box.btn.GetComponent<Button>();
        Assert.True(d.Until(() => next.gameObject.activeInHierarchy && next.interactable, frames), "no next button at " + d.scene.tutorial.box.type);
        d.Run("click btn");
        d.Frame();
    }

    /// <summary>Drags the newest card of the hand onto the target once the finger's demo is over.</summary>
    static void PlayCard(Driver d, GameObject target)
    {
        CardDeck deck = d.scene.bm.cardDeck;
        Assert.True(d.Until(() => deck.Deck.Count > 0 && !d.scene.tutorial.finger.activeSelf && deck.Deck[0].GetComponent<GraphicRaycaster>() != null, 300), "no card demo");
        PointerInput.Drag(deck.Deck[0].gameObject, target);
    }

    [Fact]
    public void ANewPlayerWalksTheTutorialToItsEnd()
    {
        using (Driver d = new Driver())
        {
            d.server.State.CreateAccount("newbie", "pw");
            d.Start();
            d.Run("type inputID newbie");
            d.Run("type inputPass pw");
            d.Run("click loginButton");
            Step(d, "안녕하세요!! 탑에 오신 것을 환영합니다!");
            Next(d);
            Step(d, "원활한 게임플레이를 위하여");
            Next(d);
            Step(d, "먼저 도전할 탑을 고르기 위해");

            // Tower select: the tutorial's tower is the first tile.
            d.Run("click selectMapButton");
            Step(d, "아래의 지도에는");
            Next(d);
            Step(d, "아래 탑을 터치하세요.");
            d.Run("click map0");
            Step(d, "위에 탑은 탑의 현재 상황입니다.");
            Assert.True(d.Until(() => Tower.floor.Count == 1 && !d.gm.loadingPanel.activeSelf), "no tower");
            Next(d);
            Step(d, "이곳은 탑 이름, 특징");
            Next(d);
            Step(d, "\"도전\" 버튼을 눌러");
            d.Run("click challengeButton");
            Assert.Equal(0, GameManager.selectedMap.towerId);
            Step(d, "탑에 들어가기 전에");
            Next(d);
            Step(d, "\"입장\" 버튼을 터치하세요.");

            // Hire: free in the tutorial.
            d.Run("click startButton");
            Step(d, "이곳은 모험을 할 용병을 고용하는 곳입니다.");
            Next(d);
            Step(d, "여기서 알선 비용을");
            Next(d);
            Step(d, "\"고용하기\"를 터치하여");
            d.Run("click hireButton");
            Step(d, "이력서가 들어왔습니다.");
            lock (d.server.State.Sync) Assert.Equal(1000, d.server.State.Users["newbie"].gold);
            // A slow reader: the envelope is open before the next step.
            Assert.True(d.Until(() => SelectCharacterGotcha.envelopeOpen, 200), "the envelope did not open");
            Next(d);
            Step(d, "이력서가 2장 이상일 경우에는");
            Next(d);
            Step(d, "\"선택\"을 눌러 용병을 고용하세요.");
            SelectCharacterGotcha scg = d.gm.selectCharacterGotcha;
            PointerInput.Click(scg.paperList[scg.selectCharacterIndex].selectButton.gameObject);

            // The bag editor: the tutorial moves its survival book into the battle bag itself.
            Step(d, "용병을 선택하면");
            Next(d);
            Step(d, "이곳은 용병이 탑에 들고갈 가방입니다.");
            Next(d);
            Step(d, "이곳은 마을 보관함입니다.");
            Next(d);
            Step(d, "처음에 지급된 생존 기초서를 터치하세요.");
            d.Run("click inventorySpace0");
            Step(d, "\"가져가기\" 버튼을 터치해");
            d.Run("click upButton");
            Step(d, "아이템 이동이 완료되었습니다.");
            Assert.Equal(Item.ItemType.BASEOFSURVIVE, d.scene.inv.battleInventorySpace[0].obj.GetComponent<Item>().data.item);
            Next(d);
            Step(d, "이제 \"떠나기\" 버튼을 눌러");

            // The walk-in, then the stamp that asks for the battle.
            d.Run("click goButton");
            Assert.True(d.Until(() => d.scene.inv.checkStartButton.gameObject.activeInHierarchy, 400), "no walk-in");
            d.Run("click checkStartButton");
            Step(d, "탑에 무사히 도착했습니다.");

            // The battle tour.
            Next(d);
            Step(d, "구간마다 몬스터 또는");
            Next(d);
            Assert.True(d.gm.battleCanvas.GetComponent<Canvas>() != null, "the battle's own Canvas was taken away");
            Step(d, "플레이어의 상태가 나와있습니다.");
            Next(d);
            Step(d, "플레이어의 생명력입니다.");
            Next(d);
            Step(d, "플레이어의 버프/디버프 상태입니다.");
            Assert.True(d.scene.bm.playerST.myBuff.ContainsKey(Buff.BuffType._BASEOFSURVIVE));
            d.Run("click playerBuff");
            Step(d, "여기서 상세정보를 확인하고");
            d.Run("click playerBuffInfo");
            Step(d, "오른쪽 위에는 몬스터의 생명력");
            Next(d);
            Step(d, "게임에 필요한 인터페이스들입니다.");
            Next(d);
            Step(d, "플레이어 용병의 모습입니다.");
            Next(d);
            Step(d, "몬스터들의 모습입니다.");
            Next(d);
            Step(d, "전투의 진행은 이곳 뽑기구간에서");
            Next(d);
            Step(d, "코인은 캐릭터/몬스터/아이템마다");
            Next(d);
            Step(d, "플레이어는 사용할 코인의 개수를");
            Next(d);
            Assert.True(d.Until(() => d.scene.tutorial.coinExample.activeSelf, 10), "no coin example");

            // The coin demo: one pull with one coin, the bet raised, one pull with two.
            Next(d);
            Step(d, "행동 구슬은 좌측의 공간으로");
            Assert.False(d.scene.tutorial.coinExample.activeSelf);
            Stats hero = d.scene.bm.playerST;
            Assert.True(d.Until(() => d.scene.tutorial.box.btn.GetComponent<Button>().interactable, 400), "the coin demo did not end");
            Assert.Equal(0, hero.coin);
            Assert.Equal(2, hero.skillQue.Count);
            Assert.Equal("2", d.scene.gotcha.coinText.text);
            Next(d);
            Step(d, "플레이어가 직접 도움을 줄 수 있는 카드를");
            Next(d);

            // The card demos: attack the slime, freeze a burning section, rob the practice bot.
            Step(d, "먼저 몬스터를 대상으로 하는 \"일격\" 카드를");
            Stats slime = d.scene.bm.monsterObjects[0];
            float hp = slime.data.currentHP;
            PlayCard(d, slime.gameObject);
            Step(d, "잘 하셨습니다!");
            Assert.True(slime.data.currentHP < hp, "the attack card did no damage");
            Assert.True(d.Until(() => Tower.floor[0].sections.All(s => s.data.state.Contains("FIRE")), 200), "the floor is not on fire");
            PlayCard(d, Tower.floor[0].sections[1].gameObject);
            Step(d, "아주 잘 하셨어요!");
            // Frost on a burning section puts the fire out.
            Assert.True(d.Until(() => Tower.floor[0].sections[1].data.state == "NORMAL", 200), "the fire did not go out");
            Assert.Contains("FIRE", Tower.floor[0].sections[0].data.state);
            Next(d);
            Step(d, "마지막으로 탑 안에 있는 다른 유저들에게");
            d.Run("click section4");
            Step(d, "터치한 구간에 누가 뭘 하고 있는지");
            Assert.Contains("userId: 연습봇", d.Show());
            Next(d);
            Step(d, "연습용 봇에게 \"나쁜짓\"카드를");
            PlayCard(d, d.gm.sectionInfoPanel.infoDictionary["연습봇"].gameObject);
            Step(d, "다양한 카드, 다양한 캐릭터");

            // The end: the box itself leads home; the account is no longer new.
            d.Run("click box");
            Assert.True(d.Until(() => !GameManager.tutorial && !d.gm.loadingPanel.activeSelf, 400), "the tutorial did not end");
            lock (d.server.State.Sync) Assert.False(d.server.State.Users["newbie"].isNew);
            Assert.True(d.Until(() => d.scene.tutorial == null, 100), "the tutorial overlay stayed");
            Assert.Null(GameManager.selectedMap);
            Assert.Contains("[selectMapButton]", d.Show());
        }
    }
}
