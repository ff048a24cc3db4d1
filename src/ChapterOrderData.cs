/*
 * ScriptableObject assets that list chapters of levels and find where a level sits by its id.
 * ChapterOrderData scans its chapters in array order, and each chapter's levels in list order. It
 * returns the first match, or -1 when no chapter holds the id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterData : ScriptableObject
{
	public string chapterName = "Chapter";
	public List<levelInfo> data = new List<levelInfo>();

	[System.Serializable]
	public class levelInfo
	{
		public string levelID;
		public string levelName;
	}
}



public class ChapterOrderData : ScriptableObject
{
	public ChapterData[] chapters;

	public int GetChapterIndex(string levelId)
	{
		// This is a linear scan over every level of every chapter. If an id appears in two
		// chapters, the earlier chapter wins.
		for (int i = chapters.Length, j = 0; j < i; j++)
		{
			ChapterData chLevel = chapters [j];
			for (int k = chLevel.data.Count, l = 0; l < k; l++)
			{
				if (chLevel.data [l].levelID == levelId)
				{
					return j;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// The result is the level's index inside its own chapter, not a running count across chapters.
	/// For example, the second level of the third chapter gives 1, not the sum of earlier chapter
	/// sizes plus one.
	/// </summary>
	public int GetLevelIndex(string levelId)
	{
		for (int i = chapters.Length, j = 0; j < i; j++)
		{
			ChapterData chLevel = chapters [j];
			for (int k = chLevel.data.Count, l = 0; l < k; l++)
			{
				if (chLevel.data [l].levelID == levelId)
				{
					return l;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// chapterIndex is not range-checked, so an index outside the chapters array throws instead of
	/// returning -1.
	/// </summary>
	public int GetLevelIndex(int chapterIndex, string levelId)
	{
		ChapterData c = chapters[chapterIndex];
		{
			for (int k = c.data.Count, l = 0; l < k; l++)
			{
				if (c.data [l].levelID == levelId)
				{
					return l;
				}
			}
		}

		return -1;
	}

}
