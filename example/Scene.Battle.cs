// The host's part: the battle. The fighter prefabs (one a StatData.Character: CharacterManager.status
// for the hired ones, Resources "Monster/Prefabs" for all of them), Resources "Card/Prefabs" and
// "Buff/Prefabs", the battle canvas with every BattleManager field, the stage banner, the coin-bet
// machine's UI, the forfeit and the map/battle split buttons.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Ch = StatData.Character;
using Att = Skill.AttackType;
using Tgt = Skill.SkillTarget;
using Val = Skill.SkillValueType;
using On = Skill.SkillBuffTarget;
using BT = Buff.BuffType;
using It = Item.ItemType;
using Ev = GameManager.eventType;

public partial class Scene
{
    /// <summary>The machine's panel, its bet buttons and the coin panel (the tutorial points at them).</summary>
    public GameObject gotchaMachine, gotchaClick, gotchaRight, coinPanel, battleInterface;
    /// <summary>Shared blanks: the bullet every casting fires and the effect every particle field gets.</summary>
    public GameObject battleBullet, battleEffect;

    /// <summary>A fighter: hire rarity (-1: a monster only), whether its plain attack is ranged, its
    /// special move (name, attack type, target, value type and value, shots, the buff it carries,
    /// on whom, for how long and how much), the item it may drop, its units, and the tower event its
    /// special move sets off on the battle's section (NORMAL: none).</summary>
    sealed class FighterRow
    {
        public Ch c; public int epic; public bool ranged; public string name; public Att att; public Tgt target; public Val vt;
        public float value; public int shots; public BT buff; public On on; public float time, bv; public It drop; public Ch unit; public int units; public Ev ev;
    }

    static FighterRow Fighter(Ch c, int epic, bool ranged, string name, Att att, Tgt target, Val vt, float value, int shots,
        BT buff, On on, float time, float bv, It drop, Ch unit = 0, int units = 0, Ev ev = Ev.NORMAL)
    {
        return new FighterRow { c = c, epic = epic, ranged = ranged, name = name, att = att, target = target, vt = vt, value = value,
            shots = shots, buff = buff, on = on, time = time, bv = bv, drop = drop, unit = unit, units = units, ev = ev };
    }

    static readonly FighterRow[] fighterTable =
    {
        Fighter(Ch.GreenSlime, -1, false, "끈적 몸통박치기", Att.MELEE, Tgt.Enemy, Val.MULTI, 1.2f, 1, BT.GLUE, On.Target, 5, 0.1f, It.GLUEARMOR),
        Fighter(Ch.RedBird, -1, true, "깃털 폭풍", Att.RANGE, Tgt.Enemy, Val.MULTI, 0.6f, 3, BT.NORMAL, On.Target, 0, 0, It.DEXHAND),
        Fighter(Ch.FireMan, -1, true, "불덩이", Att.RANGE, Tgt.Enemy, Val.ADD, 5, 1, BT.FIRE, On.Target, 3, 6, It.FIREARMOR, ev: Ev.EXPLOSION),
        Fighter(Ch.RedSlime, -1, false, "부풀기", Att.MELEE, Tgt.Self, Val.FIX, 0, 1, BT.VITALUP, On.Self, 10, 0.2f, It.STRONGBODY),
        Fighter(Ch.CrazyMan, -1, false, "식사 준비", Att.MELEE, Tgt.Enemy, Val.MULTI, 1.3f, 1, BT.LUNCHTIME, On.Self, 8, 0, It.DRUG),
        Fighter(Ch.FIGHTER, 0, false, "돌진", Att.Charge, Tgt.Enemy, Val.MULTI, 1.5f, 1, BT.STUN, On.Target, 2, 0, It.NONE),
        Fighter(Ch.HUNTER, 0, true, "표식 사격", Att.RANGE, Tgt.Enemy, Val.MULTI, 1f, 3, BT.TARGET, On.Target, 5, 1, It.NONE),
        Fighter(Ch.TRIBE, 1, true, "새 부르기", Att.MELEE, Tgt.Self, Val.FIX, 0, 1, BT.BIRDHELP, On.Self, 10, 0, It.NONE),
        Fighter(Ch.ARMY, 2, true, "일제 사격", Att.RANGE, Tgt.AllEnemy, Val.MULTI, 0.8f, 1, BT.NORMAL, On.Target, 0, 0, It.NONE, Ch.ARMY_U, 4),
        Fighter(Ch.ARMY_U, -1, true, "사격", Att.RANGE, Tgt.Enemy, Val.MULTI, 1f, 1, BT.NORMAL, On.Target, 0, 0, It.NONE),
        Fighter(Ch.Begger, -1, false, "구걸", Att.MELEE, Tgt.Self, Val.FIX, 0, 1, BT.BEGGING, On.Self, 10, 0, It.DIVIOUS),
        Fighter(Ch.Wolf, -1, false, "물어뜯기", Att.Charge, Tgt.Enemy, Val.MULTI, 1.3f, 1, BT.BLOOD, On.Target, 10, 5, It.SCARMAKE, ev: Ev.DARKNESS),
        Fighter(Ch.SHIELDMAN, 3, false, "방패 치기", Att.MELEE, Tgt.Enemy, Val.SHIELDPERCENT, 0.5f, 1, BT.SHIELDBREAK, On.Target, 5, 0.2f, It.NONE),
        Fighter(Ch.PurpleSlime, -1, false, "보라색 덩어리", Att.MELEE, Tgt.Enemy, Val.MULTI, 1f, 1, BT.PURPLELUMP, On.Target, 6, 8, It.PURPLELIQUID, Ch.PurpleSlime_U, 2),
        Fighter(Ch.PurpleSlime_U, -1, false, "덩어리 치기", Att.MELEE, Tgt.Enemy, Val.MULTI, 1f, 1, BT.NORMAL, On.Target, 0, 0, It.NONE),
    };

    /// <summary>Buff prefab values that differ from the default {time 5, addValue 1, maxCount 0}.</summary>
    static readonly Dictionary<BT, float[]> buffValues = new Dictionary<BT, float[]>
    {
        { BT.GUARD, new[] { 10f, 10, 0 } }, { BT.EATTING, new[] { 0f, 5, 0 } }, { BT.STUN, new[] { 2f, 0, 0 } },
        { BT.FROZEN, new[] { 5f, 0.3f, 3 } }, { BT.GLUE, new[] { 5f, 0.1f, 5 } }, { BT.FIRE, new[] { 3f, 10, 5 } },
        { BT.FIGHTER, new[] { 0f, 0.3f, 0 } }, { BT.HUNTER, new[] { 0f, 10, 0 } }, { BT.LUNCHTIME, new[] { 8f, 0, 0 } },
        { BT.DARK, new[] { 5f, 0.3f, 3 } }, { BT.STEAL, new[] { 3f, 0, 0 } }, { BT.HEAL, new[] { 1f, 20, 0 } },
        { BT.BEGGING, new[] { 10f, 0, 0 } }, { BT.BLOOD, new[] { 10f, 5, 0 } }, { BT.BLOODSTARVE, new[] { 5f, 0.2f, 5 } },
        { BT.BIRDHELP, new[] { 10f, 0, 0 } }, { BT.VITALUP, new[] { 10f, 0.2f, 0 } }, { BT.SHIELDBREAK, new[] { 5f, 0.2f, 0 } },
        { BT.WARM, new[] { 10f, 0.2f, 0 } }, { BT.PURPLELUMP, new[] { 6f, 8, 5 } }, { BT.RETURNPURPLE, new[] { 1f, 0, 0 } },
        { BT._DRUG, new[] { 30f, 5, 0 } },
    };

    /// <summary>The target a card of each Card.CardType is dropped on (Card.UseCard, the tutorial's demos).</summary>
    static readonly Card.CardTarget[] cardTargets =
    {
        Card.CardTarget.Monster, Card.CardTarget.Monster, Card.CardTarget.TowerTarget, Card.CardTarget.Tower,
        Card.CardTarget.Ground, Card.CardTarget.Player, Card.CardTarget.Monster,
    };

    partial void BuildBattle()
    {
        // Every field is set here: Fill's blanks in player or arrow would stop MakePlayer and the aim.
        toFill.Remove(bm);
        battleEffect = BattleEffect("effect");
        battleBullet = Make("bullet", prefabs.transform, typeof(Image), typeof(RangeAttack));
        RangeAttack bullet = Serialized(battleBullet.GetComponent<RangeAttack>());
        bullet.rangeEffect = battleEffect;
        BuildBuffsAndCards();
        BuildFighters();

        // The battle view, under the UI half of the screen that MapSizeChange enlarges.
        GameObject canvas = gm.battleCanvas = Make("battleCanvas", gm.uiPanel, typeof(Canvas));
        Transform c = canvas.transform;
        Serialized(bm);
        bm.backGround = Make("backGround", c, typeof(Image));
        GameManager.eventType[] events = (GameManager.eventType[])Enum.GetValues(typeof(GameManager.eventType));
        bm.particleArray = Array.ConvertAll(events, e => new BattleManager.RoomParticleStruct { type = e, particle = Make(e + "Particle", bm.backGround.transform) });
        foreach (BattleManager.RoomParticleStruct p in bm.particleArray) p.particle.SetActive(false);
        bm.players = Make("players", c).transform;
        bm.players.localPosition = new Vector3(-300, 0);
        bm.monsters = Make("monsters", c).transform;
        bm.monsters.localPosition = new Vector3(300, 0);
        bm.bulletPool = Make("bulletPool", c).transform;
        bm.hpBarPool = Make("hpBarPool", c).transform;
        HPBar bar = Fill(Prefab<HPBar>("hpBar"));
        bar.buffUI = Make<BuffUI>("buffUI", bar.transform);
        bar.buffUI.gameObject.AddComponent<GridLayoutGroup>();
        bm.hpBarPrefab = bar.gameObject;
        bm.aimPrefab = Prefab<Image>("aim").gameObject;
        bm.arrowPrerfab = Prefab<Image>("arrow").gameObject;
        bm.healParticle = BattleEffect("healParticle");
        bm.explosionParticle = BattleEffect("explosionParticle");
        bm.levelUpParticle = BattleEffect("levelUpParticle");
        bm.SummonEffect = BattleEffect("SummonEffect");

        // The side panels: the shown fighter's bars, name, buffs (a tap opens the info panel) and
        // the character info popup.
        bm.playerUI = Make("playerUI", c, typeof(Image));
        bm.monsterUI = Make("monsterUI", c, typeof(Image));
        FieldsUnder(bm, bm.playerUI.transform, "hpImage", "hpImageY", "hpImageG", "mtImage", "nameText", "hpText", "playerDead");
        FieldsUnder(bm, bm.monsterUI.transform, "monsterhpImage", "monsterhpImageY", "monsterhpImageG", "monstermtImage", "monsterName", "monsterhpText", "monsterDead");
        bm.playerBuff = SideBuffs("playerBuff", bm.playerUI.transform, true);
        bm.monsterBuff = SideBuffs("monsterBuff", bm.monsterUI.transform, false);
        bm.playerBuffInfo = InfoPanel("playerBuffInfo", bm.playerUI.transform);
        bm.monsterBuffInfo = InfoPanel("monsterBuffInfo", bm.monsterUI.transform);
        bm.playerDead.SetActive(false);
        bm.monsterDead.SetActive(false);
        MakeButton("playerInfoButton", bm.playerUI.transform, bm.ShowCharacterInformationPlayer);
        MakeButton("monsterInfoButton", bm.monsterUI.transform, bm.ShowCharacterInformationMonster);
        // The popup is the hire area's paper, closed by its close button.
        GameObject info = UnityEngine.Object.Instantiate(gm.selectCharacterGotcha.paper, c);
        info.name = "characterInfo";
        bm.characterInfo = info.GetComponent<SelectCharacter>();
        bm.characterInfo.closeButton.onClick.RemoveAllListeners();
        Bind(bm.characterInfo.closeButton, bm.characterInfo.CloseCharacterInfo);
        bm.characterInfo.selectButton.gameObject.SetActive(false);
        info.SetActive(false);

        // The hand of cards, six to a page.
        CardDeck deck = bm.cardDeck = Make<CardDeck>("cardDeck", c);
        deck.Bottom = Make("Bottom", prefabs.transform, typeof(SpringJoint2D));
        deck.poolTransform = Make("cardPool", deck.transform).transform;
        deck.maxDeckCount = 6;
        deck.left = MakeButton("cardLeft", c, deck.Left).gameObject;
        deck.right = MakeButton("cardRight", c, deck.Right).gameObject;
        deck.left.SetActive(false);
        deck.right.SetActive(false);

        // The coin-bet machine: the hero's balls, the bet, auto, and both sides' coins.
        gotchaMachine = Make("gotchaMachine", c, typeof(Image));
        Transform m = gotchaMachine.transform;
        GotchaBall ball = Prefab<GotchaBall>("ball");
        ball.image = ball.gameObject.AddComponent<Image>();
        gotcha.ballPrefab = ball.gameObject;
        gotcha.ballParent = Make("ballParent", m).transform;
        gotcha.coinText = Make<Text>("coinText", m);
        gotchaClick = MakeButton("gotchaClick", m, gotcha.Click).gameObject;
        gotchaRight = MakeButton("gotchaRight", m, gotcha.Right).gameObject;
        gotcha.autoImage = MakeButton("gotchaAuto", m, gotcha.Auto).GetComponent<Image>();
        coinPanel = Make("coinPanel", m);
        FieldsUnder(bm, coinPanel.transform, "PlayerCoinText", "PlayerCoinImage", "MonsterCoinText", "MonsterCoinImage");

        // Forfeit and the map/battle split.
        battleInterface = Make("battleInterface", c);
        MakeButton("suicideButton", battleInterface.transform, bm.OpenSuicide);
        gm.mapSizeButton = MakeButton("mapSizeButton", battleInterface.transform, gm.MapSizeButtonTouch);
        bm.suicidePanel = Panel("suicidePanel", c);
        MakeButton("suicideYesButton", bm.suicidePanel.transform, bm.Suicide);
        MakeButton("suicideNoButton", bm.suicidePanel.transform, bm.CloseSuicide);

        // The stage banner "F - S": its clip's end event CloseAnimation leads to StartBattle.
        StageAlarm alarm = gm.stageAlarm = Make<StageAlarm>("stageAlarm", c);
        alarm.panel = alarm.gameObject.AddComponent<Image>();
        alarm.textPanel = Make<Text>("textPanel", alarm.transform);
        alarm.textBack = Make<Image>("textBack", alarm.transform);
        alarm.BGM = new AudioClip { name = "battleBGM" };
        alarm.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(
            new AnimationClip { name = "BattleStart", length = 1.5f, events = new[] { new AnimationEvent { time = 1.5f, functionName = "CloseAnimation" } } });
        alarm.gameObject.SetActive(false);
        canvas.SetActive(false);
    }

    /// <summary>Resources "Buff/Prefabs": every BuffType but NORMAL (no buff). Character and item
    /// buffs last the whole battle (noTimer), except _DRUG whose end stuns; GLUE starts at factor 1.
    /// "Card/Prefabs": a card a CardType, a Rigidbody2D for its anchor's spring.</summary>
    void BuildBuffsAndCards()
    {
        foreach (BT type in Enum.GetValues(typeof(BT)))
        {
            if (type == BT.NORMAL) continue;
            Buff buff = Serialized(Make(type.ToString(), prefabs.transform, typeof(Image), typeof(Buff)).GetComponent<Buff>());
            FieldsUnder(buff, buff.transform, "image", "countText");
            buff.effect = battleEffect;
            float[] v;
            if (!buffValues.TryGetValue(type, out v)) v = new[] { 5f, 1, 0 };
            buff.type = type;
            buff.time = v[0];
            buff.addValue = v[1];
            buff.maxCount = (int)v[2];
            buff.maxValue = type == BT.SHIELDBREAK ? 0.6f : 0;
            buff.value = type == BT.GLUE ? 1 : 0;
            string name = type.ToString();
            buff.noTimer = v[0] == 0 || (name.StartsWith("_") && type != BT._DRUG) || Enum.IsDefined(typeof(Ch), name);
            Resources.Register("Buff/Prefabs", buff.gameObject);
        }
        foreach (Card.CardType type in Enum.GetValues(typeof(Card.CardType)))
        {
            Card card = Serialized(Make(type.ToString(), prefabs.transform, typeof(Image), typeof(Card), typeof(Rigidbody2D)).GetComponent<Card>());
            FieldsUnder(card, card.transform, "category", "cardName", "descreption");
            card.effect = battleEffect;
            card.type = type;
            card.targetType = cardTargets[(int)type];
            card.cardName.text = type.ToString();
            card.outline = card.gameObject.AddComponent<Outline>();
            card.curve = new AnimationCurve(new Keyframe(0, 5), new Keyframe(0.5f, 20));
            Resources.Register("Card/Prefabs", card.gameObject);
        }
    }

    /// <summary>A fighter a character: a plain Attack (melee or ranged) and a Guard (NORMAL), its
    /// special move (SKILL), which may also set off a tower event (an EVENT casting); CrazyMan also
    /// eats his lunch and PurpleSlime calls its lumps home (AFTERSKILL skills the buffs queue or fire).</summary>
    void BuildFighters()
    {
        Dictionary<Ch, Stats> made = new Dictionary<Ch, Stats>();
        List<CharacterManager.CharacterStatus> status = new List<CharacterManager.CharacterStatus>();
        foreach (FighterRow r in fighterTable)
        {
            List<Skill.SkillCasting> special = new List<Skill.SkillCasting>
            {
                BattleCasting(Skill.SkillType.SKILL, r.vt, r.value, r.att == Att.RANGE, r.shots, r.buff, r.on, r.time, r.bv),
            };
            List<Skill> skills = new List<Skill>
            {
                BattleSkill("공격", "Attack", Skill.SkillOrNormal.NORMAL, r.ranged ? Att.RANGE : Att.MELEE, Tgt.Enemy, "적을 공격합니다.",
                    BattleCasting(Skill.SkillType.ATTACK, Val.MULTI, 1, r.ranged)),
                BattleSkill("방어", "Guard", Skill.SkillOrNormal.NORMAL, Att.MELEE, Tgt.Self, "buffValue0만큼 피해를 막습니다.",
                    BattleCasting(Skill.SkillType.SKILL, Val.FIX, 0, false, 1, BT.GUARD, On.Self, 0, 10)),
            };
            if (r.c == Ch.CrazyMan)
                skills.Add(BattleSkill("식사", "EatLunch", Skill.SkillOrNormal.AFTERSKILL, Att.MELEE, Tgt.Self, "먹은 만큼 회복합니다.",
                    BattleCasting(Skill.SkillType.SKILL, Val.FIX, 0, false, 1, BT.HEAL, On.Self)));
            if (r.c == Ch.PurpleSlime)
            {
                special.Add(BattleCasting(Skill.SkillType.SKILL, Val.FIX, 0, false, 1, BT.RETURNPURPLE, On.Self));
                skills.Add(BattleSkill("귀환", "ReturnHome", Skill.SkillOrNormal.AFTERSKILL, Att.RANGE, Tgt.Enemy, "덩어리가 돌아와 회복시킵니다.",
                    BattleCasting(Skill.SkillType.SKILL, Val.FIX, 0, true, 1, BT.HEAL, On.Target)));
            }
            if (r.ev != Ev.NORMAL)
            {
                // The event falls on the battle's section (CURRENT) at once, to every client of the tower;
                // darkness stays there and is stored, a blast passes (stored, it would replay on each load).
                Skill.SkillCasting cast = BattleCasting(Skill.SkillType.EVENT, Val.FIX, 0, false);
                cast.eventSkill = r.ev;
                cast.eventDistrict = GameManager.EventDistrict.CURRENT;
                cast.eventSend = GameManager.EventSend.Immediately;
                cast.eventDB = r.ev == Ev.EXPLOSION ? GameManager.DB.NOTNEED : GameManager.DB.NEED;
                special.Add(cast);
            }
            string desc = r.vt == Val.MULTI ? "공격력의 percent0% 피해. " : r.vt == Val.ADD ? "공격력 + value0 피해. " : r.vt == Val.SHIELDPERCENT ? "방어의 percent0% 추가 피해. " : "";
            if (r.buff != BT.NORMAL) desc += "효과 buffTime0초.";
            skills.Add(BattleSkill(r.name, "Skill", Skill.SkillOrNormal.SKILL, r.att, r.target, desc, special.ToArray()));

            GameObject fighter = Make(r.c.ToString(), prefabs.transform);
            Stats st = Serialized(Make<Stats>(r.c.ToString(), fighter.transform));
            st.gameObject.AddComponent<Image>();
            st.data = new StatData { character = r.c, characterName = r.c.ToString() };
            st.mySkill = skills.ToArray();
            st.coin = 3;
            st.maxCoin = 5;
            st.specialItemChance = 0.25f;
            if (r.drop != It.NONE) st.dropItem = new[] { new Stats.ItemPercentage { item = r.drop, chance = 1 } };
            FinishFighter(st);
            made[r.c] = st;
            Resources.Register("Monster/Prefabs", fighter);
            if (r.epic >= 0)
                status.Add(new CharacterManager.CharacterStatus { character = r.c, epic = (CharacterManager.EpicType)r.epic, playerPrefab = fighter });
        }
        foreach (FighterRow r in fighterTable)
            if (r.units > 0)
            {
                GameObject[] units = new GameObject[r.units];
                for (int i = 0; i < r.units; i++) units[i] = made[r.unit].transform.parent.gameObject;
                made[r.c].unitSet = units;
            }
        chars.status = status.ToArray();
    }

    /// <summary>Gives a fighter (a Stats or an Orb on a child of its root) what the engine needs to
    /// play its skills: empty sound and drop arrays, the battle particles, every casting's bullet
    /// (fired from the fighter itself) and an Animator with a clip per skill animationName, long
    /// enough for the SkillCast/EndSpeed events SkiilAnimation sets, plus "Dead" whose end calls
    /// DieAnimationEnd and "Respawn", which Dead leads to when Respawn clears it, whose end calls
    /// RespawnComplete.</summary>
    public void FinishFighter(Stats st)
    {
        Serialized(st);
        if (st.damageParticle == null) st.damageParticle = battleEffect;
        if (st.dieParticle == null) st.dieParticle = battleEffect;
        List<AnimationClip> clips = new List<AnimationClip>();
        foreach (Skill skill in st.mySkill)
        {
            for (int i = 0; i < skill.casting.Length; i++)
            {
                Skill.SkillCasting cast = skill.casting[i];
                if (cast.rangePrefab == null) cast.rangePrefab = battleBullet;
                if (cast.rangeLoc == null) cast.rangeLoc = st.transform;
                if (cast.clips == null) cast.clips = new AudioClip[0];
                if (cast.bulletData == null) cast.bulletData = new BulletData();
                skill.casting[i] = cast;
            }
            if (skill.desc == null) skill.desc = "";
            clips.Add(new AnimationClip { name = skill.animationName, length = skill.endTime / skill.skillFPS + 0.1f });
        }
        clips.Add(new AnimationClip { name = "Dead", length = 0.5f, events = new[] { new AnimationEvent { time = 0.5f, functionName = "DieAnimationEnd" } } });
        st.animator = st.GetComponent<Animator>() ?? st.gameObject.AddComponent<Animator>();
        clips.Add(new AnimationClip { name = "Respawn", length = 0.5f, events = new[] { new AnimationEvent { time = 0.5f, functionName = "RespawnComplete" } } });
        st.animator.runtimeAnimatorController = new RuntimeAnimatorController(clips.ToArray()) { exits = { { "Dead", "Respawn" } } };
    }

    /// <summary>A skill whose clip casts at frames 6 (one casting) or 4 and 8 (two) and ends at 12, at 12 fps.</summary>
    static Skill BattleSkill(string name, string animation, Skill.SkillOrNormal kind, Att att, Tgt target, string desc, params Skill.SkillCasting[] castings)
    {
        float[] times = castings.Length == 1 ? new[] { 6f } : new[] { 4f, 8f };
        return new Skill { skillName = name, animationName = animation, attType = att, skillOrNormal = kind, SkillTime = times,
            endTime = 12, skillFPS = 12, target = target, casting = castings, desc = desc };
    }

    /// <summary>One casting: ATTACK deals attValue, SKILL deals by its value type and gives its buff.
    /// A ranged one flies 20 units a frame straight at its target; a melee one lands at once.</summary>
    static Skill.SkillCasting BattleCasting(Skill.SkillType type, Val vt, float value, bool ranged, int shots = 1,
        BT buff = BT.NORMAL, On on = On.Target, float time = 0, float buffValue = 0)
    {
        return new Skill.SkillCasting { skillType = type, valueType = vt, value = value, buff = buff, buffTarget = on, buffTime = time,
            buffValue = buffValue, buffCount = 1, clips = new AudioClip[0],
            bulletData = new BulletData { style = ranged ? BulletData.Style.Range : BulletData.Style.Meele, multiShot = shots, rangeSpeed = 20, slowTime = 0 } };
    }

    /// <summary>A blank effect prefab that removes itself after a second.</summary>
    GameObject BattleEffect(string name)
    {
        GameObject effect = Make(name, prefabs.transform, typeof(Image));
        effect.AddComponent<DestroyByTime>().time = 1;
        return effect;
    }

    /// <summary>A side's buff grid: a tap opens that side's info panel.</summary>
    static BuffUI SideBuffs(string name, Transform parent, bool player)
    {
        BuffUI ui = Make<BuffUI>(name, parent);
        ui.gameObject.AddComponent<Image>();
        ui.gameObject.AddComponent<GridLayoutGroup>();
        ui.isUI = true;
        ui.isPlayerUI = player;
        return ui;
    }

    /// <summary>A side's buff info panel (hidden; a tap closes it) with its row prefab BuffInfo.</summary>
    BuffInfoPanel InfoPanel(string name, Transform parent)
    {
        BuffInfoPanel panel = Make<BuffInfoPanel>(name, parent);
        panel.gameObject.AddComponent<Image>();
        panel.panel = Make("panel", panel.transform, typeof(GridLayoutGroup));
        BuffInfo row = Prefab<BuffInfo>("BuffInfo");
        FieldsUnder(row, row.transform, "image", "buffName", "desc");
        panel.element = row.gameObject;
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>Fills the named UI fields of the component with children of parent named after them.</summary>
    static void FieldsUnder(Component component, Transform parent, params string[] fields)
    {
        foreach (string name in fields)
        {
            FieldInfo field = component.GetType().GetField(name);
            field.SetValue(component, field.FieldType == typeof(GameObject) ? (object)Make(name, parent, typeof(Image)) : Make(name, parent, field.FieldType).GetComponent(field.FieldType));
        }
    }
}
