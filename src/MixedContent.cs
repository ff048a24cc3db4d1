/*
 * Builds a vertical stack of localized text and image children from a list of content entries.
 * Every setter ends by calling RenderItems, which destroys the previous children, applies the
 * padding and spacing to the layout group, then creates one prefab instance per entry using the
 * current alignment. A later call to a setter therefore rebuilds the whole stack with the new
 * settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameSparks.Core;
using static Backend.Services;

public class MixedContent : MonoBehaviour
{
    public GameObject textPrefab;
    public GameObject imagePrefab;

    public GameObject content;
    public VerticalLayoutGroup layout;

    /// <summary>
    /// Holds the instances created by the last render, so the next render can destroy them.
    /// </summary>
    public List<GameObject> contentItems = new List<GameObject>();
    public List<MixedContentModel> contentData = new List<MixedContentModel>();

    private int paddingTop = 0;
    private int paddingRight = 0;
    private int paddingBottom = 0;
    private int paddingLeft = 0;
    private int spacing = 0;
    public enum ContentAlignment
    {
        Left,
        Middle
    }
    public ContentAlignment alignment;

    /// <summary>
    /// Converted entries are added after any already in contentData, so earlier entries are
    /// rendered again along with the new ones.
    /// </summary>
    public void SetData(List<GSData> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            MixedContentModel itemData = new MixedContentModel(data[i]);
            contentData.Add(itemData);
        }

        RenderItems();
    }

    public void SetData(List<MixedContentModel> data)
    {
        // Stores the caller's list itself, so later changes the caller makes to it appear on the
        // next render.
        contentData = data;
        RenderItems();
    }

    public void SetPadding(int top = 0, int right = 0, int bottom = 0, int left = 0)
    {
        paddingTop = top;
        paddingRight = right;
        paddingBottom = bottom;
        paddingLeft = left;

        RenderItems();
    }

    /// <summary>
    /// Passes one value to all four sides, and the four-argument overload renders once.
    /// </summary>
    public void SetPadding(int all = 0)
    {
        SetPadding(all, all, all, all);
    }

    public void SetSpacing(int value = 0)
    {
        spacing = value;
        RenderItems();
    }

    public void SetAlignment(ContentAlignment align)
    {
        alignment = align;
        RenderItems();
    }

    private void RenderItems()
    {
        for (int i = 0; i < contentItems.Count; i++)
        {
            // Destroy takes effect at the end of the frame, so the old children can still exist
            // while the new ones are created.
            Destroy(contentItems[i]);
        }

        contentItems.Clear();
            
        layout.padding.top = paddingTop;
        layout.padding.right = paddingRight;
        layout.padding.bottom = paddingBottom;
        layout.padding.left = paddingLeft;
        layout.spacing = spacing;

        // Entries whose type is neither LocalizedText nor Image create nothing.
        for (int i = 0; i < contentData.Count; i++)
        {
            MixedContentModel itemData = contentData[i];

            switch (itemData.type)
            {
                case MixedContentModel.MixedContentType.LocalizedText:
                    GameObject text = Instantiate(textPrefab, content.transform, false);
                    contentItems.Add(text);

                    LocalizedText textLocalizedText = text.GetComponent<LocalizedText>();

                    // Without params, the prefab's own parameters stay in place.
                    if (itemData.includesParams)
                        textLocalizedText.parameters = itemData.parameters;

                    textLocalizedText.key = itemData.value;

                    switch (alignment)
                    {
                        case ContentAlignment.Left:
                            textLocalizedText.alignment = TextAnchor.MiddleLeft;
                            break;

                        case ContentAlignment.Middle:
                            textLocalizedText.alignment = TextAnchor.MiddleCenter;
                            break;
                    }

                    break;

                case MixedContentModel.MixedContentType.Image:
                    GameObject image = Instantiate(imagePrefab, content.transform, false);
                    contentItems.Add(image);

                    Image imgImage = image.GetComponent<Image>();

                    // Only the pivot's x changes: Left sets 0 and Middle sets 0.5, while y is
                    // kept.
                    RectTransform rect = image.GetComponent(typeof(RectTransform)) as RectTransform;
                    switch (alignment)
                    {
                        case ContentAlignment.Left:
                            rect.pivot = new Vector2(0, rect.pivot.y);
                            break;

                        case ContentAlignment.Middle:
                            rect.pivot = new Vector2(0.5f, rect.pivot.y);
                            break;
                    }

                    imgImage.sprite = MessagesService.GetMessageImage(itemData.value);
                    // Resizes the rect to the sprite's pixel size, so images are not stretched to
                    // the prefab's size.
                    imgImage.SetNativeSize();
                        
                    break;
            }
        }
    }
}
