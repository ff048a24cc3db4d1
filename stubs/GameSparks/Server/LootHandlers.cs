// GameSparks stand-in (stand-in server): loot crates. A crate's items are rolled when it is given,
// so the client can show them before opening; opening grants exactly those items.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private static readonly string[] RarityNames = { "Common", "Rare", "Epic", "Legendary", "Tokens", "SuperTokens" };

        private void RegisterLootHandlers()
        {
            eventHandlers["LOOT_GETALL"] = (r, a) => a.Set("crates", CopyAll(Player.Crates));
            eventHandlers["LOOT_CONSUME"] = ConsumeCrate;
        }

        /// <summary>0 common, 1 rare, 2 epic, 3 legendary, 4 tokens, 5 supertokens (by name, any case).</summary>
        internal static int RarityIndex(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            int number;
            if (int.TryParse(name, out number))
            {
                return Math.Max(0, Math.Min(5, number));
            }
            for (int i = 0; i < RarityNames.Length; i++)
            {
                if (string.Equals(RarityNames[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>The rarity of a crate good (its crateRarity, else the last part of LOOT_CRATE_X).</summary>
        internal int CrateRarity(string shortCode)
        {
            GSData good = Content.FindGood(shortCode);
            if (good != null && good.ContainsKey("crateRarity"))
            {
                return Int(good, "crateRarity");
            }
            int cut = shortCode.LastIndexOf('_');
            return RarityIndex(cut >= 0 ? shortCode.Substring(cut + 1) : shortCode);
        }

        /// <summary>Rolls a new crate, keeps it and announces it with its trail (MSG_LOOT).</summary>
        internal GSData GiveCrate(int rarity)
        {
            GSData crate = Obj("id", NewId(), "rarity", rarity, "items", RollCrateItems(rarity));
            Player.Crates.Add(crate);
            GSData message = Copy(crate);
            message.Set("trail", Copy(AddTrail("lootCrate", Obj("lootId", crate.GetString("id")))));
            PushScript("MSG_LOOT", message);
            return crate;
        }

        private List<object> RollCrateItems(int rarity)
        {
            var items = new List<object>();
            GSData table = Content.LootCrates;
            List<GSData> entries = table.GetGSDataList(rarity.ToString()) ?? Items(table, "0");
            foreach (GSData entry in entries)
            {
                string type = Str(entry, "type");
                int itemRarity = Int(entry, "rarity");
                int min = Int(entry, "min", 1);
                int max = Math.Max(min, Int(entry, "max", min));
                if (type == "item")
                {
                    GSData item = PickItem(RarityNames[Math.Min(itemRarity, 3)]);
                    if (item != null)
                    {
                        items.Add(item);
                        continue;
                    }
                    // Nothing of that rarity to give: coins instead.
                    type = "soft_currency";
                    min = 100 * (itemRarity + 1);
                    max = 200 * (itemRarity + 1);
                }
                items.Add(Obj("type", type, "rarity", itemRarity, "amount", Random.Next(min, max + 1)));
            }
            return items;
        }

        /// <summary>A customization item of that rarity the player lacks (else any of it), as a crate item.</summary>
        private GSData PickItem(string rarity)
        {
            var lacking = new List<GSData>();
            var all = new List<GSData>();
            foreach (GSData item in Items(Content.Customization, "items"))
            {
                if (!string.Equals(item.GetString("rarity"), rarity, StringComparison.OrdinalIgnoreCase) || item.GetBoolean("rewardItem") != true)
                {
                    continue;
                }
                all.Add(item);
                if (Player.GoodCount(item.GetString("shortCode")) <= 0)
                {
                    lacking.Add(item);
                }
            }
            List<GSData> pool = lacking.Count > 0 ? lacking : all;
            if (pool.Count == 0)
            {
                return null;
            }
            GSData chosen = pool[Random.Next(pool.Count)];
            string shortCode = chosen.GetString("shortCode");
            return Obj("type", ItemType(shortCode), "rarity", RarityIndex(chosen.GetString("rarity")), "amount", 1, "shortCode", shortCode);
        }

        /// <summary>suit, ball, trail or emote, from the item's category type.</summary>
        internal string ItemType(string shortCode)
        {
            GSData item = Content.FindItem(shortCode);
            string category = item == null ? null : item.GetString("category");
            foreach (GSData c in Items(Content.Customization, "categories"))
            {
                if (c.GetString("shortCode") == category)
                {
                    return Str(c, "type", "Suit").ToLowerInvariant();
                }
            }
            return "suit";
        }

        private void ConsumeCrate(GSData request, Answer answer)
        {
            string id = request.GetString("LOOT_ID");
            GSData crate = Player.Crates.Find(c => c.GetString("id") == id);
            if (crate == null)
            {
                answer.Fail("LOOT_ID", "NOT_FOUND");
                answer.Set("crates", CopyAll(Player.Crates));
                return;
            }
            Player.Crates.Remove(crate);
            Player.Count("cratesOpened");
            foreach (GSData item in Items(crate, "items"))
            {
                GrantCrateItem(item);
            }
            answer.Set("crates", CopyAll(Player.Crates));
            CheckAchievements();
        }

        private void GrantCrateItem(GSData item)
        {
            string type = Str(item, "type");
            int amount = Int(item, "amount", 1);
            switch (type)
            {
                case "hard_currency": Player.Credit("currency1", amount); break;
                case "soft_currency": Player.Credit("currency2", amount); break;
                case "energy_ticket": Player.Credit("currency3", amount); break;
                case "suit":
                case "ball":
                case "expression":
                case "emote":
                case "trail":
                    string shortCode = item.GetString("shortCode");
                    if (!string.IsNullOrEmpty(shortCode))
                    {
                        bool had = Player.GoodCount(shortCode) > 0;
                        GiveItem(shortCode);
                        if (had)
                        {
                            PushScript("MSG_STARITEM", Obj("shortCode", shortCode));
                        }
                    }
                    break;
                default:
                    Player.Credit(type, amount);
                    break;
            }
        }
    }
}
