/*
 * Runs a side-view battle scene. It spawns the hero, the monsters and summoned allies as UI
 * objects under the players and monsters containers and lays them out. It then starts a coroutine
 * per fighter that takes queued skills or starts Gotcha rolls until one side is dead. The
 * playerObjects and monsterObjects lists are the shared state everything reads, and FindAlly and
 * FindEnemy hand out these same lists, so removing a dead summon through them changes the battle
 * itself. StartBattle has to follow MakePlayer and the monster setup, because the start methods
 * only launch fighters already in the lists whose battleEnd flag is set. BattleClose sets that
 * flag on everyone, ends the room-event loop through isBattleEnd, settles rewards or tears down by
 * end type, and zeroes exp and gold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BattleManager : MonoBehaviour
{
    #region VarSet
    [Header("Location")]
    public Transform monsters;
    public Transform players;

    [Header("UI Pool")]
    public List<GameObject> hpBarList = new List<GameObject>();
    public Transform hpBarPool;
    public GameObject hpBarPrefab;

    [Header("Player UI")]
    public GameObject playerUI;
    public Image hpImage;
    public Image hpImageY;
    public Image hpImageG;
    public Image mtImage;
    public Text nameText;
    public Text hpText;
    /// <summary>
    /// Static so other scripts can set the left-side Stats that ShowCharacterInformationPlayer
    /// opens; while it is null that method does nothing.
    /// </summary>
    public static Stats currentAnimationPlayerObject;
    public static float preRPlayer;
    public static IEnumerator hpYPlayer;
    public static IEnumerator hpGPlayer;

    [Header("Monster UI")]
    public GameObject monsterUI;
    public Image monsterhpImage;
    public Image monsterhpImageY;
    public Image monsterhpImageG;
    public Image monstermtImage;
    public Text monsterName;
    public Text monsterhpText;
    /// <summary>
    /// Right-side counterpart read by ShowCharacterInformationMonster, which does nothing while
    /// this is null.
    /// </summary>
    public static Stats currentAnimationMonsterObject;
    public static float preRMonster;
    public static IEnumerator hpYMonster;
    public static IEnumerator hpGMonster;

    [Header("Battle UI")]
    public GameObject playerDead;
    public GameObject monsterDead;
    public GameObject aimPrefab;
    public GameObject arrowPrerfab;
    public GameObject arrow;
    /// <summary>
    /// Aim overlays now on screen. CardAim addresses new entries as cardAim[i] or cardAim[0]
    /// counted from zero, so the list must be empty when it starts; CloseCardAim empties it.
    /// </summary>
    public List<GameObject> cardAim = new List<GameObject>();
    /// <summary>
    /// Selects the branch in BattleClose. Only MONSTERDIE keeps the hero and grants gold and exp;
    /// the other three destroy both sides and clear the card deck.
    /// </summary>
    public enum BattleEndType
    {
        PLAYERDIE,
        MONSTERDIE,
        GOHOME,
        CLEAR
    }

    [Header("Current Battle Object")]
    public GameObject player;
    public Stats playerST;
    /// <summary>
    /// Every left-side fighter: the hero, its units and summoned allies. MakePlayer adds the hero's
    /// units first and the hero itself last.
    /// </summary>
    public List<Stats> playerObjects = new List<Stats>();
    /// <summary>
    /// Right-side fighters: top-level monsters followed by the units they spawn. Units are told
    /// apart by a non-null parent, which the layout loops and the start methods use to skip them.
    /// </summary>
    public List<Stats> monsterObjects;
    /// <summary>
    /// Starts true and stays true outside a fight; StartBattle clears it and BattleClose sets it
    /// again. DetectEvent loops only while it is false, and OpenSuicide and Suicide do nothing
    /// while it is true.
    /// </summary>
    public static bool isBattleEnd = true;

    [Header("Room Particle")]
    public GameObject healParticle;
    public GameObject explosionParticle;
    public GameObject backGround;
    /// <summary>
    /// Filled once in Start from particleArray; a repeated event type in that array makes
    /// Dictionary.Add throw.
    /// </summary>
    public Dictionary<GameManager.eventType, GameObject> roomParticle = new Dictionary<GameManager.eventType, GameObject>();
    public RoomParticleStruct[] particleArray;
    /// <summary>
    /// Unity does not serialize Dictionary fields, so event and particle pairs are edited as this
    /// array and copied into roomParticle in Start.
    /// </summary>
    [Serializable]
    public struct RoomParticleStruct
    {
        public GameManager.eventType type;
        public GameObject particle;
    }

    [Header("LevelUp Particle")]
    public GameObject levelUpParticle;

    [Header("Battle exp, gold, Item")]
    public float exp;
    public int gold;
    /// <summary>
    /// Only the count is read here: a non-empty list makes BattleCloseReward receive true.
    /// </summary>
    public List<Item.ItemType> items = new List<Item.ItemType>();

    [Header("Reward")]
    public RewardPanel rewardPanel;

    [Header("Card")]
    public CardDeck cardDeck;

    [Header("Buff")]
    public BuffUI playerBuff;
    public BuffUI monsterBuff;
    public BuffInfoPanel monsterBuffInfo;
    public BuffInfoPanel playerBuffInfo;

    [Header("Coin")]
    public Text PlayerCoinText;
    public Text MonsterCoinText;
    public Image PlayerCoinImage;
    public Image MonsterCoinImage;
    public GameObject SummonEffect;

    [Header("Interface")]
    public GameObject suicidePanel;
    public SelectCharacter characterInfo;
    /// <summary>
    /// Assigned in Start, so it is null for any script reading it before this component's Start has
    /// run.
    /// </summary>
    public static BattleManager instance;

    [Space(10)]
    public Transform bulletPool;
    #endregion

    #region BattleSet
    /// <summary>
    /// Publishes the singleton, indexes the room particles by event type and pre-creates 100
    /// inactive HP bars so GetHPBar can reuse them instead of instantiating.
    /// </summary>
    void Start()
    {
        instance = this;
        for (int i = 0; i < particleArray.Length; i++)
        {
            roomParticle.Add(particleArray[i].type, particleArray[i].particle);
        }
        for (int i = 0; i < 100; i++)
        {
            GameObject obj = Instantiate(hpBarPrefab, hpBarPool);
            hpBarList.Add(obj);
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// The scan does not stop at the first free bar, so the highest-index inactive bar wins: with
    /// bars 3 and 7 inactive, bar 7 is returned. Only when every bar is active does the pool grow
    /// by one instance, which stays in hpBarList for later reuse.
    /// </summary>
    public GameObject GetHPBar()
    {
        GameObject obj = null;
        for (int i = 0; i < hpBarList.Count; i++)
        {
            if (!hpBarList[i].activeSelf)
            {
                obj = hpBarList[i];
            }
        }

        if (obj == null)
        {
            obj = Instantiate(hpBarPrefab, hpBarPool);
            hpBarList.Add(obj);
        }
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Summons count copies of monster prefab ID on the right side at a fixed level and marks each
    /// with its summoner. It then lays out every top-level monster again, spawns unit sets for
    /// those still flagged isFirstMake, and calls MonsterBattleStart so that fighters not yet
    /// running get coroutines.
    /// </summary>
    public void MakeMonsterAlly(StatData.Character ID, int level, int count, Stats summoner)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject newObj = Instantiate(MonsterManager.monsterList[ID], monsters);
            GameObject effect = Instantiate(SummonEffect, newObj.transform);
            effect.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            // Negating the x scale mirrors the prefab so right-side fighters face the player side.
            newObj.transform.localScale = new Vector3(newObj.transform.localScale.x * -1, newObj.transform.localScale.y, newObj.transform.localScale.z);
            Stats newStats = newObj.GetComponentInChildren<Stats>();
            monsterObjects.Add(newStats);

            // The level is written before StartUnit is called; the side and the shared
            // monster-panel HP, name and coin widgets are bound after it.
            newStats.data.level = level;
            newStats.StartUnit();
            newStats.location = Stats.Location.Right;
            newStats.hpImage = monsterhpImage;
            newStats.hpImageG = monsterhpImageG;
            newStats.hpImageY = monsterhpImageY;
            newStats.nameText = monsterName;
            newStats.hpText = monsterhpText;
            newStats.coinImage = MonsterCoinImage;
            newStats.coinText = MonsterCoinText;
            newStats.summoner = summoner;
            // With this set, BattleActionStart removes the summon from monsterObjects and destroys
            // it once it dies; MakeMonster does not set it.
            newStats.destroyImmediately = true;
            newStats.UpdateHPBarUI();
        }

        // Lays out top-level monsters outward from entry 0, alternating sides by list index. Each
        // entry at i > 0 is shifted by the width of entry 0 plus the widths of earlier top-level
        // entries of the same parity. With every width w, index 1 lands at -w, 2 at +w, 3 at -2w
        // and 4 at +2w.
        for (int i = 0; i < monsterObjects.Count; i++)
        {
            if (monsterObjects[i].parent == null)
            {
                if (i - 1 >= 0)
                {
                    // Zeroing first means a later summon recomputes each offset from scratch
                    // rather than adding to the one left by the previous layout.
                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    for (int j = 0; j < i; j++)
                    {
                        if (monsterObjects[i].parent == null && monsterObjects[j].parent == null)
                        {
                            if (i % 2 == 0)
                            {
                                if (j == 0)
                                {
                                    // The width comes from the Stats object's own RectTransform,
                                    // while the shift is applied to its parent container.
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                                else if (j % 2 == 0)//짝
                                {
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                            }
                            else if (i % 2 == 1)
                            {
                                if (j == 0)
                                {
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition -= new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                                else if (j % 2 == 1)//홀
                                {
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition -= new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                            }
                        }
                    }
                }

                // The start methods clear isFirstMake, so a monster that has already fought keeps
                // its existing units and does not get a second set when a later summon repeats
                // this layout.
                if (monsterObjects[i].unitSet.Length > 0 && monsterObjects[i].isFirstMake)
                {
                    for (int j = 0; j < monsterObjects[i].unitSet.Length; j++)
                    {
                        GameObject newUnitObj = Instantiate(monsterObjects[i].unitSet[j], monsters);
                        newUnitObj.transform.localScale = new Vector3(newUnitObj.transform.localScale.x * -1, newUnitObj.transform.localScale.y, newUnitObj.transform.localScale.z);
                        newUnitObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                        monsterObjects[i].units.Add(newUnitObj.GetComponentInChildren<Stats>());
                        // The unit is appended while the outer loop runs; the loop bound is
                        // re-read each pass, so the loop reaches the unit too, but the parent
                        // assigned next makes it skip the layout.
                        monsterObjects.Add(monsterObjects[i].units[j]);
                        monsterObjects[i].units[j].parent = monsterObjects[i];
                        // Units spread around the owner's x in steps of a third of their width,
                        // with unitSet.Length / 2 in integer division. For an even count the row
                        // is shifted by a sixth to stay centred: four units of width 90 land at
                        // -45, -15, +15 and +45 from the owner. Three units land at -30, 0 and
                        // +30.
                        if (monsterObjects[i].unitSet.Length % 2 == 0)
                        {
                            newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition.x + newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 6 - newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (monsterObjects[i].unitSet.Length / 2 - j), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                        }
                        else
                        {
                            newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition.x - newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (monsterObjects[i].unitSet.Length / 2 - j), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                        }
                        monsterObjects[i].units[j].StartUnit();
                        monsterObjects[i].units[j].location = Stats.Location.Right;
                    }
                }
            }
        }

        // Starts coroutines only for top-level monsters whose battleEnd flag is still set, so
        // monsters already fighting are not started a second time.
        MonsterBattleStart();
    }

    /// <summary>
    /// Spawns index copies of monster prefab ID on the right side with a random level, binds them
    /// to the shared monster panel and tags them. It does no layout and spawns no units;
    /// MonsterKindSet does both afterwards.
    /// </summary>
    public void MakeMonster(StatData.Character ID, int index, int minLv, int maxLv)
    {
        for (int i = 0; i < index; i++)
        {
            GameObject newObj = Instantiate(MonsterManager.monsterList[ID], monsters);
            newObj.transform.localScale = new Vector3(newObj.transform.localScale.x * -1, newObj.transform.localScale.y, newObj.transform.localScale.z);
            Stats newStats = newObj.GetComponentInChildren<Stats>();
            monsterObjects.Add(newStats);

            // Integer Random.Range excludes its upper bound, hence maxLv + 1: minLv 2 and maxLv 4
            // give level 2, 3 or 4.
            newStats.data.level = UnityEngine.Random.Range(minLv, maxLv + 1);
            newStats.StartUnit();
            newStats.location = Stats.Location.Right;
            newStats.hpImage = monsterhpImage;
            newStats.hpImageG = monsterhpImageG;
            newStats.hpImageY = monsterhpImageY;
            newStats.nameText = monsterName;
            newStats.hpText = monsterhpText;
            newStats.coinImage = MonsterCoinImage;
            newStats.coinText = MonsterCoinText;
            newStats.UpdateHPBarUI();
            newObj.tag = "Monster";
        }
    }

    /// <summary>
    /// Fills the room from the current section's TowerData. It keeps the registered monster types
    /// whose enum value matches one of the comma-separated ids and spawns a random number of random
    /// picks from that set. It then lays them out and spawns their units in the same way as
    /// MakeMonsterAlly.
    /// </summary>
    public void MonsterKindSet()
    {
        // curFloor and curSection are 1-based, hence the - 1 on both indices.
        TowerData data = Tower.floor[GameManager.instance.playerStats.curFloor - 1].sections[GameManager.instance.playerStats.curSection - 1].data;
        string monsters = data.monsters;
        string[] monArr = monsters.Split(',');
        List<StatData.Character> charac = new List<StatData.Character>();
        foreach (KeyValuePair<StatData.Character, GameObject> mon in MonsterManager.monsterList)
        {
            for (int i = 0; i < monArr.Length; i++)
            {
                // int.Parse throws on any entry that is not a number, so the id list must have no
                // empty items. Each matching type is added once, in the dictionary's enumeration
                // order, however often its id repeats.
                if ((int)mon.Key == int.Parse(monArr[i]))
                {
                    charac.Add(mon.Key);
                    break;
                }
            }
        }

        // Count and pick both use integer Random.Range: minCount 2 and maxCount 3 give 2 or 3
        // monsters, each drawn uniformly from charac. At least one id must match a registered
        // monster, or charac is empty and indexing it throws.
        int monsterCount = UnityEngine.Random.Range(data.minCount, data.maxCount + 1);
        for (int i = 0; i < monsterCount; i++)
        {
            MakeMonster(charac[UnityEngine.Random.Range(0, charac.Count)], 1, data.minLv, data.maxLv);
        }

        // The same side-alternating layout as MakeMonsterAlly, but positions are not zeroed first,
        // so offsets are added to wherever the fresh containers were instantiated.
        for (int i = 0; i < monsterObjects.Count; i++)
        {
            if (monsterObjects[i].parent == null)
            {
                if (i - 1 >= 0)
                {
                    for (int j = 0; j < i; j++)
                    {
                        if (monsterObjects[i].parent == null && monsterObjects[j].parent == null)
                        {
                            if (i % 2 == 0)
                            {
                                if (j == 0)
                                {
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                                else if (j % 2 == 0)//짝
                                {
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                            }
                            else if (i % 2 == 1)
                            {
                                if (j == 0)
                                {
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition -= new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                                else if (j % 2 == 1)//홀
                                {
                                    monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition -= new Vector2(monsterObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                            }
                        }
                    }
                }

                // There is no isFirstMake check here, so every top-level monster in the list gets
                // its unit set spawned.
                if (monsterObjects[i].unitSet.Length > 0)
                {
                    for (int j = 0; j < monsterObjects[i].unitSet.Length; j++)
                    {
                        // this.monsters is required because the local string named monsters hides
                        // the Transform field.
                        GameObject newUnitObj = Instantiate(monsterObjects[i].unitSet[j], this.monsters);
                        newUnitObj.transform.localScale = new Vector3(newUnitObj.transform.localScale.x * -1, newUnitObj.transform.localScale.y, newUnitObj.transform.localScale.z);
                        newUnitObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                        monsterObjects[i].units.Add(newUnitObj.GetComponentInChildren<Stats>());
                        monsterObjects.Add(monsterObjects[i].units[j]);
                        monsterObjects[i].units[j].parent = monsterObjects[i];
                        if (monsterObjects[i].unitSet.Length % 2 == 0)
                        {
                            newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition.x + newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 6 - newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (monsterObjects[i].unitSet.Length / 2 - j), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                        }
                        else
                        {
                            newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(monsterObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition.x - newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (monsterObjects[i].unitSet.Length / 2 - j), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                        }
                        monsterObjects[i].units[j].StartUnit();
                        monsterObjects[i].units[j].location = Stats.Location.Right;
                    }
                }
            }
        }
    }

    public void SetReward()
    {
        rewardPanel.gameObject.SetActive(true);
        rewardPanel.StartReward();
    }

    /// <summary>
    /// Only the hero receives cards; a call for any other character does nothing. Each card is
    /// centred in the deck and named from the deck's current count before it is added.
    /// </summary>
    public void GetCard(Card.CardType type, Stats character, int count = 1)
    {
        if (character == playerST)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject newCard = Instantiate(CardManager.cardList[type], Vector3.zero, Quaternion.identity, cardDeck.transform);
                newCard.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                newCard.name = "Card" + cardDeck.GetComponent<CardDeck>().Deck.Count;
                cardDeck.GetCard(newCard.GetComponent<Card>());
            }
        }
    }

    /// <summary>
    /// Puts a clickable aim overlay on each valid target for a card and attaches a CardShowAim that
    /// records the target. The overlays stay in cardAim until CloseCardAim.
    /// </summary>
    public void CardAim(Card.CardTarget type)
    {
        switch (type)
        {
            case Card.CardTarget.Player:
                if (playerObjects.Count > 0)
                {
                    for (int i = 0; i < playerObjects.Count; i++)
                    {
                        cardAim.Add(Instantiate(aimPrefab, playerObjects[i].transform.parent));
                        cardAim[i].GetComponent<Image>().raycastTarget = true;
                        // SetSize scales the aim height by the fighter's data.size and grows it
                        // only upward: a 100-high aim with size 1.5 becomes 150 high.
                        SetSize(cardAim[i].GetComponent<RectTransform>(), new Vector2(cardAim[i].GetComponent<RectTransform>().rect.width, cardAim[i].GetComponent<RectTransform>().rect.height * playerObjects[i].data.size));
                        CardShowAim newComp = cardAim[i].AddComponent<CardShowAim>();
                        newComp.player = playerObjects[i];
                        newComp.type = CardShowAim.POE.Player;
                    }
                }
                break;
            case Card.CardTarget.Monster:
                if (monsterObjects.Count > 0)
                {
                    for (int i = 0; i < monsterObjects.Count; i++)
                    {
                        cardAim.Add(Instantiate(aimPrefab, monsterObjects[i].transform.parent));
                        cardAim[i].GetComponent<Image>().raycastTarget = true;
                        SetSize(cardAim[i].GetComponent<RectTransform>(), new Vector2(cardAim[i].GetComponent<RectTransform>().rect.width, cardAim[i].GetComponent<RectTransform>().rect.height * monsterObjects[i].data.size));
                        CardShowAim newComp = cardAim[i].AddComponent<CardShowAim>();
                        newComp.monster = monsterObjects[i];
                        newComp.type = CardShowAim.POE.Monster;
                    }
                }
                break;
            case Card.CardTarget.AllCharacter:
                // FindAllCharacter puts players before monsters, so the overlays follow that
                // order.
                List<Stats> temp = FindAllCharacter();
                if (temp.Count > 0)
                {
                    for (int i = 0; i < temp.Count; i++)
                    {
                        cardAim.Add(Instantiate(aimPrefab, temp[i].transform.parent));
                        cardAim[i].GetComponent<Image>().raycastTarget = true;
                        SetSize(cardAim[i].GetComponent<RectTransform>(), new Vector2(cardAim[i].GetComponent<RectTransform>().rect.width, cardAim[i].GetComponent<RectTransform>().rect.height * temp[i].data.size));
                        CardShowAim newComp = cardAim[i].AddComponent<CardShowAim>();
                        newComp.character = temp[i];
                        newComp.type = CardShowAim.POE.AllCharacter;
                    }
                }
                break;
            case Card.CardTarget.Ground:
                // Ground makes exactly one aim, over the background, tied to the hero's current
                // section.
                cardAim.Add(Instantiate(aimPrefab, backGround.transform));
                cardAim[0].GetComponent<Image>().raycastTarget = true;
                CardShowAim newSection = cardAim[0].AddComponent<CardShowAim>();
                newSection.type = CardShowAim.POE.Ground;
                newSection.section = Tower.floor[playerST.curFloor - 1].sections[playerST.curSection - 1];
                break;
            case Card.CardTarget.Tower:
                for (int i = 0; i < Tower.floor[playerST.curFloor - 1].sections.Length; i++)
                {
                    cardAim.Add(Instantiate(aimPrefab, Tower.floor[playerST.curFloor - 1].sections[i].transform));
                    // SetParent keeps world position by default, so the aim stays over its section
                    // while it lives under Tower.aimParent.
                    cardAim[i].transform.SetParent(Tower.aimParent);
                    cardAim[i].GetComponent<Image>().raycastTarget = true;
                    CardShowAim newComp = cardAim[i].AddComponent<CardShowAim>();
                    newComp.type = CardShowAim.POE.Section;
                    newComp.section = Tower.floor[playerST.curFloor - 1].sections[i];
                }
                break;
            case Card.CardTarget.TowerTarget:
                // The dictionary has no numeric index, so idx counts entries to address the aims
                // just added; each aim targets the player of that section's info entry.
                int idx = 0;
                foreach (KeyValuePair<string, SectionInfo> sec in GameManager.instance.sectionInfoPanel.GetComponent<SectionInfoPanel>().infoDictionary)
                {
                    cardAim.Add(Instantiate(aimPrefab, sec.Value.transform));
                    cardAim[idx].GetComponent<Image>().raycastTarget = true;
                    CardShowAim newComp = cardAim[idx].AddComponent<CardShowAim>();
                    newComp.type = CardShowAim.POE.AllCharacter;
                    newComp.character = sec.Value.player;
                    idx++;
                }
                break;
        }
    }

    /// <summary>
    /// Resizes through offsets: width grows around the pivot and height only at the top. With pivot
    /// x 0.5 and a width increase of 20, the left and right edges each move out 10; a height
    /// increase of 50 moves only the top edge up by 50.
    /// </summary>
    public void SetSize(RectTransform trans, Vector2 newSize)
    {
        Vector2 oldSize = trans.rect.size;
        Vector2 deltaSize = newSize - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, 0);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * 1f);
    }

    public void CloseCardAim()//카드 사용후 UI 사라지게
    {
        // Destroy takes effect at the end of the frame, but the list is cleared at once so the
        // next CardAim indexes from zero again.
        for (int i = 0; i < cardAim.Count; i++)
        {
            Destroy(cardAim[i]);
        }
        cardAim.Clear();
    }

    /// <summary>
    /// Copies floor and section from GameManager's player stats into the battle hero; the Ground
    /// and Tower cases of CardAim index Tower.floor with these values.
    /// </summary>
    public void SetPlayerLocation()
    {
        playerST.curFloor = GameManager.instance.playerStats.curFloor;
        playerST.curSection = GameManager.instance.playerStats.curSection;
    }

    /// <summary>
    /// Left-side counterpart of MakeMonsterAlly. Summons are AI-driven, bound to the player panel,
    /// left unmirrored and laid out with the parities swapped; PlayerBattleStart then launches
    /// those not yet running.
    /// </summary>
    public void MakePlayerAlly(StatData.Character ID, int level, int count, Stats summoner)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject newObj = Instantiate(MonsterManager.monsterList[ID], players);
            GameObject effect = Instantiate(SummonEffect, newObj.transform);
            effect.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            Stats newStats = newObj.GetComponentInChildren<Stats>();
            playerObjects.Add(newStats);

            newStats.data.level = level;
            newStats.StartUnit();
            newStats.location = Stats.Location.Left;
            newStats.hpImage = hpImage;
            newStats.hpImageG = hpImageG;
            newStats.hpImageY = hpImageY;
            newStats.nameText = nameText;
            newStats.hpText = hpText;
            newStats.coinImage = PlayerCoinImage;
            newStats.coinText = PlayerCoinText;
            // AI makes PlayerBattleStart give this summon BattleActionStart instead of the hero's
            // PlayerBattleActionStart.
            newStats.AI = true;
            newStats.summoner = summoner;
            newStats.destroyImmediately = true;
            newStats.UpdateHPBarUI();
        }

        for (int i = 0; i < playerObjects.Count; i++)
        {
            if (playerObjects[i].parent == null)
            {
                if (i - 1 >= 0)
                {
                    playerObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    for (int j = 0; j < i; j++)
                    {
                        if (playerObjects[i].parent == null && playerObjects[j].parent == null)
                        {
                            // Mirror of the monster layout: odd indices shift right and even ones
                            // left, so with width w index 1 lands at +w, 2 at -w and 3 at +2w.
                            if (i % 2 == 1)
                            {
                                if (j == 0)
                                {
                                    playerObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(playerObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                                else if (j % 2 == 1)
                                {
                                    playerObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(playerObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                            }
                            else if (i % 2 == 0)
                            {
                                if (j == 0)
                                {
                                    playerObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition -= new Vector2(playerObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                                else if (j % 2 == 0)
                                {
                                    playerObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition -= new Vector2(playerObjects[j].GetComponent<RectTransform>().rect.width, 0);
                                }
                            }
                        }
                    }
                }
                if (playerObjects[i].unitSet.Length > 0 && playerObjects[i].isFirstMake)
                {
                    for (int j = 0; j < playerObjects[i].unitSet.Length; j++)
                    {
                        // Player-side units are not mirrored, unlike units on the monster side.
                        GameObject newUnitObj = Instantiate(playerObjects[i].unitSet[j], players);
                        newUnitObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                        playerObjects[i].units.Add(newUnitObj.GetComponentInChildren<Stats>());
                        playerObjects.Add(playerObjects[i].units[j]);
                        playerObjects[i].units[j].parent = playerObjects[i];
                        if (playerObjects[i].unitSet.Length % 2 == 0)
                        {
                            newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(playerObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition.x + newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 6 - newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (playerObjects[i].unitSet.Length / 2 - j), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                        }
                        else
                        {
                            newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(playerObjects[i].transform.parent.GetComponent<RectTransform>().anchoredPosition.x - newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (playerObjects[i].unitSet.Length / 2 - j), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                        }
                        playerObjects[i].units[j].StartUnit();
                        playerObjects[i].units[j].location = Stats.Location.Left;
                    }
                }
            }
        }

        PlayerBattleStart();
    }

    /// <summary>
    /// Builds the hero only once; while player is set, later calls just refresh floor and section.
    /// data goes to ShareMapCharacterStats and defaults to null.
    /// </summary>
    public void MakePlayer(StatData data = null)
    {
        if (player == null)
        {
            player = Instantiate(SelectCharacterGotcha.characterPrefab, players);
            playerST = player.GetComponentInChildren<Stats>();
            playerST.location = Stats.Location.Left;
            PlayerCoinText.text = "x " + playerST.coin;
            if (playerST.unitSet.Length > 0)
            {
                for (int i = 0; i < playerST.unitSet.Length; i++)
                {
                    GameObject newUnitObj = Instantiate(playerST.unitSet[i], players);
                    newUnitObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    playerST.units.Add(newUnitObj.GetComponentInChildren<Stats>());
                    playerObjects.Add(playerST.units[i]);
                    playerST.units[i].parent = playerST;
                    if (playerST.unitSet.Length % 2 == 0)
                    {
                        // The hero's units use the same spread as monster units, but around x 0
                        // rather than the owner's container position: two units of width 90 land
                        // at -15 and +15.
                        newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 6 - newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (playerST.unitSet.Length / 2 - i), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                    }
                    else
                    {
                        newUnitObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-newUnitObj.GetComponent<RectTransform>().sizeDelta.x / 3 * (playerST.unitSet.Length / 2 - i), newUnitObj.GetComponent<RectTransform>().anchoredPosition.y);
                    }
                    playerST.units[i].StartUnit();
                    playerST.units[i].location = Stats.Location.Left;
                }
            }
            SetPlayerLocation();

            playerST.ShareMapCharacterStats(data);
            playerST.StartPlayer();
            playerST.hpImage = hpImage;
            playerST.hpImageG = hpImageG;
            playerST.hpImageY = hpImageY;
            playerST.nameText = nameText;
            playerST.hpText = hpText;
            playerST.coinImage = PlayerCoinImage;
            playerST.coinText = PlayerCoinText;
            playerST.UpdateHPBarUI();
            // The hero is appended after its units and after its stats and UI are bound.
            playerObjects.Add(playerST);
        }
        else
        {
            SetPlayerLocation();
        }
    }

    /// <summary>
    /// In the tutorial this only advances the tutorial and starts no fighting. Otherwise
    /// isBattleEnd is cleared before DetectEvent starts, because that coroutine's loop exits at
    /// once while the flag is true.
    /// </summary>
    public void StartBattle()
    {
        if (GameManager.tutorial)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Battle_Information);
        }
        else
        {
            // Gotcha auto mode and the balls are reset before any fighter coroutine can roll.
            Gotcha.instance.AutoAnimation(Gotcha.instance.auto);
            Gotcha.instance.BallInit();
            isBattleEnd = false;
            exp = 0;
            gold = 0;
            PlayerBattleStart();
            MonsterBattleStart();
            StartCoroutine(DetectEvent());
        }
    }

    #region Room Particle

    /// <summary>
    /// Turns on the particle of each event type in the list and turns off all the others, calling
    /// SetActive only when the state changes. An empty list hides every room particle.
    /// </summary>
    public void RoomParticle(List<GameManager.eventType> type)
    {
        foreach (KeyValuePair<GameManager.eventType, GameObject> dic in roomParticle)
        {
            if (type.Contains(dic.Key))
            {
                if (!dic.Value.activeSelf)
                {
                    dic.Value.SetActive(true);
                }
            }
            else
            {
                if (dic.Value.activeSelf)
                {
                    dic.Value.SetActive(false);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// On every pass it re-reads the current section's comma-separated state and gives each
    /// matching room buff to fighters that lack it. It then syncs the room particles to the events
    /// found.
    /// </summary>
    private IEnumerator DetectEvent()
    {
        // all is taken once, so FROZEN and FIRE reach only fighters present at the start, while
        // DARKNESS walks the live playerObjects list and also reaches later player-side summons.
        List<Stats> all = FindAllCharacter();
        while (!isBattleEnd)
        {
            string[] stateArr = Tower.floor[GameManager.instance.playerStats.curFloor - 1].sections[GameManager.instance.playerStats.curSection - 1].data.state.Split(',');
            List<GameManager.eventType> exist = new List<GameManager.eventType>();
            if (stateArr.Length > 0)
            {
                for (int i = 0; i < stateArr.Length; i++)
                {
                    // Empty entries are skipped, so an empty state string yields no events and
                    // RoomParticle hides every particle.
                    if (stateArr[i] == string.Empty)
                    {
                        continue;
                    }
                    // The name must be a key of eventDictionary; an unknown name makes the lookup
                    // throw, which ends this coroutine.
                    GameManager.eventType type = GameManager.instance.eventDictionary[stateArr[i]];
                    exist.Add(type);
                    if (type == GameManager.eventType.FROZEN)
                    {
                        foreach (Stats item in all)
                        {
                            // The ContainsKey check stops the buff from being applied again on
                            // each pass while the fighter still has it.
                            if (!item.myBuff.ContainsKey(Buff.BuffType.FROZEN))
                            {
                                item.GetBuff(Buff.BuffType.FROZEN, "방", 0, 0, 0);
                            }
                        }
                    }
                    if (type == GameManager.eventType.FIRE)
                    {
                        foreach (Stats item in all)
                        {
                            if (!item.myBuff.ContainsKey(Buff.BuffType.FIRE))
                            {
                                item.GetBuff(Buff.BuffType.FIRE, "방", 0, 0, 0);
                            }
                        }
                    }
                    if (type == GameManager.eventType.DARKNESS)
                    {
                        foreach (Stats item in playerObjects)
                        {
                            if (!item.myBuff.ContainsKey(Buff.BuffType.DARK))
                            {
                                item.GetBuff(Buff.BuffType.DARK, "방", 0, 0, 0);
                            }
                        }
                    }
                    // Yields after each state entry, so a state with three events takes three
                    // frames before the particles are updated.
                    yield return null;
                }
                RoomParticle(exist);
            }
            yield return null;

        }
    }

    /// <summary>
    /// Drives one unit until its owner dies. It stops early on an empty target list or when every
    /// target is dead with its death animation done. While alive it acts from its skill queue;
    /// while dead it counts toward respawn. Only the owner's death also kills the unit.
    /// </summary>
    public IEnumerator UnitsBattleStart(Stats from, List<Stats> target)
    {
        while (from.parent.condition != Stats.Condition.Die)
        {
            if (target.Count == 0)//타겟이 없을 때
            {
                yield break;
            }
            else if (target.Count > 0)
            {
                int targetCheckFN = 0;

                foreach (var item in target)
                {
                    if (item.condition == Stats.Condition.Die && item.isDieAnimationEnd)
                    {
                        targetCheckFN += 1;
                    }
                    // The count can reach target.Count only on the last item, and only when every
                    // target qualified.
                    if (targetCheckFN == target.Count)//타겟이 다 죽었을 때
                    {
                        yield break;
                    }
                }
            }

            if (from.condition != Stats.Condition.Die)
            {
                if (target.Count > 0)
                {
                    from.isAttackEnd = false;

                    if (from.parent.data.attSpeed == 0)
                    {
                        from.parent.data.attSpeed = 0.1f;
                    }

                    if (from.skillQue.Count > 0)
                    {
                        from.SkiilAnimation(from.skillQue.Dequeue(), null);
                    }
                    else //큐가 비어있을 때
                    {
                        from.isAttackEnd = true;
                    }

                    // An empty queue sets isAttackEnd at once, so this wait passes as soon as
                    // charge is null and the unit is still, and the loop polls again next frame.
                    yield return new WaitUntil(() => (from.isAttackEnd && from.charge == null) && !from.isMove);
                }
                yield return null;
            }
            else
            {
                // The timer adds scaled frame time, so with unitRespawnTime 3 the unit respawns
                // after just over three seconds dead, and the timer starts again from zero.
                from.unitElsTime += Time.deltaTime;
                if (from.unitElsTime > from.unitRespawnTime)
                {
                    from.unitElsTime = 0;
                    from.Respawn();
                    yield return new WaitUntil(() => from.isRespawnEnd);
                    // Reset so the next death waits for a fresh respawn rather than passing on the
                    // old flag.
                    from.isRespawnEnd = false;
                }
                yield return null;
            }
        }
        // Reached only after the owner has died; the unit dies with "self" as the cause.
        from.Die(null, "self");
        yield break;
    }

    /// <summary>
    /// Hero loop. Each pass rescans the Stats under the monsters container. Once all are dead with
    /// their death animations over, it waits for every hero unit and the orb to finish attacking,
    /// then closes the battle as a win; until then it acts once per pass from the skill queue.
    /// </summary>
    public IEnumerator PlayerBattleActionStart()
    {
        // Both flags stay true once set, so the units and the orb need to finish only once across
        // passes.
        bool unitsDone = false;
        bool orbDone = false;

        while (playerST.condition != Stats.Condition.Die)
        {
            int monsterCount = 0;
            // Scanning the container rather than monsterObjects includes every Stats object under
            // it, units included.
            Stats[] _MonsterST = monsters.GetComponentsInChildren<Stats>();

            foreach (Stats mon in _MonsterST)
            {
                if (mon.condition == Stats.Condition.Die && mon.isDieAnimationEnd)
                {
                    monsterCount += 1;
                }

                if (monsterCount == _MonsterST.Length)
                {
                    if (playerST.units.Count > 0 && !unitsDone)
                    {
                        int count = 0;
                        for (int i = 0; i < playerST.units.Count; i++)
                        {
                            if (playerST.units[i].isAttackEnd)
                            {
                                count += 1;
                                if (count == playerST.units.Count)
                                {
                                    unitsDone = true;
                                }
                            }
                        }
                        // This yield pauses the scan for a frame each time the branch runs, and
                        // the scan then resumes over the same array.
                        yield return null;
                    }
                    else
                    {
                        unitsDone = true;
                    }
                    if (playerST.playerOrb != null && !orbDone)
                    {
                        if (playerST.playerOrb.GetComponentInChildren<Orb>().isAttackEnd)//둘다 어택 끝나면 클로저 호출
                        {
                            orbDone = true;
                        }
                    }
                    else if (playerST.playerOrb == null)
                    {
                        orbDone = true;
                    }

                    if (orbDone && unitsDone)
                    {
                        BattleClose(BattleEndType.MONSTERDIE);
                        yield break;
                    }
                    // Setting battleEnd turns off the attack branch below, so the hero stops
                    // acting while its units and orb finish.
                    playerST.battleEnd = true;
                }
            }

            if (monsterObjects.Count > 0 && !playerST.battleEnd)//몬스터가 있을 때
            {
                playerST.isAttackEnd = false;

                if (playerST.data.attSpeed == 0)
                {
                    playerST.data.attSpeed = 0.1f;
                }

                // In auto mode a roll with Gotcha.currentCoin is started before the queued skill
                // is taken.
                if (Gotcha.instance.auto)
                {
                    Gotcha.instance.StartGotcha(playerST, Gotcha.currentCoin);
                }

                if (playerST.skillQue.Count > 0)
                {
                    playerST.SkiilAnimation(playerST.skillQue.Dequeue(), null);
                }
                else
                {
                    playerST.isAttackEnd = true;
                }

                yield return new WaitUntil(() => (playerST.isAttackEnd && playerST.charge == null) && !playerST.isMove);
            }
            yield return null;
        }

        if (playerST.condition == Stats.Condition.Die) //다이어니메이션 끝날 때 까지 기다림
        {
            // The defeat is reported only after the hero's death animation ends.
            yield return new WaitUntil(() => (playerST.isDieAnimationEnd));
            BattleClose(BattleEndType.PLAYERDIE);
        }
        yield return null;
    }



    /// <summary>
    /// Loop for monsters and AI summons. It ends quietly once every target is dead, without waiting
    /// for death animations. When the fighter itself dies, it is also removed and destroyed if
    /// destroyImmediately is set.
    /// </summary>
    private IEnumerator BattleActionStart(Stats from, List<Stats> target)
    {
        // Coin count for the next low-health roll; starts at 1 and is drawn again after each roll.
        int selectIndex = 1;
        while (from.condition != Stats.Condition.Die)
        {

            int targetCheckFN = 0;

            foreach (var item in target)
            {
                if (item.condition == Stats.Condition.Die)
                {
                    targetCheckFN += 1;
                }

                if (targetCheckFN == target.Count)
                {
                    yield break;
                }
            }
            // With an empty target list the check above never exits, so the loop only yields a
            // frame at a time until the fighter dies.
            if (target.Count > 0)
            {
                from.isAttackEnd = false;

                if (from.skillQue.Count > 0)
                {
                    from.SkiilAnimation(from.skillQue.Dequeue(), null);
                }
                else //큐가 비어있을 때
                {
                    // When currentHP / maxHP exceeds 0.7, the fighter spends 3 coins if it holds
                    // more than 2, otherwise 1.
                    if (from.data.currentHP / from.data.maxHP > 0.7f)
                    {
                        if (from.coin > 2)
                        {
                            Gotcha.instance.StartGotcha(from, 3);
                        }
                        else
                        {
                            Gotcha.instance.StartGotcha(from, 1);
                        }
                    }
                    else
                    {
                        // At lower health it rolls selectIndex coins only if it holds that many.
                        // The next amount is drawn from 1 to the number of BallColor values but
                        // forced to 4 when coin exceeds 3 and to 3 when it exceeds 2, so with 5
                        // coins the next roll uses 4. If selectIndex is above the coin count,
                        // nothing is rolled and the value is kept.
                        if (selectIndex <= from.coin)
                        {
                            Gotcha.instance.StartGotcha(from, selectIndex);
                            System.Array colorCount = System.Enum.GetValues(typeof(GotchaBall.BallColor));
                            selectIndex = UnityEngine.Random.Range(1, colorCount.Length + 1);
                            if (from.coin > 3)
                            {
                                selectIndex = 4;
                            }
                            else if (from.coin > 2)
                            {
                                selectIndex = 3;
                            }
                        }
                    }
                    // The turn counts as finished as soon as the roll is started.
                    from.isAttackEnd = true;
                }

                yield return new WaitUntil(() => (from.isAttackEnd && from.charge == null) && !from.isMove);
            }
            yield return null;
        }
        // MakeMonsterAlly and MakePlayerAlly set destroyImmediately. The effect spawns at the
        // fighter's container position, and FindAlly returns the live side list, so Remove takes
        // the fighter out of the battle.
        if (from.destroyImmediately)
        {
            GameObject newObj = Instantiate(SummonEffect, from.transform.parent.parent);
            newObj.GetComponent<RectTransform>().anchoredPosition3D = from.transform.parent.GetComponent<RectTransform>().anchoredPosition3D;
            FindAlly(from).Remove(from);
            from.DestroyCharacter();
        }
        yield break;
    }

    /// <summary>
    /// Launches coroutines for top-level left-side fighters whose battleEnd is true and clears that
    /// flag, so running fighters are skipped. ToArray iterates a snapshot because a coroutine
    /// started here runs to its first yield at once and may change playerObjects. The non-AI entry
    /// runs PlayerBattleActionStart, which drives playerST.
    /// </summary>
    public void PlayerBattleStart()
    {
        foreach (Stats stats in playerObjects.ToArray())
        {
            if (stats.parent == null && stats.battleEnd == true)
            {
                //초기화
                stats.BuffInit();
                stats.InitEquipment();
                stats.InitOrb();

                //코루틴 시작
                stats.isFirstMake = false;
                stats.battleEnd = false;
                if (!stats.AI)
                {

                    StartCoroutine(PlayerBattleActionStart());
                }
                else
                {

                    StartCoroutine(BattleActionStart(stats, monsterObjects));
                }
                // Owner and units all get StartReactBuff with the monster list, and each unit runs
                // UnitsBattleStart against it.
                stats.StartReactBuff(monsterObjects);

                foreach (Stats unit in stats.units)
                {
                    unit.isFirstMake = false;
                    unit.battleEnd = false;
                    StartCoroutine(UnitsBattleStart(unit, monsterObjects));
                    unit.StartReactBuff(monsterObjects);
                }
            }
        }
    }

    /// <summary>
    /// Right-side counterpart: it does no buff, equipment or orb reset, and every top-level monster
    /// runs BattleActionStart against the live playerObjects list.
    /// </summary>
    public void MonsterBattleStart()
    {
        foreach (Stats stats in monsterObjects.ToArray())
        {
            if (stats.parent == null && stats.battleEnd == true)
            {

                stats.isFirstMake = false;
                stats.battleEnd = false;

                StartCoroutine(BattleActionStart(stats, playerObjects));
                stats.StartReactBuff(playerObjects);

                foreach (Stats unit in stats.units)
                {
                    unit.isFirstMake = false;
                    unit.battleEnd = false;
                    StartCoroutine(UnitsBattleStart(unit, playerObjects));
                    unit.StartReactBuff(playerObjects);
                }
            }

        }
    }

    /// <summary>
    /// Flags every fighter with battleEnd, which lets the start methods launch them again next
    /// fight. It then resets the Gotcha balls, runs the branch for the end type and finally zeroes
    /// exp and gold.
    /// </summary>
    public void BattleClose(BattleEndType x)
    {
        //배틀 끝났을 때 다시 애니메이션이 돌아가지 않도록
        List<Stats> all = FindAllCharacter();
        foreach (Stats item in all)
        {
            item.battleEnd = true;
        }
        Gotcha.instance.BallInit();

        switch (x)
        {
            case BattleEndType.PLAYERDIE:
                // Setting isBattleEnd also ends DetectEvent's loop and locks the suicide panel.
                isBattleEnd = true;
                MonstersDestroy();
                PlayerDestroy();
                CloseSuicide();
                cardDeck.DeleteAll();
                //플레이어 사망
                GameManager.instance.BattleEnd(BattleEndType.PLAYERDIE);
                break;

            // On victory the hero keeps living. Rewards are applied before the monsters are
            // destroyed.
            case BattleEndType.MONSTERDIE:
                isBattleEnd = true;
                CloseSuicide();
                playerST.BattleEndReactBuff();
                Debug.Log("Monster All Die");
                //몬스터 올 다이
                UIControl.Instance.battleEnd = true;
                playerST.CardEndType();
                // Gold and exp are granted here, before the reset after the switch wipes them.
                playerST.GetGold(gold);
                playerST.GetExp(exp);
                MonstersDestroy();

                // The reward flag depends only on whether any item was collected.
                if (items.Count > 0)
                {
                    GameManager.instance.BattleCloseReward(true);
                }
                else
                {
                    GameManager.instance.BattleCloseReward(false);
                }
                break;

            case BattleEndType.GOHOME:
                // GOHOME and CLEAR record a reason in GameManager.deadReason, destroy both sides
                // and close the reward panel before reporting to GameManager.
                GameManager.instance.deadReason = "집으로 돌아감";
                isBattleEnd = true;
                PlayerDestroy();
                MonstersDestroy();
                CloseSuicide();
                rewardPanel.CloseAnimation();
                GameManager.instance.BattleEnd(BattleEndType.GOHOME);
                cardDeck.DeleteAll();
                break;

            case BattleEndType.CLEAR:
                GameManager.instance.deadReason = "탑 클리어";
                isBattleEnd = true;
                PlayerDestroy();
                MonstersDestroy();
                CloseSuicide();
                rewardPanel.CloseAnimation();
                GameManager.instance.BattleEnd(BattleEndType.CLEAR);
                cardDeck.DeleteAll();
                break;
        }
        // Runs for every end type, so winnings never carry into the next fight.
        exp = 0;
        gold = 0;
    }

    /// <summary>
    /// Returns the battle's own list for the fighter's side, not a copy, so changing the result
    /// changes the battle. A fighter on neither side gets a new empty list unrelated to the battle.
    /// </summary>
    public List<Stats> FindAlly(Stats who)
    {
        List<Stats> ally = new List<Stats>();
        if (who.location == Stats.Location.Left)
        {
            ally = playerObjects;
        }
        else if (who.location == Stats.Location.Right)
        {
            ally = monsterObjects;
        }

        return ally;
    }

    /// <summary>
    /// Same as FindAlly with the sides swapped; the result is also a live battle list.
    /// </summary>
    public List<Stats> FindEnemy(Stats who)
    {
        List<Stats> enemy = new List<Stats>();
        if (who.location == Stats.Location.Left)
        {
            enemy = monsterObjects;
        }
        else if (who.location == Stats.Location.Right)
        {
            enemy = playerObjects;
        }


        return enemy;
    }

    public void FindMonsters()
    {
    }

    public void FindPlayers()
    {
    }

    /// <summary>
    /// Builds a new list with players first, then monsters; adding to it or removing from it leaves
    /// the battle lists unchanged, though the Stats objects are shared.
    /// </summary>
    public List<Stats> FindAllCharacter()//몬스터와 플레이어를 합침
    {
        List<Stats> allCharacter = new List<Stats>();

        if (playerObjects.Count > 0)
        {
            allCharacter.AddRange(playerObjects);
        }
        if (monsterObjects.Count > 0)
        {
            allCharacter.AddRange(monsterObjects);
        }

        return allCharacter;
    }

    /// <summary>
    /// Destroys the front monster and then drops it from the list until the list is empty; units in
    /// the list go the same way.
    /// </summary>
    public void MonstersDestroy()
    {
        FindMonsters();
        while (monsterObjects.Count > 0)
        {
            monsterObjects[0].DestroyCharacter();
            monsterObjects.RemoveAt(0);
        }
    }

    /// <summary>
    /// Same front-first teardown for the left side, the hero included.
    /// </summary>
    public void PlayerDestroy()
    {
        while (playerObjects.Count > 0)
        {
            playerObjects[0].DestroyCharacter();
            playerObjects.RemoveAt(0);
        }
    }

    public void OpenSuicide()
    {
        if (!isBattleEnd)
        {
            suicidePanel.SetActive(true);
        }
    }

    public void CloseSuicide()
    {
        suicidePanel.SetActive(false);
    }

    /// <summary>
    /// Kills the hero directly; PlayerBattleActionStart then sees the death and closes the battle
    /// as PLAYERDIE after the death animation.
    /// </summary>
    public void Suicide()
    {
        if (!isBattleEnd)
        {
            playerST.Die(null, "자살");
            CloseSuicide();
        }
    }

    /// <summary>
    /// Keeps a single arrow: any previous one is destroyed, and the new one is placed on the
    /// target, raised by the target's rect height above its origin.
    /// </summary>
    public void ShowAimMonster(Stats target)
    {
        if (arrow == null)
        {
            arrow = Instantiate(arrowPrerfab, target.transform);
        }
        else
        {
            Destroy(arrow);
            arrow = Instantiate(arrowPrerfab, target.transform);
        }
        arrow.transform.SetParent(target.transform);
        RectTransform arrowRect = arrow.GetComponent<RectTransform>();
        arrowRect.anchoredPosition3D = Vector3.zero + new Vector3(0, target.transform.GetComponent<RectTransform>().rect.height, 0);
    }

    /// <summary>
    /// After the info is written, SizeFilter runs half a second later through Wait.
    /// </summary>
    public void ShowCharacterInformationPlayer()
    {
        if (currentAnimationPlayerObject != null)
        {
            characterInfo.gameObject.SetActive(true);
            characterInfo.WritePaper(currentAnimationPlayerObject);
            UnityAction action = () =>
            {
                characterInfo.characterDesc.SizeFilter();
            };
            StartCoroutine(Wait(0.5f, action));
        }
    }

    public void ShowCharacterInformationMonster()
    {
        if (currentAnimationMonsterObject != null)
        {
            characterInfo.gameObject.SetActive(true);
            characterInfo.WritePaper(currentAnimationMonsterObject);
            UnityAction action = () =>
            {
                characterInfo.characterDesc.SizeFilter();
            };
            StartCoroutine(Wait(0.5f, action));
        }
    }

    /// <summary>
    /// Routes by location. The matching dead overlay mirrors the target's condition and that side's
    /// BuffUI shows its buffs; only right-side targets also get the aim arrow.
    /// </summary>
    public void ShowBuff(Stats target)
    {
        if (target.location == Stats.Location.Right)
        {
            if (target.condition == Stats.Condition.Die)
            {
                monsterDead.SetActive(true);
            }
            else
            {
                monsterDead.SetActive(false);
            }
            ShowAimMonster(target);
            monsterBuff.InitBuff(target, target.myBuff);
        }
        else if (target.location == Stats.Location.Left)
        {
            if (target.condition == Stats.Condition.Die)
            {
                playerDead.SetActive(true);
            }
            else
            {
                playerDead.SetActive(false);
            }
            playerBuff.InitBuff(target, target.myBuff);
        }
    }

    /// <summary>
    /// A hidden panel is cleared before it is shown; an open panel is not, so its entries stay and
    /// new ones are appended. Each child of the BuffUI must carry a Buff component.
    /// </summary>
    public void ShowBuffInfo(BuffUI ui, BuffInfoPanel panel)
    {
        if (!panel.gameObject.activeSelf)
        {
            panel.DestroyAllElements();
            panel.gameObject.SetActive(true);
        }
        for (int i = 0; i < ui.transform.childCount; i++)
        {
            Buff buff = ui.transform.GetChild(i).gameObject.GetComponent<Buff>();
            panel.CreateElements(buff.type, buff);
        }
        if (GameManager.tutorial)
        {
            Tutorial.instance.TutorialOper(Tutorial.TutorialOrder.Battle_UIClose);
        }
    }

    public void CloseBuffInfo(BuffInfoPanel panel)
    {
        panel.DestroyAllElements();
        panel.gameObject.SetActive(false);
    }

    #region TextEffect

    /// <summary>
    /// Builds a label at runtime under loc's parent, at that parent's scale, with a BuffName
    /// component and a non-clickable white Text.
    /// </summary>
    public void BuffTextEffect(string text, Transform loc)
    {
        GameObject TextEffect = new GameObject();
        TextEffect.transform.SetParent(loc.parent);
        TextEffect.transform.localScale = loc.parent.localScale;
        RectTransform TextEffectRT = TextEffect.AddComponent<RectTransform>();
        TextEffectRT.anchoredPosition3D = Vector3.zero;
        TextEffect.AddComponent<CanvasRenderer>();
        BuffName newBuffName = TextEffect.AddComponent<BuffName>();
        Text newText = TextEffect.AddComponent<Text>();
        newText.text = text;
        newText.alignment = TextAnchor.MiddleCenter;
        newText.color = new Color(1, 1, 1);
        newText.raycastTarget = false;
        newText.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        newText.fontSize = 14;
    }

    public enum TextEffect
    {
        Damage,
        Guard,
        Recovery
    }

    /// <summary>
    /// When loc's parent is mirrored, the label's x scale is loc's negated so it reads normally:
    /// parent -1, loc 1 and label -1 multiply to 1. Colour follows eff.
    /// </summary>
    public void BattleTextEffect(string text, Transform loc, TextEffect eff)
    {
        GameObject newTextEffect = new GameObject();
        newTextEffect.transform.SetParent(loc);
        if (loc.parent.localScale.x < 0)
        {
            newTextEffect.transform.localScale = new Vector3(loc.localScale.x * -1, loc.localScale.y, loc.localScale.z);
        }
        else
        {
            newTextEffect.transform.localScale = loc.localScale;
        }
        RectTransform newTextEffectRT = newTextEffect.AddComponent<RectTransform>();
        newTextEffectRT.anchoredPosition3D = new Vector3(0, 0, -10);
        newTextEffect.AddComponent<CanvasRenderer>();
        // A default Rigidbody2D is a dynamic body with gravity scale 1.
        newTextEffect.AddComponent<Rigidbody2D>();
        Canvas newCanvas =newTextEffect.AddComponent<Canvas>();
        // overrideSorting lets this nested canvas draw with its own sortingOrder of 3 rather than
        // with its parent canvas order.
        newCanvas.overrideSorting = true;
        newCanvas.sortingOrder = 3;
        BattleText newText = newTextEffect.AddComponent<BattleText>();//텍스트 이펙트 여기서 달아줌.
        Text newTextUI = newTextEffect.AddComponent<Text>();
        newTextUI.text = text;
        newTextUI.alignment = TextAnchor.MiddleCenter;
        switch (eff)
        {
            case TextEffect.Damage:
                {
                    newTextUI.color = new Color(1, 0, 0);
                }
                break;
            case TextEffect.Guard:
                {
                    newTextUI.color = new Color(0.4f, 0.4f, 1);
                }
                break;
            case TextEffect.Recovery:
                {
                    newTextUI.color = new Color(0.4f, 1, 0.4f);
                }
                break;
        }
        newTextUI.raycastTarget = false;
        newTextUI.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        newTextUI.fontSize = 50;
        // Best fit lets the text shrink below size 50 to fit its rect.
        newTextUI.resizeTextForBestFit = true;
    }
    #endregion

    /// <summary>
    /// WaitForSeconds uses scaled time, so a zero timeScale holds the action back.
    /// </summary>
    private IEnumerator Wait(float time, UnityAction action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    public void Test()
    {
        GameManager.instance.BattleClear();
    }

    public void Test2()
    {

    }
    #endregion
}
