// Library stand-in: Everyplay SDK (global class Everyplay, gameplay recording), written from its callers in src.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Everyplay stand-in: records no video, but keeps the recording state, the metadata and the
/// thumbnail target, raises its events as the SDK would, and prints what it is asked.
/// </summary>
public static class Everyplay
{
    public delegate void RecordingStartedDelegate();

    public delegate void RecordingStoppedDelegate();

    public delegate void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait);

    /// <summary>Raised when a recording starts.</summary>
    public static event RecordingStartedDelegate RecordingStarted;

    /// <summary>Raised when a recording stops.</summary>
    public static event RecordingStoppedDelegate RecordingStopped;

    /// <summary>Raised when a thumbnail has been written into the target texture.</summary>
    public static event ThumbnailTextureReadyDelegate ThumbnailTextureReady;

    private static bool recording;
    private static bool hasRecording;
    private static Texture2D thumbnailTarget;
    private static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static bool IsSupported()
    {
        return true;
    }

    public static bool IsRecordingSupported()
    {
        return true;
    }

    /// <summary>Starts a new recording (with fresh metadata) unless one is running.</summary>
    public static void StartRecording()
    {
        if (recording)
        {
            Debug.Log("Everyplay: already recording");
            return;
        }
        recording = true;
        metadata.Clear();
        Debug.Log("Everyplay: recording started");
        if (RecordingStarted != null)
        {
            RecordingStarted();
        }
    }

    /// <summary>Stops the running recording, which becomes the last recording.</summary>
    public static void StopRecording()
    {
        if (!recording)
        {
            Debug.Log("Everyplay: not recording, nothing to stop");
            return;
        }
        recording = false;
        hasRecording = true;
        Debug.Log("Everyplay: recording stopped");
        if (RecordingStopped != null)
        {
            RecordingStopped();
        }
    }

    public static void PlayLastRecording()
    {
        Debug.Log(hasRecording ? "Everyplay: playing the last recording" : "Everyplay: no recording to play");
    }

    public static void ShowSharingModal()
    {
        Debug.Log(hasRecording ? "Everyplay: sharing the last recording" : "Everyplay: no recording to share");
    }

    public static void Show()
    {
        Debug.Log("Everyplay: show");
    }

    /// <summary>Attaches a key and value to the current recording.</summary>
    public static void SetMetadata(string key, object val)
    {
        metadata[key] = val;
        Debug.Log("Everyplay: metadata " + key + " = " + val);
    }

    /// <summary>The texture TakeThumbnail writes into.</summary>
    public static void SetThumbnailTargetTexture(Texture2D texture)
    {
        thumbnailTarget = texture;
    }

    /// <summary>
    /// Takes a thumbnail of the running recording into the target texture (the stand-in has no
    /// frames, so the texture keeps its content) and raises ThumbnailTextureReady. Nothing is taken
    /// when not recording or when no target texture is set.
    /// </summary>
    public static void TakeThumbnail()
    {
        if (!recording || thumbnailTarget == null)
        {
            Debug.Log("Everyplay: no thumbnail taken (" + (recording ? "no target texture" : "not recording") + ")");
            return;
        }
        Debug.Log("Everyplay: thumbnail taken");
        if (ThumbnailTextureReady != null)
        {
            ThumbnailTextureReady(thumbnailTarget, thumbnailTarget.height > thumbnailTarget.width);
        }
    }
}
