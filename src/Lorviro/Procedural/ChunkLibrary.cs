/*
 * Stores the chunk catalogue as a ScriptableObject and serves random chunk picks by entrance, exit
 * and difficulty. Only serializedList is persisted. Generate must run before any lookup, because
 * it sorts that list into four dictionaries keyed by entrance, with the group chosen from the
 * variation's prefix. Every Get*Chunks lookup throws when nothing matches, so the Get*Chunk
 * methods that draw a random index through GameMode.Current.Randomizer are never handed an empty
 * list. GetTransitionChunks chains regular chunks so that each chunk's entrance equals the
 * previous chunk's exit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorviro.Procedural
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "ChunkLibrary", menuName = "Mimosa/GameMode/Endless/ChunkLibrary", order = 1000)]
    public class ChunkLibrary : ScriptableObject
    {

        public enum ChunkType { Normal, Bonus, Checkpoint };

        [System.Serializable]
        public class Chunk
        {
            /// <summary>
            /// Entrance and exit are the connection keys: lookups group by entrance, and
            /// GetTransitionChunks feeds each chunk's exit in as the next entrance.
            /// </summary>
            public string entrance;
            public string exit;
            public string variation;
            /// <summary>
            /// Set to 0 by the constructor; difficulty lookups test it for exact equality.
            /// </summary>
            public int difficulty;
            public string filename;

            public Chunk(string entrance, string exit, string variation)
            {
                this.entrance = entrance;
                this.exit = exit;
                this.variation = variation;
                difficulty = 0;

                // Example: ("A", "B", "RE1") gives filename "A_B_RE1", and Generate would file it
                // as a reward chunk because its variation starts with RE.
                filename = string.Join("_", new string[] { entrance, exit, variation });
            }
        }

        /// <summary>
        /// Serialized with the asset even though it is hidden, so it can still be true while the
        /// dictionaries below, which Unity does not serialize, start out empty; Generate checks
        /// both.
        /// </summary>
        [HideInInspector]
        public bool generated = false;

        [SerializeField]
        public List<Chunk> serializedList = new List<Chunk>();

        /// <summary>
        /// Filled only by Generate from serializedList. Every list is non-empty, because a key is
        /// added together with its first chunk.
        /// </summary>
        private Dictionary<string, List<Chunk>> regularEntries = new Dictionary<string, List<Chunk>>();
        private Dictionary<string, List<Chunk>> rewardEntries = new Dictionary<string, List<Chunk>>();
        private Dictionary<string, List<Chunk>> checkpointEntries = new Dictionary<string, List<Chunk>>();
        private Dictionary<string, List<Chunk>> landingEntries = new Dictionary<string, List<Chunk>>();


        #region Regular chunks

        public Chunk GetChunk(string entrance)
        {
            List<Chunk> chunks = GetChunks(entrance);
            // Picks one entry at a random index from the shared game-mode randomizer, so the picks
            // follow that randomizer's sequence.
            return chunks[GameMode.Current.Randomizer.Next(chunks.Count)];
        }

        public Chunk GetChunk(string entrance, string exit)
        {
            List<Chunk> chunks = GetChunks(entrance, exit);
            return chunks[GameMode.Current.Randomizer.Next(chunks.Count)];
        }

        public Chunk GetChunk(string entrance, int difficulty)
        {
            List<Chunk> chunks = GetChunks(entrance, difficulty);
            return chunks[GameMode.Current.Randomizer.Next(chunks.Count)];
        }

        public Chunk GetChunk(string entrance, string exit, int difficulty)
        {
            List<Chunk> chunks = GetChunks(entrance, exit, difficulty);
            return chunks[GameMode.Current.Randomizer.Next(chunks.Count)];
        }

        public List<Chunk> GetChunks(string entrance)
        {
            List<Chunk> chunks;
            // Returns the stored list itself rather than a copy; an unknown entrance throws
            // NullReferenceException naming the entrance.
            if (regularEntries.TryGetValue(entrance, out chunks)) { return chunks; }
            throw new System.NullReferenceException(entrance + " not found in library");
        }

        /// <summary>
        /// Copies the entrance group's chunks whose difficulty equals the request into a new list;
        /// throws if the entrance is unknown or nothing matches.
        /// </summary>
        public List<Chunk> GetChunks(string entrance, int difficulty) {
            List<Chunk> returnList = new List<Chunk>();
            List<Chunk> chunks = GetChunks(entrance);
            for (int i = 0; i < chunks.Count; i++) {
                Chunk chunk = chunks[i];
                if (chunk.difficulty == difficulty) {
                    returnList.Add(chunk);
                }
            }

            if (returnList.Count == 0)
            {
                throw new System.Exception("No chunk with entrance: " + entrance + " and difficulty: " + difficulty + " found in library");
            }
            return returnList;
        }

        public List<Chunk> GetChunks(string entrance, string exit)
        {
            List<Chunk> returnList = new List<Chunk>();
            List<Chunk> chunks = GetChunks(entrance);
            for (int i = 0; i < chunks.Count; i++)
            {
                Chunk chunk = chunks[i];
                if (chunk.exit == exit)
                {
                    returnList.Add(chunk);
                }
            }

            if (returnList.Count == 0)
            {
                throw new System.Exception("No chunk with entrance: " + entrance + " and exit: " + exit + " found in library");
            }
            return returnList;
        }

        /// <summary>
        /// Narrows the entrance-and-exit matches further by difficulty, so any of the three
        /// filtering stages can be the one that throws.
        /// </summary>
        public List<Chunk> GetChunks(string entrance, string exit, int difficulty)
        {
            List<Chunk> returnList = new List<Chunk>();
            List<Chunk> chunks = GetChunks(entrance, exit);
            for (int i = 0; i < chunks.Count; i++)
            {
                Chunk chunk = chunks[i];
                if (chunk.difficulty == difficulty)
                {
                    returnList.Add(chunk);
                }
            }

            if (returnList.Count == 0)
            {
                throw new System.Exception("No chunk with entrance: " + entrance + ", exit: " + exit + " and difficulty: " + difficulty + " found in library");
            }
            return returnList;
        }

        /// <summary>
        /// Builds a path of count chunks from entrance to exit. Example with count 3: chunk 0
        /// enters at entrance, chunk 1 at chunk 0's exit, and chunk 2 at chunk 1's exit and must
        /// also exit at exit. Count 1 is a single entrance-and-exit lookup, and count 0 returns an
        /// empty array.
        /// </summary>
        public Chunk[] GetTransitionChunks(string entrance, string exit, int count)
        {
            Debug.Log("ChunkLibrary.GetTransitionChunks with entrance: " + entrance + ", exit: " + exit + ". Count: " + count);
            Chunk[] returnChunks = new Chunk[count];
            string currentEntrance = entrance;
            for (int i = 0; i < count; i++)
            {
                // Only the last step constrains the exit; earlier steps accept any exit, so the
                // last lookup throws if no chunk from the entrance reached there leads to exit.
                if (i < count - 1)
                {
                    Chunk chunk = GetChunk(currentEntrance);
                    returnChunks[i] = chunk;
                    currentEntrance = chunk.exit;
                }
                else
                {
                    Chunk chunk = GetChunk(currentEntrance, exit);
                    returnChunks[i] = chunk;
                }
                Debug.Log("ChunkLibrary adding transition chunk " + i + "/" + count + ": " + returnChunks[i].filename);
            }
            return returnChunks;
        }

        #endregion

        #region Bonus chunks

        public Chunk GetBonusChunk(string entrance)
        {
            List<Chunk> chunks = GetBonusChunks(entrance);
            return chunks[GameMode.Current.Randomizer.Next(chunks.Count)];
        }

        public List<Chunk> GetBonusChunks(string entrance)
        {
            List<Chunk> chunks;
            // The reward group holds variations starting with RE or FL.
            if (rewardEntries.TryGetValue(entrance, out chunks)) { return chunks; }
            throw new System.NullReferenceException(entrance + " not found in library");
        }

        #endregion

        #region Checkpoint chunks

        public Chunk GetCheckpointChunk(string entrance)
        {
            List<Chunk> chunks = GetCheckpointChunks(entrance);
            return chunks[GameMode.Current.Randomizer.Next(chunks.Count)];
        }

        public List<Chunk> GetCheckpointChunks(string entrance)
        {
            List<Chunk> chunks;
            if (checkpointEntries.TryGetValue(entrance, out chunks)) { return chunks; }
            throw new System.NullReferenceException(entrance + " not found in library");
        }

        #endregion

        #region Landing chunks

        public Chunk GetLandingChunk(string entrance)
        {
            List<Chunk> chunks = GetLandingChunks(entrance);
            return chunks[GameMode.Current.Randomizer.Next(chunks.Count)];
        }

        public List<Chunk> GetLandingChunks(string entrance)
        {
            List<Chunk> chunks;
            if (landingEntries.TryGetValue(entrance, out chunks)) { return chunks; }
            throw new System.NullReferenceException(entrance + " not found in library");
        }

        #endregion

        public void Generate()
        {
            // The flag alone is not enough because the dictionaries start out empty on a loaded
            // asset; a non-empty regular group is also required before skipping.
            if (generated && regularEntries != null && regularEntries.Count > 0){
                Debug.Log("Skip ChunkLibrary generation");
                return;
            }

            // Prefix order matters: a variation is tested for CH first, then RE or FL, then LA,
            // and anything else becomes a regular chunk.
            for (int i = 0; i < serializedList.Count; i++)
            {
                Chunk chunk = serializedList[i];

                // We simply check the prefix of the variation and put it in the correct group
                if (chunk.variation.StartsWith("CH"))
                {
                    Debug.Log("Adding checkpoint entry: " + chunk.filename);
                    if (checkpointEntries.ContainsKey(chunk.entrance)) { checkpointEntries[chunk.entrance].Add(chunk); }
                    else { checkpointEntries.Add(chunk.entrance, new List<Chunk>() { chunk }); }
                }
                else if (chunk.variation.StartsWith("RE") || chunk.variation.StartsWith("FL"))
                {
                    Debug.Log("Adding reward entry: " + chunk.filename);
                    if (rewardEntries.ContainsKey(chunk.entrance)) { rewardEntries[chunk.entrance].Add(chunk); }
                    else { rewardEntries.Add(chunk.entrance, new List<Chunk>() { chunk }); }
                }
                else if (chunk.variation.StartsWith("LA"))
                {
                    Debug.Log("Adding landing entry: " + chunk.filename);
                    if (landingEntries.ContainsKey(chunk.entrance)) { landingEntries[chunk.entrance].Add(chunk); }
                    else { landingEntries.Add(chunk.entrance, new List<Chunk>() { chunk }); }
                }
                else
                {
                    // Regular chunks are the only group the plain GetChunk overloads and
                    // GetTransitionChunks draw from.
                    if (regularEntries.ContainsKey(chunk.entrance)) { regularEntries[chunk.entrance].Add(chunk); }
                    else { regularEntries.Add(chunk.entrance, new List<Chunk>() { chunk }); }
                }
            }

            // Together with a non-empty regular group, this makes later calls return early.
            generated = true;
        }
    }
}
