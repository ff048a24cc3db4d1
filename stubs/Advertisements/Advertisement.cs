// Library stand-in: Unity Ads (UnityEngine.Advertisements), written from its callers in src.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>How an ad show ended.</summary>
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    /// <summary>State of an ad placement.</summary>
    public enum PlacementState
    {
        Ready,
        NotAvailable,
        Disabled,
        Waiting,
        NoFill
    }

    /// <summary>Options of one Show call.</summary>
    public class ShowOptions
    {
        /// <summary>Called with the result once the ad is over.</summary>
        public Action<ShowResult> resultCallback { get; set; }

        /// <summary>The player's id, passed on to the ad service for server-side reward checks.</summary>
        public string gamerSid { get; set; }
    }

    /// <summary>
    /// The ad stand-in: supported, every placement ready once initialized, and Show displays
    /// nothing and reports the ad as finished.
    /// </summary>
    public static class Advertisement
    {
        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Debug.Log("Advertisement: initialized (game id " + gameId + ", test mode " + testMode + ")");
        }

        /// <summary>True for every placement once Initialize has been called.</summary>
        public static bool IsReady(string placementId)
        {
            return GetPlacementState(placementId) == PlacementState.Ready;
        }

        public static PlacementState GetPlacementState(string placementId)
        {
            return isInitialized ? PlacementState.Ready : PlacementState.NotAvailable;
        }

        /// <summary>
        /// Shows nothing; calls <c>showOptions.resultCallback</c> with Finished, or Failed when the
        /// placement is not ready (before Initialize).
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Advertisement: show " + placementId + " -> " + result);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
