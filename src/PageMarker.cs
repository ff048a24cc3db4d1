/*
 * Lays out a page indicator as a row of 26-unit slots. A selection marker slides to the selected
 * slot, and highlight markers are spawned from a prefab, at most one per page index. Init must run
 * before SetSelectedIndex to record the marker's starting x, and SetMaxPages must run before
 * SetHighlightMarker because highlight positions use the total width.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

	public class PageMarker : MonoBehaviour
	{
		private const float BG_ORG_WIDTH = 26f;

		public RectTransform selectionMarker, highlightHolder;

		[Header("Prefabs")] public GameObject highlightTrailMarkerPrefab;

		int totalPages;
		int selectedIndex;
		float markerStartX;
		float totalWidth;

		private Dictionary<int, GameObject> highlightMarkers = new Dictionary<int, GameObject>();

		public void Init()
		{
			markerStartX = selectionMarker.anchoredPosition.x;
		}

		public void SetMaxPages(int pages)
		{
			totalPages = pages;
			totalWidth = pages * BG_ORG_WIDTH;
			RectTransform rt = rectTransform;
			rt.sizeDelta = new Vector2(totalWidth, rt.sizeDelta.y);
		}

		public void SetSelectedIndex(int index)
		{
			// Clamps to 0..totalPages-1, so with 5 pages an index of 7 maps to 4 and an index of
			// -2 maps to 0.
			selectedIndex = Mathf.Max(Mathf.Min(index, totalPages - 1), 0);
			selectionMarker.anchoredPosition = new Vector2(markerStartX + (selectedIndex * BG_ORG_WIDTH), 0);
		}

		public void SetHighlightMarker(int index)
		{
			// A repeated index is ignored, so each page has at most one highlight.
			if (!highlightMarkers.ContainsKey(index))
			{
				GameObject highlightMarker = Instantiate(highlightTrailMarkerPrefab, highlightHolder, false);
				RectTransform rt = highlightMarker.GetComponent<RectTransform>();
				// Offsets from half the total width left of the anchor: with 5 pages the width is
				// 130, so index 2 lands at -65 + 52 = -13. A later SetMaxPages does not move
				// markers already placed.
				rt.anchoredPosition = new Vector2(-(totalWidth * 0.5f) + (index * BG_ORG_WIDTH), 0f);
				highlightMarkers.Add(index, highlightMarker);
			}
		}

		public void ClearHighlightMarkers()
		{
			foreach (var highlightMarker in highlightMarkers.Keys)
			{
				Destroy(highlightMarkers[highlightMarker]);
			}

			highlightMarkers.Clear();
		}

		public void RemoveHightLightMarker(int index)
		{
			if (highlightMarkers.ContainsKey(index))
			{
				Destroy(highlightMarkers[index]);
				highlightMarkers.Remove(index);
			}
		}

		RectTransform m_rectTransform;

		RectTransform rectTransform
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
	}
