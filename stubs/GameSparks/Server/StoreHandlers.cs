// GameSparks stand-in (stand-in server): virtual goods, purchases with game currency, Google Play
// receipts, redeem codes, ad tickets, power-ups, the energizer bonus, and the shared grant helpers.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    public sealed partial class StandInServer
    {
        private static readonly string[] ServerOnlyGoodKeys = { "award", "crateRarity", "offerSeconds" };
        private readonly HashSet<string> processedPurchaseTokens = new HashSet<string>();

        private void RegisterStoreHandlers()
        {
            requestHandlers["ListVirtualGoodsRequest"] = ListVirtualGoods;
            requestHandlers["BuyVirtualGoodsRequest"] = BuyVirtualGoods;
            requestHandlers["GooglePlayBuyGoodsRequest"] = GooglePlayBuyGoods;
            requestHandlers["ConsumeVirtualGoodRequest"] = ConsumeVirtualGood;

            eventHandlers["REDEEM_CODE"] = RedeemCode;
            eventHandlers["GET_TICKET_FOR_AD"] = TicketForAd;
            eventHandlers["ACTIVATE_ENERGIZER_BONUS"] = ActivateEnergizer;
            eventHandlers["POWERUP_DEBIT"] = PowerUpDebit;
            eventHandlers["POWERUP_CREDIT"] = PowerUpCredit;
        }

        /// <summary>Starts the timers of limited offers.</summary>
        internal void InitStore(PlayerState player)
        {
            foreach (GSData good in Content.VirtualGoods)
            {
                int seconds = Int(good, "offerSeconds");
                if (seconds > 0)
                {
                    player.Timers[good.GetString("shortCode") + "_TIMER"] = new ServerTimer { End = Now + seconds };
                }
            }
        }

        private void ListVirtualGoods(GSData request, Answer answer)
        {
            var goods = new List<object>();
            foreach (GSData good in Content.VirtualGoods)
            {
                GSData copy = Copy(good);
                foreach (string key in ServerOnlyGoodKeys)
                {
                    copy.Remove(key);
                }
                if (!copy.ContainsKey("bundledGoods"))
                {
                    copy.Set("bundledGoods", new List<object>());
                }
                goods.Add(copy);
            }
            answer.Top("virtualGoods", goods);
        }

        private void BuyVirtualGoods(GSData request, Answer answer)
        {
            string shortCode = request.GetString("shortCode");
            GSData good = Content.FindGood(shortCode);
            int currencyType = Int(request, "currencyType");
            int quantity = Math.Max(1, Int(request, "quantity", 1));
            if (good == null)
            {
                answer.Fail("shortCode", "INVALID");
                return;
            }
            long? unitCost = good.GetLong("currency" + currencyType + "Cost");
            if (!unitCost.HasValue || currencyType < 1 || currencyType > 5)
            {
                answer.Fail("currencyType", "INVALID");
                return;
            }
            // An offer is sold once.
            bool offer = ("," + Str(good, "tags") + ",").Contains(",offer,");
            if (offer && Player.GoodCount(shortCode) + quantity > 1)
            {
                answer.Fail("shortCode", "EXCEEDS_MAX_QUANTITY");
                return;
            }
            if (!Player.TryDebit("currency" + currencyType, unitCost.Value * quantity))
            {
                answer.Fail("currency" + currencyType, "INSUFFICIENT_FUNDS");
                return;
            }
            GrantGood(shortCode, quantity);
            if (offer)
            {
                Player.AddGood(shortCode, quantity);
                Player.PushInventory();
            }
            answer.Top("boughtItems", List(Obj("shortCode", shortCode, "quantity", quantity)));
            answer.Top("currencyConsumed", unitCost.Value * quantity);
            answer.Top("currencyType", currencyType);
        }

        /// <summary>Checks a Google Play receipt (well-formed, purchased, known product, not used before) and credits the good.</summary>
        private void GooglePlayBuyGoods(GSData request, Answer answer)
        {
            string signedData = request.GetString("signedData");
            string signature = request.GetString("signature");
            GSData purchase = null;
            try
            {
                purchase = new GSData(GSJson.From(signedData) as Dictionary<string, object>);
            }
            catch (Exception)
            {
                purchase = null;
            }
            if (purchase == null || string.IsNullOrEmpty(signature))
            {
                answer.Fail("verificationError", "1");
                return;
            }
            string token = purchase.GetString("purchaseToken") ?? purchase.GetString("orderId") ?? signature;
            if (processedPurchaseTokens.Contains(token))
            {
                answer.Fail("verificationError", "5");
                return;
            }
            if (Int(purchase, "purchaseState") != 0)
            {
                answer.Fail("verificationError", "2");
                return;
            }
            string productId = purchase.GetString("productId");
            GSData good = string.IsNullOrEmpty(productId) ? null : Content.VirtualGoods.Find(g => g.GetString("googlePlayProductId") == productId);
            if (good == null)
            {
                answer.Fail("verificationError", "3");
                return;
            }
            processedPurchaseTokens.Add(token);
            string shortCode = good.GetString("shortCode");
            GrantGood(shortCode, 1);
            answer.Top("boughtItems", List(Obj("shortCode", shortCode, "quantity", 1)));
        }

        private void ConsumeVirtualGood(GSData request, Answer answer)
        {
            string shortCode = request.GetString("shortCode");
            int quantity = Math.Max(1, Int(request, "quantity", 1));
            if (shortCode != null && Player.PowerUps.ContainsKey(shortCode))
            {
                if (Player.PowerUps[shortCode] < quantity)
                {
                    answer.Fail("shortCode", "INSUFFICIENT_QUANTITY");
                    return;
                }
                Player.PowerUps[shortCode] -= quantity;
                PushPowerUps();
                return;
            }
            if (shortCode == null || Player.GoodCount(shortCode) < quantity)
            {
                answer.Fail("shortCode", "INSUFFICIENT_QUANTITY");
                return;
            }
            Player.Goods[shortCode] = Player.GoodCount(shortCode) - quantity;
            Player.PushInventory();
        }

        /// <summary>Grants a virtual good: currencies it awards, crates, power-ups, items and bundled goods.</summary>
        internal void GrantGood(string shortCode, int quantity)
        {
            GSData good = Content.FindGood(shortCode);
            if (good == null)
            {
                return;
            }
            for (int n = 0; n < quantity; n++)
            {
                GSData award = good.GetGSData("award");
                if (award != null)
                {
                    foreach (var pair in award.BaseData)
                    {
                        Player.Credit(pair.Key, Long(award, pair.Key));
                    }
                }
                if (good.ContainsKey("crateRarity"))
                {
                    GiveCrate(Int(good, "crateRarity"));
                }
                foreach (GSData bundled in Items(good, "bundledGoods"))
                {
                    GrantGood(bundled.GetString("shortCode"), Math.Max(1, Int(bundled, "qty", 1)));
                }
            }
            string tags = "," + Str(good, "tags") + ",";
            if (Player.PowerUps.ContainsKey(shortCode))
            {
                Player.PowerUps[shortCode] += quantity;
                PushPowerUps();
            }
            else if (Content.FindItem(shortCode) != null || tags.Contains(",suit,") || tags.Contains(",ball,") || tags.Contains(",trail,") || tags.Contains(",emote,"))
            {
                GiveItem(shortCode);
            }
            else if (good.GetGSData("award") == null && !good.ContainsKey("crateRarity") && !good.ContainsKey("bundledGoods"))
            {
                Player.AddGood(shortCode, quantity);
                Player.PushInventory();
            }
        }

        /// <summary>Gives a customization item (once) and tells the client.</summary>
        internal void GiveItem(string shortCode)
        {
            if (Player.GoodCount(shortCode) <= 0)
            {
                Player.AddGood(shortCode, 1);
                AddTrail("customization", Obj("itemShortCode", shortCode));
            }
            Player.PushInventory();
            PushScript("MSG_VIRTUALGOODS", Obj("itemShortCode", shortCode));
        }

        /// <summary>Grants one XpData level-up reward (tickets, sc, hc, *Tokens, lootCrate).</summary>
        internal void GrantLevelReward(GSData reward)
        {
            string type = Str(reward, "type");
            if (type == "lootCrate")
            {
                GiveCrate(Int(reward, "rarity"));
                return;
            }
            Player.Credit(type, Int(reward, "amount"));
        }

        /// <summary>Grants a Reward (inbox, events, missions, league) in any of its forms.</summary>
        internal void GrantReward(GSData reward)
        {
            string type = reward.GetString("type");
            string shortCode = reward.GetString("shortCode") ?? reward.GetString("currencyType");
            int amount = Math.Max(1, Int(reward, "amount", 1));
            if (type == "customization")
            {
                GiveItem(shortCode);
            }
            else if (type == "lootCrate" || (shortCode != null && shortCode.StartsWith("LOOT_CRATE")))
            {
                int rarity = shortCode != null ? CrateRarity(shortCode) : RarityIndex(Str(reward, "rarity"));
                for (int i = 0; i < amount; i++)
                {
                    GiveCrate(rarity);
                }
            }
            else if (PlayerState.CurrencyKey(shortCode) != null)
            {
                Player.Credit(shortCode, Int(reward, "amount"));
            }
            else if (shortCode != null && Content.FindItem(shortCode) != null)
            {
                GiveItem(shortCode);
            }
            else if (shortCode != null && Content.FindGood(shortCode) != null)
            {
                GrantGood(shortCode, amount);
            }
        }

        private void RedeemCode(GSData request, Answer answer)
        {
            string code = (request.GetString("CODE") ?? string.Empty).Trim().ToUpperInvariant();
            GSData entry = Content.RedeemCodes.GetGSData(code);
            if (entry == null || Player.RedeemedCodes.Contains(code))
            {
                answer.Set("result", Obj("success", false, "errorMessageSid", entry == null ? "ID_REDEEM_CODE_INVALID" : "ID_REDEEM_CODE_USED"));
                return;
            }
            Player.RedeemedCodes.Add(code);
            var rewards = new List<object>();
            foreach (GSData reward in Items(entry, "rewards"))
            {
                string type = Str(reward, "type");
                int quantity = Int(reward, "quantity", 1);
                switch (type)
                {
                    case "HC":
                        Player.Credit("currency1", quantity);
                        break;
                    case "SC":
                        Player.Credit("currency2", quantity);
                        break;
                    case "LOOT_CRATE":
                        for (int i = 0; i < quantity; i++)
                        {
                            GiveCrate(RarityIndex(Str(reward, "rarity")));
                        }
                        break;
                    case "CUSTOMIZATION_ITEM":
                        GiveItem(Str(reward, "code"));
                        break;
                }
                rewards.Add(Copy(reward));
            }
            answer.Set("result", Obj("success", true, "rewards", rewards, "descriptionSid", Str(entry, "descriptionSid")));
        }

        private void TicketForAd(GSData request, Answer answer)
        {
            string type = request.GetString("TICKET_TYPE");
            if (type == "league")
            {
                Player.Credit("currency5", 1);
            }
            else if (type == "career" || string.IsNullOrEmpty(type))
            {
                Player.Credit("currency3", 1);
            }
            else
            {
                answer.Fail("TICKET_TYPE", "INVALID");
            }
        }

        private void ActivateEnergizer(GSData request, Answer answer)
        {
            GSData def = Content.Energizer;
            Player.EnergizerEnd = Now + Int(def, "seconds", 1800);
            Player.Timers["energizerBonusTimer"] = new ServerTimer { End = Player.EnergizerEnd };
            PushScript("MSG_BONUS", Obj("bonuses", BonusesList()));
        }

        /// <summary>The Bonus list (the energizer, active or not; an inactive bonus counts 0, as the client sums them).</summary>
        internal List<object> BonusesList()
        {
            GSData def = Content.Energizer;
            bool active = Player.EnergizerEnd > Now;
            GSData bonus = Obj(
                "shortCode", Str(def, "shortCode", "ENERGIZER"),
                "active", active,
                "bonus", active ? Int(def, "bonus", 2) : 0,
                "icon", Str(def, "icon"),
                "markerColor", Str(def, "markerColor", "#FFFFFF"),
                "descriptionKey", Str(def, "descriptionKey"),
                "descriptionParameters", Str(def, "descriptionParameters"),
                "supportsAds", def.GetBoolean("supportsAds") ?? true);
            if (active)
            {
                bonus.Set("secondsLeft", (int)Math.Ceiling(Player.EnergizerEnd - Now));
                bonus.Set("timerID", "energizerBonusTimer");
            }
            return List(bonus);
        }

        /// <summary>A PowerUp object with the player's count.</summary>
        internal GSData PowerUpData(string shortCode)
        {
            GSData copy = Copy(Content.FindPowerUp(shortCode));
            if (copy == null)
            {
                return null;
            }
            int count;
            Player.PowerUps.TryGetValue(shortCode, out count);
            copy.Set("count", count);
            int level;
            if (Player.PowerUpLevels.TryGetValue(shortCode, out level))
            {
                copy.Set("level", level);
            }
            return copy;
        }

        internal List<object> PowerUpsList()
        {
            var list = new List<object>();
            foreach (GSData pu in Content.PowerUps)
            {
                list.Add(PowerUpData(pu.GetString("shortCode")));
            }
            return list;
        }

        internal void PushPowerUps()
        {
            PushScript("MSG_USERUPDATE", Obj("reason", "powerUps", "powerUps", PowerUpsList()));
        }

        private void PowerUpDebit(GSData request, Answer answer)
        {
            string shortCode = request.GetString("POWERUP");
            int amount = Math.Max(1, Int(request, "AMOUNT", 1));
            answer.Set("shortCode", shortCode);
            int count;
            if (shortCode == null || !Player.PowerUps.TryGetValue(shortCode, out count))
            {
                answer.Fail("POWERUP", "INVALID");
                return;
            }
            if (count < amount)
            {
                answer.Set("powerUp", PowerUpData(shortCode));
                answer.Fail("error", "NOT_ENOUGH_POWERUPS");
                return;
            }
            Player.PowerUps[shortCode] = count - amount;
            Player.Count("powerupsUsed", amount);
            answer.Set("powerUp", PowerUpData(shortCode));
        }

        private void PowerUpCredit(GSData request, Answer answer)
        {
            string shortCode = request.GetString("POWERUP");
            int amount = Math.Max(1, Int(request, "AMOUNT", 1));
            if (shortCode == null || !Player.PowerUps.ContainsKey(shortCode))
            {
                answer.Fail("POWERUP", "INVALID");
                return;
            }
            Player.PowerUps[shortCode] += amount;
            answer.Set("powerUp", PowerUpData(shortCode));
        }
    }
}
