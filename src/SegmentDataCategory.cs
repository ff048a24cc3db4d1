/*
 * Groups SegmentData assets under a category name, with a texture size setting and an auto-expand
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class SegmentDataCategory : ScriptableObject
{
    public string categoryName="Category";
    public List<SegmentData> data = new System.Collections.Generic.List<SegmentData>();

    /// <summary>
    /// Starts at -1 until set in the Inspector.
    /// </summary>
    public float maxTextureSize=-1;
    public bool autoExpand;
}
