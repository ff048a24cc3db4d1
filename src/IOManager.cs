/*
 * Saves serializable objects to disk and loads them back with BinaryFormatter, either as plain
 * files or as zlib-compressed files, and can also compress data in memory. Each writer first calls
 * ValidateFilename, which refuses empty names or existing files and creates the missing parent
 * directory. The compressing paths serialize to a byte array through GetByteArray before handing
 * it to a ZlibStream. Readers return default(T) for an empty name or a missing file, and
 * deserialize through GameTypesBinder. Failures inside the serialization blocks are logged with
 * Debug.LogException and then rethrown, so callers still see the exception.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Ionic.Zlib;
/// <summary>
/// IOManager is a static storage, file & persistence helper class
/// </summary>
public static class IOManager {
    #region Write
    // This method write any serializable object to the given file
    // if you choose to overwrite existing files set allowOverwrite to true
    public static void Write<T>(T data, string filename, bool allowOverwrite = false)
    {
        // Real time is used so the logged duration is unaffected by Time.timeScale.
        float timer = Time.realtimeSinceStartup;

        // ValidateFilename can create the target directory as a side effect, so it must run before
        // the FileStream is opened.
        if (!ValidateFilename(filename, allowOverwrite))
            return;

        if (data == null)
        {
            Debug.LogError("Unable to write data to  \"" + filename + "\" of type: " + (typeof(T)) + ", data is empty");
            return;
        }
        long totalSize = 0;
        try
        {
            var bf = new BinaryFormatter();

            // FileMode.Create truncates an existing file, which is only reached when
            // allowOverwrite was true.
            using (var file = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                bf.Serialize(file, data);
                totalSize = file.Length;
                file.Close();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
        if (Defines.VerboseLogging)
        {
            Debug.Log("Saved file: " + filename + " (" + totalSize + " bytes) in " + (Time.realtimeSinceStartup - timer) + " seconds");
        }
    }

    /// <summary>
    /// Serializes the whole object into memory, zlib-compresses it into the file, and then reads
    /// the finished file back so the caller gets the exact compressed bytes. Unlike the other
    /// writers, the size summary is logged regardless of Defines.VerboseLogging.
    /// </summary>
    public static byte[] WriteCompressed<T>(T data, string filename, bool allowOverwrite = false)
    {
        float timer = Time.realtimeSinceStartup;

        if (!ValidateFilename(filename, allowOverwrite))
            return null;

        if (data == null)
        {
            Debug.LogError("Unable to write data to  \"" + filename + "\" of type: " + (typeof(T)) + ", data is empty");
            return null;
        }

        long totalOriginalSize = 0;
        long totalCompressedSize = 0;

        try
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                // Both usings must close before the file is read back, because disposing the
                // ZlibStream writes the remaining compressed data into the file.
                using (ZlibStream compressor = new ZlibStream(fileStream, Ionic.Zlib.CompressionMode.Compress, CompressionLevel.BestCompression))
                {
                    var dataArray = GetByteArray(data);
                    compressor.Write(dataArray, 0, dataArray.Length);
                    totalOriginalSize = compressor.TotalIn;
                    totalCompressedSize = compressor.TotalOut;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
        Debug.Log("Saved compressed file: " + filename + " (" + totalCompressedSize + " bytes, original size: " + totalOriginalSize +
                  " bytes. Compression ratio: " + totalOriginalSize / totalCompressedSize + "%) in " + (Time.realtimeSinceStartup - timer) + " seconds");
        // Runs after both streams are disposed, so the returned array holds the complete
        // compressed file.
        byte[] retVal = File.ReadAllBytes(filename);
        return retVal;
    }

    /// <summary>
    /// Same as WriteCompressed, but the file only serves as scratch space: its bytes are read back
    /// and the file is deleted, so only the returned array remains. The name still has to pass
    /// ValidateFilename, so an existing file blocks it unless allowOverwrite is true.
    /// </summary>
    public static byte[] WriteCompressedTemp<T>(T data, string filename, bool allowOverwrite = false)
    {
        float timer = Time.realtimeSinceStartup;

        if (!ValidateFilename(filename, allowOverwrite))
            return null;

        if (data == null)
        {
            Debug.LogError("Unable to write data to  \"" + filename + "\" of type: " + (typeof(T)) + ", data is empty");
            return null;
        }

        long totalOriginalSize = 0;
        long totalCompressedSize = 0;

        try
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                using (ZlibStream compressor = new ZlibStream(fileStream, Ionic.Zlib.CompressionMode.Compress, CompressionLevel.BestCompression))
                {
                    var dataArray = GetByteArray(data);
                    compressor.Write(dataArray, 0, dataArray.Length);
                    totalOriginalSize = compressor.TotalIn;
                    totalCompressedSize = compressor.TotalOut;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
        if (Defines.VerboseLogging)
        {
            Debug.Log("Saved compressed file: " + filename + " (" + totalCompressedSize + " bytes, original size: " + totalOriginalSize +
                      " bytes. Compression ratio: " + totalOriginalSize / totalCompressedSize + "%) in " + (Time.realtimeSinceStartup - timer) + " seconds");
        }
        byte[] retVal = File.ReadAllBytes(filename);
        // The delete happens only after the bytes are fully read into memory.
        File.Delete(filename);
        return retVal;
    }

    public static byte[] CompressInMemory<T>(T data)
    {
        return CompressInMemory(GetByteArray(data));
    }

    /// <summary>
    /// Null or zero-length input is logged and returns null instead of an empty array.
    /// </summary>
    public static byte[] CompressInMemory(byte[] data)
    {
        float timer = Time.realtimeSinceStartup;
        if (data == null || data.Length == 0)
        {
            Debug.LogError("IOManager.CompressInMemory got null or empty data");
            return null;
        }
        long totalOriginalSize = 0;
        long totalCompressedSize = 0;

        try
        {
            using (MemoryStream tempStream = new MemoryStream())
            {
                using (ZlibStream compressor =
                    new ZlibStream(tempStream, Ionic.Zlib.CompressionMode.Compress, CompressionLevel.Level9))
                {
                    compressor.Write(data, 0, data.Length);
                    totalOriginalSize = compressor.TotalIn;
                    totalCompressedSize = compressor.TotalOut;
                    if (Defines.VerboseLogging)
                    {
                        Debug.Log("Compressed data in memory (size: "+tempStream.Length+" bytes, original size: " + totalOriginalSize +
                              " bytes. Compression ratio: " + totalOriginalSize / totalCompressedSize + "%) in " +
                              (Time.realtimeSinceStartup - timer) + " seconds");
                    }
                }
                // Called after the inner using has disposed the ZlibStream, which flushes the zlib
                // trailer into tempStream. MemoryStream.ToArray still works even if the compressor
                // closed the stream.
                return tempStream.ToArray();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
    }
    #endregion

    #region Read
    /// <summary>
    /// Returns default(T) (null for reference types) when the name is empty or the file is absent,
    /// so a missing save is not an error. Any deserialization failure, including a type the binder
    /// refuses, is rethrown.
    /// </summary>
    public static T Read<T>(string filename)
    {
        float timer = Time.realtimeSinceStartup;
        T data = default(T);

        if (string.IsNullOrEmpty(filename))
        {
            Debug.LogWarning("Unable to read data, no filename specified");
            return data;
        }

        if (!File.Exists(filename))
        {
            Debug.Log("Could not find file at: " + filename);
            return data;
        }
        try
        {
            // The binder limits which types the formatter may create while reading this file.
            BinaryFormatter bf = new BinaryFormatter { Binder = new GameTypesBinder() };
            // Opening with read-write access means a file without write permission fails here and
            // the exception propagates.
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite))
            {
                // The cast throws if the stored root object is not a T.
                data = (T)bf.Deserialize(file);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
        if (Defines.VerboseLogging)
        {
            Debug.Log("Loaded file: " + filename + " in " + (Time.realtimeSinceStartup - timer) + " seconds");
        }
        return data;
    }

    /// <summary>
    /// Reads files in the layout WriteCompressed produces, a zlib stream wrapping one
    /// BinaryFormatter graph, and decompresses while deserializing instead of loading the whole
    /// file first.
    /// </summary>
    public static T ReadCompressed<T>(string filename)
    {
        float timer = Time.realtimeSinceStartup;
        T data = default(T);

        if (string.IsNullOrEmpty(filename))
        {
            Debug.LogWarning("Unable to read data, no filename specified");
            return data;
        }

        if (!File.Exists(filename))
        {
            Debug.Log("Could not find file at: " + filename);
            return data;
        }
        try
        {
            BinaryFormatter bf = new BinaryFormatter { Binder = new GameTypesBinder() };
            using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite))
            {
                using (ZlibStream dataStream = new ZlibStream(fileStream, CompressionMode.Decompress))
                {
                    data = (T)bf.Deserialize(dataStream);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
        if (Defines.VerboseLogging)
        {
            Debug.Log("Loaded compressed file: " + filename + " in " + (Time.realtimeSinceStartup - timer) + " seconds");
        }

        return data;
    }
    #endregion

    #region Helper
    // helper method which serializes object into byteArray
    public static byte[] GetByteArray<T>(T data)
    {
        try
        {
            // No binder is set here because this path only serializes; type restriction applies
            // when reading.
            var bf = new BinaryFormatter();

            using (MemoryStream memoryStream = new MemoryStream())
            {
                bf.Serialize(memoryStream, data);

                return memoryStream.GetBuffer();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
    }

    // helper method for class internal validation
    public static bool ValidateFilename(string filename, bool allowOverwrite = false)
    {
        if (string.IsNullOrEmpty(filename))
        {
            Debug.LogError("Unable to write data. No filename specified");
            return false;
        }

        if (File.Exists(filename) && !allowOverwrite)
        {
            Debug.LogError("Unable to write data to \"" + filename + "\". File already exists");
            return false;
        }
        // Takes everything before the last '/', so "Saves/slot1.dat" yields "Saves". Only forward
        // slashes are recognised as separators.
        var path = filename.Substring(0, filename.LastIndexOf('/'));
        if (!Directory.Exists(path))
        {
            Debug.Log("Created directory: " + path);
            // Creating the directory here lets a first save into a new folder succeed without a
            // separate setup step.
            Directory.CreateDirectory(path);
        }

        return true;
    }

    /// <summary>
    /// A missing folder gives an empty array instead of an exception. Returned paths come from
    /// Directory.GetFiles, so they include the folder prefix, and recursive searches also go
    /// through every subdirectory.
    /// </summary>
    public static string[] GetFilesInFolder(string folder, bool recursive = false, string searchPattern = "*")
    {
        if (!Directory.Exists(folder))
        {
            Debug.Log("Can't find folder: " + folder);
            return new string[0];
        }

        string[] filenames = new string[0];

        if (recursive)
        {
            filenames = Directory.GetFiles(folder, searchPattern, SearchOption.AllDirectories);
        }
        else
        {
            filenames = Directory.GetFiles(folder, searchPattern, SearchOption.TopDirectoryOnly);
        }

        return filenames;
    }

    /// <summary>
    /// Measures an object by serializing it with BinaryFormatter. ToArray copies only the bytes
    /// actually written, so the result is the exact serialized length.
    /// </summary>
    public static int GetByteSize(System.Object obj)
    {
        int retVal = 0;
        try
        {
            var bf2 = new BinaryFormatter();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                bf2.Serialize(memoryStream, obj);
                var iSzBytes = memoryStream.ToArray();
                retVal = iSzBytes.Length;
            }
        }
        catch (Exception e)
        {
            throw e;
        }
        return retVal;
    }
    #endregion

    /// <summary>
    /// Lets the binary formatter create the game's own types only (a recording, its frames and their
    /// state enums), so a file that names any other type is refused instead of read.
    /// </summary>
    public sealed class GameTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The type is looked up by name only in the assembly that contains IOManager, and
            // assemblyName is ignored. Any name not defined there yields null, which is turned
            // into a SerializationException that aborts the read.
            Type type = typeof(IOManager).Assembly.GetType(typeName);
            if (type == null)
            {
                throw new SerializationException("Type not allowed in a saved file: " + typeName + ", " + assemblyName);
            }
            return type;
        }
    }
}
