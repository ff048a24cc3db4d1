// Stand-in for ScrollRectItemsAdapter8<TParams, TItemViewsHolder> of frame8's "Optimized ScrollView Adapter"
// (old API), written from its callers in src (the list views' ScrollRectAdapter classes derive from it).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    /// <summary>
    /// Drives a recycling list inside a ScrollRect: the subclass says how big each item is, creates views
    /// holders from its prefabs and fills them; the adapter lays the items out along the scroll axis under the
    /// content and keeps views for a window of at most <see cref="MaxShownItems"/> items around the scroll
    /// position, reusing views the subclass declares recyclable.
    /// </summary>
    public abstract class ScrollRectItemsAdapter8<TParams, TItemViewsHolder> : IDisposable
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        /// <summary>How many items have views at one time.</summary>
        private const int MaxShownItems = 100;

        /// <summary>The parameters given to <see cref="Init"/>.</summary>
        protected TParams _Params;

        private readonly List<TItemViewsHolder> shown = new List<TItemViewsHolder>();
        private int itemsCount;

        /// <summary>Start of each item along the scroll axis; the last entry is the total length.</summary>
        private float[] offsets = new float[1];

        /// <summary>A content the adapter made itself, when the given one could not hold the items.</summary>
        private RectTransform ownContent;

        /// <summary>The parameters given to <see cref="Init"/>.</summary>
        public TParams Parameters
        {
            get { return _Params; }
        }

        /// <summary>Takes the parameters; the list starts empty. Calling it again drops the current views.</summary>
        public virtual void Init(TParams parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }
            ClearViews();
            if (ownContent != null && !ReferenceEquals(parameters.content, ownContent))
            {
                DropOwnContent();
            }
            _Params = parameters;
            itemsCount = 0;
            offsets = new float[1];
            if (_Params.content == null && _Params.scrollRect != null)
            {
                _Params.content = _Params.scrollRect.content;
            }
            if (ownContent == null && (_Params.content == null || IsPrefabPart(_Params.content)))
            {
                MakeOwnContent();
            }
        }

        /// <summary>
        /// Sets the number of items: reads every item's size, sizes the content, then fills views for the
        /// items around the current scroll position (each one updated through <see cref="UpdateViewsHolder"/>).
        /// </summary>
        public virtual void ChangeItemCountTo(int itemsCount)
        {
            RequireInit();
            if (itemsCount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(itemsCount));
            }
            this.itemsCount = itemsCount;
            offsets = new float[itemsCount + 1];
            for (int i = 0; i < itemsCount; i++)
            {
                offsets[i + 1] = offsets[i] + ItemSize(i);
            }
            SizeContent();
            ShowItems(true);
        }

        /// <summary>Sizes and fills all items again, keeping the item count.</summary>
        public virtual void Refresh()
        {
            ChangeItemCountTo(itemsCount);
        }

        /// <summary>
        /// Scrolls so that the point <paramref name="normalizedPositionOfItemPivotToUse"/> of the item (0 = its
        /// start, 1 = its end) sits at <paramref name="normalizedOffsetFromViewportStart"/> of the viewport
        /// (0 = its start, 1 = its end), as far as the content allows.
        /// </summary>
        public void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0f, float normalizedPositionOfItemPivotToUse = 0f)
        {
            RequireInit();
            if (itemsCount == 0)
            {
                SetScrollPosition(0f);
                return;
            }
            if (itemIndex < 0 || itemIndex >= itemsCount)
            {
                throw new ArgumentOutOfRangeException(nameof(itemIndex));
            }
            float viewport = ViewportSize();
            float target = offsets[itemIndex] + ItemSize(itemIndex) * normalizedPositionOfItemPivotToUse - viewport * normalizedOffsetFromViewportStart;
            float max = Math.Max(0f, offsets[itemsCount] - viewport);
            SetScrollPosition(Mathf.Clamp(target, 0f, max));
            ShowItems(false);
        }

        /// <summary>The views holder showing the item, or null when the item has no views now.</summary>
        public TItemViewsHolder GetItemViewsHolderIfVisible(int itemIndex)
        {
            foreach (TItemViewsHolder vh in shown)
            {
                if (vh.itemIndex == itemIndex)
                {
                    return vh;
                }
            }
            return null;
        }

        /// <summary>Destroys the item views and lets go of the parameters.</summary>
        public virtual void Dispose()
        {
            ClearViews();
            if (ownContent != null && _Params != null && ReferenceEquals(_Params.content, ownContent))
            {
                _Params.content = null;
            }
            DropOwnContent();
            _Params = null;
            itemsCount = 0;
            offsets = new float[1];
        }

        /// <summary>Height of the item in a vertical list.</summary>
        protected abstract float GetItemHeight(int index);

        /// <summary>Width of the item in a horizontal list.</summary>
        protected abstract float GetItemWidth(int index);

        /// <summary>Makes the views for an item that no existing views holder can show.</summary>
        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        /// <summary>Fills the views with the data of their (new) item index.</summary>
        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        /// <summary>Whether views made for another item can show the given item.</summary>
        protected virtual bool IsRecyclable(TItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            return true;
        }

        private bool Horizontal
        {
            get { return _Params.scrollRect != null && _Params.scrollRect.horizontal; }
        }

        private RectTransform Content
        {
            get { return ownContent != null ? ownContent : _Params.content; }
        }

        private float ItemSize(int index)
        {
            return Horizontal ? GetItemWidth(index) : GetItemHeight(index);
        }

        private void RequireInit()
        {
            if (_Params == null)
            {
                throw new InvalidOperationException("Init must be called first.");
            }
        }

        /// <summary>
        /// Gives views to the window of items at the scroll position: views already showing an item in the window
        /// stay (refreshed when <paramref name="refreshAll"/>), the rest are reused where the subclass allows or
        /// created, and views left over are destroyed.
        /// </summary>
        private void ShowItems(bool refreshAll)
        {
            int count = Math.Min(itemsCount, MaxShownItems);
            int first = Math.Max(0, Math.Min(FirstItemAt(ScrollPosition()), itemsCount - count));
            var pool = new List<TItemViewsHolder>(shown);
            shown.Clear();
            for (int i = first; i < first + count; i++)
            {
                float size = ItemSize(i);
                TItemViewsHolder vh = Take(pool, h => h.itemIndex == i && (!refreshAll || IsRecyclable(h, i, size)));
                bool update = refreshAll || vh == null;
                if (vh == null)
                {
                    vh = Take(pool, h => !h.isUnrecyclable && IsRecyclable(h, i, size));
                }
                if (vh == null)
                {
                    vh = CreateViewsHolder(i);
                    AddToContent(vh);
                }
                vh.itemIndex = i;
                Place(vh.root, offsets[i], size);
                if (!vh.root.gameObject.activeSelf)
                {
                    vh.root.gameObject.SetActive(true);
                }
                shown.Add(vh);
                if (update)
                {
                    UpdateViewsHolder(vh);
                }
            }
            foreach (TItemViewsHolder vh in pool)
            {
                DestroyViews(vh);
            }
        }

        private static TItemViewsHolder Take(List<TItemViewsHolder> pool, Predicate<TItemViewsHolder> fits)
        {
            for (int k = 0; k < pool.Count; k++)
            {
                TItemViewsHolder vh = pool[k];
                if (vh.root != null && fits(vh))
                {
                    pool.RemoveAt(k);
                    return vh;
                }
            }
            return null;
        }

        /// <summary>
        /// Parents new views under the content. A content that is the item prefab itself or lies inside it
        /// would make every later instance copy the earlier ones, so the adapter then uses a content of its own.
        /// </summary>
        private void AddToContent(TItemViewsHolder vh)
        {
            RectTransform content = Content;
            if (vh.sourcePrefab != null && IsInside(content, vh.sourcePrefab))
            {
                content = MakeOwnContent();
            }
            vh.root.SetParent(content, false);
        }

        private void SizeContent()
        {
            Content.SetSizeWithCurrentAnchors(Horizontal ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, offsets[itemsCount]);
        }

        private RectTransform MakeOwnContent()
        {
            var go = new GameObject("Content");
            RectTransform content = go.AddComponent<RectTransform>();
            ScrollRect scrollRect = _Params.scrollRect;
            if (scrollRect != null)
            {
                Transform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform;
                content.SetParent(viewport, false);
                RectTransform scrolled = scrollRect.content;
                if (scrolled == null || ReferenceEquals(scrolled, _Params.content) || IsPrefabPart(scrolled))
                {
                    scrollRect.content = content;
                }
            }
            ownContent = content;
            _Params.content = content;
            SizeContent();
            foreach (TItemViewsHolder vh in shown)
            {
                vh.root.SetParent(content, false);
                Place(vh.root, offsets[vh.itemIndex], ItemSize(vh.itemIndex));
            }
            return content;
        }

        /// <summary>Whether the object belongs to a prefab asset rather than to a scene.</summary>
        private static bool IsPrefabPart(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t.gameObject.isPrefabAsset)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsInside(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
            {
                if (t == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Lays an item out on the scroll axis, stretched across the other axis.</summary>
        private void Place(RectTransform root, float start, float size)
        {
            if (Horizontal)
            {
                root.anchorMin = new Vector2(0f, 0f);
                root.anchorMax = new Vector2(0f, 1f);
                root.pivot = new Vector2(0f, 0.5f);
                root.sizeDelta = new Vector2(size, 0f);
                root.anchoredPosition = new Vector2(start, 0f);
            }
            else
            {
                root.anchorMin = new Vector2(0f, 1f);
                root.anchorMax = new Vector2(1f, 1f);
                root.pivot = new Vector2(0.5f, 1f);
                root.sizeDelta = new Vector2(0f, size);
                root.anchoredPosition = new Vector2(0f, -start);
            }
        }

        /// <summary>How far the content is scrolled from its start, in content units.</summary>
        private float ScrollPosition()
        {
            RectTransform content = Content;
            if (content == null)
            {
                return 0f;
            }
            return Horizontal ? -content.anchoredPosition.x : content.anchoredPosition.y;
        }

        private void SetScrollPosition(float position)
        {
            RectTransform content = Content;
            if (content == null)
            {
                return;
            }
            Vector2 p = content.anchoredPosition;
            content.anchoredPosition = Horizontal ? new Vector2(-position, p.y) : new Vector2(p.x, position);
        }

        /// <summary>The first item whose end lies past the position.</summary>
        private int FirstItemAt(float position)
        {
            for (int i = 0; i < itemsCount; i++)
            {
                if (offsets[i + 1] > position)
                {
                    return i;
                }
            }
            return Math.Max(0, itemsCount - 1);
        }

        /// <summary>The length of the visible area: the content's parent (the viewport) on the scroll axis.</summary>
        private float ViewportSize()
        {
            RectTransform content = Content;
            RectTransform viewport = content != null ? content.parent as RectTransform : null;
            if (viewport == null && _Params.scrollRect != null)
            {
                viewport = _Params.scrollRect.transform as RectTransform;
            }
            if (viewport == null)
            {
                return 0f;
            }
            return Horizontal ? viewport.rect.width : viewport.rect.height;
        }

        private void ClearViews()
        {
            foreach (TItemViewsHolder vh in shown)
            {
                DestroyViews(vh);
            }
            shown.Clear();
        }

        private void DropOwnContent()
        {
            if (ownContent != null)
            {
                UnityEngine.Object.Destroy(ownContent.gameObject);
            }
            ownContent = null;
        }

        private static void DestroyViews(TItemViewsHolder vh)
        {
            if (vh.root != null)
            {
                vh.root.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(vh.root.gameObject);
            }
        }
    }
}
