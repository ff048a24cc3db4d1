using System.Linq;
using Backend.Model;
using Backend.Model.Inventory;
using GameSparks.StandIn;
using Game.Tests.Support;
using Xunit;
using static Backend.Services;

namespace Game.Tests
{
    /// <summary>J28-J33: customization, crew, shuttles and boosters, loot crates, the shop and real-money purchases.</summary>
    public class StoreTests
    {
        /// <summary>A returning player (the intro seen) at the locker room; the stand-in server's player.</summary>
        private static PlayerState ToLockerRoom(System.Action<PlayerState> before = null)
        {
            PlayerState player = StandInServer.Instance.Player;
            player.Flags["watchedIntro"] = true;
            before?.Invoke(player);
            Start.ToLockerRoom();
            return player;
        }

        private static long Balance(PlayerState player, string currency)
        {
            return player.Currencies[currency];
        }

        // ------------------------------------------------------------------ J28 customization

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
        public void Customization_previews_buys_and_equips_a_suit() => Isolated.Run(typeof(StoreTests), nameof(CustomizeBuyEquip));

        internal static void CustomizeBuyEquip()
        {
            PlayerState player = ToLockerRoom();
            long soft = Balance(player, "currency2");

            OpenCustomizationItem("SM002", "SM002_V001");
            Assert.Equal("SM001_V001", UserService.User.customization.suitId);
            UIManager.instance.customizationScreen.bottomBar.OnBuyItem();
            Start.Until(() => player.Equipped.GetString("suit") == "SM002_V001");
            Start.Frames(5);

            Assert.Equal(1, player.GoodCount("SM002_V001"));
            Assert.Equal(soft - 800, Balance(player, "currency2"));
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
            PlayerState player = ToLockerRoom(p => p.Currencies["currency1"] = gems);

            OpenCustomizationItem("SM012", "SM012_V003");
            UIManager.instance.customizationScreen.bottomBar.OnBuyItem();
            Start.Frames(10);

            Assert.Equal(buys ? 1 : 0, player.GoodCount("SM012_V003"));
            Assert.Equal(buys ? gems - 40 : gems, Balance(player, "currency1"));
            Assert.Equal(buys ? "SM012_V003" : "SM001_V001", player.Equipped.GetString("suit"));
            Assert.Equal(!buys, UIManager.instance.shopPanel.showing);
            Assert.Equal(!buys, UIManager.instance.shopPanel.currencyPanel.showing);
            Assert.Empty(Start.Exceptions());
        }

        // ------------------------------------------------------------------ J29 crew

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
            PlayerState player = ToLockerRoom();
            long tokens = Balance(player, "trainerCrewTokens");
            CrewScreen crew = OpenCrew();

            crew.OnToggleSendOnMissionScreen(1);
            crew.sendOnMissionPanel.GetRow(0).OnSendOnMission();
            Start.Until(() => crew.awayOnMissionPanel.showing);
            Assert.True(CrewService.GetCrewMember("trainer").onMission);
            Assert.Equal(tokens - 5, Balance(player, "trainerCrewTokens"));

            long gems = Balance(player, "currency1");
            int cost = crew.awayOnMissionPanel.timer.timerModel.costToSkip;
            Assert.True(cost > 0);
            crew.awayOnMissionPanel.OnPayToSkip();
            Start.Until(() => crew.missionRewardPanel.showing);
            Assert.Equal(gems - cost, Balance(player, "currency1"));
            Assert.False(CrewService.GetCrewMember("trainer").onMission);

            crew.missionRewardPanel.trainerRewardScreen.OnClaimReward();
            Start.Until(() => CrewService.GetCrewMember("trainer").inventory.Length == 0);
            Start.Frames(2);
            Assert.Equal(2, UserService.User.powerUps.shieldLevel);
            Assert.Equal(2, player.PowerUpLevels["PU_SHIELD"]);
            Assert.Empty(Start.Exceptions());
        }

        /// <summary>A loot mission (600 s) keeps the member away until its time is up; then its crate is claimed into the crates.</summary>
        [Fact]
        public void Crew_mission_returns_when_its_time_is_up_and_its_crate_is_claimed() => Isolated.Run(typeof(StoreTests), nameof(LootMissionTimer));

        internal static void LootMissionTimer()
        {
            PlayerState player = ToLockerRoom();
            long tokens = Balance(player, "lootCrewTokens");
            CrewScreen crew = OpenCrew();
            crew.bottomBar.crewButtons[1].OnClick();
            Assert.Equal(CrewMemberType.Loot, crew.currentlySelectedCrewMember);

            crew.OnToggleSendOnMissionScreen(1);
            crew.sendOnMissionPanel.GetRow(0).OnSendOnMission();
            Start.Until(() => crew.awayOnMissionPanel.showing);
            Assert.Equal(tokens - 5, Balance(player, "lootCrewTokens"));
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
            Assert.Empty(Start.Exceptions());
        }

        // ------------------------------------------------------------------ J30 shuttles and boosters

        /// <summary>One shuttle: the trainer takes it, so sending the loot member opens the shuttle panel, where a second is bought; it returns with its member.</summary>
        [Fact]
        public void Shuttle_bought_when_none_is_free_and_returned_with_its_member() => Isolated.Run(typeof(StoreTests), nameof(BuyShuttle));

        internal static void BuyShuttle()
        {
            PlayerState player = ToLockerRoom();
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

            long gems = Balance(player, "currency1");
            Ui.All<ShuttleMission>(slot => Ui.Field<UnityEngine.Events.UnityAction>(slot, "purchaseShuttleCallback") != null).Single().OnBuyShuttle();
            Start.Until(() => CrewService.GetCrewMember("loot").onMission);
            Assert.Equal(gems - 10, Balance(player, "currency1"));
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
            ToLockerRoom(p => p.Crew.GetGSData("boost").Set("unlocked", true));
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

        // ------------------------------------------------------------------ J31 loot crates

        /// <summary>
        /// The crate screen shows the owned crate; the charge gesture (the crate button's and the charge clip's
        /// calls) pops it: the server grants its rolled items, and each orb reveals one in the reward panel.
        /// </summary>
        [Fact]
        public void Loot_crate_opened_reveals_its_items_into_the_inventory() => Isolated.Run(typeof(StoreTests), nameof(OpenCrate));

        internal static void OpenCrate()
        {
            PlayerState player = ToLockerRoom(p => StandInServer.Instance.GiveCrate(1));
            UIManager.instance.lockerRoomScreen.OnShowLootCrate();
            Start.Until(() => UIManager.instance.lootCrateScreen.showing);
            LootCrateController crate = Ui.Field<LootCrateController>(LockerRoomManger.instance, "lootCrateController");
            LootCrateModel shown = Ui.Field<LootCrateModel>(crate, "data");
            Assert.Equal(player.Crates[0].GetString("id"), shown.id);
            Assert.Equal(LootCrateModel.Rarity.Rare, shown.rarity);
            long gems = Balance(player, "currency1");
            int gemsInCrate = shown.items.Where(i => i.type == LootCrateItemModel.ItemType.HardCurrency).Sum(i => i.amount);
            string item = shown.items.Single(i => !string.IsNullOrEmpty(i.shortCode)).shortCode;

            crate.StartCharging();
            crate.PlayChargeAnimation();
            crate.EndCharging();
            crate.ChargeAnimationComplete();
            Start.Until(() => player.Crates.Count == 0);
            Start.Frames(5);
            Assert.Equal(gems + gemsInCrate, Balance(player, "currency1"));
            Assert.Equal(gems + gemsInCrate, UserService.User.GetBalance(Backend.Currency.Hard));
            Assert.True(UserService.User.GetInventory().ContainsKey(item));
            Assert.Empty(LootService.GetCrates());

            crate.orbController.OrbAnimationComplete();
            EngramPanel panel = UIManager.instance.lootCrateScreen.engramPanel;
            var revealed = new System.Collections.Generic.List<LootCrateItemModel>();
            foreach (ItemOrb orb in crate.GetComponentsInChildren<ItemOrb>().ToArray())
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
    }
}
