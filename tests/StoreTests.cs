using System.Linq;
using System.Reflection;
using Backend.Model;
using Backend.Model.Inventory;
using GameSparks.StandIn;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>Customization, crew, shuttles and boosters, loot crates, the shop and real-money purchases.</summary>
    public class StoreTests
    {
        // ------------------------------------------------------------------ customization

        private static void OpenCustomizationItem(string category, string item)
        {
            UIManager.instance.lockerRoomScreen.OnShowCustomize();
            Start.Until(() => UIManager.instance.customizationScreen.showing);
            Ui.All<CustomizationCategoryCard>(c => Ui.Field<InventoryCategory>(c, "data")?.shortCode == category).First().OnClick();
            Start.Frames(2);
            Ui.All<CustomizationItemCard>(c => Ui.Field<InventoryItem>(c, "data")?.shortCode == item).First().OnClick();
            Start.Until(() => GameManager.Player.rig.customization.customizationModel.suit?.id == item);
        }

        [Fact]
        public void Customization_previews_a_suit_with_its_stats_buys_and_equips_it() => Isolated.Run(typeof(StoreTests), nameof(CustomizeBuyEquip));

        internal static void CustomizeBuyEquip()
        {
            PlayerState player = Start.ReturningPlayer();
            long soft = player.Balance("currency2");

            OpenCustomizationItem("SM002", "SM002_V001");
            Assert.Equal("SM001_V001", UserService.User.customization.suitId);
            // Its stats bar shows its charge speed (2 of 10).
            CustomizationStatsHolder stats = UIManager.instance.customizationScreen.customizationHolder.infoPanel.statsHolder;
            Assert.True(stats.gameObject.activeInHierarchy);
            Assert.Equal(2, stats.parts.Count(p => p.activeOverlay.activeSelf));
            UIManager.instance.customizationScreen.bottomBar.OnBuyItem();
            Start.Until(() => player.Equipped.GetString("suit") == "SM002_V001");
            Start.Frames(5);

            Assert.Equal(1, player.GoodCount("SM002_V001"));
            Assert.Equal(soft - 800, player.Balance("currency2"));
            Assert.Equal(soft - 800, UserService.User.GetBalance(Backend.Currency.Soft));
            Assert.True(StoreService.GetInventoryItem("SM002_V001").ownedByUser);
            Assert.Equal("SM002_V001", UserService.User.customization.suitId);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>The Nova suit costs 40 gems: bought with enough of them, else the shop opens on the currencies tab and nothing is bought.</summary>
        [Theory]
        [InlineData(nameof(BuyNovaWith50Gems))]
        [InlineData(nameof(BuyNovaWith39Gems))]
        public void Customization_buys_with_gems_or_routes_to_the_shop(string scenario) => Isolated.Run(typeof(StoreTests), scenario);

        internal static void BuyNovaWith50Gems() => BuyNova(50, true);

        internal static void BuyNovaWith39Gems() => BuyNova(39, false);

        private static void BuyNova(long gems, bool buys)
        {
            PlayerState player = Start.ReturningPlayer(p => p.Currencies["currency1"] = gems);

            OpenCustomizationItem("SM012", "SM012_V003");
            UIManager.instance.customizationScreen.bottomBar.OnBuyItem();
            Start.Frames(10);

            Assert.Equal(buys ? 1 : 0, player.GoodCount("SM012_V003"));
            Assert.Equal(buys ? gems - 40 : gems, player.Balance("currency1"));
            Assert.Equal(buys ? "SM012_V003" : "SM001_V001", player.Equipped.GetString("suit"));
            Assert.Equal(!buys, UIManager.instance.shopPanel.showing);
            Assert.Equal(!buys, UIManager.instance.shopPanel.currencyPanel.showing);
            Assert.Empty(Start.Exceptions());
        }

        [Fact]
        public void Customization_ball_preview_turns_again_after_a_finger_lifts_on_another_tab() => Isolated.Run(typeof(StoreTests), nameof(BallPreviewFingerLiftedElsewhere));

        internal static void BallPreviewFingerLiftedElsewhere()
        {
            Start.ReturningPlayer(p => p.Flags["customizeTutorialViewed_v2"] = true);
            UIManager.instance.lockerRoomScreen.OnShowCustomize();
            Start.Until(() => UIManager.instance.customizationScreen.showing);
            CustomizationBarButton ball = Ui.All<CustomizationBarButton>(b => b.type == InventoryItem.ItemTypes.Ball).Single();
            CustomizationBarButton suit = Ui.All<CustomizationBarButton>(b => b.type == InventoryItem.ItemTypes.Suit).Single();
            ManualRotator preview = GameManager.Player.rig.projectileRotator;

            // The player opens the ball tab, puts a finger on the ball, switches to suits and lifts it there.
            ball.OnClick();
            Start.Until(() => Ui.Field<bool>(preview, "isEnabled"));
            Input.SimulateTouch(0, TouchPhase.Began, new Vector2(500f, 300f));
            Start.Frames(2);
            suit.OnClick();
            Input.SimulateTouch(0, TouchPhase.Ended, new Vector2(500f, 300f));
            Start.Frames(2);

            // Back on the ball tab, a 100-pixel swipe to the right turns the ball by 100 degrees, without errors.
            ball.OnClick();
            Start.Until(() => Ui.Field<bool>(preview, "isEnabled"));
            Start.Frames(5);
            Input.SimulateTouch(0, TouchPhase.Began, new Vector2(200f, 300f));
            Start.Frames(1);
            Input.SimulateTouch(0, TouchPhase.Moved, new Vector2(300f, 300f));
            Start.Frames(1);

            Assert.Equal(260f, preview.transform.localEulerAngles.y, 1);
            Assert.Empty(Start.Exceptions());
        }

        // ------------------------------------------------------------------ crew

        private static CrewScreen OpenCrew()
        {
            UIManager.instance.lockerRoomScreen.OnShowCrew();
            Start.Until(() => UIManager.instance.crewScreen.showing);
            return UIManager.instance.crewScreen;
        }

        [Fact]
        public void Crew_trainer_mission_sent_skipped_for_gems_and_claimed() => Isolated.Run(typeof(StoreTests), nameof(TrainerMission));

        internal static void TrainerMission()
        {
            PlayerState player = Start.ReturningPlayer();
            long tokens = player.Balance("trainerCrewTokens");
            CrewScreen crew = OpenCrew();

            crew.OnToggleSendOnMissionScreen(1);
            crew.sendOnMissionPanel.GetRow(0).OnSendOnMission();
            Start.Until(() => crew.awayOnMissionPanel.showing);
            Assert.True(CrewService.GetCrewMember("trainer").onMission);
            Assert.Equal(tokens - 5, player.Balance("trainerCrewTokens"));

            long gems = player.Balance("currency1");
            int cost = crew.awayOnMissionPanel.timer.timerModel.costToSkip;
            Assert.True(cost > 0);
            crew.awayOnMissionPanel.OnPayToSkip();
            Start.Until(() => crew.missionRewardPanel.showing);
            Assert.Equal(gems - cost, player.Balance("currency1"));
            Assert.False(CrewService.GetCrewMember("trainer").onMission);

            crew.missionRewardPanel.trainerRewardScreen.OnClaimReward();
            Start.Until(() => CrewService.GetCrewMember("trainer").inventory.Length == 0);
            Start.Frames(2);
            Assert.Equal(2, UserService.User.powerUps.shieldLevel);
            Assert.Equal(2, player.PowerUpLevels["PU_SHIELD"]);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>
        /// The rare loot mission shows its level lock; a loot mission (600 s) keeps the member away until its time is
        /// up; then its crate is claimed into the crates, and back in the locker room the loot button is flagged.
        /// </summary>
        [Fact]
        public void Crew_mission_returns_when_its_time_is_up_and_its_crate_is_claimed() => Isolated.Run(typeof(StoreTests), nameof(LootMissionTimer));

        internal static void LootMissionTimer()
        {
            PlayerState player = Start.ReturningPlayer();
            long tokens = player.Balance("lootCrewTokens");
            CrewScreen crew = OpenCrew();
            crew.bottomBar.crewButtons[1].OnClick();
            Assert.Equal(CrewMemberType.Loot, crew.currentlySelectedCrewMember);

            crew.OnToggleSendOnMissionScreen(1);
            SendCrewOnMissionRow rare = crew.sendOnMissionPanel.GetRow(1);
            Assert.Equal("ID_CREW_LOOT_RARE_HEADER", rare.headerLabel.key);
            Assert.True(rare.requiredLevelBg.gameObject.activeSelf);
            Assert.Equal("2", rare.requiredLevelLabel.text);
            Assert.False(rare.buyButton.gameObject.activeSelf);
            crew.sendOnMissionPanel.GetRow(0).OnSendOnMission();
            Start.Until(() => crew.awayOnMissionPanel.showing);
            Assert.Equal(tokens - 5, player.Balance("lootCrewTokens"));
            Assert.Equal(0, UserService.User.ShuttleCount);

            StandInServer.AdvanceTime(300);
            Start.Frames(30);
            Assert.True(CrewService.GetCrewMember("loot").onMission);
            Assert.False(crew.missionRewardPanel.showing);

            StandInServer.AdvanceTime(301);
            Start.Until(() => crew.missionRewardPanel.showing);
            Assert.False(CrewService.GetCrewMember("loot").onMission);
            Assert.Equal(1, UserService.User.ShuttleCount);
            Assert.True(crew.missionRewardPanel.lootRewardScreen.showing);

            int crates = player.Crates.Count;
            crew.missionRewardPanel.lootRewardScreen.OnClaimReward();
            Start.Until(() => CrewService.GetCrewMember("loot").inventory.Length == 0);
            Assert.Equal(crates + 1, player.Crates.Count);
            Assert.False(Ui.Field<bool>(UiButtonHelper.GetRegisteredButton("lootCrateButton"), "m_haveNewContent"));
            crew.OnClose();
            Start.Until(() => UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen);
            Assert.True(Ui.Field<bool>(UiButtonHelper.GetRegisteredButton("lootCrateButton"), "m_haveNewContent"));
            Assert.Empty(Start.Exceptions());
        }

        // ------------------------------------------------------------------ shuttles and boosters

        /// <summary>One shuttle: the trainer takes it, so sending the loot member opens the shuttle panel, where a second is bought; it returns with its member.</summary>
        [Fact]
        public void Shuttle_bought_when_none_is_free_and_returned_with_its_member() => Isolated.Run(typeof(StoreTests), nameof(BuyShuttle));

        internal static void BuyShuttle()
        {
            PlayerState player = Start.ReturningPlayer();
            CrewScreen crew = OpenCrew();
            crew.OnToggleSendOnMissionScreen(1);
            crew.sendOnMissionPanel.GetRow(0).OnSendOnMission();
            Start.Until(() => crew.awayOnMissionPanel.showing);
            Assert.Equal(0, UserService.User.ShuttleCount);

            crew.bottomBar.crewButtons[1].OnClick();
            crew.OnToggleSendOnMissionScreen(1);
            crew.sendOnMissionPanel.GetRow(0).OnSendOnMission();
            Start.Frames(2);
            Assert.True(crew.shuttlePanel.showing);
            Assert.False(CrewService.GetCrewMember("loot").onMission);

            long gems = player.Balance("currency1");
            Ui.All<ShuttleMission>(slot => Ui.Field<UnityEngine.Events.UnityAction>(slot, "purchaseShuttleCallback") != null).Single().OnBuyShuttle();
            Start.Until(() => CrewService.GetCrewMember("loot").onMission);
            Assert.Equal(gems - 10, player.Balance("currency1"));
            Assert.Equal(2, UserService.User.ShuttleLimit);
            Assert.Equal(0, UserService.User.ShuttleCount);
            Assert.False(crew.shuttlePanel.showing);

            StandInServer.AdvanceTime(301);
            Start.Until(() => !CrewService.GetCrewMember("trainer").onMission);
            Start.Frames(2);
            Assert.Equal(1, UserService.User.ShuttleCount);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>The boost member's reward: a booster shown in the locker room that adds to the race score multiplier until it runs out.</summary>
        [Fact]
        public void Booster_claimed_applies_to_the_score_multiplier_until_it_runs_out() => Isolated.Run(typeof(StoreTests), nameof(Booster));

        internal static void Booster()
        {
            Start.ReturningPlayer(p => p.Crew.GetGSData("boost").Set("unlocked", true));
            int multiplier = UserService.User.GetScoreMultiplier();
            CrewScreen crew = OpenCrew();
            crew.bottomBar.crewButtons[2].OnClick();
            crew.OnToggleSendOnMissionScreen(1);
            crew.sendOnMissionPanel.GetRow(0).OnSendOnMission();
            Start.Until(() => crew.awayOnMissionPanel.showing);
            crew.awayOnMissionPanel.OnPayToSkip();
            Start.Until(() => crew.missionRewardPanel.showing);
            Assert.True(crew.missionRewardPanel.boosterRewardScreen.showing);

            crew.missionRewardPanel.boosterRewardScreen.OnClaimReward();
            Start.Until(() => CrewService.BoosterDataModel.Active);
            Assert.Equal(BoosterDataModel.BoosterRarity.Common, CrewService.BoosterDataModel.rarity);
            Assert.Equal(multiplier + 1, UserService.User.GetScoreMultiplier());
            Assert.True(UIManager.instance.lockerRoomScreen.boosterHolder.gameObject.activeSelf);

            StandInServer.AdvanceTime(1201);
            Start.Until(() => !CrewService.BoosterDataModel.Active);
            Assert.Equal(multiplier, UserService.User.GetScoreMultiplier());
            Assert.False(UIManager.instance.lockerRoomScreen.boosterHolder.gameObject.activeSelf);
            Assert.Empty(Start.Exceptions());
        }

        // ------------------------------------------------------------------ loot crates

        /// <summary>
        /// The crate screen shows the owned crate; the charge gesture (the crate button dragged down, held through the
        /// charge clip) pops it: the server grants its rolled items, and each orb reveals one in the reward panel.
        /// </summary>
        [Fact]
        public void Loot_crate_opened_reveals_its_items_into_the_inventory() => Isolated.Run(typeof(StoreTests), nameof(OpenCrate));

        internal static void OpenCrate()
        {
            PlayerState player = Start.ReturningPlayer(p => StandInServer.Instance.GiveCrate(1));
            UIManager.instance.lockerRoomScreen.OnShowLootCrate();
            Start.Until(() => UIManager.instance.lootCrateScreen.showing);
            LootCrateController crate = Ui.Field<LootCrateController>(LockerRoomManger.instance, "lootCrateController");
            Start.Until(() => Ui.Field<LootCrateModel>(crate, "data") != null);
            LootCrateModel shown = Ui.Field<LootCrateModel>(crate, "data");
            Assert.Equal(player.Crates[0].GetString("id"), shown.id);
            Assert.Equal(LootCrateModel.Rarity.Rare, shown.rarity);
            long gems = player.Balance("currency1");
            int gemsInCrate = shown.items.Where(i => i.type == LootCrateItemModel.ItemType.HardCurrency).Sum(i => i.amount);
            string item = shown.items.Single(i => !string.IsNullOrEmpty(i.shortCode)).shortCode;

            // The crate screen's first dialogue is read; the player presses the crate's button (the press the engine
            // sends to its collider) and drags it down to its end; the charge clip ends; letting go pops the crate.
            UIManager.instance.dialogueManager.OnClick();
            Start.Frames(60);
            LootCrateButton button = crate.button;
            Vector3 rest = button.transform.localPosition;
            Vector3 at = Camera.main.WorldToScreenPoint(button.transform.position);
            Input.SimulateTouch(0, TouchPhase.Began, at);
            typeof(LootCrateButton).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null);
            Start.Frames(1);
            Input.SimulateTouch(0, TouchPhase.Moved, at + 400f * Vector3.down);
            Start.Frames(10);
            Assert.Equal(button.buttonTarget.localPosition, button.transform.localPosition);
            Assert.True(button.transform.localPosition.y < rest.y);
            crate.ChargeAnimationComplete();
            Start.Frames(2);
            Assert.Single(player.Crates);
            Input.SimulateTouch(0, TouchPhase.Ended, at + 400f * Vector3.down);
            Start.Until(() => player.Crates.Count == 0);
            Start.Frames(5);
            Assert.Equal(gems + gemsInCrate, player.Balance("currency1"));
            Assert.Equal(gems + gemsInCrate, UserService.User.GetBalance(Backend.Currency.Hard));
            Assert.True(UserService.User.GetInventory().ContainsKey(item));
            Assert.Empty(LootService.GetCrates());

            crate.orbController.OrbAnimationComplete();
            EngramPanel panel = UIManager.instance.lootCrateScreen.engramPanel;
            var revealed = new System.Collections.Generic.List<LootCrateItemModel>();
            foreach (ItemOrb orb in Ui.Field<System.Collections.Generic.List<ItemOrb>>(crate.orbController, "activeOrbs").ToArray())
            {
                orb.OnClicked();
                Start.Until(() => panel.showing);
                revealed.Add(Ui.Field<LootCrateItemModel>(panel, "item"));
                Start.Frames(65);
                panel.OnClose();
            }
            Start.Frames(5);
            Assert.Equal(shown.items.OrderBy(i => i.type), revealed.OrderBy(i => i.type));
            Assert.True(crate.canShowNewLootCrate);
            Assert.Empty(Start.Exceptions());
        }

        // ------------------------------------------------------------------ shop

        private static ShopPanel Shop => UIManager.instance.shopPanel;

        private static void Tap(UnityEngine.UI.Button button)
        {
            button.onClick.Invoke();
        }

        /// <summary>The starter offer (20 gems: 1000 coins and a rare crate) is sold once; then the shop shows it as bought.</summary>
        [Fact]
        public void Shop_offer_bought_once() => Isolated.Run(typeof(StoreTests), nameof(BuyOffer));

        internal static void BuyOffer()
        {
            PlayerState player = Start.ReturningPlayer();
            long gems = player.Balance("currency1");
            long coins = player.Balance("currency2");
            UIManager.instance.lockerRoomScreen.OnShowShop();
            Assert.True(Shop.showing);
            Assert.True(Shop.offersPanel.showing);
            // The card of an offer priced in gems names it and shows its timer.
            ShopItemOffer offer = Ui.All<ShopItemOffer>().Single();
            Assert.Equal("ID_ITEM_STARTER_OFFER_NAME", offer.header.key);
            Assert.Equal("ID_ITEM_STARTER_OFFER_DESCRIPTION", offer.description.key);
            Assert.True(offer.discountTimer.gameObject.activeSelf);

            Tap(offer.purchaseButton.button);
            Start.Until(() => player.GoodCount("STARTER_OFFER") == 1);
            Start.Frames(5);
            Assert.Equal(gems - 20, player.Balance("currency1"));
            Assert.Equal(coins + 1000, player.Balance("currency2"));
            Assert.Equal(coins + 1000, UserService.User.GetBalance(Backend.Currency.Soft));
            Assert.Single(player.Crates);
            Assert.True(StoreService.storeInventory.Single(i => i.shortCode == "STARTER_OFFER").ownedByUser);

            // A second sale is refused by the server.
            StoreService.PurchaseVirtualGoods("STARTER_OFFER", "storeOffer");
            Start.Frames(5);
            Assert.Equal(gems - 20, player.Balance("currency1"));
            Assert.Single(player.Crates);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>Each tab's goods are sold for their price: coins and tickets for gems, crates for gems or loot keys.</summary>
        [Theory]
        [InlineData(nameof(BuyCoins))]
        [InlineData(nameof(BuyTicket))]
        [InlineData(nameof(BuyRareCrate))]
        [InlineData(nameof(BuyCrateWithKeys))]
        public void Shop_tab_sells_its_goods_for_their_price(string scenario) => Isolated.Run(typeof(StoreTests), scenario);

        private static void ShopBuy(string tab, System.Action buy, string currency, long price, string goods, long amount, System.Action<PlayerState> before = null)
        {
            PlayerState player = Start.ReturningPlayer(before);
            long paid = player.Balance(currency);
            long had = goods == "crates" ? player.Crates.Count : player.Balance(goods);
            UIManager.instance.lockerRoomScreen.OnShowShop();
            Shop.tabHolder.OnClick(tab);
            buy();
            Start.Frames(10);
            Assert.Equal(paid - price, player.Balance(currency));
            Assert.Equal(had + amount, goods == "crates" ? player.Crates.Count : player.Balance(goods));
            Assert.Equal(paid - price, UserService.User.GetBalance(ServiceHelper.GetCurrency(currency == "currency4" ? "lootKeys" : "hardCurrency")));
            Assert.Empty(Start.Exceptions());
        }

        internal static void BuyCoins() => ShopBuy("currencies", () => Tap(Ui.All<ShopItemSoftCurrency>(r => Ui.Field<InventoryItem>(r, "data").shortCode == "COINS_1000").Single().purchaseButton.button), "currency1", 10, "currency2", 1000);

        internal static void BuyTicket() => ShopBuy("tickets", () => Tap(Ui.All<ShopItemLiveTickets>(r => Ui.Field<InventoryItem>(r, "data").shortCode == "TICKETS_1_COST").Single().purchaseButton.button), "currency1", 5, "currency3", 1);

        internal static void BuyRareCrate()
        {
            ShopBuy("loot", () => Shop.lootPanel.loot[1].PurchaseItem(), "currency1", 30, "crates", 1);
            // From the locker room the shop then shows the crate screen.
            Assert.False(Shop.showing);
            Assert.Equal(UIEvents.UIScreen.LootCrateScreen, UIEvents.currScreen);
        }

        internal static void BuyCrateWithKeys() => ShopBuy("loot", () => Shop.lootPanel.loot[0].PurchaseItemKeys(), "currency4", 10, "crates", 1, p => p.Currencies["currency4"] = 12);

        /// <summary>Where "not enough X" and the shop buttons lead: the tab of what is missing.</summary>
        [Theory]
        [InlineData(nameof(GemsOverlayOpensCurrencies))]
        [InlineData(nameof(TicketOverlayOpensTickets))]
        [InlineData(nameof(CustomizationCratesOpenLoot))]
        [InlineData(nameof(LockerRoomShopOpensOffers))]
        public void Shop_opens_on_the_tab_of_what_is_missing(string scenario) => Isolated.Run(typeof(StoreTests), scenario);

        private static void OpensTab(System.Action open, System.Func<ScreenBase> tab)
        {
            Start.ReturningPlayer();
            open();
            Assert.True(Shop.showing);
            foreach (ScreenBase panel in new ScreenBase[] { Shop.offersPanel, Shop.currencyPanel, Shop.ticketsPanel, Shop.lootPanel })
            {
                Assert.Equal(panel == tab(), panel.showing);
            }
            Assert.Empty(Start.Exceptions());
        }

        internal static void GemsOverlayOpensCurrencies() => OpensTab(() => UIManager.instance.topBarScreen.currencyOverlay.OnBuyCurrency(), () => Shop.currencyPanel);

        internal static void TicketOverlayOpensTickets() => OpensTab(() => UIManager.instance.topBarScreen.ticketOverlay.OnBuyTickets(), () => Shop.ticketsPanel);

        internal static void CustomizationCratesOpenLoot() => OpensTab(() => UIManager.instance.customizationScreen.bottomBar.OnOpenLootcrateStore(), () => Shop.lootPanel);

        internal static void LockerRoomShopOpensOffers() => OpensTab(() => UIManager.instance.lockerRoomScreen.OnShowShop(), () => Shop.offersPanel);

        /// <summary>A purchase the server refuses for want of gems grants nothing and offers the store's gem tab.</summary>
        [Fact]
        public void Shop_purchase_without_enough_gems_is_refused_and_leads_to_the_gems() => Isolated.Run(typeof(StoreTests), nameof(CoinsWithoutGems));

        internal static void CoinsWithoutGems()
        {
            PlayerState player = Start.ReturningPlayer(p => p.Currencies["currency1"] = 5);
            long coins = player.Balance("currency2");
            UIManager.instance.lockerRoomScreen.OnShowShop();
            Shop.tabHolder.OnClick("currencies");
            Tap(Ui.All<ShopItemSoftCurrency>(r => Ui.Field<InventoryItem>(r, "data").shortCode == "COINS_1000").Single().purchaseButton.button);
            Start.Frames(10);
            Assert.Equal(5, player.Balance("currency1"));
            Assert.Equal(coins, player.Balance("currency2"));

            // The out-of-gems popup offers the store; its button leads to the gem tab.
            Shop.tabHolder.OnClick("offers");
            Tap(Ui.All<PopupButton>(b => b.m_label.key == "ID_POPUP_GO_TO_STORE").Single().button);
            Assert.True(Shop.currencyPanel.showing);
            Assert.Empty(Start.Exceptions());
        }

        // ------------------------------------------------------------------ real-money purchases

        private static string PopupMessage()
        {
            return Ui.All<DefaultPopup>(p => p.gameObject.activeSelf).Select(p => p.m_message.key).LastOrDefault();
        }

        /// <summary>The billing stand-in refuses an unpaid purchase and the shop says so, its button usable again; a purchase the test approves is validated by the server and its gems arrive.</summary>
        [Fact]
        public void Gem_pack_refused_unpaid_and_credited_once_approved() => Isolated.Run(typeof(StoreTests), nameof(BuyGems));

        internal static void BuyGems()
        {
            PlayerState player = Start.ReturningPlayer();
            Assert.True(IAPManager.IsInitialized());
            long gems = player.Balance("currency1");
            UIManager.instance.topBarScreen.currencyOverlay.OnBuyCurrency();
            ShopItemHardCurrency pack = Ui.All<ShopItemHardCurrency>(r => Ui.Field<InventoryItem>(r, "data").shortCode == "GEMS_100").Single();

            Tap(pack.purchaseButton.button);
            Start.Frames(10);
            Assert.Equal("The payment was declined", PopupMessage());
            Assert.Equal(gems, player.Balance("currency1"));
            Assert.True(pack.purchaseButton.button.interactable);

            UnityEngine.Purchasing.StandardPurchasingModule.TestApprovePurchase("GEMS_100");
            Tap(pack.purchaseButton.button);
            Start.Until(() => player.Balance("currency1") == gems + 100);
            Start.Frames(5);
            Assert.Equal(gems + 100, UserService.User.GetBalance(Backend.Currency.Hard));
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>A paid purchase whose receipt the server cannot match to a good grants nothing and stays pending, so the store refuses to buy it again.</summary>
        [Fact]
        public void Purchase_the_server_cannot_verify_grants_nothing_and_stays_pending() => Isolated.Run(typeof(StoreTests), nameof(UnverifiedPurchase));

        internal static void UnverifiedPurchase()
        {
            PlayerState player = Start.ReturningPlayer();
            long gems = player.Balance("currency1");
            long coins = player.Balance("currency2");
            UnityEngine.Purchasing.StandardPurchasingModule.TestApprovePurchase("SC_1000");
            IAPManager.BuyProductID("SC_1000");
            Start.Frames(10);
            Assert.Equal(gems, player.Balance("currency1"));
            Assert.Equal(coins, player.Balance("currency2"));

            IAPManager.BuyProductID("SC_1000");
            Start.Frames(2);
            Assert.Equal("You have an existing purchase pending, contact support if the problem persists", PopupMessage());
            Assert.Empty(Start.Exceptions());
        }
    }
}
