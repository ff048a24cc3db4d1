// GameSparks stand-in (stand-in server): the game content the server serves, read from
// ServerData.json (embedded in the Stubs assembly).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameSparks.Core;

namespace GameSparks.StandIn
{
    /// <summary>Read-only access to the sections of ServerData.json.</summary>
    public sealed class ServerContent
    {
        private ServerContent(GSData root)
        {
            Root = root;
        }

        /// <summary>The whole content file.</summary>
        private GSData Root { get; }

        public GSData PlayerDefaults => Section("player");
        public List<GSData> XpLevels => StandInServer.Items(Root, "xpLevels");
        public GSData Race => Section("race");
        public GSData Career => Section("career");
        internal List<GSData> Arenas => StandInServer.Items(Career, "arenas");
        public List<GSData> VirtualGoods => StandInServer.Items(Root, "virtualGoods");
        public GSData Customization => Section("customization");
        public List<GSData> PowerUps => StandInServer.Items(Root, "powerUps");
        public GSData PropertySet => Section("propertySet");
        public List<GSData> Maintenance => StandInServer.Items(Root, "maintenance");
        public GSData Translations => Section("translations");
        public GSData Crew => Section("crew");
        public GSData LootCrates => Section("lootCrates");
        public List<GSData> Achievements => StandInServer.Items(Root, "achievements");
        public GSData DailyBonuses => Section("dailyBonuses");
        public List<GSData> DailyMissions => StandInServer.Items(Root, "dailyMissions");
        public List<GSData> Events => StandInServer.Items(Root, "events");
        public GSData League => Section("league");
        public List<GSData> Bots => StandInServer.Items(Root, "bots");
        public GSData LevelParTimes => Section("levelParTimes");
        public GSData Missions => Section("missions");
        public GSData DailyLetters => Section("dailyLetters");
        public List<GSData> Inbox => StandInServer.Items(Root, "inbox");
        public GSData Downloadables => Section("downloadables");
        public GSData RedeemCodes => Section("redeemCodes");
        public GSData Energizer => Section("energizer");
        public GSData Booster => Section("booster");

        private GSData Section(string key)
        {
            return Root.GetGSData(key) ?? new GSData();
        }

        /// <summary>The virtual good with this shortCode, or null.</summary>
        public GSData FindGood(string shortCode)
        {
            return VirtualGoods.Find(good => good.GetString("shortCode") == shortCode);
        }

        /// <summary>The customization item entry (rarity, category ...) with this shortCode, or null.</summary>
        public GSData FindItem(string shortCode)
        {
            return StandInServer.Items(Customization, "items").Find(item => item.GetString("shortCode") == shortCode);
        }

        /// <summary>The event with this id (its _id.$oid), or null.</summary>
        public GSData FindEvent(string eventId)
        {
            return Events.Find(e => StandInServer.IdOf(e) == eventId);
        }

        /// <summary>The career arena with this id, or null.</summary>
        internal GSData FindArena(string arenaId)
        {
            return Arenas.Find(arena => arena.GetString("id") == arenaId);
        }

        /// <summary>The bot with this id, or null.</summary>
        internal GSData FindBot(string id)
        {
            return Bots.Find(bot => bot.GetString("id") == id);
        }

        /// <summary>The power-up with this shortCode, or null.</summary>
        internal GSData FindPowerUp(string shortCode)
        {
            return PowerUps.Find(pu => pu.GetString("shortCode") == shortCode);
        }

        /// <summary>Loads the embedded ServerData.json.</summary>
        internal static ServerContent Load()
        {
            string json = ReadEmbedded();
            if (json == null)
            {
                throw new InvalidOperationException("GameSparks stand-in: ServerData.json not found");
            }
            return new ServerContent(new GSData(GSJson.From(json) as Dictionary<string, object>));
        }

        private static string ReadEmbedded()
        {
            Assembly assembly = typeof(ServerContent).Assembly;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith("ServerData.json", StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream stream = assembly.GetManifestResourceStream(name))
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            return null;
        }
    }
}
