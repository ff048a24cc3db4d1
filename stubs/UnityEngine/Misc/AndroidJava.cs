// Engine stand-in: UnityEngine.AndroidJavaObject and AndroidJavaClass, written from their callers in src.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A Java object reached through JNI. There is no Java VM on this platform (Application.platform is
    /// not Android), so, as the engine does off Android, creating one throws
    /// "JNI: Init'd AndroidJavaObject with null ptr!".
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject()
        {
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("JNI: Init'd AndroidJavaObject with null ptr!");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new Exception("JNI: Init'd AndroidJavaObject with null ptr!");
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A Java class reached through JNI; creating one off Android throws "JNI: Init'd AndroidJavaClass with null ptr!".</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new Exception("JNI: Init'd AndroidJavaClass with null ptr!");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new Exception("JNI: Init'd AndroidJavaClass with null ptr!");
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new Exception("JNI: Init'd AndroidJavaClass with null ptr!");
        }
    }
}
