// Stand-in for the game's server (PHP endpoints + socket relay): the /_Dungeon/*.php endpoints,
// each answered from the in-memory State as shared/server-contract.md describes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace GameServer
{
    public class Endpoints
    {
        readonly Server server;
        State S { get { return server.State; } }

        public Endpoints(Server server) { this.server = server; }

        /// <summary>Answers one request: the body to send, or null for an unknown endpoint.</summary>
        public string Handle(string name, Dictionary<string, string> f)
        {
            lock (S.Sync)
            {
                switch (name)
                {
                    case "versionCheck": return server.AcceptedVersions.Contains(Str(f, "appVersion")) ? "OK" : "Update";
                    case "login": return Login(f);
                    case "login_create": return S.CreateAccount(Str(f, "userId"), Str(f, "password")) == null ? "Exist" : "OK";
                    case "characterData": return Json(Tables.Characters());
                    case "tipsData": return Json(Tables.Tips());
                    case "myLocation": return MyLocation(Str(f, "userId"));
                    case "tutorial_Complete": { Account a = User(f); a.isNew = false; return Json(a.Row()); }
                    case "goldChange": return GoldChange(f);
                    case "equipment": return Json(new[] { Equip(User(f)) });
                    case "inventory": { Account a = User(f); return Bag(a, Str(f, "type") == "battle" ? a.BattleBag : a.ServerBag); }
                    case "giveItem": return GiveItem(f);
                    case "useItem": User(f).ServerBag.Remove(Int(f, "item")); return "OK";
                    case "getItem": { Account a = User(f); a.ServerBag.Add(Int(f, "item")); return Bag(a, a.ServerBag); }
                    case "equipItem": return EquipItem(f);
                    case "equipItem_Data": return EquipData(f);
                    case "unEquipItem": return UnEquip(f);
                    case "mapInfo": return Json(S.Towers.Values.Select(t => t.Map));
                    case "castleInfo": { TowerState t = Tower(f); return t == null ? "[]" : Json(t.Sections); }
                    case "initPlayer": return InitPlayer(Int(f, "towerId"));
                    case "gameStart": return GameStart(f);
                    case "battleStart_New": return BattleStart(f);
                    case "battleEnd": return BattleEnd(f);
                    case "playerDie": return PlayerDie(f);
                    case "gameClear": return GameClear(f);
                    case "eventStart_new": return EventStart(f);
                    default: return null;
                }
            }
        }

        // ---- helpers ----
        public static string Json(object value) { return JsonConvert.SerializeObject(value, Formatting.None); }

        static string Str(Dictionary<string, string> f, string key)
        {
            string value;
            return f.TryGetValue(key, out value) ? value : "";
        }

        /// <summary>An int field: decimal text, tolerating a float ("12.0") and defaulting to 0.</summary>
        static int Int(Dictionary<string, string> f, string key, int fallback = 0)
        {
            string text = Str(f, key).Trim();
            int i; double d;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
            return fallback;
        }

        static List<int> Ints(string list)
        {
            return list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => { int i; return int.TryParse(s.Trim(), out i) ? i : 0; }).Where(i => i != 0).ToList();
        }

        /// <summary>The account named by the form's userId; an unknown id gets a blank account that
        /// is not stored, so replies keep their shape.</summary>
        Account User(Dictionary<string, string> f)
        {
            string id = Str(f, "userId");
            Account a;
            if (S.Users.TryGetValue(id, out a)) return a;
            a = new Account { userId = id, time = State.Now() };
            a.Equip.userId = id;
            return a;
        }

        TowerState Tower(Dictionary<string, string> f)
        {
            TowerState t;
            return S.Towers.TryGetValue(Int(f, "towerId", -1), out t) ? t : null;
        }

        static string Bag(Account a, List<int> bag)
        {
            return Json(bag.Where(i => i != 0).Select(i => new BagRow { userId = a.userId, item = i }));
        }

        static EquipRow Equip(Account a)
        {
            a.Equip.userId = a.userId;
            return a.Equip;
        }

        static GameRow Row(Position p)
        {
            return new GameRow { userId = p.userId, towerId = p.towerId, floor = p.floor, section = p.section, characterStyle = p.characterStyle };
        }

        // ---- accounts ----
        string Login(Dictionary<string, string> f)
        {
            Account a;
            if (!S.Users.TryGetValue(Str(f, "userId"), out a)) return "no ID";
            if (a.password != Str(f, "password")) return "Invalid";
            return Json(a.Row());
        }

        string MyLocation(string userId)
        {
            Position p;
            if (S.Positions.TryGetValue(userId, out p)) return Json(Row(p));
            return Json(new GameRow { userId = userId });
        }

        /// <summary>gold = the amount to subtract (negative for the refill); time = the client's
        /// refill clock, kept when it parses.</summary>
        string GoldChange(Dictionary<string, string> f)
        {
            Account a = User(f);
            int amount = Int(f, "gold");
            if (amount > 0 && a.gold - amount < 0) return "NOMONEY";
            a.gold -= amount;
            DateTime time;
            string sent = Str(f, "time");
            if (DateTime.TryParse(sent, CultureInfo.InvariantCulture, DateTimeStyles.None, out time)) a.time = sent;
            return Json(a.Row());
        }

        // ---- bags and equipment ----
        string GiveItem(Dictionary<string, string> f)
        {
            Account a = User(f);
            List<int> items = Ints(Str(f, "item"));
            switch (Str(f, "type"))
            {
                case "InvenToBattle":
                    foreach (int i in items) if (a.ServerBag.Remove(i)) a.BattleBag.Add(i);
                    break;
                case "BattleToInven":
                    foreach (int i in items) if (a.BattleBag.Remove(i)) a.ServerBag.Add(i);
                    break;
                case "LocalToBattle":
                    a.BattleBag = items;
                    break;
            }
            return "OK";
        }

        /// <summary>type: Item.EquipType (1 Orb, 2 CHARACTER; anything else is looked up in
        /// Tables.EquipTypeOf). The client has already taken the item out of the server bag
        /// (useItem.php), so an item that finds no slot, or an orb that replaces another, goes back
        /// to the bag rather than being lost.</summary>
        string EquipItem(Dictionary<string, string> f)
        {
            Account a = User(f);
            int item = Int(f, "item");
            int type = Int(f, "type");
            if (type != 1 && type != 2) type = Tables.EquipTypeOf(item);
            if (item != 0 && type == 1)
            {
                if (a.Equip.orb != 0) a.ServerBag.Add(a.Equip.orb);
                a.Equip.orb = item;
            }
            else if (item != 0 && type == 2)
            {
                int slot = Enumerable.Range(1, 5).FirstOrDefault(n => a.Equip.GetSlot(n) == 0);
                if (slot == 0) a.ServerBag.Add(item);
                else a.Equip.SetSlot(slot, item);
            }
            return Json(new[] { Equip(a) });
        }

        string EquipData(Dictionary<string, string> f)
        {
            Account a = User(f);
            a.Equip.orb = Int(f, "orb");
            for (int n = 1; n <= 5; n++) a.Equip.SetSlot(n, Int(f, "character" + n));
            return Json(new[] { Equip(a) });
        }

        /// <summary>number: the character slot 1-5, or 0 for the orb. When the number does not hold
        /// the item, the slot holding it is cleared.</summary>
        string UnEquip(Dictionary<string, string> f)
        {
            Account a = User(f);
            int item = Int(f, "item");
            int number = Int(f, "number");
            if (number < 0 || number > 5 || a.Equip.GetSlot(number) != item)
                number = Enumerable.Range(0, 6).Where(n => a.Equip.GetSlot(n) == item).DefaultIfEmpty(-1).First();
            if (number >= 0 && item != 0) a.Equip.SetSlot(number, 0);
            return Json(new[] { Equip(a) });
        }

        // ---- towers and runs ----
        string InitPlayer(int towerId)
        {
            return Json(S.Positions.Values.Where(p => p.towerId == towerId).Select(p =>
            {
                GameRow row = Row(p);
                row.isOldPlayer = true;
                return row;
            }));
        }

        string GameStart(Dictionary<string, string> f)
        {
            string userId = Str(f, "userId");
            Position p = new Position { userId = userId, towerId = Int(f, "towerId"), floor = 1, section = 1, characterStyle = Int(f, "character") };
            S.Positions[userId] = p;
            return Json(Row(p));
        }

        /// <summary>The section the player fights in: the form's curFloor/curSection, or the stored
        /// position when those are not a section of the tower.</summary>
        string BattleStart(Dictionary<string, string> f)
        {
            TowerState t = Tower(f);
            if (t == null) return "[]";
            SectionRow row = t.Section(Int(f, "curFloor"), Int(f, "curSection"));
            Position p;
            if (row == null && S.Positions.TryGetValue(Str(f, "userId"), out p) && p.towerId == t.Map.towerId) row = t.Section(p.floor, p.section);
            return row == null ? "[]" : Json(new[] { row });
        }

        /// <summary>The next position: section + 1, or floor + 1 section 1 after section 4; never past
        /// the top floor's section 4. The client sends its StatData's curFloor/curSection, which it
        /// never fills in (0), so the stored position wins; the form is used only without one.</summary>
        string BattleEnd(Dictionary<string, string> f)
        {
            string userId = Str(f, "userId");
            TowerState t = Tower(f);
            Position p;
            if (!S.Positions.TryGetValue(userId, out p) || (t != null && p.towerId != t.Map.towerId))
            {
                p = new Position { userId = userId, towerId = Int(f, "towerId"), floor = Math.Max(1, Int(f, "curFloor")), section = Math.Max(1, Int(f, "curSection")), characterStyle = p != null ? p.characterStyle : 0 };
                S.Positions[userId] = p;
            }
            int maxFloor = t != null ? t.Map.maxFloor : Math.Max(1, Int(f, "maxFloor"));
            if (p.section < 4) p.section++;
            else if (p.floor < maxFloor) { p.floor++; p.section = 1; }
            return Json(Row(p));
        }

        /// <summary>type 0 Die, 1 GOHOME. Ends the run: the position is removed and the run's gold
        /// credited (once: only while a position exists); a death empties the battle bag and the
        /// equipment (going home and clearing empty it by equipItem_Data.php). Every
        /// connection of the tower gets a playerDie row.</summary>
        string PlayerDie(Dictionary<string, string> f)
        {
            string userId = Str(f, "userId");
            Account a;
            Position p;
            GameRow row = new GameRow { userId = userId, towerId = Int(f, "towerId"), style = "playerDie" };
            if (S.Positions.TryGetValue(userId, out p))
            {
                S.Positions.Remove(userId);
                row.towerId = p.towerId; row.floor = p.floor; row.section = p.section; row.characterStyle = p.characterStyle;
                if (S.Users.TryGetValue(userId, out a))
                {
                    a.gold += Math.Max(0, Int(f, "gold"));
                    if (Int(f, "type") == 0) { a.BattleBag.Clear(); a.Equip = new EquipRow(); }
                }
            }
            server.Relay.Send(row.towerId, new List<GameRow> { row });
            return "OK";
        }

        /// <summary>One row a player of the tower (positioned or watching it on the socket, and the
        /// clearer), targetId = the clearer. The first clear marks the tower and pays rewardGold.</summary>
        string GameClear(Dictionary<string, string> f)
        {
            string userId = Str(f, "userId");
            TowerState t = Tower(f);
            int towerId = Int(f, "towerId");
            if (t != null && !t.Map.clear)
            {
                t.Map.clear = true;
                t.Map.clearId = userId;
                Account a;
                if (S.Users.TryGetValue(userId, out a)) a.gold += t.Map.rewardGold;
            }
            List<string> players = new List<string> { userId };
            players.AddRange(S.Positions.Values.Where(p => p.towerId == towerId).Select(p => p.userId));
            players.AddRange(server.Relay.UsersOf(towerId));
            List<GameRow> rows = players.Distinct().Select(id =>
            {
                Position p;
                GameRow row = S.Positions.TryGetValue(id, out p) && p.towerId == towerId ? Row(p) : new GameRow { userId = id, towerId = towerId };
                row.targetId = userId;
                return row;
            }).ToList();
            // The other players still in the cleared tower are sent home: their runs end.
            foreach (Position other in S.Positions.Values.Where(p => p.towerId == towerId && p.userId != userId).ToList())
            {
                S.Positions.Remove(other.userId);
                GameRow die = Row(other);
                die.style = "playerDie";
                server.Relay.Send(towerId, new List<GameRow> { die });
            }
            return Json(rows);
        }

        /// <summary>floorInfo "f-s,f-s", event "NAME-NAME" (one a section). One row a section;
        /// isNeedDB=1 stores each section's state as sent (not for the tutorial's tower 0, which every
        /// new player starts from).</summary>
        string EventStart(Dictionary<string, string> f)
        {
            int towerId = Int(f, "towerId");
            TowerState t = Tower(f);
            string[] sections = Str(f, "floorInfo").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] events = Str(f, "event").Split('-');
            int needDB = Int(f, "isNeedDB");
            List<GameRow> rows = new List<GameRow>();
            for (int i = 0; i < sections.Length; i++)
            {
                string[] fs = sections[i].Split('-');
                int floor, section;
                if (fs.Length != 2 || !int.TryParse(fs[0], out floor) || !int.TryParse(fs[1], out section)) continue;
                string state = events[Math.Min(i, events.Length - 1)];
                if (state == "") state = "NORMAL";
                rows.Add(new GameRow
                {
                    userId = Str(f, "userId"), towerId = towerId, floor = floor, section = section, state = state,
                    send = Int(f, "send"), targetId = Str(f, "targetID"), value = Int(f, "value"), isNeedDB = needDB,
                });
                SectionRow stored = t == null ? null : t.Section(floor, section);
                if (needDB == 1 && stored != null && towerId != 0) stored.state = state;
            }
            return Json(rows);
        }
    }
}
