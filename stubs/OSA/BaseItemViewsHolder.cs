// Stand-in for BaseItemViewsHolder of frame8's "Optimized ScrollView Adapter" (old ScrollRectItemsAdapter8
// API), written from its callers in src (the list views' ItemViewsHolder classes derive from it).
using UnityEngine;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    /// <summary>
    /// The views of one list item: an instance of an item prefab and the item index it currently shows.
    /// </summary>
    public class BaseItemViewsHolder
    {
        /// <summary>The instantiated item view.</summary>
        public RectTransform root;

        /// <summary>The index of the item these views show.</summary>
        public int itemIndex;

        /// <summary>The prefab root was made from (the adapter keeps its content out of it).</summary>
        internal RectTransform sourcePrefab;

        /// <summary>When set, the adapter only reuses these views for the same item index.</summary>
        internal bool isUnrecyclable;

        /// <summary>
        /// Instantiates <paramref name="rootPrefab"/> as this holder's root (the adapter parents it under its
        /// content), remembers the item index, then calls <see cref="CollectViews"/>.
        /// </summary>
        /// <param name="isInitiallyDisabled">The root starts inactive; the adapter activates it when it shows the item.</param>
        /// <param name="unrecyclable">The views are never reused for another item.</param>
        public virtual void Init(RectTransform rootPrefab, int itemIndex, bool isInitiallyDisabled = false, bool unrecyclable = false)
        {
            this.itemIndex = itemIndex;
            sourcePrefab = rootPrefab;
            isUnrecyclable = unrecyclable;
            root = Object.Instantiate(rootPrefab);
            if (isInitiallyDisabled)
            {
                root.gameObject.SetActive(false);
            }
            CollectViews();
        }

        /// <summary>Looks up the sub-views of <see cref="root"/>; subclasses override it to cache their components.</summary>
        public virtual void CollectViews()
        {
        }
    }
}
