using UnityEngine;

/// <summary>
/// Sizes its RectTransform vertically to its content: the heights of the active children stacked
/// one under the other. UpdateSize must be called after children are added, removed or resized;
/// the size is not tracked on its own.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class ContentFitter : MonoBehaviour
{
    private RectTransform m_rectTransform;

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

    /// <summary>
    /// The current height of the rect, which is the content height after UpdateSize.
    /// </summary>
    public float height
    {
        get { return rectTransform.rect.height; }
    }

    public void UpdateSize()
    {
        RectTransform rt = rectTransform;
        float contentHeight = 0f;

        for (int i = 0, len = rt.childCount; i < len; i++)
        {
            RectTransform child = rt.GetChild(i) as RectTransform;
            if (child == null || !child.gameObject.activeSelf)
            {
                continue;
            }

            // A child scaled on y takes its scaled height; a mirrored one counts as positive.
            contentHeight += child.rect.height * Mathf.Abs(child.localScale.y);
        }

        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
    }
}
