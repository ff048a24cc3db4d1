// GameSparks stand-in (client replacement): the global GameSparksSettings asset type, written from
// its caller in src (GameSparksUnity). The stand-in has no preview build.
using UnityEngine;

/// <summary>The SDK's settings asset; only PreviewBuild is read.</summary>
public class GameSparksSettings : ScriptableObject
{
    /// <summary>True only for a GameSparks preview build; the stand-in is never one.</summary>
    public static bool PreviewBuild => false;
}
