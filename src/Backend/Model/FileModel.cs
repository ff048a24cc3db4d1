using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;

namespace Backend.Model
{
    /// <summary>
    /// Holds a file's name, type, size and bytes, plus metadata sent with the upload.
    /// </summary>
    class FileModel
    {
        private string name;
        private FileType type;
        private long size;
        private byte[] contents;

        /// <summary>
        /// Any metadata that we would want to send with file uploads to Gamesparks
        /// </summary>
        private GSRequestData meta = new GSRequestData();

        /// <summary>
        /// The byte array is stored as given, not copied, so later changes to it show through
        /// getContents.
        /// </summary>
        public FileModel(string name, FileType type, long size, byte[] contents)
        {
            this.name = name;
            this.type = type;
            this.size = size;
            this.contents = contents;
        }

        public string getName()
        {
            return this.name;
        }

        public FileType getType()
        {
            return this.type;
        }

        public long getSize()
        {
            return this.size;
        }

        public byte[] getContents()
        {
            return this.contents;
        }
        
        /// <summary>
        /// Returns a dictionary of any meta data associated with the file
        /// </summary>
        /// <returns>Dictionary of meta data</returns>
        public GSRequestData GetMeta()
        {
            return this.meta;
        }

        /// <summary>
        /// Adds a meta pair for string values.
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void AddMeta(string key, string value)
        {
            this.meta.AddString(key, value);
        }

        /// <summary>
        /// Adds a meta pair for long values.
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void AddMeta(string key, long value)
        {
            this.meta.AddNumber(key, value);
        }
    }
}
