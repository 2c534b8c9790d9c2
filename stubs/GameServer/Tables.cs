// Stand-in for the game's server (PHP endpoints + socket relay): the tables it ships as plain data
// (towers and their sections, the StatData row of every character, tips, item equip types).
using System.Collections.Generic;

namespace GameServer
{
    public static class Tables
    {
        // StatData.Character: 0 GreenSlime, 1 RedBird, 2 FireMan, 3 RedSlime, 4 CrazyMan, 5 FIGHTER,
        // 6 HUNTER, 7 TRIBE, 8 ARMY, 9 ARMY_U, 10 Begger, 11 Wolf, 12 SHIELDMAN, 13 PurpleSlime,
        // 14 PurpleSlime_U, 15 IntendSoldier (no monster prefab). The monsters of the towers' sections:
        public static readonly int[] Monsters = { 0, 1, 2, 3, 4, 10, 11, 13 };

        /// <summary>The towers: towerId 0 is the tutorial's (listed first: the tutorial fills the map
        /// slots in order and points at the first); 1 is small (2 floors) and can be cleared; 2 is
        /// bigger.</summary>
        public static List<TowerState> Towers()
        {
            return new List<TowerState>
            {
                Tower(new MapRow { towerId = 0, towerName = "Training Tower", maxFloor = 1, rewardGold = 0, rewardItem = 0,
                    desc = "The tutorial's tower." },
                    f => new[] { "0", "0", "0", "0" }, f => 1, f => 1),
                Tower(new MapRow { towerId = 1, towerName = "Slime Tower", maxFloor = 2, rewardGold = 500, rewardItem = 7,
                    desc = "A small tower full of slimes." },
                    f => f == 1 ? new[] { "0", "0,3", "3", "0,3,13" } : new[] { "3", "0,3", "1,3", "13" },
                    f => 1, f => 2),
                Tower(new MapRow { towerId = 2, towerName = "Tower of Trials", maxFloor = 5, rewardGold = 2000, rewardItem = 15,
                    desc = "Five floors of beasts and madmen." },
                    f => new[] { "0,3", "1,11", "2,4,10", f == 5 ? "13" : "4,11,13" },
                    f => f, f => f == 1 ? 2 : 3),
            };
        }

        static TowerState Tower(MapRow map, System.Func<int, string[]> monsters, System.Func<int, int> minCount, System.Func<int, int> maxCount)
        {
            TowerState tower = new TowerState { Map = map };
            for (int floor = 1; floor <= map.maxFloor; floor++)
            {
                string[] kinds = monsters(floor);
                for (int section = 1; section <= 4; section++)
                {
                    tower.Sections.Add(new SectionRow
                    {
                        towerId = map.towerId, floor = floor, section = section, state = "NORMAL",
                        monsters = kinds[section - 1], minLv = floor, maxLv = floor + (section == 4 ? 1 : 0),
                        minCount = minCount(floor), maxCount = maxCount(floor),
                    });
                }
            }
            return tower;
        }

        /// <summary>The StatData row of every StatData.Character, by its int. Grades: 0 VERYWEAK,
        /// 1 WEAK, 2 NORMAL, 3 STRONG. I* fields are the growth per level.</summary>
        public static List<StatRow> Characters()
        {
            return new List<StatRow>
            {
                Stat(0, "GreenSlime", 0, hp: 50, att: 8, def: 0, speed: 0.9f, exp: 5, gold: 5, agro: 1, "A slow green slime."),
                Stat(1, "RedBird", 1, hp: 45, att: 10, def: 0, speed: 1.2f, exp: 7, gold: 6, agro: 1, "A quick red bird."),
                Stat(2, "FireMan", 2, hp: 80, att: 12, def: 2, speed: 1.0f, exp: 12, gold: 12, agro: 2, "A man on fire."),
                Stat(3, "RedSlime", 0, hp: 60, att: 9, def: 1, speed: 0.9f, exp: 6, gold: 6, agro: 1, "An angry red slime."),
                Stat(4, "CrazyMan", 2, hp: 90, att: 13, def: 1, speed: 1.0f, exp: 12, gold: 10, agro: 2, "He swings at anything."),
                Stat(5, "FIGHTER", 2, hp: 200, att: 18, def: 3, speed: 1.0f, exp: 20, gold: 10, agro: 3, "A sturdy fighter."),
                Stat(6, "HUNTER", 2, hp: 150, att: 22, def: 2, speed: 1.1f, exp: 20, gold: 10, agro: 1, "A hunter with a bow."),
                Stat(7, "TRIBE", 2, hp: 180, att: 16, def: 2, speed: 1.0f, exp: 20, gold: 10, agro: 2, "A warrior of the tribe."),
                Stat(8, "ARMY", 2, hp: 190, att: 17, def: 4, speed: 1.0f, exp: 20, gold: 10, agro: 2, "A soldier who calls his men."),
                Stat(9, "ARMY_U", 0, hp: 60, att: 8, def: 1, speed: 1.0f, exp: 3, gold: 2, agro: 1, "One of the soldier's men."),
                Stat(10, "Begger", 1, hp: 60, att: 7, def: 0, speed: 1.0f, exp: 6, gold: 15, agro: 1, "A beggar who calls for help."),
                Stat(11, "Wolf", 1, hp: 70, att: 12, def: 1, speed: 1.2f, exp: 9, gold: 8, agro: 2, "A hungry wolf."),
                Stat(12, "SHIELDMAN", 2, hp: 240, att: 12, def: 6, speed: 0.9f, exp: 20, gold: 10, agro: 5, "He holds the line."),
                Stat(13, "PurpleSlime", 3, hp: 100, att: 11, def: 2, speed: 1.0f, exp: 15, gold: 20, agro: 2, "A big purple slime."),
                Stat(14, "PurpleSlime_U", 0, hp: 40, att: 6, def: 0, speed: 1.0f, exp: 3, gold: 2, agro: 1, "A lump of purple slime."),
                Stat(15, "IntendSoldier", 2, hp: 120, att: 12, def: 2, speed: 1.0f, exp: 10, gold: 5, agro: 2, "A soldier on his way."),
            };
        }

        static StatRow Stat(int character, string name, int grade, float hp, float att, float def, float speed, float exp, int gold, int agro, string desc)
        {
            return new StatRow
            {
                character = character, characterGrade = grade, characterName = name, Agro = agro, exp = exp, gainGold = gold,
                description = desc, maxHP = hp, currentHP = hp, maxMenTal = 100, currentMental = 100, level = 1,
                attValue = att, defValue = def, attSpeed = speed, criticalPer = 10, accuracy = 0.9f, maxExp = 20, size = 1,
                IMaxHP = hp / 10, IMaxMental = 5, IAtt = att / 10, IDef = 0.5f, IAttSpeed = 0.02f, ICritical = 0.5f,
            };
        }

        public static List<TipRow> Tips()
        {
            return new List<TipRow>
            {
                new TipRow { number = 1, desc = "Liquid nitrogen puts out a burning section." },
                new TipRow { number = 2, desc = "Bet your coins on the machine to make your fighter act." },
                new TipRow { number = 3, desc = "After the fourth section of a floor you may go on or go home with your gold." },
                new TipRow { number = 4, desc = "The first player to clear a tower becomes its owner." },
            };
        }

        /// <summary>Item.EquipType of each Item.ItemType: 0 USE (potions), 1 Orb (the four orbs),
        /// 2 CHARACTER (everything else).</summary>
        public static int EquipTypeOf(int itemType)
        {
            switch (itemType)
            {
                case 1: case 2: return 0;              // HPPORTION, MTPORTION
                case 6: case 7: case 14: case 15: return 1; // BLUEORB, REDORB, WINTERORB, TRIPLEORB
                default: return 2;
            }
        }
    }
}
