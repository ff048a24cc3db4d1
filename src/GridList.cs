/*
 * Creates one GridHolder per entry of itemCounts and stacks them under gridList. It then sets
 * gridList's height to the vertical layout's preferred height and enables scrolling only when that
 * height is greater than this object's own rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridList : MonoBehaviour
{
    public GameObject gridPrefab;
    public RectTransform gridList;
    public int[] itemCounts;

    private ScrollRect m_scrollRect;

    private RectTransform m_rectTransform;

    private VerticalLayoutGroup m_verticalLayoutGroup;

    private void Start()
    {
        for (var i = 0; i < itemCounts.Length; i++)
        {
            // Each block is sized by Init before it is parented.
            GameObject inst = Instantiate(gridPrefab);
            inst.name = "GridHolder_" + i;

            var gridHolder = inst.GetComponent<GridHolder>();

            gridHolder.itemCount = itemCounts[i];
            gridHolder.Init();

            var instTransform = inst.transform;

            // SetParent keeps the world position by default, so z and scale are reset to fit the
            // list.
            instTransform.SetParent(gridList);

            var pos = instTransform.localPosition;
            pos.z = 0;
            instTransform.localPosition = pos;
            instTransform.localScale = Vector3.one;
        }

        // Forces the vertical layout to compute its sizes now, so preferredHeight already includes
        // every block added above.
        verticalLayoutGroup.CalculateLayoutInputHorizontal();
        verticalLayoutGroup.CalculateLayoutInputVertical();

        listHeight = verticalLayoutGroup.preferredHeight;

        // For example, a 900-unit list in a 600-unit view enables scrolling, while a 500-unit list
        // leaves it disabled.
        scrollRect.enabled = ( listHeight > height );
    }

    public float listHeight
    {
        get
        {
            return gridList.sizeDelta.y;
        }
        set
        {
            var sizeDelta = gridList.sizeDelta;
            sizeDelta.y = value;
            // Only the height of sizeDelta changes; the width is written back unchanged.
            gridList.sizeDelta = sizeDelta;
        }
    }

    public float height
    {
        get { return rectTransform.rect.height; }
    }

    public RectTransform rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }

            return m_rectTransform;
        }
    }

    public VerticalLayoutGroup verticalLayoutGroup
    {
        get
        {
            if (m_verticalLayoutGroup == null)
            {
                m_verticalLayoutGroup = gridList.GetComponent<VerticalLayoutGroup>();
            }

            return m_verticalLayoutGroup;
        }
    }

    public ScrollRect scrollRect
    {
        get
        {
            if (m_scrollRect == null)
            {
                m_scrollRect = GetComponent<ScrollRect>();
            }

            return m_scrollRect;
        }
    }
}
