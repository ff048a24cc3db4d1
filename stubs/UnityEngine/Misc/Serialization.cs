// Engine stand-in: UnityEngine.ISerializationCallbackReceiver and UnityEngine.Serialization, written from their callers
// in src (SerializableDictionary; DailyBonusPanel has `using UnityEngine.Serialization;`).
using System;

namespace UnityEngine
{
    /// <summary>Hooks the serializer calls before writing and after reading an object (JsonUtility calls the reading one).</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>The field's former name, so data saved under it still loads.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; private set; }
    }
}
