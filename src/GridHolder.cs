/*
 * Builds one block of grid items with random sprites, then sizes its own RectTransform and
 * LayoutElement to the grid's preferred height, so a parent layout can stack blocks of different
 * sizes. Set itemCount before calling Init, as GridList does.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridHolder : MonoBehaviour
{
    public GameObject gridItemPrefab;
    public RectTransform gridHolder;
    public Sprite[] sprites;

    private RectTransform m_rectTransform;

    private GridLayoutGroup m_gridLayout;

    private LayoutElement m_layoutElement;

    public int itemCount = 1;

    public void Init()
    {
        for (var i = 0; i < itemCount; i++)
        {
            GameObject inst = Instantiate(gridItemPrefab, gridHolder, false);
            inst.name = "GridItem_" + i;

            var instTransform = inst.transform;

            instTransform.localPosition = Vector3.zero;
            instTransform.localScale = Vector3.one;

            var gridItem = inst.GetComponent<GridItem>();
            // The integer Random.Range excludes its upper bound, so any index from 0 to
            // sprites.Length - 1 can be picked.
            gridItem.sprite = sprites[Random.Range(0, sprites.Length)];
        }

        // Forces the layout group to compute its preferred sizes now, so gridHeight is current in
        // this frame instead of after the next layout pass.
        gridLayout.CalculateLayoutInputHorizontal();
        gridLayout.CalculateLayoutInputVertical();

        Debug.Log("Grid height : " + gridHeight + " " + gridLayout.minHeight
            + " " + rectTransform.sizeDelta.y + " " + gridHolder.offsetMax + " " + gridHolder.offsetMin);

        // Adds back the grid's top inset. For example, a preferred height of 300 with
        // gridHolder.offsetMax.y of -20 gives a height of 320.
        height = gridHeight + -gridHolder.offsetMax.y;
    }

    public void OnDebug()
    {
        Debug.Log("Grid height : " + gridHeight);
    }

    public float gridHeight
    {
        get { return gridLayout.preferredHeight; }
    }

    public float height
    {
        get
        {
            return rectTransform.sizeDelta.y;
        }
        // Also copies the value into LayoutElement.minHeight, so a parent layout cannot shrink
        // this block below it.
        set
        {
            var sizeDelta = rectTransform.sizeDelta;
            sizeDelta.y = value;
            rectTransform.sizeDelta = sizeDelta;
            layoutElement.minHeight = sizeDelta.y;
        }
    }

    /// <summary>
    /// Component getters look up their component once and cache it.
    /// </summary>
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

    public GridLayoutGroup gridLayout
    {
        get
        {
            if (m_gridLayout == null)
            {
                m_gridLayout = gridHolder.GetComponent<GridLayoutGroup>(); 
            }

            return m_gridLayout;
        }
    }

    public LayoutElement layoutElement
    {
        get
        {
            if (m_layoutElement == null)
            {
                m_layoutElement = GetComponent<LayoutElement>();
            }

            return m_layoutElement;
        }
    }
}
