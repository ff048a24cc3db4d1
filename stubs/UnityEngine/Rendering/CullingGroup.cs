// Engine stand-in: UnityEngine.CullingGroup and CullingGroupEvent, written from their callers in src.
using System;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>A change of visibility of one sphere of a culling group.</summary>
    public struct CullingGroupEvent
    {
        private readonly int sphereIndex;
        private readonly bool nowVisible;
        private readonly bool wasVisibleBefore;

        internal CullingGroupEvent(int index, bool isVisible, bool wasVisible)
        {
            sphereIndex = index;
            nowVisible = isVisible;
            wasVisibleBefore = wasVisible;
        }

        public int index
        {
            get { return sphereIndex; }
        }

        public bool hasBecomeVisible
        {
            get { return nowVisible && !wasVisibleBefore; }
        }

        public bool hasBecomeInvisible
        {
            get { return !nowVisible && wasVisibleBefore; }
        }
    }

    /// <summary>
    /// Tells which of a set of spheres the target camera sees. Each frame (Engine.FrameUpdate) the
    /// first BoundingSphereCount spheres are tested against the camera's view volume, and
    /// onStateChanged is called for each sphere whose visibility changed. Every sphere starts
    /// invisible. Without a target camera, nothing is tested.
    /// </summary>
    public class CullingGroup : IDisposable
    {
        private static readonly List<CullingGroup> live = new List<CullingGroup>();
        private BoundingSphere[] spheres = new BoundingSphere[0];
        private bool[] visible = new bool[0];
        private int count;

        static CullingGroup()
        {
            Engine.FrameUpdate += CullAll;
            Engine.Resetting += () => live.Clear();
        }

        public CullingGroup()
        {
            live.Add(this);
        }

        public delegate void StateChanged(CullingGroupEvent sphere);

        public StateChanged onStateChanged { get; set; }

        public Camera targetCamera { get; set; }

        /// <summary>The array is used in place, so later changes to its spheres are seen.</summary>
        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            spheres = array ?? new BoundingSphere[0];
            Array.Resize(ref visible, spheres.Length);
            count = Math.Min(count, spheres.Length);
        }

        public void SetBoundingSphereCount(int count)
        {
            if (count < 0 || count > spheres.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            this.count = count;
        }

        public void Dispose()
        {
            live.Remove(this);
            onStateChanged = null;
            targetCamera = null;
        }

        private static void CullAll()
        {
            foreach (CullingGroup group in live.ToArray())
            {
                group.Cull();
            }
        }

        private void Cull()
        {
            Camera cam = targetCamera;
            if (Object.IsNull(cam) || cam.transform == null)
            {
                return;
            }
            for (int i = 0; i < count && i < spheres.Length; i++)
            {
                bool now = cam.SeesSphere(spheres[i].position, spheres[i].radius);
                bool was = visible[i];
                if (now == was)
                {
                    continue;
                }
                visible[i] = now;
                try
                {
                    onStateChanged?.Invoke(new CullingGroupEvent(i, now, was));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
