// DOTween replacement: the DO* shortcuts on AudioSource and AudioMixer (DOTween's audio module), written from their callers in src.
using UnityEngine;
using UnityEngine.Audio;

namespace DG.Tweening
{
    /// <summary>Shortcut tweens on an AudioSource's volume and an AudioMixer's exposed float parameters.</summary>
    public static class DOTweenModuleAudio
    {
        /// <summary>Tweens the volume.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return ShortcutExtensions.Axis(target, () => target.volume, v => target.volume = v, endValue, duration, false);
        }

        /// <summary>Tweens the exposed parameter floatName of the mixer.</summary>
        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
        {
            return ShortcutExtensions.Axis(target, () =>
            {
                float value;
                target.GetFloat(floatName, out value);
                return value;
            }, v => target.SetFloat(floatName, v), endValue, duration, false);
        }
    }
}
