// Library stand-in: NativeShare plugin (global component class NativeShare, older screenshot-sharing API), written from its callers in src.
using System;
using UnityEngine;

/// <summary>
/// The share stand-in: opens no share sheet. Each request is kept in <see cref="LastShare"/>,
/// printed, and reported complete at once.
/// </summary>
public class NativeShare : MonoBehaviour
{
    /// <summary>What one ShareScreenshotWithText call asked to share.</summary>
    public sealed class ShareRequest
    {
        internal ShareRequest(string text, string url, string subject)
        {
            Text = text;
            Url = url;
            Subject = subject;
        }

        public string Text { get; private set; }

        public string Url { get; private set; }

        public string Subject { get; private set; }

        /// <summary>True once DeleteFile was called after this share.</summary>
        public bool FileDeleted { get; internal set; }

        public override string ToString()
        {
            return "text \"" + Text + "\", url \"" + Url + "\", subject \"" + Subject + "\"";
        }
    }

    /// <summary>The latest share request of any NativeShare component; null before the first (a test may reset it).</summary>
    public static ShareRequest LastShare { get; set; }

    /// <summary>
    /// Shares a screenshot with text, a link and a subject. The stand-in takes no screenshot; it
    /// records the request and calls <paramref name="onComplete"/> (if any) at once.
    /// </summary>
    public void ShareScreenshotWithText(string text, string url, string subject, Action onComplete)
    {
        LastShare = new ShareRequest(text, url, subject);
        Debug.Log("NativeShare: share " + LastShare);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>Deletes the screenshot file of the last share; the stand-in wrote none, so it only marks it.</summary>
    public void DeleteFile()
    {
        if (LastShare != null)
        {
            LastShare.FileDeleted = true;
        }
        Debug.Log("NativeShare: screenshot file deleted");
    }
}
