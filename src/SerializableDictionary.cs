using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// How do I make a serializable dictionary? I just want a little Dictionary<> that I can 
/// edit via the Inspector, able to assign the Keys and Values via the Inspector. 
/// http://forum.unity3d.com/threads/how-do-i-make-a-serializable-dictionary-i-just-want-a-little-dictionary-that-i-can-ed-via-inspector-able-to-assign-the-keys-and-values-via-inspector.152091/
/// http://answers.unity.com/answers/1113054/view.html#answer-1113054
/// Add [System.Serializable] attribute to your new Dictionary in format of:
/// 
/// [System.Serializable] public class Class : SerializableDictionary<Key, Value> {}
/// 
/// 
/// Example:
/// 
/// [System.Serializable] public class StringEnemyDictionary : SerializableDictionary<string, LevelManager.EnemyType> {}
/// 
/// </summary>
[System.Serializable]
public class SerializableDictionary<TKey, TValue>
: Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    List<TKey> keys = new List<TKey>();

    [SerializeField]
    List<TValue> values = new List<TValue>();

    /// <summary>
    /// Unity cannot serialize a Dictionary, so entries are copied into two parallel lists before
    /// saving.
    /// </summary>
    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        // Entries are rebuilt from the lists after loading, so the dictionary always matches the
        // saved data.
        this.Clear();

        Debug.Log("Deserialized " + keys.Count + " key, and " + values.Count + " values");

        // Extra keys or values without a partner are dropped. A null or duplicate key in the lists
        // is skipped.
        int min = Mathf.Min(keys.Count, values.Count);
        for (int i = 0; i < min; i++)
        {
            if (keys[i] == null || this.ContainsKey(keys[i]))
                continue;
            this.Add(keys[i], values[i]);
        }

    }
}
