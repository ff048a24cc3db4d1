// Library stand-in: NativeShare plugin (global component class NativeShare, older screenshot-sharing API), written from its callers in src.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// The share stand-in: opens no share sheet. A share takes a screenshot at the end of the frame into
/// a PNG file, keeps the request (text, link, subject, image file) in <see cref="LastShare"/>,
/// prints it and reports it complete.
/// </summary>
public class NativeShare : MonoBehaviour
{
    /// <summary>What one ShareScreenshotWithText call shared.</summary>
    public sealed class ShareRequest
    {
        internal ShareRequest(string text, string url, string subject, string imagePath)
        {
            Text = text;
            Url = url;
            Subject = subject;
            ImagePath = imagePath;
        }

        public string Text { get; private set; }

        public string Url { get; private set; }

        public string Subject { get; private set; }

        /// <summary>The screenshot file handed to the share (deleted again by DeleteFile).</summary>
        public string ImagePath { get; private set; }

        /// <summary>True once DeleteFile was called after this share.</summary>
        public bool FileDeleted { get; internal set; }

        public override string ToString()
        {
            return "text \"" + Text + "\", url \"" + Url + "\", subject \"" + Subject + "\", image " + ImagePath;
        }
    }

    /// <summary>The latest share request of any NativeShare component; null before the first (a test may reset it).</summary>
    public static ShareRequest LastShare { get; set; }

    /// <summary>
    /// Shares a screenshot with text, a link and a subject: the screen is captured once the frame is
    /// drawn, written to a PNG file, and <paramref name="onComplete"/> (if any) is called.
    /// </summary>
    public void ShareScreenshotWithText(string text, string url, string subject, Action onComplete)
    {
        StartCoroutine(ShareAtEndOfFrame(text, url, subject, onComplete));
    }

    private IEnumerator ShareAtEndOfFrame(string text, string url, string subject, Action onComplete)
    {
        yield return new WaitForEndOfFrame();
        var screenshot = new Texture2D(Screen.width, Screen.height);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
        string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
        File.WriteAllBytes(path, screenshot.EncodeToPNG());
        LastShare = new ShareRequest(text, url, subject, path);
        Debug.Log("NativeShare: share " + LastShare);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>Deletes the screenshot file of the last share.</summary>
    public void DeleteFile()
    {
        if (LastShare != null)
        {
            if (File.Exists(LastShare.ImagePath))
            {
                File.Delete(LastShare.ImagePath);
            }
            LastShare.FileDeleted = true;
        }
        Debug.Log("NativeShare: screenshot file deleted");
    }
}
