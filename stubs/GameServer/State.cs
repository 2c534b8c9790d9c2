// Stand-in for the game's server (PHP endpoints + socket relay): the in-memory state it answers
// from (accounts, bags, equipment, towers and their sections, positions of players in towers), and
// the rows it writes, with the client's field names exactly (JsonUtility is case-sensitive).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
    /// <summary>userData: what login.php, tutorial_Complete.php and goldChange.php answer.</summary>
    public class UserRow
    {
        public string userId = "";
        public int gold;
        public string time = "";
        public bool isNew;
    }

    /// <summary>An account: the user row, its password and its two bags and equipment row.</summary>
    public class Account : UserRow
    {
        public string password = "";
        /// <summary>The storage bag (inventory.php type=server): Item.ItemType ints, one a unit.</summary>
        public List<int> ServerBag = new List<int>();
        /// <summary>The bag carried into a run (inventory.php type=battle).</summary>
        public List<int> BattleBag = new List<int>();
        public EquipRow Equip = new EquipRow();

        public UserRow Row()
        {
            return new UserRow { userId = userId, gold = gold, time = time, isNew = isNew };
        }
    }

    /// <summary>EquipData: the orb and five character slots, Item.ItemType ints (0 empty).</summary>
    public class EquipRow
    {
        public string userId = "";
        public int orb, character1, character2, character3, character4, character5;

        public int GetSlot(int n)
        {
            switch (n) { case 1: return character1; case 2: return character2; case 3: return character3; case 4: return character4; case 5: return character5; default: return orb; }
        }

        public void SetSlot(int n, int item)
        {
            switch (n) { case 1: character1 = item; break; case 2: character2 = item; break; case 3: character3 = item; break; case 4: character4 = item; break; case 5: character5 = item; break; default: orb = item; break; }
        }
    }

    /// <summary>A bag entry as inventory.php and getItem.php send it ({userId, item}).</summary>
    public class BagRow
    {
        public string userId = "";
        public int item;
    }

    /// <summary>MapData: one tower as mapInfo.php lists it.</summary>
    public class MapRow
    {
        public int towerId;
        public string towerName = "";
        public int maxFloor;
        public int rewardGold;
        public int rewardItem;
        public bool clear;
        public string clearId = "";
        public string desc = "";
    }

    /// <summary>TowerData: one section of a tower (castleInfo.php, battleStart_New.php).</summary>
    public class SectionRow
    {
        public string style = "";
        public int towerId;
        public int floor;
        public int section;
        /// <summary>Comma list of GameManager.eventType names, never empty ("NORMAL").</summary>
        public string state = "NORMAL";
        public string targetID = "";
        /// <summary>Comma list of StatData.Character ints.</summary>
        public string monsters = "";
        public int minLv, maxLv, minCount, maxCount;

        public SectionRow Copy() { return (SectionRow)MemberwiseClone(); }
    }

    /// <summary>GameData: positions, socket rows and event rows.</summary>
    public class GameRow
    {
        public int towerId;
        public int floor;
        public int section;
        public string state = "";
        public int isNeedDB;
        public int send;
        public string userId = "";
        public bool isOldPlayer;
        public int characterStyle;
        public string style = "";
        public string targetId = "";
        public int value;
        public string time = "";
    }

    /// <summary>StatData: one character's stats (characterData.php).</summary>
    public class StatRow
    {
        public int character;
        public int characterGrade;
        public int curFloor;
        public int curSection;
        public string userId = "";
        public string characterName = "";
        public int Agro;
        public float exp;
        public int gainGold;
        public string description = "";
        public float curExp;
        public int gold;
        public float IMaxHP, IMaxMental, IAtt, IDef, IAttSpeed, ICritical;
        public float maxHP, currentHP, maxMenTal = 100, currentMental = 100;
        public int level = 1;
        public float attValue, defValue, attSpeed = 1;
        public float criticalPer = 10, accuracy = 0.9f;
        public float maxExp = 20;
        public float size = 1;
    }

    public class TipRow
    {
        public int number;
        public string desc = "";
    }

    /// <summary>A tower: its MapData row (with clear flag and owner) and its sections.</summary>
    public class TowerState
    {
        public MapRow Map;
        /// <summary>maxFloor x 4 rows, sorted by floor then section 1..4.</summary>
        public List<SectionRow> Sections = new List<SectionRow>();

        public SectionRow Section(int floor, int section)
        {
            if (floor < 1 || floor > Map.maxFloor || section < 1 || section > 4) return null;
            return Sections[(floor - 1) * 4 + section - 1];
        }
    }

    /// <summary>Where a player in a run stands.</summary>
    public class Position
    {
        public string userId = "";
        public int towerId;
        public int floor;
        public int section;
        public int characterStyle;
    }

    /// <summary>Everything the server holds. Lock Sync while reading or changing it.</summary>
    public class State
    {
        public readonly object Sync = new object();
        public readonly Dictionary<string, Account> Users = new Dictionary<string, Account>();
        public readonly SortedDictionary<int, TowerState> Towers = new SortedDictionary<int, TowerState>();
        /// <summary>Players in a run, by userId (one position a user).</summary>
        public readonly Dictionary<string, Position> Positions = new Dictionary<string, Position>();

        public int NewAccountGold = 1000;
        /// <summary>The server bag of a new account: two HP potions (USE), a blue orb (Orb) and a
        /// wooden armour (CHARACTER).</summary>
        public List<int> NewAccountItems = new List<int> { 5, 1, 1, 6, 9 };

        public State()
        {
            foreach (TowerState tower in Tables.Towers()) Towers[tower.Map.towerId] = tower;
        }

        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>What login_create.php does: null when the id exists.</summary>
        public Account CreateAccount(string userId, string password)
        {
            lock (Sync)
            {
                if (Users.ContainsKey(userId)) return null;
                Account account = new Account
                {
                    userId = userId, password = password, gold = NewAccountGold, time = Now(), isNew = true,
                    ServerBag = new List<int>(NewAccountItems),
                };
                account.Equip.userId = userId;
                Users[userId] = account;
                return account;
            }
        }
    }
}
