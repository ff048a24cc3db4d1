/*
 * Builds a list of player position rows that can expand to show every row or contract to show only
 * the player's own row. Init must run first to record the full size and the layout group. SetData
 * then creates one row per entry, sizes the expanded state from the row count, and shows the list
 * expanded when there are several rows. Contract hides the other rows, shrinks the panel and
 * slides the list so the player's row is in view. Expand undoes this, and toggleExpanded switches
 * between the two.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;

public class
UserPositionList :
MonoBehaviour
{
    public RectTransform        listHolder;

    public IconButton           expandButton;

    [Header("Prefabs")]
    public GameObject           userPositionRowPrefab;

    private RectTransform       m_rectTransform;

    VerticalLayoutGroup         layoutGroup =  null;

    bool                        expanded = true;

    List<ResultScreenPositionRow>
                                rows = new List<ResultScreenPositionRow>();

    Vector2                     expandSize;
    Vector2                     contractSize;

    /// <summary>
    /// Padding top used when contracted; Expand tweens it to 8 instead.
    /// </summary>
    int                contractedVerticalTop = 5;
    int                expandedVerticalTop;

    /// <summary>
    /// Layout height of one row, used both for the expanded size and for sliding the player's row
    /// into view.
    /// </summary>
    float               rowHeight = 44;

    /// <summary>
    /// Index of the row flagged isPlayer; it is skipped when hiding rows and used as the slide
    /// target. SetData does not reset it, so when no row is the player's it keeps the earlier
    /// index.
    /// </summary>
    int                 userRowIndex = 0;


    public void Init()
    {
        // The starting size becomes the expanded size; the contracted size keeps that width with a
        // height of 70.
        expandSize = rectTransform.sizeDelta;
        contractSize  = expandSize;
        
        contractSize.y = 70;

        layoutGroup = listHolder.GetComponent<VerticalLayoutGroup>();

        expandedVerticalTop = layoutGroup.padding.top;
    }

    public void Clear()
    {
        CLearList();
    }

    public void SetData(PositionResultSubScreen.ResultScreenUser[] data)
    {
        CLearList();

        int users = data.Length;

        for(int i = 0; i < users; i++)
        {
            var listObj = Instantiate(userPositionRowPrefab, listHolder,false);
            var listRow = listObj.GetComponent<ResultScreenPositionRow>();
            listRow.SetData(data[i]);
            rows.Add(listRow);
            // If several entries are flagged isPlayer, the last one wins.
            if(data[i].isPlayer)
            {
                userRowIndex = i;
            }
        }

        if(users > 1)
        {
            // Expanded height is rows times 44 plus 32, so 5 rows give 252. Expand(0) and
            // Contract(0) apply the state through zero-length tweens.
            expandSize.y = users * rowHeight + 32;
            expandButton.gameObject.SetActive(true);

            Expand(0);
            
        } else {

            // With one row or none, the expand button is hidden and both states use the contracted
            // size.
            expandSize.y = contractSize.y;
            expandButton.gameObject.SetActive(false);

            Contract(0);
        }
    }

    public void Expand(float animTime = 0.2f)
    {
        expanded = true;;

        SetRowVisibility(true);
        rectTransform.DOSizeDelta(expandSize,animTime);

        DOTween.To(()=> verticalTopOffset,x=> verticalTopOffset = x, 8, animTime);
        listHolder.DOAnchorPosY(0, animTime);
        expandButton.SetFlipV(false);
    }

    public void Contract(float animTime = 0.2f)
    {
        expanded = false;

        SetRowVisibility(false);

        rectTransform.DOSizeDelta(contractSize,animTime).OnComplete(()=>
        {
        });

        DOTween.To(()=> verticalTopOffset,x=> verticalTopOffset = x, contractedVerticalTop,animTime);
        // Moving the holder up one row height per index brings the player's row to the top: index
        // 3 gives an anchored y of 132.
        listHolder.DOAnchorPosY(rowHeight * userRowIndex, animTime);
        expandButton.SetFlipV(true);
    }

    public void toggleExpanded()
    {
        if(expanded)
        {
            Contract(0.2f);
        } else {
            Expand(0.2f);
        }
    }

    public RectTransform rectTransform
    {
        get
        {
            if( m_rectTransform == null)
                m_rectTransform = GetComponent<RectTransform>();
            
            return m_rectTransform;
        }
    }

    public int verticalTopOffset
    {
        get
        {
            return layoutGroup.padding.top;
        }

        set
        {
            // A new RectOffset is assigned through the padding property instead of editing top in
            // place, so the layout group registers the change and lays out its children again.
            RectOffset newPadding = new RectOffset(layoutGroup.padding.left, layoutGroup.padding.right, value, layoutGroup.padding.bottom);
            layoutGroup.padding = newPadding;
        }
    }

    void SetRowVisibility(bool visible)
    {
        for(int i = 0; i < rows.Count; i++)
        {
            if(i== userRowIndex)
            {
                continue;
            }
            if( visible)
            {
                rows[i].Show(0.2f);
            } else {
                rows[i].Hide(0.2f);
            }
        }
    }

    void CLearList()
    {
        if(rows != null && rows.Count > 0)
        {
            // i-- > 0 counts down from Count - 1 to 0. Destroy takes effect later in the frame,
            // and the list is cleared right after, so its references go at once.
            for( int i = rows.Count; i --> 0; )
            {
                if(rows[i] != null && rows[i].gameObject != null)
                {
                    Destroy(rows[i].gameObject);
                }
            }

            rows.Clear();
        }
    }
}
