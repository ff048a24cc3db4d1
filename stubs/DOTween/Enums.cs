// DOTween replacement: the DG.Tweening enums and the TweenCallback delegate, written from their callers in src.
namespace DG.Tweening
{
    /// <summary>Called by a tween at a point of its life (start, update, complete).</summary>
    public delegate void TweenCallback();

    /// <summary>Ease types; the numbers are DOTween's, so serialized values keep their meaning.</summary>
    public enum Ease
    {
        /// <summary>Uses the default ease (OutQuad for tweeners, Linear for sequences).</summary>
        Unset = 0,
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InOutQuad = 7,
        InCubic = 8,
        OutCubic = 9,
        InOutCubic = 10,
        InQuart = 11,
        OutQuart = 12,
        InOutQuart = 13,
        InQuint = 14,
        OutQuint = 15,
        InOutQuint = 16,
        InExpo = 17,
        OutExpo = 18,
        InOutExpo = 19,
        InBack = 26,
        OutBack = 27,
        InOutBack = 28
    }

    /// <summary>How a tween with more than one loop plays its following loops.</summary>
    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Loops play forward and backward in turn.</summary>
        Yoyo,
        /// <summary>Each loop continues from where the previous ended, by the same change.</summary>
        Incremental
    }

    /// <summary>How DORotate/DOLocalRotate reach the end rotation.</summary>
    public enum RotateMode
    {
        /// <summary>The shortest route, never more than 360 degrees.</summary>
        Fast
    }

    /// <summary>When a tween is updated; the stand-in ticks every tween once a frame.</summary>
    public enum UpdateType
    {
        Normal
    }
}
