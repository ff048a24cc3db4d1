// Engine stand-in: UnityEngine.EventSystems.EventSystem, written from its callers in src.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The scene's event system. As in Unity, the enabled systems form a list and current is the first of them;
    /// a scene with UI needs one object holding it.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField]
        private int m_DragThreshold = 10;

        static EventSystem()
        {
            Engine.Resetting += () => systems.Clear();
        }

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set
            {
                int index = systems.IndexOf(value);
                if (index >= 0)
                {
                    systems.RemoveAt(index);
                    systems.Insert(0, value);
                }
            }
        }

        /// <summary>Distance in pixels a pointer has to move before it counts as a drag.</summary>
        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }
    }
}
