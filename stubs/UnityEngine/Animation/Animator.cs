// Engine stand-in: UnityEngine.Animator, written from its callers in src.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parameters set on it and the state each layer was last told to play; it runs no state
    /// machine (a trigger stays set, since no transition ever consumes it). A state's
    /// normalized time advances by Animator.Update(deltaTime) * speed, as if each state lasted one
    /// second. The animator counts as initialized while it is active and enabled with a controller;
    /// a controller has one layer ("Base Layer").
    /// </summary>
    public class Animator : Behaviour
    {
        private sealed class LayerState
        {
            public int shortNameHash;
            public int fullPathHash;
            public float normalizedTime;
        }

        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, int> integers = new Dictionary<int, int>();
        private Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private HashSet<int> triggers = new HashSet<int>();
        private Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

        /// <summary>The controller the animator plays (a public field, so a scene wires a blank one).</summary>
        public RuntimeAnimatorController runtimeAnimatorController;

        public float speed { get; set; } = 1f;

        public bool isInitialized
        {
            get { return isActiveAndEnabled && !Object.IsNull(runtimeAnimatorController); }
        }

        public int layerCount
        {
            get { return Object.IsNull(runtimeAnimatorController) ? 0 : 1; }
        }

        /// <summary>The hash the engine uses for names of states and parameters (CRC-32 of the name).</summary>
        public static int StringToHash(string name)
        {
            return (int)Crc32.Compute(System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty));
        }

        private static string LayerName(int layer)
        {
            return layer == 0 ? "Base Layer" : "Layer " + layer;
        }

        public void SetFloat(string name, float value)
        {
            floats[StringToHash(name)] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(StringToHash(name), out float value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            integers[StringToHash(name)] = value;
        }

        public int GetInteger(string name)
        {
            return integers.TryGetValue(StringToHash(name), out int value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(StringToHash(name), out bool value) && value;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(StringToHash(name));
        }


        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            int resolved = layer < 0 ? 0 : layer;
            int shortHash = StringToHash(stateName);
            int fullHash = stateName.Contains(".") ? shortHash : StringToHash(LayerName(resolved) + "." + stateName);
            if (stateName.Contains("."))
            {
                shortHash = StringToHash(stateName.Substring(stateName.LastIndexOf('.') + 1));
            }
            Enter(resolved, shortHash, fullHash, normalizedTime);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            int resolved = layer < 0 ? 0 : layer;
            LayerState current = State(resolved);
            // A short name hash stays as given; its full path is known only when it is the current state's.
            int fullHash = current.shortNameHash == stateNameHash ? current.fullPathHash : stateNameHash;
            Enter(resolved, stateNameHash, fullHash, normalizedTime);
        }

        /// <summary>Moves to the state at once (the stand-in does not blend).</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        /// <summary>Enters a state; a negative-infinity time (not given) starts it from the beginning.</summary>
        private void Enter(int layer, int shortHash, int fullHash, float normalizedTime)
        {
            LayerState state = State(layer);
            state.shortNameHash = shortHash;
            state.fullPathHash = fullHash;
            state.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        private LayerState State(int layer)
        {
            if (!layers.TryGetValue(layer, out LayerState state))
            {
                state = new LayerState();
                layers[layer] = state;
            }
            return state;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState state = State(layerIndex);
            return new AnimatorStateInfo(state.shortNameHash, state.fullPathHash, state.normalizedTime);
        }

        /// <summary>Advances every layer's state by deltaTime (scaled by speed).</summary>
        public void Update(float deltaTime)
        {
            foreach (LayerState state in layers.Values)
            {
                state.normalizedTime += deltaTime * speed;
            }
        }

        /// <summary>Rebinds the animated objects; every layer returns to its default (unnamed) state.</summary>
        public void Rebind()
        {
            layers.Clear();
        }
    }
}
