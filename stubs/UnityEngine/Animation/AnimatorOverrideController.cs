// Engine stand-in: UnityEngine.AnimatorOverrideController, written from its callers in src.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A controller that wraps another and replaces some of its clips, looked up by the original clip's name.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        /// <summary>The controller whose clips are overridden.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The clip that replaces the named clip, or null if none does.</summary>
        public AnimationClip this[string name]
        {
            get { return overrides.TryGetValue(name, out AnimationClip clip) ? clip : null; }
            set
            {
                if (value == null)
                {
                    overrides.Remove(name);
                }
                else
                {
                    overrides[name] = value;
                }
            }
        }
    }
}
