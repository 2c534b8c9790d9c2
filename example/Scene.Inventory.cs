// The host's part: the inventory and equipment area of the main scene (shared/jobs.md §10): the
// storage, battle, local and result bags with their slots, the item information panel, the
// equipment slots, the buttons that open and close them, and the item prefabs that ItemManager
// loads from Resources "Items/Prefabs" (one a Item.ItemType, plain values from one table).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
    /// <summary>Plain values of every item type: equip type, rarity, buff, value, time, count,
    /// name, description (Item.Awake fills value, percent, time and count; an orb's come from its
    /// first skill). Special items stay out of the random drop pools.</summary>
    static readonly Dictionary<Item.ItemType, ItemData> itemTable = new Dictionary<Item.ItemType, ItemData>
    {
        { Item.ItemType.HPPORTION, ItemRow(Item.EquipType.USE, Item.Epic.Normal, Buff.BuffType.NORMAL, 30, 0, 0, "체력 물약", "체력을 value 회복합니다.") },
        { Item.ItemType.MTPORTION, ItemRow(Item.EquipType.USE, Item.Epic.Normal, Buff.BuffType.NORMAL, 30, 0, 0, "정신력 물약", "정신력을 value 회복합니다.") },
        { Item.ItemType.FROZENSIENTIST, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Rare, Buff.BuffType._FROZENSIENTIST, 6, 0, 1, "얼음 과학자", "게임이 시작될 때 액체 질소 카드를 value개 얻습니다.") },
        { Item.ItemType.STONE, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Normal, Buff.BuffType._STONE, 0.1f, 0, 1, "돌맹이", "행동할 때 percent% 확률로 돌맹이를 던져 기절시킵니다.") },
        { Item.ItemType.BASEOFSURVIVE, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Normal, Buff.BuffType._BASEOFSURVIVE, 0.1f, 0, 1, "생존 기초서", "전투가 끝난 뒤 잃은 체력의 percent%를 회복합니다.") },
        { Item.ItemType.BLUEORB, ItemRow(Item.EquipType.Orb, Item.Epic.Magic, Buff.BuffType.NORMAL, 0, 0, 0, "푸른 오브", "time초마다 주인에게 보호막을 씌웁니다.") },
        { Item.ItemType.REDORB, ItemRow(Item.EquipType.Orb, Item.Epic.Magic, Buff.BuffType.NORMAL, 0, 0, 0, "붉은 오브", "count번 공격할 때마다 적을 공격합니다.") },
        { Item.ItemType.DRUG, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Normal, Buff.BuffType._DRUG, 5, 0, 1, "약물", "공격력이 value 오릅니다.") },
        { Item.ItemType.WOODARMOR, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Normal, Buff.BuffType._ARMOR, 5, 0, 1, "나무 갑옷", "매 전투 시작시 방어도가 value 오릅니다.") },
        { Item.ItemType.EYEATTACKER, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Magic, Buff.BuffType._EYEATTACKER, 0.1f, 0, 1, "눈 찌르기", "명중률이 percent% 낮아지지만 방어력을 무시합니다.") },
        { Item.ItemType.DIVIOUS, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Magic, Buff.BuffType._DIVIOUS, 0.5f, 0, 1, "교활함", "체력이 percent% 이상일 때 \"나쁜짓\" 카드를 얻습니다.") },
        { Item.ItemType.METALARMOR, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Rare, Buff.BuffType._ARMOR, 10, 0, 1, "철 갑옷", "매 전투 시작시 방어도가 value 오릅니다.") },
        { Item.ItemType.DEXHAND, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Rare, Buff.BuffType._DEXHAND, 1, 0, 1, "재빠른 손", "공격시 value번 더 공격합니다.") },
        { Item.ItemType.WINTERORB, ItemRow(Item.EquipType.Orb, Item.Epic.Rare, Buff.BuffType.NORMAL, 0, 0, 0, "겨울 오브", "피격될 때 적을 얼립니다.") },
        { Item.ItemType.TRIPLEORB, ItemRow(Item.EquipType.Orb, Item.Epic.Power, Buff.BuffType.NORMAL, 0, 0, 0, "세 갈래 오브", "count번 공격할 때마다 적을 세 번 공격합니다.") },
        { Item.ItemType.STRONGBODY, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Magic, Buff.BuffType._ARMOR, 8, 0, 1, "강한 몸", "매 전투 시작시 방어도가 value 오릅니다.") },
        { Item.ItemType.SCARMAKE, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Magic, Buff.BuffType._SCARMAKE, 0.2f, 0, 1, "상처 내기", "공격시 percent% 확률로 \"피냄새\"를 줍니다.") },
        { Item.ItemType.GLUEARMOR, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Rare, Buff.BuffType._GLUEARMOR, 3, 0, 1, "끈적한 갑옷", "피격시 상대를 끈적하게 만듭니다.") },
        { Item.ItemType.WINTERCLOTH, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Normal, Buff.BuffType.NORMAL, 0, 0, 0, "겨울 옷", "추위를 막아 줍니다.") },
        { Item.ItemType.FIREARMOR, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Power, Buff.BuffType._FIREARMOR, 0.5f, 0, 1, "방화복", "불에 대한 피해가 percent% 줄어듭니다.") },
        { Item.ItemType.PURPLELIQUID, ItemRow(Item.EquipType.CHARACTER, Item.Epic.Power, Buff.BuffType.NORMAL, 0, 0, 0, "보라색 액체", "끈적한 보라색 액체입니다.", true) },
    };

    static ItemData ItemRow(Item.EquipType equip, Item.Epic epic, Buff.BuffType buff, float value, float time, int count, string name, string description, bool special = false)
    {
        return new ItemData(Item.ItemType.NONE) { equipType = equip, epic = epic, buff = buff, value = value, time = time, count = count, itemName = name, description = description, special = special };
    }

    partial void BuildInventory()
    {
        BuildItems();
        Transform at = root.transform;

        // The storage bag (opened with inventoryButton) and the battle bag editor (editButton).
        gm.inventory = Panel("inventory", at);
        inv.inventorySpace = Slots("inventorySpace", gm.inventory.transform, 16, InventoryBag.BagType.NORMAL);
        inv.closeServer = Bind(Make("inventoryCloseButton", gm.inventory.transform, typeof(Image)), gm.CloseInventory);
        gm.inventoryCloseButton = inv.closeServer.gameObject;
        gm.battleInventory = Panel("battleInventory", at);
        inv.battleInventorySpace = Slots("battleInventorySpace", gm.battleInventory.transform, 6, InventoryBag.BagType.BATTLE);
        inv.upButton = Bind(Make("upButton", gm.battleInventory.transform, typeof(Image)), inv.InvenToBattle);
        inv.downButton = Bind(Make("downButton", gm.battleInventory.transform, typeof(Image)), inv.BattleToInven);
        inv.upButton.gameObject.SetActive(false);
        inv.downButton.gameObject.SetActive(false);
        // inventoryButton -> OpenInventory and editButton -> OpenEditBattleInventory are in the main menu.

        // The bag carried in a run and what is kept or lost after it.
        gm.localInventory = Panel("localInventory", at);
        inv.localInventorySpace = Slots("localInventorySpace", gm.localInventory.transform, 6, InventoryBag.BagType.LOCAL);
        Bind(Make("localInventoryButton", (battleInterface ?? root).transform, typeof(Image)), gm.OpenLocalInventory); // the run's bag button
        inv.resultInventorySpace = Slots("resultInventorySpace", Make("resultInventory", at).transform, 12, InventoryBag.BagType.BATTLEEND);
        inv.closePrefab = Prefab<Image>("closePrefab").gameObject; // covers a lost item on the result bag
        Make("x", inv.closePrefab.transform, typeof(Image));

        // Equipment: the orb and five character items, as on the server and for the run.
        gm.equipment = Panel("equipment", at);
        eq.orbBag = Slots("orbBag", gm.equipment.transform, 1, InventoryBag.BagType.NORMAL);
        eq.characterBag = Slots("characterBag", gm.equipment.transform, 5, InventoryBag.BagType.NORMAL);
        Bind(Make("equipmentCloseButton", gm.equipment.transform, typeof(Image)), gm.CloseEquipment);
        Bind(Make("equipmentButton", (gm.mainMenu ?? root).transform, typeof(Image)), gm.OpenEquipment);
        gm.localEquipment = Panel("localEquipment", at);
        eq.localOrbBag = Slots("localOrbBag", gm.localEquipment.transform, 1, InventoryBag.BagType.LOCAL);
        eq.localCharacterBag = Slots("localCharacterBag", gm.localEquipment.transform, 5, InventoryBag.BagType.LOCAL);
        // Serialized fields Unity would never leave null (Fill gives the lists).
        eq.orb = new ItemData(Item.ItemType.NONE);
        eq.localOrb = new ItemData(Item.ItemType.NONE);

        // The item information panel and its buttons.
        InventoryInformation info = inv.information = Make<InventoryInformation>("information", at);
        Transform panel = (info.informationPanel = Panel("informationPanel", info.transform)).transform;
        info.itemName = Make<Text>("itemName", panel);
        info.description = Make<Text>("description", panel);
        info.itemImage = Make<InventoryBag>("itemImage", panel);
        info.equipButton = Bind(Make("equipButton", panel, typeof(Image)), info.UseItem).gameObject;
        info.unEquipButton = Bind(Make("unEquipButton", panel, typeof(Image)), info.UseItem).gameObject;
        info.useButton = Bind(Make("useButton", panel, typeof(Image)), info.UseItem).gameObject;
        info.dropButton = Bind(Make("dropButton", panel, typeof(Image)), info.DropItem).gameObject;
        info.closeButton = Bind(Make("closeButton", panel, typeof(Image)), info.CloseInformation).gameObject;
        info.yesButton = Bind(Make("yesButton", panel, typeof(Image)), info.CloseInformation).gameObject;
        info.buyButton = Make("buyButton", panel, typeof(Image), typeof(Button)); // no BUY item exists
    }

    /// <summary>Slots name0..nameN-1 of one bag type; each holds at most one item object.</summary>
    static InventoryBag[] Slots(string name, Transform parent, int count, InventoryBag.BagType type)
    {
        InventoryBag[] slots = new InventoryBag[count];
        for (int i = 0; i < count; i++)
        {
            slots[i] = Make(name + i, parent, typeof(Image), typeof(InventoryBag)).GetComponent<InventoryBag>();
            slots[i].type = type;
        }
        return slots;
    }

    /// <summary>ItemManager's Resources "Items/Prefabs": an Image + Item prefab a type (NONE and
    /// SOLD_OUT are never looked up), and the drop chances by character grade.</summary>
    void BuildItems()
    {
        foreach (Item.ItemType type in Enum.GetValues(typeof(Item.ItemType)))
        {
            if (type == Item.ItemType.NONE || type == Item.ItemType.SOLD_OUT) continue;
            ItemData row = itemTable[type];
            Item item = Make(type.ToString(), prefabs.transform, typeof(Image), typeof(Item)).GetComponent<Item>();
            item.data = ItemRow(row.equipType, row.epic, row.buff, row.value, row.time, row.count, row.itemName, row.description, row.special);
            item.data.item = type;
            if (type == Item.ItemType.STONE) // Stats.ActionReactBuff casts it without an animation
            {
                item.data.skill = BattleSkill(row.itemName, "Stone", Skill.SkillOrNormal.SKILL, Skill.AttackType.RANGE, Skill.SkillTarget.Enemy, "",
                    BattleCasting(Skill.SkillType.SKILL, Skill.SkillValueType.FIX, 5, true, 1, Buff.BuffType.STUN, Skill.SkillBuffTarget.Target, 1));
                item.data.skill.casting[0].rangePrefab = battleBullet;
            }
            if (row.equipType == Item.EquipType.Orb) item.data.orbObject = OrbPrefab(type);
            Resources.Register("Items/Prefabs", item.gameObject);
        }
        items.chances = new[]
        {
            Chances(StatData.CharacterGrade.VERYWEAK, 0.8f, 0.2f, 0, 0),
            Chances(StatData.CharacterGrade.WEAK, 0.6f, 0.3f, 0.1f, 0),
            Chances(StatData.CharacterGrade.NORMAL, 0.4f, 0.35f, 0.2f, 0.05f),
            Chances(StatData.CharacterGrade.STRONG, 0.2f, 0.3f, 0.35f, 0.15f),
        };
    }

    static ItemManager.CharacterGradeChance Chances(StatData.CharacterGrade grade, params float[] byEpic)
    {
        ItemManager.ItemEpicChance[] chances = new ItemManager.ItemEpicChance[byEpic.Length];
        for (int i = 0; i < byEpic.Length; i++) chances[i] = new ItemManager.ItemEpicChance { epicType = (Item.Epic)i, chance = byEpic[i] };
        return new ItemManager.CharacterGradeChance { grade = grade, chances = chances };
    }

    /// <summary>An orb's fighter (Stats.InitOrb instantiates it): a root with a child Orb whose
    /// first skill is the one Orb.OrbAction queues for its type, finished like every fighter.</summary>
    GameObject OrbPrefab(Item.ItemType type)
    {
        bool blue = type == Item.ItemType.BLUEORB, winter = type == Item.ItemType.WINTERORB;
        Orb orb = Make(type + "Orb", Make(type + "Orb", prefabs.transform).transform, typeof(Image), typeof(Orb)).GetComponent<Orb>();
        orb.type = type;
        orb.what = blue ? Orb.ActionCondition.Time : winter ? Orb.ActionCondition.Damage : Orb.ActionCondition.HitCount;
        orb.actionTime = 5;
        orb.actionCount = type == Item.ItemType.TRIPLEORB ? 4 : 2;
        orb.data = new StatData { characterName = itemTable[type].itemName, level = 1, maxHP = 1, currentHP = 1, attValue = 10, accuracy = 1 };
        orb.target = new List<Stats>();
        orb.CountImagePerent = Make("CountImagePerent", orb.transform).transform; // the ring of hit-count pips
        orb.CountPrefab = Make("CountPrefab", prefabs.transform, typeof(Image));
        orb.TimerImage = Make<Image>("TimerImage", orb.transform);
        orb.mySkill = new[] { BattleSkill(itemTable[type].itemName, blue ? "Guard" : winter ? "WinterOn" : "Attack", Skill.SkillOrNormal.SKILL,
            Skill.AttackType.RANGE, blue ? Skill.SkillTarget.Parent : Skill.SkillTarget.Enemy, "",
            BattleCasting(blue ? Skill.SkillType.SKILL : Skill.SkillType.ATTACK, Skill.SkillValueType.MULTI, blue ? 0 : 1, !blue,
                type == Item.ItemType.TRIPLEORB ? 3 : 1, blue ? Buff.BuffType.GUARD : winter ? Buff.BuffType.FROZEN : Buff.BuffType.NORMAL,
                Skill.SkillBuffTarget.Target, 3, 5)) };
        FinishFighter(orb);
        return orb.transform.parent.gameObject;
    }
}
