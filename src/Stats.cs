/*
 * Holds one fighter's battle state and drives its combat: stats, buffs, equipment, skills, coins
 * and the HP bar. A Start method (StartPlayer, StartUnit or StartOrb) replays level-ups and fills
 * HP. A skill goes through SkiilAnimation, which resolves targets and either starts the Charge
 * coroutine or attaches animation events; those events call SkillCast and EndSpeed, and SkillCast
 * narrows the targets by Agro before AttackFromBulletLoc spawns RangeAttack bullets. Deal and
 * Damaged apply hits, guard and death. Static slots on BattleManager let one fighter per side run
 * the HP-bar coroutines at a time, so HPAnimationEnd must release them before another fighter's
 * UpdateHPBarUI can claim them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;
using UnityEngine.Rendering;

/// <summary>
/// 캐릭터 스탯 클래스 입니다.
/// </summary>
public class Stats : MonoBehaviour, IPointerClickHandler {

    /// <summary>
    /// Chooses which clip array SoundPlay draws from; ETC uses the clips the caller passes in.
    /// </summary>
    public enum State {
        CRITICAL, ATTACK, DAMAGE, DEAD, ETC
    }

    /// <summary>
    /// Die ends the CoinCreate and Charge loops, makes Die and GetBuff do nothing, and is cleared
    /// only by RespawnComplete.
    /// </summary>
    public enum Condition {
        Nomal, Die
    }

    /// <summary>
    /// Left is the side that draws cards, equips from the local bag and may favour the displayed
    /// monster when aiming; only Right grants exp and gold and rolls drops on death.
    /// </summary>
    public enum Location {
        Left, Right
    }

    [Header("PlayerInit")]
    public bool isFirstMake = true;
    public Condition condition;
    public Location location;
    /// <summary>
    /// Base and current values for this fighter. ShareMapCharacterStats can replace it and hands
    /// the same object to GameManager's player stats, so changes made through either one show in
    /// both.
    /// </summary>
    public StatData data;
    public Sprite img;

    [Header("Player State")]
    public int towerId;
    public int curFloor;
    public int curSection;
    public string userId;
    /// <summary>
    /// Buff types that currently hold the animator at speed 0. Speed is restored only once the list
    /// is empty, so several stopping buffs can overlap.
    /// </summary>
    private List<Buff.BuffType> stopList = new List<Buff.BuffType>();


    [Header("Action")]
    public bool battleEnd = true;


    [Header("Animator")]
    public Animator animator;

    [Header("HP Bar")]
    public GameObject hpBar;
    /// <summary>
    /// Handle of this fighter's CoinCreate coroutine; UpdateHPBarUI starts it only while it is
    /// null.
    /// </summary>
    public IEnumerator coinA;
    /// <summary>
    /// The red fill shows HP. The yellow fill (hpImageY) trails it after damage, and the green fill
    /// (hpImageG) leads it after a heal; see the two bar coroutines.
    /// </summary>
    public Image hpImage;
    public Image hpImageY;
    public Image hpImageG;
    public Image mtImage;
    public Text hpText;
    public Text nameText;

    [Header("burf, deburf")]
    public Dictionary<Buff.BuffType, Buff> myBuff = new Dictionary<Buff.BuffType, Buff>();

    [Header("Status UI")]
    public BuffUI buffUI;

    [Header("Sound")]
    public AudioClip[] attackSound;
    public AudioClip[] criticalSound;
    public AudioClip[] damageSound;
    public AudioClip[] dieSound;
    public bool isAttackEnd;
    public bool isDieAnimationEnd;



    [Header("Prefab")]
    public GameObject damageParticle;
    public GameObject dieParticle;
    public GameObject playerOrb;

    [Header("Item")]
    public Dictionary<Item.ItemType, Item> equipedItem = new Dictionary<Item.ItemType, Item>();


    [Header("Card")]
    public Dictionary<Card.CardType, float> cardPercentage = new Dictionary<Card.CardType, float>();


    /// <summary>
    /// One entry in the special drop table. chance is a relative weight, so the weights need not
    /// sum to 1 or 100.
    /// </summary>
    [System.Serializable]
    public struct ItemPercentage {
        public Item.ItemType item;
        public float chance;
    }
    public ItemPercentage[] dropItem;
    /// <summary>
    /// Share of the fixed 0.8 drop chance that goes to the dropItem table instead of the grade
    /// table; see DropItem.
    /// </summary>
    public float specialItemChance;

    [Header("Skill")]
    public Skill[] mySkill;
    /// <summary>
    /// Filled in Start and keyed by Skill.animationName, which is the string the animation events
    /// pass to SkillCast.
    /// </summary>
    public Dictionary<string, Skill> mySkillDictionary = new Dictionary<string, Skill>();
    public Queue<Skill> skillQue = new Queue<Skill>();
    /// <summary>
    /// Set by SkiilAnimation, narrowed to the top Agro group by SkillCast, and cleared by EndSpeed.
    /// </summary>
    public List<Stats> currentSkillTarget;
    /// <summary>
    /// World position of the parent object taken in Start. Charge lunges from its x, and Move
    /// returns to it.
    /// </summary>
    public Vector3 originalPos;

    /// <summary>
    /// Charge sets isMove, keeps pursuing and attacking while isCharge is true, and Move clears
    /// both at the end of the run.
    /// </summary>
    public bool isCharge;
    public bool isMove;

    /// <summary>
    /// Handle of the running Charge coroutine; Die and Move set it back to null.
    /// </summary>
    public IEnumerator charge;

    public bool AI;
    public GameObject[] unitSet;
    [Header("Units")]
    public List<Stats> units = new List<Stats>();

    [Header("Summon")]
    public Stats summoner;
    public bool destroyImmediately;
    public float unitElsTime;
    [Header("Respawn")]
    public float unitRespawnTime = 3f;
    public bool isRespawnEnd;
    /// <summary>
    /// Non-null marks a summoned unit. Such a fighter puts its HP bar below instead of above, never
    /// runs the coin timer, ignores clicks, shows no level-up text and is skipped when the bar is
    /// handed to an ally.
    /// </summary>
    public Stats parent;

    public Image coinImage;
    public Text coinText;
    [Header("Gotcha")]
    public int coin = 3;
    public int maxCoin = 5;

    [Header("Debuff")]
    public float health = 1f;
    public float slow = 1f;
    public float def = 1f;
    public float frozen = 1f;

    //보온
    public float warm = 1f;

    //불
    public float fire = 1f;

    //불덮개
    public float fireDef = 1f;


    /// <summary>
    /// Hook that Deal calls after each landed hit; it does nothing here, and subclasses override
    /// it.
    /// </summary>
    public virtual void Debuff(Stats target, float damage) {
    }

    // Start is called before the first frame update
    public virtual void Start() {
        // Dictionary.Add throws on a repeated key, so two skills that share an animationName stop
        // Start at this point.
        foreach (Skill item in mySkill) {
            mySkillDictionary.Add(item.animationName, item);
        }
        // Needs a parent transform, because the whole fighter moves by moving its parent.
        originalPos = transform.parent.position;
    }

    /// <summary>
    /// Takes a pooled bar from BattleManager only when none is attached. It parents the bar to this
    /// fighter, lifts it by the rect height plus 2 (for example 102 for a height of 100), or lowers
    /// it by that amount for a summoned unit, and then links the bar back to this data.
    /// </summary>
    public void SetHpBar() {
        if (hpBar == null) {
            hpBar = BattleManager.instance.GetHPBar();
            hpBar.transform.SetParent(this.transform);
            hpBar.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            if (parent == null) {
                hpBar.GetComponent<RectTransform>().anchoredPosition = hpBar.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, transform.GetComponent<RectTransform>().rect.height + 2);
            }
            else {
                hpBar.GetComponent<RectTransform>().anchoredPosition = hpBar.GetComponent<RectTransform>().anchoredPosition - new Vector2(0, transform.GetComponent<RectTransform>().rect.height + 2);
            }

            // The bar's x scale is set to the sign of the parent's x times the sign of this
            // object's x, so the three scales multiply to a positive value and the bar never shows
            // mirrored, whichever way the fighter faces.
            if (transform.parent.localScale.x< 0) {
                if (transform.localScale.x < 0) {
                    hpBar.transform.localScale = new Vector3(1, 1, 1);
                }
                else {
                    hpBar.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
            else {
                if (transform.localScale.x < 0) {
                    hpBar.transform.localScale = new Vector3(-1, 1, 1);
                }
                else {
                    hpBar.transform.localScale = new Vector3(1, 1, 1);
                }
            }
           
            hpBar.GetComponent<HPBar>().statData = this.data;
            hpBar.GetComponent<HPBar>().stats = this;
            hpBar.GetComponent<HPBar>().UpdateHPBarUI();
            // Every buff method checks buffUI first, so GetBuff, DropBuff and DeActiveBuff do
            // nothing until this line has run.
            buffUI = hpBar.GetComponent<HPBar>().buffUI;
        }
    }

    /// <summary>
    /// Only the player side reads the bag. It unequips everything first, so stat changes from
    /// earlier items are undone before the bag's items are applied again. The dictionary keeps the
    /// first item of each type, but EquipCharacter runs for every occupied slot.
    /// </summary>
    public void InitEquipment() {
        if (location == Location.Left) {
            foreach(KeyValuePair<Item.ItemType,Item> item in equipedItem) {
                UnEquipCharacter(item.Value);
            }
            equipedItem.Clear();
            for (int i =0;i< EquipmentManager.Instance.localCharacterBag.Length; i++) {
                if (EquipmentManager.Instance.localCharacterBag[i].obj != null) {
                    Item item = EquipmentManager.Instance.localCharacterBag[i].obj.GetComponent<Item>();
                    if (!equipedItem.ContainsKey(item.data.item)) {
                        equipedItem.Add(item.data.item, item);
                    }
                    EquipCharacter(item);
                }
            }

        }

    }

    /// <summary>
    /// Replaces any existing orb with a fresh one built from the first orb bag slot. The orb is
    /// placed under BattleManager.players and given this fighter and its enemy list before it
    /// starts.
    /// </summary>
    public void InitOrb() {
        if(playerOrb != null) {
            Destroy(playerOrb);
        }

        if(EquipmentManager.Instance.localOrbBag[0].obj != null) {
            playerOrb = Instantiate(EquipmentManager.Instance.localOrbBag[0].obj.GetComponent<Item>().data.orbObject, BattleManager.instance.players);
            Orb orb = playerOrb.GetComponentInChildren<Orb>();
            orb.parent = this;
            orb.target = BattleManager.instance.FindEnemy(this);
            orb.type = EquipmentManager.Instance.localOrb.item;
            orb.StartOrb();
            orb.OrbOperation();
        }
    }

    /// <summary>
    /// Grants each buff whose enum name matches the name of data.character, with time and value 0,
    /// unless that buff is already active.
    /// </summary>
    public void BuffInit() {
        foreach (KeyValuePair<Buff.BuffType, GameObject> item in BuffManager.buffList) {
            if(item.Key.ToString() == data.character.ToString()) {
                if (!myBuff.ContainsKey(item.Key)) {
                    GetBuff(item.Key, data.characterName, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the key is already there, so each instance should run only one
    /// Start method, and only once.
    /// </summary>
    public void CardPercentageInit() {
        foreach (KeyValuePair<Card.CardType, GameObject> item in CardManager.cardList) {
            cardPercentage.Add(item.Key,0f);
        }
    }

    /// <summary>
    /// Levels start at 1, so a fighter at level 4 applies LevelUp three times without effects. HP
    /// is then set to the grown maximum, and start-of-fight cards are drawn.
    /// </summary>
    public void StartPlayer() {
        CardPercentageInit();
        BattleManager.instance.ShowBuff(this);
        for(int i = 1; i < data.level; i++) {
            LevelUp(false);
        }

        data.currentHP = GetHP();

        CardGameStartType();
        
    }

    public void StartUnit() {
        CardPercentageInit();
        for (int i = 1; i < data.level; i++) {
            LevelUp(false);
        }
        data.currentHP = GetHP();
        SetHpBar();
    }

    public void StartOrb() {
        CardPercentageInit();
        for (int i = 1; i < data.level; i++) {
            LevelUp(false);
        }
        data.currentHP = GetHP();
    }

    /// <summary>
    /// A null argument keeps the current data. In either case the data becomes the shared player
    /// data, and the name shown is the player's userId.
    /// </summary>
    public void ShareMapCharacterStats(StatData ud=null) {
        if(ud != null) {
            data = ud;
        }
        GameManager.instance.playerStats.data = data;
        data.characterName =  GameManager.instance.playerStats.userId;
        SetHpBar();
    }


    /// <summary>
    /// Takes over the side's HP display only when no fighter holds it. The fills snap straight to
    /// the ratio (30 of 120 HP gives 0.25), then the trailing and leading coroutines start and the
    /// fighter becomes the side's displayed one.
    /// </summary>
    public void UpdateHPBarUI() {

        if (location == Location.Left) {
            if (BattleManager.hpYPlayer == null) {
                hpImage.fillAmount = data.currentHP / GetHP();
                hpImageG.fillAmount = data.currentHP / GetHP();
                hpImageY.fillAmount = data.currentHP / GetHP();
                // Records the red fill as the baseline that HPYBarAnimation compares against to
                // spot new damage.
                BattleManager.preRPlayer = hpImage.fillAmount;

                nameText.text = data.characterName;
                // Shows the maximum first, for example "120  /  30".
                hpText.text = GetHP() + "  /  " + string.Format("{0:0.##}", data.currentHP);
                BattleManager.hpYPlayer = HPYBarAnimation();
                StartCoroutine(BattleManager.hpYPlayer);
            }

            // The green slot is claimed on its own, so it is restarted even when the yellow slot
            // was already held.
            if (BattleManager.hpGPlayer == null) {
                BattleManager.hpGPlayer = HPGBarAnimation();
                StartCoroutine(BattleManager.hpGPlayer);
            }
            // The coin coroutine belongs to this instance, not to the side, so it keeps running
            // after another fighter takes the display.
            if (coinA == null) {
                coinA = CoinCreate();
                StartCoroutine(coinA);
            }

            // Marks the fighter whose coins and buffs are shown; CoinCreate and HPAnimationEnd
            // compare against this.
            if (BattleManager.currentAnimationPlayerObject == null) {
                BattleManager.currentAnimationPlayerObject = this;
                BattleManager.instance.ShowBuff(this);
            }
        }
        else if (location == Location.Right) {

            if (BattleManager.hpYMonster == null) {
                hpImage.fillAmount = data.currentHP / GetHP();
                hpImageG.fillAmount = data.currentHP / GetHP();
                hpImageY.fillAmount = data.currentHP / GetHP();
                BattleManager.preRMonster = hpImage.fillAmount;
                nameText.text = data.characterName;
                hpText.text = GetHP() + "  /  " + string.Format("{0:0.##}", data.currentHP);
                BattleManager.hpYMonster = HPYBarAnimation();
                StartCoroutine(BattleManager.hpYMonster);
            }
            if (BattleManager.hpGMonster == null) {
                BattleManager.hpGMonster = HPGBarAnimation();
                StartCoroutine(BattleManager.hpGMonster);
            }
            if (coinA == null) {
                coinA = CoinCreate();
                StartCoroutine(coinA);
            }
            if (BattleManager.currentAnimationMonsterObject == null) {
                BattleManager.currentAnimationMonsterObject = this;
                BattleManager.instance.ShowBuff(this);
            }
        }
    }

    /// <summary>
    /// Releases the side's display slots only when both coroutines are registered. They are stopped
    /// on the holder that started them, because StopCoroutine must be called on the MonoBehaviour
    /// that ran StartCoroutine. Clearing both the slots and the holder lets the next UpdateHPBarUI
    /// claim the display.
    /// </summary>
    public void HPAnimationEnd() {
        if (location == Location.Left) {
            if(BattleManager.hpYPlayer != null && BattleManager.hpGPlayer != null) {
                if (BattleManager.currentAnimationPlayerObject != null) {
                    // The holder may be a different fighter from this one, for example when a
                    // click moves the display to a new fighter.
                    BattleManager.currentAnimationPlayerObject.StopCoroutine(BattleManager.hpYPlayer);
                    BattleManager.currentAnimationPlayerObject.StopCoroutine(BattleManager.hpGPlayer);
                    if (BattleManager.currentAnimationPlayerObject == this) {
                        BattleManager.instance.CloseBuffInfo(BattleManager.instance.playerBuffInfo);
                    }
                    BattleManager.currentAnimationPlayerObject = null;
                }
                BattleManager.hpYPlayer = null;
                BattleManager.hpGPlayer = null;
            }
        }
        else if (location == Location.Right) {
            if (BattleManager.hpYMonster != null && BattleManager.hpGMonster != null) {
                if (BattleManager.currentAnimationMonsterObject != null) {
                    BattleManager.currentAnimationMonsterObject.StopCoroutine(BattleManager.hpYMonster);
                    BattleManager.currentAnimationMonsterObject.StopCoroutine(BattleManager.hpGMonster);
                    if (BattleManager.currentAnimationMonsterObject == this) {
                        BattleManager.instance.CloseBuffInfo(BattleManager.instance.monsterBuffInfo);
                    }
                    BattleManager.currentAnimationMonsterObject = null;
                }
                BattleManager.hpYMonster = null;
                BattleManager.hpGMonster = null;
            }
        }
    }

    /// <summary>
    /// Drives the damage side of the shared bar. When HP drops, the red and green fills snap to the
    /// new ratio (green also when a heal's lead was still ahead of red), and the yellow fill eases
    /// down behind them. For example, going from 0.8 to 0.5 sets red and green to 0.5, and yellow
    /// trails from 0.8.
    /// </summary>
    IEnumerator HPYBarAnimation() {
        if (location == Location.Left) {
            BattleManager.preRPlayer = hpImage.fillAmount;
            coinText.text = "x " + coin;
            while (true) {
                hpText.text = string.Format("{0:0}", GetHP()) + "  /  " + string.Format("{0:0}", data.currentHP);
                if (BattleManager.preRPlayer > (data.currentHP / GetHP())) {
                    hpImage.fillAmount = (data.currentHP / GetHP());
                    hpImageG.fillAmount = (data.currentHP / GetHP());
                    BattleManager.preRPlayer = hpImage.fillAmount;
                }

                // Lerp with Time.deltaTime closes that fraction of the gap each frame: at 60 fps
                // about 1.7%, so the yellow fill eases in and slows as it nears red.
                hpImageY.fillAmount = Mathf.Lerp(hpImageY.fillAmount, hpImage.fillAmount, Time.deltaTime);
                yield return null;
            }
        }
        else if (location == Location.Right) {
            BattleManager.preRMonster = hpImage.fillAmount;
            coinText.text = coin + " x";
            while (true) {
                hpText.text = string.Format("{0:0}", GetHP()) + "  /  " + string.Format("{0:0}", data.currentHP);
                if (BattleManager.preRMonster > (data.currentHP / GetHP())) {
                    hpImage.fillAmount = (data.currentHP / GetHP());
                    hpImageG.fillAmount = (data.currentHP / GetHP());
                    BattleManager.preRMonster = hpImage.fillAmount;
                }
                hpImageY.fillAmount = Mathf.Lerp(hpImageY.fillAmount, hpImage.fillAmount, Time.deltaTime);
                yield return null;
            }
        }
    }


    /// <summary>
    /// Drives the heal side of the bar. When the HP ratio rises above the red fill, the green fill
    /// jumps to the new ratio and red eases up toward it. For example, a heal from 0.5 to 0.7 sets
    /// green to 0.7 while red climbs from 0.5. The red value is saved as the baseline so the damage
    /// coroutine does not treat the rise as a drop.
    /// </summary>
    IEnumerator HPGBarAnimation() {
        if (location == Location.Left) {
            while (true) {
                if (hpImage.fillAmount < (data.currentHP / GetHP())) {
                    hpImageG.fillAmount = (data.currentHP / GetHP());
                    BattleManager.preRPlayer = hpImage.fillAmount;
                }
                hpImage.fillAmount = Mathf.Lerp(hpImage.fillAmount, hpImageG.fillAmount, Time.deltaTime);
                yield return null;

            }
        }
        else if (location == Location.Right) {

            while (true) {
                if (hpImage.fillAmount < (data.currentHP / GetHP())) {
                    hpImageG.fillAmount = (data.currentHP / GetHP());
                    BattleManager.preRMonster = hpImage.fillAmount;
                }
                hpImage.fillAmount = Mathf.Lerp(hpImage.fillAmount, hpImageG.fillAmount, Time.deltaTime);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Adds a coin every 3 / attack speed seconds; an attack speed of 1.5 gives one every 2
    /// seconds. The interval is worked out again each frame, so slows apply at once. The timer
    /// resets while the battle is over or the animator is stopped. The loop ends on death and never
    /// runs for a summoned unit.
    /// </summary>
    IEnumerator CoinCreate() {
        float time = 3 / GetAttackSpeed();
        float els = 0;
        while (condition != Condition.Die && parent == null) {


            if (!battleEnd && animator.speed != 0f) {
                time = 3 / GetAttackSpeed();
                els += Time.deltaTime;
                // At maxCoin the timer is not reset and keeps growing, so the next coin arrives on
                // the first frame after a coin is spent.
                if (els > time && coin + 1 <= maxCoin) {
                    els = 0;
                    if (parent != null) {
                        parent.coin++;
                    }
                    else {
                        coin++;
                    }
                }
                yield return null;
            }
            else {
                els = 0;
                yield return null;
            }

            // Only the displayed fighter writes the shared coin text and radial fill; the number
            // sits on the outer side for each location.
            if (BattleManager.currentAnimationMonsterObject == this || BattleManager.currentAnimationPlayerObject == this) {
                if (location == Location.Left) {
                    coinText.text = "x " + coin;
                }
                else if (location == Location.Right) {
                    coinText.text = coin + " x";
                }
                coinImage.fillAmount = els / time;
            }
        }
    }

    #region Equipment_Buff_Card

    public void EquipCharacter(Item item) {
        item.Equip(this);
    }

    public void UnEquipCharacter(Item item) {
        item.UnEquip(this);
    }

    /// <summary>
    /// A player with the FROZENSIENTIST item equipped starts the fight with 6 FROZENCARD cards.
    /// </summary>
    public void CardGameStartType() {
        if (location == Location.Left) {
            if (equipedItem.ContainsKey(Item.ItemType.FROZENSIENTIST)) {
                BattleManager.instance.GetCard(Card.CardType.FROZENCARD, this, 6);
            }
        }
    }

    /// <summary>
    /// Rolls in the 0..1 range, so the stored chance here is a fraction: 0.25 gives about one draw
    /// in four attacks.
    /// </summary>
    public void CardAttackType() {
        if (location == Location.Left) {
            float f = Random.Range(0f, 1f);
            if (cardPercentage[Card.CardType.ATTACKCARD] > f) {
                BattleManager.instance.GetCard(Card.CardType.ATTACKCARD, this, 1);
            }
        }
    }
    /// <summary>
    /// Rolls in the 0..100 range, so the stored chance here is a percentage: 25 gives about one
    /// draw in four hits taken.
    /// </summary>
    public void CardDamageType() {
        if (location == Location.Left) {
            float f = Random.Range(0f, 100f);
            if (cardPercentage[Card.CardType.GUARDCARD] > f) {
                BattleManager.instance.GetCard(Card.CardType.GUARDCARD, this, 1);
            }
        }
    }
    /// <summary>
    /// Also rolls in the 0..100 range, so the stored EATTINGCARD chance is a percentage.
    /// </summary>
    public void CardEndType() {
        if (location == Location.Left) {
            float f = Random.Range(0f, 100f);
            if (cardPercentage[Card.CardType.EATTINGCARD] > f) {
                BattleManager.instance.GetCard(Card.CardType.EATTINGCARD, this, 1);
            }
        }
    }

    #endregion

    #region animation

    public void AnimatorSpeed(float val) {
        animator.speed = val;
    }

    /// <summary>
    /// Does nothing while any buff holds the animator stopped. Otherwise the speed becomes the
    /// current attack speed.
    /// </summary>
    public virtual void AttackSpeedSet() {
        if (stopList.Count == 0) {
            animator.speed = 1f;
            animator.speed = GetAttackSpeed();
        }
    }


    /// <summary>
    /// Records why the animator is stopped. If two different buff types stop it, lifting one of
    /// them leaves the speed at 0.
    /// </summary>
    public void StopAnimation(Buff.BuffType type) {
        if (!stopList.Contains(type)) {
            stopList.Add(type);
        }
        AnimatorSpeed(0f);
    }
    /// <summary>
    /// Speed comes back, at the current attack speed, only when the last stopping buff is removed.
    /// </summary>
    public void RestartAnimation(Buff.BuffType type) {
        if (stopList.Contains(type)) {
            stopList.Remove(type);
        }

        if (stopList.Count == 0) {
            animator.speed = 1f;
            animator.speed *= GetAttackSpeed();
        }
    }

    #endregion

    /// <summary>
    /// Handles damage that comes from a buff, not from a fighter. Defence is taken off unless
    /// notAffectDef is set, with at least 1 left. FIRE then scales the result, and a kill records
    /// the buff's name as the reason. For example, 10 damage against 4 defence leaves 6.
    /// </summary>
    public virtual void Damaged(float damage, Buff.BuffType buff, bool notAffectDef = false) {


        SoundPlay(State.DAMAGE);
        float d = damage;
        if (!notAffectDef) {
            d -= GetDefenceValue();
            if (d <= 0) {
                d = 1;
            }
        }

        DamageReactBuff(buff, ref d);

        if (d > 0) {
            if (playerOrb != null) {
                playerOrb.GetComponentInChildren<Orb>().DamageType();
            }

            data.currentHP -= d;
            if (damageParticle != null) {
                var p = Instantiate(damageParticle, Vector3.zero, Quaternion.identity, transform);
                p.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            }

            BattleManager.instance.BattleTextEffect("-" + (int)d, transform, BattleManager.TextEffect.Damage);
        }
        // The death check runs even when no damage got through, so a fighter already at 0 HP still
        // calls Die, and Die's guard makes a repeat call harmless.
        if (data.currentHP <= 0f) {
            data.currentHP = 0;
            Die(null,BuffManager.buffList[buff].GetComponent<Buff>().buffName);
        }
    }

    /// <summary>
    /// Handles a hit from a fighter (or from nothing when target is null). Defence is taken off
    /// with at least 1 left, then guard and on-hit reactions apply. notAffectDef skips defence,
    /// guard and the reactions together. For example, 20 damage against 5 defence and a 10 guard
    /// leaves 5 to come off HP.
    /// </summary>
    public virtual void Damaged(float damage, Stats target =null, bool notAffectDef =false) {

        SoundPlay(State.DAMAGE);
        float d = damage;
        if (!notAffectDef) { 
            d -= GetDefenceValue();
            if (d <= 1) {
                d = 1;
            }
            DamageReactBuff(target, ref d);
        }

        if (d > 0) {
            if(playerOrb != null) {
                playerOrb.GetComponentInChildren<Orb>().DamageType();
            }

            data.currentHP -= d;
            if (damageParticle != null) {
                var p = Instantiate(damageParticle, Vector3.zero, Quaternion.identity, transform);
                p.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            }

            BattleManager.instance.BattleTextEffect("-" + (int)d, transform, BattleManager.TextEffect.Damage);
        }
        if (data.currentHP <= 0f) {
            data.currentHP = 0;
            if(target != null) {
                // The attacker's name becomes the death reason; with no attacker the reason is
                // "self".
                Die(target, target.data.characterName);
            }
            else{
                Die(target,"self");
            }
        }
    }

    public void MentalDamaged(float damage) {
        data.currentMental -= damage;
        if (data.currentMental <= 0f) {
            data.currentMental = 0;
        }
    }

    /// <summary>
    /// Refills HP and clears the Dead animator flag, but condition stays Die, so the fighter cannot
    /// take buffs until RespawnComplete runs.
    /// </summary>
    public void Respawn() {
        animator.SetBool("Dead", false);
        data.currentHP = GetHP();
    }

    public void RespawnComplete() {
        condition = Condition.Nomal;
        isRespawnEnd = true;
    }


    /// <summary>
    /// Runs once per death because of the condition check. It clears the charge and attack flags so
    /// that Charge's loop and its wait on isAttackEnd can finish. It then removes every buff,
    /// destroys the orb, hands the side's display to a living top-level ally, and on the Right side
    /// pays exp and gold and rolls drops.
    /// </summary>
    public virtual void Die(Stats target,string reason) {
        if (condition != Condition.Die) {
            if(BattleManager.instance.playerST == this) {
                GameManager.instance.deadReason = reason;
            }
            isCharge = false;
            isMove = false;
            charge = null;
            battleEnd = true;
            isAttackEnd = true;
            SoundPlay(State.DEAD);
            condition = Condition.Die;
            PlayAnimation("Dead");
            DieReactBuff(target);
            // The keys are copied first because DeActiveBuff may change myBuff, and a Dictionary
            // throws when it changes during a foreach.
            List<Buff.BuffType> buffKey = new List<Buff.BuffType>();
            foreach (KeyValuePair<Buff.BuffType, Buff> item in myBuff) {
                buffKey.Add(item.Key);
            }
            for (int i = 0; i < buffKey.Count; i++) {
                DeActiveBuff(buffKey[i]);
            }
            if (playerOrb != null) {
                Destroy(playerOrb);
            }
            Gotcha.instance.CoinInit();
            Gotcha.instance.BallInit();
            if (location == Location.Left) {
                if (BattleManager.currentAnimationPlayerObject == this)
                {
                    // The first ally that is alive and not a summoned unit takes over the bar; if
                    // there is none, the display stays with the dead fighter.
                    List<Stats> allys = BattleManager.instance.FindAlly(this);
                    for (int i = 0; i < allys.Count; i++)
                    {                   
                        if (allys[i].condition != Condition.Die && allys[i].parent == null)
                        {
                            allys[i].HPAnimationEnd();
                            allys[i].UpdateHPBarUI();
                            break;
                        }
                    }
                }

            }
            else if (location == Location.Right) {
                if (BattleManager.currentAnimationMonsterObject == this)
                {
                    List<Stats> allys = BattleManager.instance.FindAlly(this);
                    for (int i = 0; i < allys.Count; i++)
                    {
                        if (allys[i].condition != Condition.Die && allys[i].parent == null)
                        {
                            allys[i].HPAnimationEnd();
                            allys[i].UpdateHPBarUI();
                            break;
                        }
                    }
                }

                // Each reward is scaled by a random factor from 0.8 to 1.2. An exp of 50 gives 40
                // to 60, and gold of 10 gives 8 to 12, with gold truncated to a whole number.
                BattleManager.instance.exp += data.exp * Random.Range(0.8f, 1.2f);
                BattleManager.instance.gold += (int)((float)data.gainGold * Random.Range(0.8f, 1.2f));
                DropItem();
            }
        }
    }


    public virtual void DieAnimationEnd() {
        isDieAnimationEnd = true;
    }

    /// <summary>
    /// One roll decides the drop. Below 0.8 × (1 − specialItemChance) the item comes from the grade
    /// table, below 0.8 it comes from dropItem if that table has entries, and otherwise nothing
    /// drops. With specialItemChance 0.25 the cut-offs are 0.6 and 0.8, so 20% of deaths drop
    /// nothing.
    /// </summary>
    public void DropItem() {
        float percentage = Random.Range(0f, 1f);
        float itemDropPercentage = 0.8f;
        float nomalPercentage = itemDropPercentage * (1f - specialItemChance);

        float epicPercentage = nomalPercentage + itemDropPercentage * specialItemChance;
        if (percentage < nomalPercentage) {
            // Weighted pick that walks the entries from first to last. An entry wins when the roll
            // is above the remaining total minus its own weight. With weights 70, 20 and 10, a
            // roll of 85 picks the first entry, 25 the second and 5 the third.
            ItemManager.ItemEpicChance[] chance = ItemManager.gradeChance[data.characterGrade];
            float totalPercentage = 0;
            for(int i = 0; i < chance.Length; i++) {
                totalPercentage += chance[i].chance;
            }

            float epicPer = Random.Range(0f, totalPercentage);
            Item.Epic tep = Item.Epic.Normal;
            for (int i = 0; i < chance.Length; i++) {
                if (epicPer > (totalPercentage - chance[i].chance)) {
                    tep = chance[i].epicType;
                    // If the chosen grade has no item list, grades are redrawn from 1 to count −
                    // 1, since the int Random.Range leaves out its upper bound, until one with a
                    // list comes up. The drawn number is cast directly to Item.Epic.
                    if (!ItemManager.epicList.ContainsKey(tep)) {
                        System.Array epi = System.Enum.GetValues(typeof(Item.Epic));
                        while (!ItemManager.epicList.ContainsKey(tep)) {

                            int randomNum = Random.Range(1, epi.Length);
                            tep = (Item.Epic)randomNum;
                        }
                    }
                    break;
                }
                totalPercentage -= chance[i].chance;
            }
            // Within the grade, every listed entry is equally likely.
            int ran = Random.Range(0, ItemManager.epicList[tep].Count);
            Item.ItemType temp = ItemManager.epicList[tep][ran];
            // NONE entries in a grade list count as a no-drop result.
            if (temp != Item.ItemType.NONE)
                BattleManager.instance.items.Add(temp);

        }
        else if (percentage < epicPercentage && dropItem.Length > 0) {
            // Uses the same walk as the grade pick. A roll of exactly 0 matches no entry because
            // the test is strict, so the first entry is the default.
            ItemPercentage[] specialItem = dropItem;
            float totalPercentage = 0;
            for (int i = 0; i < specialItem.Length; i++) {
                totalPercentage += specialItem[i].chance;
            }
            float epicPer = Random.Range(0f, totalPercentage);
            Item.ItemType temp = dropItem[0].item;
            for (int i = 0; i < specialItem.Length; i++) {
                if (epicPer > (totalPercentage - specialItem[i].chance)) {
                    temp = specialItem[i].item;
                    break;
                }
                totalPercentage -= specialItem[i].chance;
            }
            BattleManager.instance.items.Add(temp);
        }





    }


    /// <summary>
    /// Resets the speed to 1 unless the fighter is stunned, then scales it by attack speed for
    /// every animation except Dead. With an attack speed of 1.5, an attack plays at 1.5. While
    /// stunned, the current speed is kept and multiplied instead.
    /// </summary>
    public void PlayAnimation(string animationName) {
        if (animator.speed != 1f && !myBuff.ContainsKey(Buff.BuffType.STUN)) {
            animator.speed = 1f;
        }
        if (animationName == "Attack") {
            animator.speed *= GetAttackSpeed();
            animator.SetBool(animationName, true);
        }
        else if (animationName == "Dead") {
            if (dieParticle != null) {
                var p = Instantiate(dieParticle, Vector3.zero, Quaternion.identity, transform);
                p.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            }
            animator.SetBool(animationName, true);
        }
        else {
            animator.speed *= GetAttackSpeed();
            animator.SetBool(animationName, true);
        }
    }

    /// <summary>
    /// Called by the end event that SkiilAnimation adds. It clears the targets and the animation
    /// flag and sets isAttackEnd, which lets Charge move on from its wait.
    /// </summary>
    public void EndSpeed(string animationName) {
        currentSkillTarget = null;
        animator.SetBool(animationName, false);
        animator.speed = 1f;
        isAttackEnd = true;
    }

    /// <summary>
    /// For AllEnemy and AllAlly skills, one bullet goes to each target, each rotated a further
    /// bulletData.angle degrees. Otherwise multiShot bullets each pick a target. No bullet is made
    /// when the target list is empty.
    /// </summary>
    public virtual void AttackFromBulletLoc(List<Stats> target, Transform bulletLoc,GameObject bullet,BulletData bulletData,StatData attackData, RangeAttack.RangeType type,Skill.SkillCasting casting,Skill skill) {
        if (skill.target == Skill.SkillTarget.AllEnemy || skill.target == Skill.SkillTarget.AllAlly) {
            for (int i = 0; i < target.Count; i++) {
                Stats targetCharacter=null;
                targetCharacter = target[i];

                GameObject b = Instantiate(bullet, Vector3.zero, bulletLoc.rotation, bulletLoc);

                b.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

                b.transform.eulerAngles = new Vector3(0, 0, b.transform.eulerAngles.z + bulletData.angle * i);

                b.transform.SetParent(BattleManager.instance.bulletPool);

                RangeAttack range = b.GetComponent<RangeAttack>();
                // criticalPer is compared with a roll from 0 to 100, so it reads as a percentage.
                // A target with the TARGET buff always takes a critical.
                if (Random.Range(0f, 100f) < attackData.criticalPer || targetCharacter.myBuff.ContainsKey(Buff.BuffType.TARGET)) {
                    range.SetRange(targetCharacter, this, type, true, bulletData, attackData, casting);
                    SoundPlay(State.CRITICAL);
                }
                else {
                    range.SetRange(targetCharacter, this, type, false, bulletData, attackData, casting);
                    SoundPlay(State.ATTACK);
                }

            }
        }
        else if (skill.target == Skill.SkillTarget.Enemy || skill.target == Skill.SkillTarget.Ally || skill.target == Skill.SkillTarget.Parent || skill.target == Skill.SkillTarget.Self) {
            // Each of the multiShot bullets picks its own target, so one volley can spread across
            // several targets. Shot i is turned a further i × bulletData.angle degrees.
            for (int i = 0; i < bulletData.multiShot; i++) {
                Stats targetCharacter=null;
                if (target.Count > 0) {
                    float percen = Random.Range(0f, 1f);


                    

                    float PlayerPer = (0.7f);
                    if (location == Location.Left)
                    {
                        // A player-side shooter aims at the displayed monster 70% of the time when
                        // it is among the targets, and otherwise picks uniformly.
                        if (BattleManager.currentAnimationMonsterObject != null && target.Contains(BattleManager.currentAnimationMonsterObject) && percen < PlayerPer)
                        {
                            targetCharacter = BattleManager.currentAnimationMonsterObject;
                        }
                        else
                        {
                            int ran = Random.Range(0, target.Count);
                            targetCharacter = target[ran];
                        }
                    }
                    else
                    {
                        int ran = Random.Range(0, target.Count);
                        targetCharacter = target[ran];
                    }




                    // _DEXHAND adds a second bullet tilted 5 degrees. For Enemy-target casts, the
                    // last bullet becomes a fixed-value SKILL hit worth the buff's value.
                    int darkCnt = 1;
                    if (myBuff.ContainsKey(Buff.BuffType._DEXHAND)) {
                        darkCnt++;
                    }
                    for (int j = 0; j < darkCnt; j++) {
                        // Each bullet starts from the casting as given, so only the extra hit
                        // changes.
                        RangeAttack.RangeType bulletType = type;
                        Skill.SkillCasting bulletCasting = casting;
                        if (myBuff.ContainsKey(Buff.BuffType._DEXHAND) && j + 1 == darkCnt && casting.target == Skill.SkillTarget.Enemy) {
                            bulletType = RangeAttack.RangeType.SKILL;
                            bulletCasting.valueType = Skill.SkillValueType.FIX;
                            bulletCasting.value = myBuff[Buff.BuffType._DEXHAND].value;
                            bulletCasting.buff= Buff.BuffType.NORMAL;

                        }
                        GameObject b = Instantiate(bullet, Vector3.zero, bulletLoc.rotation, bulletLoc);

                        b.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

                        b.transform.eulerAngles = new Vector3(0, 0, b.transform.eulerAngles.z + (bulletData.angle * i) + (5 * j));

                        b.transform.SetParent(BattleManager.instance.bulletPool);

                        RangeAttack range = b.GetComponent<RangeAttack>();
                        if (Random.Range(0f, 100f) < attackData.criticalPer || targetCharacter.myBuff.ContainsKey(Buff.BuffType.TARGET)) {
                            range.SetRange(targetCharacter, this, bulletType, true, bulletData, attackData, bulletCasting);
                            SoundPlay(State.CRITICAL);
                        }
                        else {
                            range.SetRange(targetCharacter, this, bulletType, false, bulletData, attackData, bulletCasting);
                            SoundPlay(State.ATTACK);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Fires a skill's next casting right away, with no animation events; ActionReactBuff uses it.
    /// castingIndex moves through the castings in order and wraps, so three castings run 0, 1, 2,
    /// 0. The bullet origin is set to this fighter's transform.
    /// </summary>
    public virtual void SkillCastWithOutAnimation(Skill skill) {
        Skill.SkillCasting nowCasting = skill.casting[skill.castingIndex];
        skill.castingIndex++;
        if(skill.castingIndex == skill.casting.Length) {
            skill.castingIndex = 0;
        }

        nowCasting.rangeLoc = transform;
        
        // Groups living targets by Agro and starts from the highest Agro seen, counting dead
        // targets too, then steps down to the first group that has someone alive. With a dead
        // target at Agro 3, A and B alive at 2 and C at 0, the targets become A and B. If nobody
        // is alive, the list is left as it was.
        Dictionary<int, List<Stats>> tempDic = new Dictionary<int, List<Stats>>();
        int maxValue = 0;
        foreach (Stats item in currentSkillTarget) {
            if (maxValue < item.data.Agro) {
                maxValue = item.data.Agro;
            }
            if (!tempDic.ContainsKey(item.data.Agro)) {
                List<Stats> list = new List<Stats>();
                tempDic.Add(item.data.Agro, list);
            }
            if (item.condition != Condition.Die) {
                tempDic[item.data.Agro].Add(item);
            }
        }

        bool select = false;
        while (!select) {
            if (tempDic.ContainsKey(maxValue)) {
                if (tempDic[maxValue].Count > 0) {
                    currentSkillTarget = tempDic[maxValue];
                    select = true;
                }
                else {
                    if (maxValue - 1 >= 0) {
                        maxValue--;
                    }
                    else {
                        select = true;
                    }
                }
            }
            else {
                if (maxValue - 1 >= 0) {
                    maxValue--;
                }
                else {
                    select = true;
                }
            }
        }

        // The shell needs all three references. Its particle collision plane is set to the
        // casting's floor transform.
        if (nowCasting.shellLoc != null && nowCasting.shell != null && nowCasting.floor != null) {
            GameObject shell = Instantiate(nowCasting.shell, transform.parent);
            shell.GetComponent<ParticleSystem>().collision.SetPlane(0, nowCasting.floor);
            shell.transform.position = nowCasting.shellLoc.position;
        }
        if (nowCasting.shot != null && nowCasting.shotLoc != null) {
            var shot = Instantiate(nowCasting.shot, nowCasting.shotLoc);
            shot.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
        if (nowCasting.clips.Length > 0) {
            SoundPlay(State.ETC, nowCasting.clips);
        }

        // EVENT castings start a tower event instead of firing bullets; ATTACK and SKILL differ
        // only in the RangeType the bullets carry.
        switch (nowCasting.skillType) {
            case Skill.SkillType.ATTACK:
                AttackFromBulletLoc(currentSkillTarget, nowCasting.rangeLoc, nowCasting.rangePrefab, nowCasting.bulletData, data, RangeAttack.RangeType.ATTACK, nowCasting, skill);
                break;
            case Skill.SkillType.EVENT:
                GameManager.instance.TowerEventStart(nowCasting.eventSkill, nowCasting.eventDistrict, nowCasting.eventDB,nowCasting.eventSend);
                break;
            case Skill.SkillType.SKILL:
                AttackFromBulletLoc(currentSkillTarget, nowCasting.rangeLoc, nowCasting.rangePrefab, nowCasting.bulletData, data, RangeAttack.RangeType.SKILL, nowCasting, skill);
                break;
        }
    }

    /// <summary>
    /// Called by the animation events SkiilAnimation attaches, with the skill's animationName as
    /// the argument; a name that is not in mySkillDictionary throws. It works like
    /// SkillCastWithOutAnimation but keeps the bullet origin stored in the casting.
    /// </summary>
    public virtual void SkillCast(string animationName) {
        Skill nowSkill = mySkillDictionary[animationName];
       
        Skill.SkillCasting nowCasting = nowSkill.casting[nowSkill.castingIndex];
        nowSkill.castingIndex++;
        if (nowSkill.castingIndex == nowSkill.casting.Length) {
            nowSkill.castingIndex = 0;
        }

        Dictionary<int, List<Stats>> tempDic = new Dictionary<int, List<Stats>>();
        int maxValue = 0;
        foreach (Stats item in currentSkillTarget) {
            if (maxValue < item.data.Agro) {
                maxValue = item.data.Agro;
            }
            if (!tempDic.ContainsKey(item.data.Agro)) {
                List<Stats> list = new List<Stats>();
                tempDic.Add(item.data.Agro, list);
            }
            if (item.condition != Condition.Die) {
                tempDic[item.data.Agro].Add(item);
            }
        }

        bool select = false;
        while (!select) {
            if (tempDic.ContainsKey(maxValue)) {
                if (tempDic[maxValue].Count > 0) {
                    currentSkillTarget = tempDic[maxValue];
                    select = true;
                }
                else {
                    if(maxValue-1 >= 0) {
                        maxValue--;
                    }
                    else {
                        select = true;
                    }
                }
            }
            else {
                if (maxValue - 1 >= 0) {
                    maxValue--;
                }
                else {
                    select = true;
                }
            }
        }

        if (nowCasting.shellLoc != null && nowCasting.shell != null && nowCasting.floor!=null) {
            GameObject shell = Instantiate(nowCasting.shell, transform.parent);
            shell.GetComponent<ParticleSystem>().collision.SetPlane(0, nowCasting.floor);
            shell.transform.position = nowCasting.shellLoc.position;
        }
        if (nowCasting.shot != null && nowCasting.shotLoc != null) {
            var shot = Instantiate(nowCasting.shot, nowCasting.shotLoc);
            shot.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
        if (nowCasting.clips.Length > 0) {
            SoundPlay(State.ETC, nowCasting.clips);
        }

        switch (nowCasting.skillType) {
            case Skill.SkillType.ATTACK:
                AttackFromBulletLoc(currentSkillTarget, nowCasting.rangeLoc, nowCasting.rangePrefab, nowCasting.bulletData, data, RangeAttack.RangeType.ATTACK, nowCasting, nowSkill);
                break;
            case Skill.SkillType.EVENT:
                GameManager.instance.TowerEventStart(nowCasting.eventSkill, nowCasting.eventDistrict, nowCasting.eventDB, nowCasting.eventSend);
                break;
            case Skill.SkillType.SKILL:
                AttackFromBulletLoc(currentSkillTarget, nowCasting.rangeLoc, nowCasting.rangePrefab, nowCasting.bulletData, data, RangeAttack.RangeType.SKILL, nowCasting, nowSkill);
                break;
        }
}

    /// <summary>
    /// Moves the fighter in to melee range and attacks. The first approach runs from originalPos to
    /// 1 unit short of the target over 0.5 / attack speed seconds. It then plays the skill and
    /// waits for isAttackEnd. While isCharge is set it keeps chasing and attacking. It stops on its
    /// own death, the parent's death, an empty list or all targets fully dead, and then always
    /// returns through Move.
    /// </summary>
    private IEnumerator Charge(List<Stats> target,Skill skill) {
        bool attackOnce = false;
        Stats targetCharacter=null;
        float els = 0;
        isMove = true;
        while (condition != Condition.Die) {
            if(parent != null) {
                if (parent.condition == Condition.Die) {
                    break;
                }
            }

            // Without isCharge, one attack ends the charge.
            if ((attackOnce && isCharge == false) || target == null || target.Count == 0) {
                break;
            }
            // A stunned fighter just waits a frame and keeps its approach progress.
            if (!myBuff.ContainsKey(Buff.BuffType.STUN)) {


                Dictionary<int, List<Stats>> tempDic = new Dictionary<int, List<Stats>>();
                int maxValue = 0;
                int i = 0;
                bool allDie = false;
                foreach (Stats item in target) {
                    // Counts targets that are dead and whose death animation has finished. When
                    // the count reaches the list size, for example on the third of three such
                    // targets, the charge ends.
                    if (item.condition == Condition.Die && item.isDieAnimationEnd) {
                        i++;
                    }
                    if (i == target.Count) {
                        allDie = true;
                        break;
                    }

                    if (maxValue < item.data.Agro) {
                        maxValue = item.data.Agro;
                    }
                    if (!tempDic.ContainsKey(item.data.Agro)) {
                        List<Stats> list = new List<Stats>();
                        tempDic.Add(item.data.Agro, list);
                    }
                    if (item.condition != Condition.Die) {
                        tempDic[item.data.Agro].Add(item);
                    }
                }
                if (allDie) {
                    break;
                }

                bool select = false;
                while (!select) {
                    if (tempDic.ContainsKey(maxValue)) {
                        if (tempDic[maxValue].Count > 0) {
                            currentSkillTarget = tempDic[maxValue];
                            select = true;
                        }
                        else {
                            if(maxValue - 1 >= 0) {
                                maxValue--;
                            }
                            else {
                                select = true;
                            }
                        }
                    }
                    else {
                        if(maxValue-1 >= 0) {
                            maxValue--;
                        }
                        else {
                            select = true;
                        }
                    }
                }

                if (tempDic.ContainsKey(maxValue)) {
                    if (tempDic[maxValue].Count > 0) {
                        // Keeps 0.5 / attack speed finite. At 0.1, with neutral multipliers, the
                        // approach takes 5 seconds.
                        if (data.attSpeed == 0) {
                            data.attSpeed = 0.1f;
                        }

                        // The target is kept across frames, so the fighter chases one foe until
                        // that attack finishes; it is cleared after the attack to pick again.
                        if (targetCharacter == null) {
                            float percen = Random.Range(0f, 1f);
                            float PlayerPer = (0.7f);
                            if (location == Location.Left)
                            {
                                if (BattleManager.currentAnimationMonsterObject != null && tempDic[maxValue].Contains(BattleManager.currentAnimationMonsterObject) && percen < PlayerPer)
                                {
                                    targetCharacter = BattleManager.currentAnimationMonsterObject;
                                }
                                else
                                {
                                    int ran = Random.Range(0, tempDic[maxValue].Count);
                                    targetCharacter = tempDic[maxValue][ran];
                                }
                            }
                            else
                            {
                                int ran = Random.Range(0, tempDic[maxValue].Count);
                                targetCharacter = tempDic[maxValue][ran];
                            }
                            
                        }
                        
                        List<Stats> tempList = new List<Stats>();
                        tempList.Add(targetCharacter);

                        float time = 0.5f / GetAttackSpeed();
                        // els / time goes from 0 to 1, moving only the x position from originalPos
                        // to the stop point; y and z stay where they are.
                        if (els < time && !isCharge) {
                            els += Time.deltaTime;
                            animator.SetFloat("movespeed", 0.5f);
                            if (location == Location.Left) {
                                transform.parent.position = Vector3.Lerp(new Vector3(originalPos.x, transform.parent.position.y, transform.parent.position.z), new Vector3(targetCharacter.transform.parent.position.x-1, transform.parent.position.y, transform.parent.position.z), els / time);
                            }
                            else if(location == Location.Right){
                                transform.parent.position = Vector3.Lerp(new Vector3(originalPos.x, transform.parent.position.y, transform.parent.position.z), new Vector3(targetCharacter.transform.parent.position.x + 1, transform.parent.position.y, transform.parent.position.z), els / time);
                            }

                        }
                        else {
                            if (isCharge) {
                                // During a repeated charge, the fighter keeps moving until it is
                                // within 1.5 units of the target along x, one frame at a time.
                                if(Mathf.Abs(transform.parent.position.x - targetCharacter.transform.position.x) > 1.5f) {
                                    els += Time.deltaTime;
                                    animator.SetFloat("movespeed", 0.5f);
                                    if (location == Location.Left) {
                                        transform.parent.position = Vector3.Lerp(transform.parent.position, new Vector3(targetCharacter.transform.parent.position.x-1, transform.parent.position.y, transform.parent.position.z), els / time);
                                    }
                                    else if (location == Location.Right) {
                                        transform.parent.position = Vector3.Lerp(transform.parent.position, new Vector3(targetCharacter.transform.parent.position.x+1, transform.parent.position.y, transform.parent.position.z), els / time);
                                    }
                                    yield return null;
                                    continue;
                                }
                            }

                            if (location == Location.Left) {
                                transform.parent.position = Vector3.Lerp(transform.parent.position, new Vector3(targetCharacter.transform.parent.position.x - 1, transform.parent.position.y, transform.parent.position.z), els / time);
                            }
                            else if (location == Location.Right) {
                                transform.parent.position = Vector3.Lerp(transform.parent.position, new Vector3(targetCharacter.transform.parent.position.x + 1, transform.parent.position.y, transform.parent.position.z), els / time);
                            }
                            animator.SetFloat("movespeed", 0f);
                            attackOnce = true;
                            isAttackEnd = false;
                            // Skills that hit everyone get the whole list, not just the chosen
                            // target.
                            if (skill.target == Skill.SkillTarget.AllEnemy || skill.target == Skill.SkillTarget.AllAlly) {
                                tempList = target;
                            }
                            // arriveTarget is true, so SkiilAnimation skips the announcement and
                            // ActionReactBuff and plays the animation straight away.
                            SkiilAnimation(skill, tempList, true);
                            yield return new WaitUntil(() => {
                                return isAttackEnd;
                            });
                            targetCharacter = null;
                        }
                    }
                    else {
                        break;
                    }
                }
                else {
                    break;
                }
                yield return null;
            }
            else {
                yield return null;
            }
        }

        // Runs after every exit from the loop, including death, so the flags are always reset by
        // Move.
        StartCoroutine(Move());
        yield return null;
    }

    /// <summary>
    /// Walks back from where the charge ended to originalPos over 1 / attack speed seconds, with
    /// the movespeed parameter set negative. The time is worked out again each frame, and progress
    /// pauses while stunned. At the end it clears the charge flags and sets isAttackEnd.
    /// </summary>
    IEnumerator Move() {
        Vector3 currentPos = transform.parent.position;
        float els = 0;
        float time = 1 / GetAttackSpeed();
        animator.SetFloat("movespeed", -0.5f);
        while (els < time) {
            time = 1 / GetAttackSpeed();
            if (!myBuff.ContainsKey(Buff.BuffType.STUN)) {
                els += Time.deltaTime;

                transform.parent.position = Vector3.Lerp(new Vector3(currentPos.x, transform.parent.position.y, transform.parent.position.z), new Vector3(originalPos.x, transform.parent.position.y, transform.parent.position.z), els / time);
            }
            yield return null;
        }
        animator.SetFloat("movespeed", 0f);
        isCharge = false;
        isMove = false;
        isAttackEnd = true;
        charge = null;
        yield return null;
    }

    /// <summary>
    /// Entry point for using a skill. With no list given, targets are found from the skill's target
    /// kind. Unless the fighter has already arrived, the skill name is shown and ActionReactBuff
    /// runs. A charge skill that has not arrived starts Charge, which calls back here with
    /// arriveTarget set. Any other skill gets animation events and plays.
    /// </summary>
    public void SkiilAnimation(Skill skill, List<Stats> target = null, bool arriveTarget = false) {
        List<Stats> findTarget = new List<Stats>();
        if (target != null) {
            findTarget = target;
        }
        else {
            switch (skill.target) {
                case Skill.SkillTarget.Enemy:
                    findTarget = BattleManager.instance.FindEnemy(this);
                    break;
                case Skill.SkillTarget.Ally:
                    findTarget = BattleManager.instance.FindAlly(this);
                    break;
                case Skill.SkillTarget.Parent:
                    findTarget.Add(parent);
                    break;
                case Skill.SkillTarget.Self:
                    findTarget.Add(this);
                    // Self skills count as already arrived and show their name here, because the
                    // announcement below is skipped.
                    arriveTarget = true;
                    BattleManager.instance.BuffTextEffect(skill.skillName, transform);
                    break;
                case Skill.SkillTarget.AllAlly:
                    findTarget = BattleManager.instance.FindAlly(this);
                    break;
                case Skill.SkillTarget.AllEnemy:
                    findTarget = BattleManager.instance.FindEnemy(this);
                    break;
            }
        }
        if (findTarget != null) {
            currentSkillTarget = findTarget;
        }

        if (!arriveTarget) {
            BattleManager.instance.BuffTextEffect(skill.skillName, transform);
            ActionReactBuff(findTarget);
        }


        if ((skill.attType == Skill.AttackType.Charge) && !arriveTarget) {
            charge = Charge(findTarget, skill);
            StartCoroutine(charge);
        }
        else {
            AnimationClip attackAnimationClip = null;
            List<AnimationEvent> aniEvent = new List<AnimationEvent>();
            // Each SkillTime value is a frame number turned into seconds. Frames 12 and 24 at 30
            // fps give SkillCast events at 0.4 s and 0.8 s, and endTime adds the EndSpeed event
            // the same way.
            for (int i = 0; i < skill.SkillTime.Length; i++) {
                AnimationEvent tempArr = new AnimationEvent();
                tempArr.time = skill.SkillTime[i] / skill.skillFPS;
                tempArr.functionName = "SkillCast";
                tempArr.stringParameter = skill.animationName;
                aniEvent.Add(tempArr);
            }

            AnimationEvent end = new AnimationEvent();
            end.time = skill.endTime / skill.skillFPS;
            end.functionName = "EndSpeed";
            end.stringParameter = skill.animationName;

            aniEvent.Add(end);
            AnimationEvent[] tempEvent = new AnimationEvent[aniEvent.Count];
            for (int i = 0; i < aniEvent.Count; i++) {
                tempEvent[i] = aniEvent[i];
            }

            // The clip is found by name in the controller, and the last match wins. The assignment
            // below replaces all of that clip's events, so a skill whose animationName matches no
            // clip fails there.
            for (int i = 0; i < animator.runtimeAnimatorController.animationClips.Length; i++) {

                if (animator.runtimeAnimatorController.animationClips[i].name == skill.animationName) {
                    attackAnimationClip = animator.runtimeAnimatorController.animationClips[i];
                }

            }
            attackAnimationClip.events = tempEvent;
            PlayAnimation(skill.animationName);

        }
    }

    /// <summary>
    /// A hit lands when a roll from 0 to 1 is below accuracy, so 0.9 hits about 90% of the time.
    /// With _EYEATTACKER the hit ignores defence, which also skips guard and on-hit reactions. A
    /// landed hit then runs the Debuff hook, the attack-card roll and the attack reactions; a miss
    /// only shows text on the target.
    /// </summary>
    public virtual void Deal(Stats target, float damage) {
        if (Random.Range(0f,1f) < data.accuracy) {
            if (myBuff.ContainsKey(Buff.BuffType._EYEATTACKER)) {
                target.Damaged(damage, this,true);
            }
            else {
                target.Damaged(damage, this);
            }
            Debuff(target, damage);
            CardAttackType();
            AttackReactBuff(target);
        }
        else {
            BattleManager.instance.BuffTextEffect("빗나감", target.transform);
        }
    }

    /// <summary>
    /// The text and particle show the requested amount even when the heal is cut off at the maximum
    /// HP from GetHP.
    /// </summary>
    public void RecoveryHP(float index) {
        BattleManager.instance.BattleTextEffect(((int)index).ToString(), transform, BattleManager.TextEffect.Recovery);
        var temp = Instantiate(BattleManager.instance.healParticle, this.transform);
        temp.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

        data.currentHP += index;
        if (data.currentHP >= GetHP()) {
            data.currentHP = GetHP();
        }
    }

    public void RecoveryMT(float index) {
        data.currentMental += index;
        if (data.currentMental >= data.maxMenTal) {
            data.currentMental = data.maxMenTal;
        }
    }

    /// <summary>
    /// Kills each summoned unit, removes it from the ally list FindAlly returns and destroys it the
    /// same way, then destroys the parent object that holds this fighter. OnDestroy then returns
    /// the HP bar to the pool.
    /// </summary>
    public void DestroyCharacter() {

        if (units.Count > 0) {
            for (int i = 0; i < units.Count; i++) {
                if (units[i] != null) {
                    units[i].Die(null,"self");
                    BattleManager.instance.FindAlly(units[i]).Remove(units[i]);
                    units[i].DestroyCharacter();
                }
            }
        }
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// The buff UI adds or refreshes the entry in myBuff. Nothing happens while there is no bar or
    /// the fighter is dead.
    /// </summary>
    public virtual void GetBuff(Buff.BuffType type,string caster, float time = 0, float value = 0, int count = 0){
        if (buffUI != null && condition != Condition.Die) {
            buffUI.GetBuff<Stats>(type, this, myBuff, caster, time, value, count);

        }
    }

    public virtual void DropBuff(Buff.BuffType type) {

        if (buffUI != null) {
            buffUI.DropBuff<Stats>(type, this, myBuff);

        }
    }

    public virtual void DeActiveBuff(Buff.BuffType type, int count = 0) {
        if (buffUI != null) {
            buffUI.DeActiveBuff<Stats>(type, this, myBuff,count);
        }
    }

    /// <summary>
    /// Start-of-fight passives. _ARMOR and _GLUEARMOR each grant GUARD equal to their value.
    /// _DIVIOUS gives a STEALCARD when the HP ratio is at least its value; with a value of 0.8, 90
    /// of 100 HP qualifies.
    /// </summary>
    public void StartReactBuff(List<Stats> target) {
        if (target.Count > 0) {

        }

        if (myBuff.ContainsKey(Buff.BuffType._ARMOR)) {
            GetBuff(Buff.BuffType.GUARD, data.characterName,0.0f, myBuff[Buff.BuffType._ARMOR].value);
        }

        if (myBuff.ContainsKey(Buff.BuffType._GLUEARMOR)) {
            GetBuff(Buff.BuffType.GUARD, data.characterName, 0.0f, myBuff[Buff.BuffType._GLUEARMOR].value);
        }
        if (myBuff.ContainsKey(Buff.BuffType._DIVIOUS) && (data.currentHP / GetHP()) >= myBuff[Buff.BuffType._DIVIOUS].value) {
            BattleManager.instance.GetCard(Card.CardType.STEALCARD, this, 1);
        }
    }

    public void ActionReactBuff(List<Stats> target) {
        if (target.Count > 0) {
            // _STONE's value is the chance per announced skill. The skill comes from the equipped
            // STONE item, so the lookup needs that item in equipedItem.
            if(myBuff.ContainsKey(Buff.BuffType._STONE) && myBuff[Buff.BuffType._STONE].value > Random.Range(0f, 1f)) {
                Skill skill = equipedItem[Item.ItemType.STONE].data.skill;
                SkillCastWithOutAnimation(skill);

            }
        }
    }

    /// <summary>
    /// Runs after each landed hit. The orb reacts first. Hitting a target that has BLOOD gives the
    /// attacker BLOODSTARVE for 5 seconds with value 0.2, and _SCARMAKE's value is the chance to
    /// put BLOOD on the target for 15 seconds with value 30.
    /// </summary>
    public void AttackReactBuff(Stats target) {

        if (playerOrb != null) {
            playerOrb.GetComponentInChildren<Orb>().AttackType();
        }
        
        if(target != null) {
            if (target.myBuff.ContainsKey(Buff.BuffType.BLOOD)) {
                GetBuff(Buff.BuffType.BLOODSTARVE,target.data.characterName, 5f, 0.20f, 1);
            }

            if (myBuff.ContainsKey(Buff.BuffType._SCARMAKE) && myBuff[Buff.BuffType._SCARMAKE].value > Random.Range(0f, 1f)) {
                target.GetBuff(Buff.BuffType.BLOOD, data.characterName, 15f, 30);
            }

        }


        
    }

    /// <summary>
    /// FIRE damage is multiplied by fire + (1 − fireDef). With fire 1.2 and fireDef 0.9, 6 damage
    /// becomes 6 × 1.3 = 7.8; at neutral values the factor is 1.
    /// </summary>
    public void DamageReactBuff(Buff.BuffType buff,ref float value) {

        if(buff == Buff.BuffType.FIRE) {
            value = value * (fire +(1f -fireDef));
        }
    }


    /// <summary>
    /// GUARD absorbs first. If the hit is at least the guard's value, the guard is used up and
    /// dropped and the rest goes on: a guard of 10 against 15 leaves 5. A smaller hit only wears
    /// the guard down: 6 leaves a guard of 4 and 0 damage.
    /// </summary>
    public void DamageReactBuff(Stats target, ref float value) {

        if (myBuff.ContainsKey(Buff.BuffType.GUARD)) {
            myBuff[Buff.BuffType.GUARD].effectBuff<Stats>(this, true, true);
            float num = value - myBuff[Buff.BuffType.GUARD].value;
            if (num >= 0) {
                BattleManager.instance.BattleTextEffect("-" + (int)myBuff[Buff.BuffType.GUARD].value, transform, BattleManager.TextEffect.Guard);
                value -= myBuff[Buff.BuffType.GUARD].value;
                DropBuff(Buff.BuffType.GUARD);
            }
            else {
                BattleManager.instance.BattleTextEffect("-" + (int)value, transform, BattleManager.TextEffect.Guard);
                myBuff[Buff.BuffType.GUARD].value -= value;
                value = 0;
            }
        }

        // These reactions use the amount that got past the guard. EATTING on the victim grows by
        // its addValue each hit, the attacker's LUNCHTIME adds up the damage dealt, the attacker's
        // SHIELDMAN gains guard equal to 20% of the hit, and the victim's _GLUEARMOR puts GLUE on
        // the attacker.
        if (target != null) {
            if (myBuff.ContainsKey(Buff.BuffType.EATTING)) {
                myBuff[Buff.BuffType.EATTING].value += myBuff[Buff.BuffType.EATTING].addValue;
            }

            if(target.myBuff.ContainsKey(Buff.BuffType.LUNCHTIME)) {
                target.myBuff[Buff.BuffType.LUNCHTIME].value += value;
            }

            if (target.myBuff.ContainsKey(Buff.BuffType.SHIELDMAN)) {
                target.GetBuff(Buff.BuffType.GUARD, target.data.characterName, 0.0f, value * 0.2f);
            }

            if (myBuff.ContainsKey(Buff.BuffType._GLUEARMOR)) {
                target.GetBuff(Buff.BuffType.GLUE, data.characterName);
            }
        }
    }

    /// <summary>
    /// Every enemy reacts to this death before this fighter's EATTING is dropped. When a killer is
    /// known, it gets KillReactBuff and any STUN on this fighter is removed.
    /// </summary>
    public void DieReactBuff(Stats target) {
        List<Stats> enemys = BattleManager.instance.FindEnemy(this);
        for (int i = 0; i < enemys.Count; i++) {
            enemys[i].EnemyDeathReactBuff(this);
        }
        DropBuff(Buff.BuffType.EATTING);

        if(target != null) {
            target.KillReactBuff(this);
            if (myBuff.ContainsKey(Buff.BuffType.STUN)) {
                DeActiveBuff(Buff.BuffType.STUN);
            }
        }
    }
    public void KillReactBuff(Stats target) {
        if(target != null) {

        }
    }

    /// <summary>
    /// A dying enemy's EATTING value is healed to every opposing fighter; DieReactBuff then drops it
    /// from the dead fighter's buffs.
    /// </summary>
    public void EnemyDeathReactBuff(Stats target) {
        if(target != null) {
            if (target.myBuff.ContainsKey(Buff.BuffType.EATTING)) {
                RecoveryHP(target.myBuff[Buff.BuffType.EATTING].value);
            }

            // The count is checked after each enemy, so BEGGING is lifted on the last enemy only
            // when every enemy of this fighter is dead.
            if (myBuff.ContainsKey(Buff.BuffType.BEGGING)) {
                List<Stats> enemys = BattleManager.instance.FindEnemy(this);
                int confirm = 0;
                for (int i = 0; i < enemys.Count; i++) {
                    if (enemys[i].condition == Condition.Die) {
                        confirm++;
                    }
                    if(confirm == enemys.Count) {
                        DeActiveBuff(Buff.BuffType.BEGGING);
                    }
                }
            }

            if (myBuff.ContainsKey(Buff.BuffType.STUN)) {
                List<Stats> enemys = BattleManager.instance.FindEnemy(this);
                int confirm = 0;
                for (int i = 0; i < enemys.Count; i++) {
                    if (enemys[i].condition == Condition.Die) {
                        confirm++;
                    }
                    if (confirm == enemys.Count) {
                        DeActiveBuff(Buff.BuffType.STUN);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Heals a share of the missing HP: 40 missing with a value of 0.25 gives back 10.
    /// </summary>
    public void BattleEndReactBuff() {
        if (myBuff.ContainsKey(Buff.BuffType._BASEOFSURVIVE)) {
            RecoveryHP((GetHP()-data.currentHP) * myBuff[Buff.BuffType._BASEOFSURVIVE].value);
        }
    }


    #region Sound
    /// <summary>
    /// Plays a random clip from the array for the state. The int Random.Range leaves out its upper
    /// bound, so every index is valid, and empty arrays are skipped. ETC needs a non-empty clips
    /// array from the caller.
    /// </summary>
    public void SoundPlay(Stats.State state,AudioClip[] clips = null) {
        switch (state) {
            case State.ATTACK:
                if (attackSound.Length > 0)
                    MapAudio.instance.StartUISound(attackSound[UnityEngine.Random.Range(0, attackSound.Length)]);
                break;
            case State.CRITICAL:
                if (criticalSound.Length > 0)
                    MapAudio.instance.StartUISound(criticalSound[UnityEngine.Random.Range(0, criticalSound.Length)]);
                break;
            case State.DAMAGE:
                if (damageSound.Length > 0)
                    MapAudio.instance.StartUISound(damageSound[UnityEngine.Random.Range(0, damageSound.Length)]);
                break;
            case State.DEAD:
                if (dieSound.Length > 0)
                    MapAudio.instance.StartUISound(dieSound[UnityEngine.Random.Range(0, dieSound.Length)]);
                break;
            case State.ETC:
                MapAudio.instance.StartUISound(clips[UnityEngine.Random.Range(0, clips.Length)]);
                break;
        }
    }

    #endregion

    #region LevelSystem

    /// <summary>
    /// At most one level is gained per call, even for a large gain. The player's level-up goes
    /// through LevelUpEffect, which carries over the extra exp and raises maxExp. Summoned units
    /// also level with the same exp, through LevelUp(false), which changes neither curExp nor
    /// maxExp.
    /// </summary>
    public void GetExp(float index) {
        data.curExp += index;
        if (data.curExp >= data.maxExp) {
            data.level++;
            LevelUp(true);
        }
        for (int i = 0; i < units.Count; i++) {
            units[i].data.curExp += index;
            if (units[i].data.curExp >= units[i].data.maxExp) {
                units[i].data.level++;
                units[i].LevelUp(false);
            }
        }
    }

    public void GetGold(int index) {
        data.gold += index;
    }

    public void LevelUpEffect() {
        var lvEffect = Instantiate(BattleManager.instance.levelUpParticle, transform);
        lvEffect.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        lvEffect.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, GetComponent<RectTransform>().rect.height/2);
        if (parent == null) {
            BattleManager.instance.BuffTextEffect("레벨업!", transform);
        }

        // The extra exp carries over: 115 of 100 leaves 15. The new requirement grows by the new
        // level × 10, so reaching level 3 makes it 130.
        float num = data.curExp - data.maxExp;
        data.curExp = num;
        data.maxExp += data.level * 10;
        // maxHP has already grown by this point, so a fighter at 80 HP whose maximum rose from 100
        // to 110 misses 30. It heals 6 plus IMaxHP 10, reaching 96.
        RecoveryHP((GetHP() - data.currentHP) * 20 /100 + data.IMaxHP);

    }

    /// <summary>
    /// Adds each per-level increment. Gold and exp rewards grow by 20% cut down to a whole number:
    /// 10 becomes 12, while 4 gains nothing.
    /// </summary>
    public  void LevelUp(bool effect) {
        data.maxHP += data.IMaxHP;
        data.maxMenTal += data.IMaxMental;
        data.attValue += data.IAtt;
        data.defValue += data.IDef;
        data.attSpeed += data.IAttSpeed;
        data.criticalPer += data.ICritical;
        data.gainGold += (int)((float)data.gainGold * 0.2f);
        data.exp += (int)((float)data.exp * 0.2f);

        if (effect) {
            LevelUpEffect();
        }


    }

    #endregion

    /// <summary>
    /// A health multiplier of 0.5 halves the effective maximum, and every HP ratio and clamp uses
    /// this value.
    /// </summary>
    public float GetHP() {
        return data.maxHP * health;
    }

    /// <summary>
    /// frozen × warm is capped at 1, so warmth can cancel freezing but never raise speed above
    /// base; slow is not capped. With attSpeed 2, slow 0.5, frozen 0.5 and warm 1.5 the result is 2
    /// × 0.5 × 0.75 = 0.75.
    /// </summary>
    public float GetAttackSpeed() {
        float moveSpeed = frozen * warm;
        if(moveSpeed > 1f) {
            moveSpeed = 1f;
        }
        return data.attSpeed * slow * moveSpeed;
    }

    public float GetDefenceValue() {
        return data.defValue * def;
    }


    /// <summary>
    /// Clicking a top-level fighter moves its side's display to it: the current holder's coroutines
    /// stop, then this fighter claims the slots.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {

        if(parent == null) {
            HPAnimationEnd();
            UpdateHPBarUI();
        }
        
    }
    
    /// <summary>
    /// The bar is moved back to the pool before this object is destroyed, so it outlives the
    /// fighter; its buff icons are removed and it is hidden. If this fighter holds its side's
    /// display, the slots are released so that others can claim them.
    /// </summary>
    private void OnDestroy() {
        if(hpBar != null) {
            hpBar.transform.SetParent(BattleManager.instance.hpBarPool);
            hpBar.GetComponent<HPBar>().buffUI.AllDeleteBuff(this,myBuff);
            hpBar.SetActive(false);
        }

        if(BattleManager.currentAnimationPlayerObject != null || BattleManager.currentAnimationMonsterObject!=null) {
            if(BattleManager.currentAnimationMonsterObject == this) {
                HPAnimationEnd();
            }
            if(BattleManager.currentAnimationPlayerObject == this) {
                HPAnimationEnd();
            }
        }
    }
}
