/*
 * Holds the player's tournament progression as read from GameSparks data, plus a client-side board
 * of opponents. UpdateData copies keys from a server GSData object into the fields.
 * UpdateBoardPlayers then builds one TournamentBoardPlayer per entry. Each board player looks up
 * TournamentService.progression to label its race history items, decide whether it can still be
 * raced and fill an unset ranking, so history and defeatedPlayerIds need to be loaded before the
 * board is built. CreateDebugPlayers builds the same board, and optionally history, from random
 * values instead of server data.
 */
using System;
using System.Collections.Generic;
using Backend.Helper;
using GameSparks.Core;
using static Backend.Services;
using UnityEngine;

namespace Backend.Model
{
    /// <summary>
    /// Fields start at -1 or empty to mean nothing has been received yet, and UpdateData leaves
    /// most of them unchanged when their key is absent from an update.
    /// </summary>
    public class TournamentProgressionModel
    {
        // General GameSparks parameters
        public int                            division = -1;
        public int                            previousDivision = -1;
        public string                         instanceID = string.Empty;
        public bool                           isNewPlayer;
        public int                            missedSeasons;
        public int                            qualificationsLeft = -1;
        public int                            trophies = -1;
        public int                            ranking = -1;
        public int                            previousRank = -1;
        public long                           ghostTime = -1;
        public string                         ghostId = string.Empty;
        /// <summary>
        /// Ids of opponents already beaten; a board player whose playerId appears here is marked
        /// not playable.
        /// </summary>
        public List<string>                   defeatedPlayerIds;
        /// <summary>
        /// Set from defeatedPlayerIds.Count only when that list is loaded, so it does not follow
        /// later changes made to the list.
        /// </summary>
        public int                            defeatedPlayerCount;
        public int                            advancementTier = -1;
        public int                            maxAdvancementTier = -1;
        public int                            tier = -1;
        public int                            costToAdvance = -1;
        public int                            winIncrement = -1;
        public int                            loseIncrement = -1;
        /// <summary>
        /// Race history, stored in the reverse of the order received; board players fill in the
        /// display fields of the items whose opponentId matches their own playerId.
        /// </summary>
        public List<TournamentRaceHistoryItem> history        = null;

        // Client only parameters
        public TournamentBoardPlayer[] boardPlayers;

        public TournamentProgressionModel(){}

        /// <summary>
        /// Applies a server update. Absent keys keep the old value, except that isNewPlayer
        /// (false), previousRank (-1), ghostId (empty) and maxAdvancementTier (10) are reset on
        /// every call. Ranking and ghostTime are reset to -1 only when clearIfNull is true, so a
        /// partial update can pass false to keep them.
        /// </summary>
        public void UpdateData(GSData data, bool clearIfNull = true)
        {
            if(Defines.VerboseLogging) Debug.Log("League Progression data : "+data.JSON);

            if(data.ContainsKey("isNewPlayer")) isNewPlayer        = data.GetBoolean("isNewPlayer").Value;
            else                                isNewPlayer         = false;

            if(data.ContainsKey("division"))          division          = data.GetInt("division").Value;
            // Checked for null as well as presence, so a key sent with a null value leaves
            // previousDivision unchanged instead of reading .Value on an empty nullable.
            if(data.ContainsKey("previousDivision") && data.GetInt("previousDivision") != null)   previousDivision   = data.GetInt("previousDivision").Value;
            // A null instanceId value is stored as an empty string, not as null.
            if(data.ContainsKey("instanceId"))        instanceID        = data.GetString("instanceId") != null ? data.GetString("instanceId") : string.Empty;
            if(data.ContainsKey("missedSeasons"))     missedSeasons     = data.GetInt("missedSeasons").Value;
            if(data.ContainsKey("defeatedPlayerIds")) 
            {
                defeatedPlayerIds = data.GetStringList("defeatedPlayerIds");
                defeatedPlayerCount = defeatedPlayerIds.Count;
            }
            if(data.ContainsKey("history"))
            {    
                // The list is rebuilt from scratch, so items from an earlier update, and any
                // display fields already set on them, are dropped.
                List<GSData> list = data.GetGSDataList("history");
                int len = list.Count;
                history = new List<TournamentRaceHistoryItem>(); 
                for(int j=0;j<len;j++) history.Add(new TournamentRaceHistoryItem(list[j]));

                // Reverses the received order: entries received as a, b, c end up stored as c, b,
                // a.
                history.Reverse();
            }


            if(data.ContainsKey("qualifications"))    qualificationsLeft   = data.GetInt("qualifications").Value;
            if(data.ContainsKey("trophies"))          trophies             = data.GetInt("trophies").Value;
            // A missing or null ranking becomes -1 when clearIfNull is true;
            // TournamentBoardPlayer.SetData later fills a -1 ranking with the user's board index.
            if (data.ContainsKey("ranking") && data.GetInt("ranking") != null) ranking = data.GetInt("ranking").Value;
            else if(clearIfNull)                                                ranking = -1;

            if(data.ContainsKey("previousRanking") && data.GetInt("previousRanking") != null) previousRank = data.GetInt("previousRanking").Value;
            else                                                                               previousRank = -1;

            // The int that is read is widened to fit the long field.
            if(data.ContainsKey("ghostTime") && data.GetInt("ghostTime") != null) ghostTime = data.GetInt("ghostTime").Value;
            else if(clearIfNull)                                                  ghostTime = -1;

            // The null check and the read both treat the key as a string.
            if(data.ContainsKey("ghostId") && data.GetString("ghostId") != null) ghostId   = data.GetString("ghostId");
            else                                                                 ghostId   = string.Empty;


            if(data.ContainsKey("advancementTier"))    advancementTier    = data.GetInt("advancementTier").Value;

            if(data.ContainsKey("maxAdvancementTier")) maxAdvancementTier = data.GetInt("maxAdvancementTier").Value;
            else                                       maxAdvancementTier = 10;

            if(data.ContainsKey("costToAdvance"))    costToAdvance    = data.GetInt("costToAdvance").Value;
            if(data.ContainsKey("winIncrement"))     winIncrement     = data.GetInt("winIncrement").Value;
            if(data.ContainsKey("loseIncrement"))    loseIncrement    = data.GetInt("loseIncrement").Value;
        }

        /// <summary>
        /// Replaces the whole board with one player per entry, in the order given; an empty list
        /// yields an empty array, and each player's index is its position in that array. Each
        /// constructor call runs TournamentBoardPlayer.SetData, which reads and changes
        /// TournamentService.progression, so UpdateData with history and defeatedPlayerIds comes
        /// first.
        /// </summary>
        public void UpdateBoardPlayers(List<GSData> data)
        {
            // arrayIdx always equals j here; it is passed to each player as its board index.
            int arrayIdx = 0;
            int len = data.Count;

            boardPlayers = new TournamentBoardPlayer[len];

            for(int j=0;j<len;j++)
            {
                boardPlayers[arrayIdx] = new TournamentBoardPlayer(arrayIdx, data[j]);                

                arrayIdx++;
            }
        }

        /// <summary>
        /// Creates a set of players mostly for debugging purposes
        /// </summary>
        public void CreateDebugPlayers(int count, int userIndex = -1, bool createHistory = false)
        {
            // Builds count random players. The one at userIndex is filled from the local user, and
            // the default of -1 matches no position, so every player is random. With
            // createHistory, each non-user player may get a history item, which is added before
            // that player's own CreateDebugData searches TournamentService.progression.history for
            // its id.
            int arrayIdx = 0;
            int len = count;

            boardPlayers = new TournamentBoardPlayer[len];

            // An existing history is kept and appended to; a new list is made only when none
            // exists.
            if (createHistory && history == null) history = new List<TournamentRaceHistoryItem>();

            for(int j=0;j<len;j++)
            {
                bool isUser = j == userIndex;

                boardPlayers[arrayIdx] = new TournamentBoardPlayer();

                if (!isUser)
                {
                    // Create history
                    if (createHistory && UnityEngine.Random.Range(0, 5) == 0)
                    {
                        TournamentRaceHistoryItem historyItem = new TournamentRaceHistoryItem();
                        // The id is the loop index as text, the same id that the board player at
                        // this position gets in its CreateDebugData.
                        historyItem.CreateDebugData(j.ToString());
                        history.Add(historyItem);
                    }
                }
                    
                boardPlayers[arrayIdx].CreateDebugData(j, isUser);                

                arrayIdx++;
            }
        }

        /// <summary>
        /// One past or active race against an opponent. SetData fills in the race result from
        /// server data, and SetPlayerSpecificData later adds the opponent's display fields once a
        /// matching board player is built.
        /// </summary>
        public class TournamentRaceHistoryItem
        {        
            public string                 opponentId    = string.Empty;
            public int                    trophies      = -1;
            public int                    trophiesWon   = -1;
            public bool                   won;
            public bool                   activeRace;
            
            public string                 displayName   = string.Empty;
            public string                 countryCode   = string.Empty;
            public int                    level         = -1;

            public TournamentRaceHistoryItem() {}

            public TournamentRaceHistoryItem(GSData data)
            {
                SetData(data);
            }

            /// <summary>
            /// Only keys that are present are copied; the server key "active" sets activeRace.
            /// </summary>
            public void SetData(GSData data)
            {
                if(data.ContainsKey("opponentId"))     opponentId     = data.GetString("opponentId");
                if(data.ContainsKey("won"))            won            = data.GetBoolean("won").Value;
                if(data.ContainsKey("trophiesWon"))    trophiesWon    = data.GetInt("trophiesWon").Value;
                if(data.ContainsKey("trophies"))       trophies       = data.GetInt("trophies").Value;
                if(data.ContainsKey("active"))         activeRace     = data.GetBoolean("active").Value;
            }

            public void SetPlayerSpecificData(TournamentBoardPlayer player)
            {
                displayName = player.displayName;
                countryCode = player.countryCode;
                level       = player.level;
            }

            /// <summary>
            /// Debug data: a coin-flip win gives trophiesWon 10 and a loss gives -5, and trophies
            /// is drawn from 10 to 4999 because the int upper bound is excluded.
            /// </summary>
            public void CreateDebugData(string id)
            {
                opponentId  = id;
                won         = UnityEngine.Random.Range(0, 2) == 1;

                if (won) trophiesWon = 10;
                else trophiesWon = -5;

                trophies = UnityEngine.Random.Range(10, 5000);
            }
        }

        #region Inner classes

        /// <summary>
        /// One opponent slot on the tournament board. Both SetData and CreateDebugData also change
        /// shared state in TournamentService.progression: they label history items, and the user's
        /// own entry can set the progression ranking.
        /// </summary>
        public class TournamentBoardPlayer
        {       
            public int    index         = -1;
            public bool   isUser;
            public bool   playable      = true;

            public string playerId      = string.Empty;
            public string ghostId       = string.Empty;
            public string displayName   = string.Empty;
            public string countryCode   = string.Empty;
            public int    level         = -1;
            public int    trophies      = -1;

            public TournamentBoardPlayer() {}

            public TournamentBoardPlayer(int idx, GSData data)
            {
                SetData(idx, data);
            }

            /// <summary>
            /// Fills the player from server data and links it to the shared progression; keys
            /// absent from data leave the field's earlier value, so isUser is only set when
            /// playerId is sent.
            /// </summary>
            public void SetData(int idx, GSData data)
            {
                index = idx;

                if(data.ContainsKey("playerId")) 
                {
                    playerId = data.GetString("playerId");

                    // Is user
                    isUser = playerId == UserService.User.id;
                }

                if(data.ContainsKey("ghostId")) ghostId     = data.GetString("ghostId");
                
                if(data.ContainsKey("displayName")) displayName = data.GetString("displayName");
                if(data.ContainsKey("countryCode")) countryCode = data.GetString("countryCode");

                // The user's level comes from the local UserService.User stats instead of from the
                // server entry.
                if(!isUser) {
                    if(data.ContainsKey("level")) level = data.GetInt("level").Value;
                } else {
                    level = UserService.User.stats.level;
                }

                if(data.ContainsKey("trophies")) trophies = data.GetInt("trophies").Value;

                // Every history item against this player gets its name, country and level, so
                // several races against the same opponent are all labelled.
                List<TournamentRaceHistoryItem> history = TournamentService.progression.history.FindAll(
                    delegate(TournamentRaceHistoryItem oFind)
                    {
                        return oFind.opponentId == playerId;
                    }
                );               

                if(history != null)
                {
                    int len = history.Count;

                    for(int j=0;j<len;j++)
                    {
                        TournamentRaceHistoryItem item = history[j];
                        item.SetPlayerSpecificData(this);
                    }
                }

                // List.Find returns null when no id matches, so a player is playable only when its
                // id is not among the defeated ids.
                playable = TournamentService.progression.defeatedPlayerIds.Find(
                    delegate(string oFind)
                    {
                        return oFind == playerId;
                    }
                ) == null;

                // Fills only a ranking that UpdateData left at -1; the value is the zero-based
                // board index, so a user third in the array gets ranking 2.
                if (TournamentService.progression.ranking == -1 && isUser)
                {
                    TournamentService.progression.ranking = index;
                }
            }

            /// <summary>
            /// Random filler for a board slot; a user slot copies id, name, nationality and level
            /// from UserService.User, and every slot gets random trophies from 10 to 4999.
            /// </summary>
            public void CreateDebugData(int idx, bool isUser = false)
            {
                index = idx;
                this.isUser = isUser;

                // A non-user id is the index as text, which matches the opponentId of history
                // items made in CreateDebugPlayers.
                playerId = !isUser ? index.ToString() : UserService.User.id;
                displayName = !isUser ? UserHelper.CreateUsername() : UserService.User.displayName;
                countryCode = !isUser ? "SE" : UserService.User.nationality; 
                level = !isUser ? UnityEngine.Random.Range(1, 50) : UserService.User.stats.level;
                trophies = UnityEngine.Random.Range(10, 5000);

                if (!isUser)
                {
                    TournamentRaceHistoryItem raceHistoryItem = TournamentService.progression.history.Find(
                        delegate(TournamentRaceHistoryItem oFind)
                        {
                            return oFind.opponentId == playerId;
                        }
                    );
                    
                    // A matching history item gets this player's display fields, and a race the
                    // user won makes the player not playable.
                    if (raceHistoryItem != null)
                    {
                        raceHistoryItem.SetPlayerSpecificData(this);
                        playable = !raceHistoryItem.won;
                    }
                }
                else
                {
                    // The user slot writes its random trophies and its index into the shared
                    // progression, overwriting any ranking already set.
                    TournamentService.progression.trophies = trophies;
                    TournamentService.progression.ranking = idx;
                }      
            }
        }

        #endregion
    }
}
