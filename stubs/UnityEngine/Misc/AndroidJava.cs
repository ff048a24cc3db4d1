// Engine stand-in: UnityEngine.AndroidJavaObject and AndroidJavaClass, written from their callers in src.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A Java object reached through JNI. There is no Java VM here: the stand-in answers the calls the game
    /// makes as an Android device with Google Play services and the Play Games app installed would
    /// (GoogleApiAvailability, the Unity activity and its package manager), and throws for any other.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal const string PlayServicesClass = "com.google.android.gms.common.GoogleApiAvailability";
        internal const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        internal const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";
        internal const string PackageManagerClass = "android.content.pm.PackageManager";
        internal const string IntentClass = "android.content.Intent";
        /// <summary>The Play Games app, the one installed package the game asks for.</summary>
        internal const string PlayGamesPackage = "com.google.android.play.games";

        internal readonly string className;

        internal AndroidJavaObject(string className, bool known)
        {
            if (!known)
            {
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
            this.className = className;
        }

        public AndroidJavaObject(string className, params object[] args) : this(className, false)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (className + "." + methodName)
            {
                case PlayServicesClass + ".isGooglePlayServicesAvailable":
                    // ConnectionResult.SUCCESS for the activity's context.
                    if (args.Length == 1 && args[0] is AndroidJavaObject context && context.className == ActivityClass)
                    {
                        return (T)(object)0;
                    }
                    break;
                case ActivityClass + ".getPackageManager":
                    return (T)(object)new AndroidJavaObject(PackageManagerClass, true);
                case PackageManagerClass + ".getLaunchIntentForPackage":
                    // The launch intent of an installed app; null for a package not installed, as Android answers.
                    bool installed = args.Length == 1 && args[0] as string == PlayGamesPackage;
                    return (T)(object)(installed ? new AndroidJavaObject(IntentClass, true) : null);
            }
            throw new Exception("java.lang.NoSuchMethodError: " + className + "." + methodName);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A Java class reached through JNI: GoogleApiAvailability and UnityPlayer; any other is not found.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, className == PlayServicesClass || className == UnityPlayerClass)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == PlayServicesClass && methodName == "getInstance")
            {
                return (T)(object)new AndroidJavaObject(PlayServicesClass, true);
            }
            throw new Exception("java.lang.NoSuchMethodError: " + className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == UnityPlayerClass && fieldName == "currentActivity")
            {
                return (T)(object)new AndroidJavaObject(ActivityClass, true);
            }
            throw new Exception("java.lang.NoSuchFieldError: " + className + "." + fieldName);
        }
    }
}
