// Stand-in for BaseParams of frame8's "Optimized ScrollView Adapter" (old ScrollRectItemsAdapter8 API),
// written from its callers in src (the list views' Params classes derive from it).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    /// <summary>
    /// The settings an adapter works with, filled in the Inspector; subclasses add their item prefabs and data.
    /// </summary>
    [Serializable]
    public class BaseParams
    {
        /// <summary>The scroll view; its horizontal flag picks the axis the items are laid out on.</summary>
        public ScrollRect scrollRect;

        /// <summary>The parent of the item views; the scroll view's content when left empty.</summary>
        public RectTransform content;
    }
}
